/*
 * Presenter for the info page whose lifecycle callbacks all do nothing, so the fragment handles
 * all state and logic itself.
 */
using Android.OS;
using ZalneNex.Droid.Source.UI.Base.Presenters;

namespace ZalneNex.Droid.Source.UI.Settings.Info
{
	public class InfoFragmentPresenter : IPresenterContract<IViewContract>, IBasePresenter<IViewContract>
	{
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
		}

		public void OnViewDetached()
		{
		}
	}
}
