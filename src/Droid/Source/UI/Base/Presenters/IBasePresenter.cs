/*
 * Lifecycle contract that the screen presenter contracts extend: view attach and detach,
 * destruction, and state kept in an Android Bundle.
 */
#region

using Android.OS;

#endregion

namespace ZalneNex.Droid.Source.UI.Base.Presenters
{
    public interface IBasePresenter<in TView>
    {
        void OnViewAttached(TView view, bool newInstance);
        void OnViewDetached();
        void OnDestroyed();

        void OnSaveState(Bundle outState);
        void OnRestoreState(Bundle savedState);
    }
}
