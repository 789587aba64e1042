/*
 * Exercises the shared services obtained from ServiceLocator: caching, sign-in, video links, token
 * renewal and branch reachability. Each test starts the services or the app first and attaches its
 * event handlers before the action that raises them. Checks read the cache files under
 * TestApp.Home, the stored settings and the values the services return.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Android;
using Xunit;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;

namespace ZalneNex.Tests
{
	public class BackendTests
	{
		[Fact]
		public async Task StartUpDownloadFillsTheCachesAndReportsTheUnreadNews()
		{
			var unread = new TaskCompletionSource<int>();
			TestApp.Services();
			// TrySetResult keeps only the first report, so a later refresh can't fault the source;
			// the wait is capped at 20 seconds.
			ServiceLocator.GetService<DataService>().DataRefreshed += n => unread.TrySetResult(n);

			Assert.Equal(5, await unread.Task.WaitAsync(System.TimeSpan.FromSeconds(20)));
			foreach (var file in new[] { "locations.json", "suppliers.json", "promo.json", "news.json", "Imprint" })
				Assert.True(File.Exists(Path.Combine(TestApp.Home, file)), file);
			Assert.Equal(9, (await ServiceLocator.GetService<DataService>().GetLocations()).Count);

			// A branch changed since the cache's date replaces its cached version.
			File.WriteAllText(Path.Combine(TestApp.Home, "locations.json"), "{\"result\":{\"Date\":\"2026-12-01T00:00:00\",\"data\":[{\"uid\":109,\"title\":\"Alt\"}]}}");
			// The returned list holds exactly the one changed branch, now with the backend's title
			// in place of the cached one.
			var updated = await ServiceLocator.GetService<LocationService>().LoadOrUpdateLocations();
			Assert.Equal("ZalneNex Köln-Porz", Assert.Single(updated).Title);
		}

		[Fact]
		public async Task SignInIsRefusedWithAWrongPasswordAndGrantedWithTheRightOne()
		{
			TestApp.Services();
			var auth = ServiceLocator.GetService<AuthService>();
			var changes = 0;
			auth.OnLoginStatusChanged += _ => changes++;

			await auth.Login("demo", "falsch");
			Assert.False(auth.IsLoggedIn);
			await auth.Login("demo", "demo123");

			Assert.True(auth.IsLoggedIn);
			// The refused login raises no status change; only the successful one counts.
			Assert.Equal(1, changes);
			Assert.Equal("https://shop.zalnenex.de/", ServiceLocator.GetService<SettingsService>().ShopUrl);
			Assert.Equal("Jana Krüger", (await auth.GetCurrentUserInfo()).Clerk.Name);
		}

		[Fact]
		public async Task AnExpiredVideoLinkMakesGetVideosFetchTheListAgain()
		{
			TestApp.Services();
			var data = ServiceLocator.GetService<DataService>();
			var api = ServiceLocator.GetService<ApiService>();
			var before = (await data.GetVideos(true))[0].GetImageUrl("preview");

			// After the restart the first preview link answers 403, and GetVideos then returns a
			// different link that answers 200.
			TestApp.RestartBackend();
			Assert.Equal(HttpStatusCode.Forbidden, await api.HeadRequest(before));
			var after = (await data.GetVideos())[0].GetImageUrl("preview");

			Assert.NotEqual(before, after);
			Assert.Equal(HttpStatusCode.OK, await api.HeadRequest(after));
		}

		[Fact]
		public async Task AnExpiredAccessTokenIsRenewedARefusedRenewalLeavesTheBasketUnsignedAndSignOutClearsTheLogin()
		{
			TestApp.Services();
			var auth = ServiceLocator.GetService<AuthService>();
			var settings = ServiceLocator.GetService<SettingsService>();
			var scan = ServiceLocator.GetService<ScanningService>();
			var changes = new List<bool>();
			auth.OnLoginStatusChanged += changes.Add;
			await auth.Login("demo", "demo123");
			// Expire gives the stored access token a past expiry and, when passed a refresh token,
			// swaps it in; null keeps the current one.
			void Expire(string refresh)
			{
				var t = settings.Tokens;
				(t.AccessToken, t.AccessTokenValid, t.RefreshToken) = ("abgelaufen", DateTime.Now.AddMinutes(-1), refresh ?? t.RefreshToken);
				settings.Tokens = t;
			}
			var used = settings.Tokens.RefreshToken;
			Expire(null);
			var list = scan.CreateNewList("Bad Müller");
			// Only 402100224 with amount 2 ends up in the signed URL; ABC-1 and the zero amount
			// are left out.
			foreach (var (id, amount) in new[] { ("402100224", 2), ("ABC-1", 1), ("415125300", 0) })
				list.Articles.Add(new ScannedArticle { ID = id, Amount = amount });

			var signed = "https://shop.zalnenex.de/basket?device=smartphone&customer=100234&items=402100224:2";
			// Both concurrent calls must come through the renewal with the same signed URL.
			Assert.Equal(new[] { signed, signed }, await Task.WhenAll(scan.GetShopUrl(list.ID), scan.GetShopUrl(list.ID)));
			Assert.NotEqual(used, settings.Tokens.RefreshToken);
			Expire(used);
			// Restoring the spent refresh token makes renewal fail, and GetShopUrl then returns
			// the string false.
			Assert.Equal("false", await scan.GetShopUrl(list.ID));

			auth.Logout();
			Assert.Equal(new[] { true, false }, changes);
			Assert.Null(settings.Tokens);
			Assert.Null(await auth.GetCurrentUserInfo());
		}

		[Fact]
		public void ABranchIsReachableOnlyIfTheArrivalFallsWithinTodaysOpeningTimes()
		{
			TestApp.Start();
			Device.Tap("main_locations");
			Device.GrantPermissions();
			Device.SetPosition(50.94, 6.96);
			var branch = new RFLocation { Latitude = 50.9689, Longitude = 6.8966 };
			// Seconds since midnight; each opening time below runs from second 0 to end, measured
			// against this value.
			var now = (int)DateTime.Now.TimeOfDay.TotalSeconds;
			int Reach(string day, int end) => Task.Run(() =>
			{
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				var times = new Dictionary<string, OpeningTime> { [day] = new OpeningTime { Start = 0, End = end } };
				return ServiceLocator.GetService<LocationService>().CanReachLocation(branch, new LocationType { OpeningTimes = times });
			}).Result;
			var today = DateTime.Now.DayOfWeek.ToString().ToLower();

			// Closing an hour ahead gives a positive result; closing in two minutes, a minute ago,
			// or opening only tomorrow gives -1.
			Assert.Equal(395, Reach(today, now + 3600));
			Assert.Equal(-1, Reach(today, now + 120));
			Assert.Equal(-1, Reach(today, now - 60));
			Assert.Equal(-1, Reach(DateTime.Now.AddDays(1).DayOfWeek.ToString().ToLower(), now + 3600));
		}
	}
}
