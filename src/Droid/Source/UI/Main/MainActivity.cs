/*
 * OnCreate puts the layout into the base content frame and starts push notifications when they are
 * enabled. It then hands the launch intent to the push plugin and binds each entry either to the
 * activity it opens or to a MenuAction link. While the activity is started, it listens to
 * DataService.DataRefreshed and shows the unread news count on the News entry. OnStart subscribes
 * and shows the current count at once, and OnStop unsubscribes. Link URLs come from
 * SettingsService, or from Constants for fixed ones, and open in WebViewActivity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Plugin.FirebasePushNotification;
using ZalneNex.Droid.Source.UI.Appointment;
using ZalneNex.Droid.Source.UI.Base.Activities;
using ZalneNex.Droid.Source.UI.Locations.Detail;
using ZalneNex.Droid.Source.UI.News;
using ZalneNex.Droid.Source.UI.Settings;
using ZalneNex.Droid.Source.UI.Suppliers;
using ZalneNex.Droid.Source.UI.Videos;
using ZalneNex.Droid.Source.UI.WebView;
using ZalneNex.Shared.Common;
using ZalneNex.Shared.Services;

namespace ZalneNex.Droid.Source.UI.Main
{
    /// <summary>
    /// Main screen: one entry per screen of the app and one per MenuAction link. Behind keeps the
    /// orientation the splash chose.
    /// </summary>
    [Activity(Label = "ZalneNex", ScreenOrientation = ScreenOrientation.Behind)]
    public class MainActivity : BaseActivity
    {
        private TextView _news;
        private DataService _data;
        private SettingsService _settings;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LayoutInflater.Inflate(Resource.Layout.activity_main, FindViewById<ViewGroup>(Resource.Id.content_frame));
            // Both services are fetched once here and kept for OnStart, OnStop and the link
            // handlers.
            _data = ServiceLocator.GetService<DataService>();
            _settings = ServiceLocator.GetService<SettingsService>();

            // The subscriptions start before the launch extras are handed on, so a tapped
            // notification reaches the news-opened listener.
            if (_settings.PushEnabled)
            {
                ServiceLocator.GetService<NotificationService>().StartService();
            }
            FirebasePushNotificationManager.ProcessIntent(this, Intent);

            _news = FindViewById<TextView>(Resource.Id.main_news);
            _news.Click += (s, e) => StartActivity(NewsActivity.GetLaunchIntent(this));
            FindViewById(Resource.Id.main_locations).Click += (s, e) => StartActivity(LocationDetailActivity.GetLaunchIntent(this));
            FindViewById(Resource.Id.main_suppliers).Click += (s, e) => StartActivity(SupplierActivity.GetLaunchIntent(this));
            FindViewById(Resource.Id.main_videos).Click += (s, e) => StartActivity(VideoListActivity.GetLaunchIntent(this));
            FindViewById(Resource.Id.main_appointment).Click += (s, e) => StartActivity(AppointmentActivity.GetLaunchIntent(this));
            FindViewById(Resource.Id.main_settings).Click += (s, e) => StartActivity(SettingsActivity.GetLaunchIntent(this, false));

            // All link entries share one handler; each tuple pairs a view id with the MenuAction
            // that OpenLink switches on.
            foreach (var (id, action) in new[] {
                (Resource.Id.menu_shop, MenuAction.Shop), (Resource.Id.menu_finder, MenuAction.Finder),
                (Resource.Id.menu_price_list, MenuAction.PriceList), (Resource.Id.menu_online_deals, MenuAction.OnlineDeals),
                (Resource.Id.menu_heating, MenuAction.Heating), (Resource.Id.menu_pro_finder, MenuAction.ProFinder),
                (Resource.Id.menu_forum, MenuAction.Forum), (Resource.Id.menu_reality_mobile, MenuAction.RealityMobile) })
            {
                var entry = FindViewById<TextView>(id);
                // The entry's text is read when it is tapped and becomes the title of the web
                // page.
                entry.Click += (s, e) => OpenLink(action, entry.Text);
            }
        }

        protected override void OnStart()
        {
            // The handler is added on every start and removed on every stop, so subscriptions do
            // not pile up across restarts; the current count is shown at once instead of waiting
            // for the next refresh.
            _data.DataRefreshed += Data_DataRefreshed;
            base.OnStart();
            Data_DataRefreshed(ServiceLocator.GetService<NewsService>().GetUnreadNewsCount());
        }

        protected override void OnStop()
        {
            _data.DataRefreshed -= Data_DataRefreshed;
            base.OnStop();
        }

        /// <summary>
        /// DataRefreshed may come from a worker thread, so the count is shown on the UI thread.
        /// </summary>
        private void Data_DataRefreshed(int unreadNewsCount)
        {
            // Example: 3 unread gives "News (3)", and 0 gives plain "News".
            RunOnUiThread(() => _news.Text = unreadNewsCount > 0 ? $"News ({unreadNewsCount})" : "News");
        }

        /// <summary>
        /// Web links open in WebViewActivity under the entry's title; Reality Mobile is another
        /// app's scheme. ProFinder has no link until a signed-in user's links are stored.
        /// </summary>
        private void OpenLink(MenuAction action, string title)
        {
            // Reality Mobile is opened by the system through ACTION_VIEW instead of
            // WebViewActivity, and no screen is tracked for it.
            if (action == MenuAction.RealityMobile)
            {
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(_settings.RealityMobileUrl)));
                return;
            }

            (string Url, TrackingScreen? Screen) link = action switch
            {
                MenuAction.Shop => (_settings.ShopUrl, TrackingScreen.LINK_ONLINESHOP),
                MenuAction.Finder => (_settings.FilterFinderUrl, TrackingScreen.LINK_FILTERFINDER),
                MenuAction.OnlineDeals => (_settings.DealsUrl, TrackingScreen.LINK_ONLINEDEALS),
                MenuAction.PriceList => (Constants.PriceListUrl, TrackingScreen.LINK_PREISLISTENAPP),
                MenuAction.Heating => (Constants.HeatingUrl, TrackingScreen.LINK_HEIZUNGSFINDER),
                MenuAction.Forum => (Constants.ForumUrl, TrackingScreen.LINK_FORUM_HANDWERK),
                _ => (_settings.ProFinderUrl, null)
            };
            // This check runs before tracking, so a tap on an entry without a URL neither opens a
            // page nor records a screen.
            if (string.IsNullOrEmpty(link.Url))
            {
                return;
            }
            // The default branch, which ProFinder reaches, carries no tracking screen.
            if (link.Screen.HasValue)
            {
                TrackScreen(link.Screen.Value);
            }
            StartActivity(WebViewActivity.GetLaunchIntent(this, link.Url, title));
        }
    }
}
