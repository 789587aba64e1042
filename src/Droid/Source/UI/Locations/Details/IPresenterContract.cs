using ZalneNex.Droid.Source.UI.Base.Presenters;

namespace ZalneNex.Droid.Source.UI.Locations.Details
{
    /// <summary>
    /// Presenter of the branch detail; only the base lifecycle is called.
    /// </summary>
    public interface IPresenterContract<in TView> : IBasePresenter<TView>
    {
    }

    public interface IViewContract
    {
    }
}
