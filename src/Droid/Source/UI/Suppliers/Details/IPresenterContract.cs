using ZalneNex.Droid.Source.UI.Base.Presenters;

namespace ZalneNex.Droid.Source.UI.Suppliers.Details
{
    /// <summary>
    /// Presenter of the supplier detail; only the base lifecycle is called.
    /// </summary>
    public interface IPresenterContract<in TView> : IBasePresenter<TView>
    {
    }

    public interface IViewContract
    {
    }
}
