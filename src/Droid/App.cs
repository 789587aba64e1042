/*
 * Runs Android app startup: it initializes the shared service locator, gives shared services their
 * Android location, tracking and connectivity parts, sets up Firebase push, and opens the news
 * screen when a news notification is tapped. OnCreate initializes the locator before any of its
 * GetService calls. A nested broadcast receiver reacts to connectivity changes.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Plugin.FirebasePushNotification;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;
using ZalneNex.Shared.Utils;
using System;
using System.Linq;
using ZalneNex.Droid.Source.UI.News;

namespace ZalneNex.Droid
{
    [Application(Theme = "@style/AppTheme")]
    public class App : Application
    {
        public App(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public override void OnCreate()
        {
            base.OnCreate();
            ServiceLocator.Initialize(true);
            ServiceLocator.GetService<LocationService>().LocationProvider = new LocationProvider(this);

            AndroidTrackingService.Register(this, ServiceLocator.GetService<SettingsService>());

            try
            {
                // Any exception from getting the connectivity manager or from initializing the
                // helper is swallowed, so startup carries on.
                NetworkHelper.Initialize(GetSystemService("connectivity") as ConnectivityManager);
            }
            catch (Exception) { }

            // Notification channels exist from API level 26 on, so the default channel id and name
            // are set only there, before the push manager is initialized.
            if ((int)Build.VERSION.SdkInt >= 26)
            {
                FirebasePushNotificationManager.DefaultNotificationChannelId = "FirebasePushNotificationChannel";
                FirebasePushNotificationManager.DefaultNotificationChannelName = "General";
            }
            FirebasePushNotificationManager.Initialize(this, false, true, true);

            var notificationService = ServiceLocator.GetService<NotificationService>();
            notificationService.Initialize();
            notificationService.RegisterNotificationOpenedListener<NewsNotification>((notification) =>
            {
                var n = notification as NewsNotification;
                HandlePushActivation(n.NewsID);
            });
            RegisterReceiver(new ConnectivityChangeReceiver(), new IntentFilter(ConnectivityManager.ConnectivityAction));
        }

        private async void HandlePushActivation(int id)
        {
            // Loads the news list, passing true, and looks for the item whose NewsObject.UID
            // matches the tapped notification's id. The activity opens only if that item is found.
            var n = (await ServiceLocator.GetService<NewsService>().LoadOrUpdateNews(true)).Where(x => x.NewsObject.UID == id).FirstOrDefault();
            if (n != null)
            {
                var intent = NewsActivity.GetLaunchIntent(this, id);
                // NewTask is needed because the activity is started from the Application context,
                // not from an Activity.
                intent.AddFlags(ActivityFlags.NewTask);
                StartActivity(intent);
            }
        }

        private class ConnectivityChangeReceiver : BroadcastReceiver
        {
            public override void OnReceive(Context context, Intent intent)
            {
                // Unknown articles are loaded only once a connectivity broadcast finds the device
                // connected.
                if (NetworkHelper.Connected())
                {
                    ServiceLocator.GetService<ScanningService>().LoadUnknownArticles();
                }
            }
        }
    }
}
