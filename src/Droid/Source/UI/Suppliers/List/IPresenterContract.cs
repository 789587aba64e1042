using ZalneNex.Droid.Source.UI.Base.Presenters;

namespace ZalneNex.Droid.Source.UI.Suppliers.List
{
    /// <summary>
    /// Presenter for the supplier list; it hands the suppliers to the view on attach.
    /// </summary>
    public interface IPresenterContract<in TView> : IBasePresenter<TView>
    {
    }
}
