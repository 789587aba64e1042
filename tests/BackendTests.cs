using System.IO;
using System.Net;
using System.Threading.Tasks;
using Xunit;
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
			ServiceLocator.GetService<DataService>().DataRefreshed += n => unread.TrySetResult(n);

			Assert.Equal(5, await unread.Task.WaitAsync(System.TimeSpan.FromSeconds(20)));
			foreach (var file in new[] { "locations.json", "suppliers.json", "promo.json", "news.json", "Imprint" })
				Assert.True(File.Exists(Path.Combine(TestApp.Home, file)), file);
			Assert.Equal(9, (await ServiceLocator.GetService<DataService>().GetLocations()).Count);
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

			TestApp.RestartBackend();
			Assert.Equal(HttpStatusCode.Forbidden, await api.HeadRequest(before));
			var after = (await data.GetVideos())[0].GetImageUrl("preview");

			Assert.NotEqual(before, after);
			Assert.Equal(HttpStatusCode.OK, await api.HeadRequest(after));
		}
	}
}
