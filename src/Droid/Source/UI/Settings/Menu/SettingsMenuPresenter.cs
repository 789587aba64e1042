/*
 * Presenter for the settings menu whose lifecycle callbacks all do nothing, so the fragment holds
 * all of the menu's behaviour.
 */
using ZalneNex.Droid.Source.UI.Base.Presenters;
using Android.OS;

namespace ZalneNex.Droid.Source.UI.Settings.Menu
{
	public class SettingsMenuPresenter : IPresenterContract<IViewContract>, IBasePresenter<IViewContract>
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
