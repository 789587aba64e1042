/*
 * Checks how the app starts and moves between screens by driving Device and reading the rendered
 * screen text from TestApp.Screen. The tests cover the main screen with its push topic subscribed,
 * a menu entry opening its URL in the web view with a tracked screen view, and a signed-out basket
 * leading to settings. Each test calls TestApp.Start first, which gives it a fresh personal folder
 * and service locator.
 */
using Android;
using Xunit;
using ZalneNex.Droid.Source.UI.Main;
using ZalneNex.Droid.Source.UI.Settings;
using ZalneNex.Droid.Source.UI.WebView;
using ZalneNex.Shared.Common;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;

namespace ZalneNex.Tests
{
	public class StartTests
	{
		[Fact]
		public void TheAppStartsToTheMainScreenWithPushSubscribed()
		{
			TestApp.Start();
			Assert.IsType<MainActivity>(Device.Top);
			Assert.Contains("main_settings: Einstellungen", TestApp.Screen());
			Assert.Contains("news.droid", Device.PushTopics);
		}

		[Fact]
		public void AMenuEntryOpensItsUrlInTheWebViewAndIsTracked()
		{
			TestApp.Start();
			Device.Tap("menu_price_list");
			Assert.IsType<WebViewActivity>(Device.Top);
			Assert.Contains("webView: " + Constants.PriceListUrl, TestApp.Screen());
			Assert.Contains("screenview LINK_PREISLISTENAPP", Device.AnalyticsHits);
			Device.Back();
			Assert.IsType<MainActivity>(Device.Top);
		}

		[Fact]
		public void TheShopBasketOfACommissionWhileSignedOutShowsTheSignInHint()
		{
			TestApp.Start();
			// The commission and the activity start are created inside Device.Run, and
			// RunUntilIdle then lets the queued work finish before the screen is rendered.
			Device.Run(() =>
			{
				var list = ServiceLocator.GetService<ScanningService>().CreateNewList("Bad Müller");
				list.Articles.Add(new ScannedArticle { ID = "402100224", Amount = 2 });
				Device.Top.StartActivity(WebViewActivity.GetLaunchIntent(Device.Top, null, "Warenkorb", list.ID));
			});
			Device.RunUntilIdle();
			Assert.Contains("[dialog] Hinweis Bitte melden Sie sich an", TestApp.Screen());
			Device.PressDialogButton("positive");
			Assert.IsType<SettingsActivity>(Device.Top);
			Assert.Contains("login: Anmelden", TestApp.Screen());
		}
	}
}
