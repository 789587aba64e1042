/*
 * Checks the news feed through the simulated device: the unread count on the main menu, opening an
 * item, and push notifications that name a news id. It also checks that the feed opens empty when
 * offline.
 */
using System.Collections.Generic;
using System.IO;
using Android;
using Xunit;
using ZalneNex.Droid.Source.UI.Main;
using ZalneNex.Droid.Source.UI.News;

namespace ZalneNex.Tests
{
	public class NewsTests
	{
		[Fact]
		public void TappingAFeedItemShowsItsDetailAndLowersTheUnreadCount()
		{
			TestApp.Start();
			Assert.Contains("main_news: News (5)", TestApp.Screen());
			Device.Tap("main_news");
			Device.Tap("newsItem");
			Assert.Contains("newsDetailTitle: Terminanfrage mit Anhängen", TestApp.Screen());
			Device.Back();
			Device.Back();
			// Opening one item lowers the unread count from 5 to 4.
			Assert.Contains("main_news: News (4)", TestApp.Screen());
		}

		[Fact]
		public void AnOpenedPushNotificationForAKnownIdStartsNewsActivityShowingThatItem()
		{
			TestApp.Start();
			Device.RaisePushOpened(new Dictionary<string, object> { ["type"] = "news", ["newsId"] = "403" });
			Assert.IsType<NewsActivity>(Device.Top);
			Assert.Contains("newsDetailTitle: Wärmepumpen-Schulung 2027", TestApp.Screen());
		}

		[Fact]
		public void AnUnknownPushIdOpensNothingAndReadMarksOutliveARestart()
		{
			TestApp.Start();
			Device.RaisePushOpened(new Dictionary<string, object> { ["type"] = "news", ["newsId"] = "999" });
			// An id with no matching item leaves the main activity on top.
			Assert.IsType<MainActivity>(Device.Top);
			Device.Tap("main_news");
			Device.Tap("newsItem", 2);
			Device.Back();
			Device.Back();
			Assert.Contains("main_news: News (4)", TestApp.Screen());
			// The count is still 4 after the restart, so read marks are stored.
			TestApp.Start(restart: true);
			Assert.Contains("main_news: News (4)", TestApp.Screen());
		}

		[Fact]
		public void OfflineWithNoNewsCachedTheFeedOpensEmptyInsteadOfLoadingWithoutEnd()
		{
			TestApp.Start(backend: false);
			File.WriteAllText(Path.Combine(TestApp.Home, "news.json"), "{\"result\": {\"meta\": {\"total\": 0}, \"data\": []}}");
			// The restart loads the empty cache; the feed must then show neither loading text nor
			// items.
			TestApp.Start(backend: false, restart: true);
			Device.Tap("main_news");
			var screen = TestApp.Screen();
			Assert.DoesNotContain("Wird geladen", screen);
			Assert.DoesNotContain("newsItem", screen);
		}
	}
}
