using ZalneNex.Droid.Source.UI.Base.Presenters;

namespace ZalneNex.Droid.Source.UI.Locations.List
{
    /// <summary>
    /// Presenter for the branch list; it hands the view its view model and both sections on attach.
    /// </summary>
    public interface IPresenterContract<in TView> : IBasePresenter<TView>
    {
    }
}
