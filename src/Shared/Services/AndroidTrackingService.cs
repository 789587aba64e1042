/*
 * Sends screen views to Google Analytics on Android through one tracker built from the base
 * class's TrackerId. It registers itself in the ServiceLocator under TrackingService. Each
 * TrackScreen call first checks the stored TrackingEnabled setting, so switching tracking off
 * stops hits without rebuilding the tracker.
 */
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using Android.Content;

namespace ZalneNex.Shared.Services
{
    public class AndroidTrackingService : TrackingService, IServiceBase
    {
        private readonly Tracker _tracker;
        private SettingsService _settingsService;
        public AndroidTrackingService(Context context, SettingsService settingService)
        {
            var analytics = GoogleAnalytics.GetInstance(context);
            this._tracker = analytics.NewTracker(base.TrackerId);
            this._settingsService = settingService;
        }

        public static void Register(Context context, SettingsService settingService)
        {
            ServiceLocator.RegisterService(typeof(TrackingService), new AndroidTrackingService(context, settingService));
        }

        public void Initialize()
        {
        }

        public override void TrackScreen(TrackingScreen screen)
        {
            if (!this._settingsService.TrackingEnabled)
                return;

			// The screen name is the enum member's ToString, so renaming a TrackingScreen member
			// changes the reported name.
			this._tracker.SetScreenName(screen.ToString());
			this._tracker.Send(new ScreenViewBuilder().Build());
		}
    }
}
