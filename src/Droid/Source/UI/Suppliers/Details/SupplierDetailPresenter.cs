/*
 * Minimal presenter for the supplier detail screen: it keeps the attached view in _view and leaves
 * every other lifecycle callback empty, so it saves and restores no state.
 */
using Android.OS;
using ZalneNex.Droid.Source.UI.Base.Presenters;
using ZalneNex.Shared.Services;

namespace ZalneNex.Droid.Source.UI.Suppliers.Details
{
    public class SupplierDetailPresenter :IPresenterContract<IViewContract>,IBasePresenter<IViewContract>
    {
        IViewContract _view;
        public void OnDestroyed()
        {
        }

        public void OnRestoreState(Bundle savedState)
        {
        }

        public void OnSaveState(Bundle outState)
        {
        }

        public void OnViewAttached(IViewContract view, bool newInstance)
        {
            _view = view;

        }

        public void OnViewDetached()
        {
        }
    }
}
