/*
 * Checks that data falls back when offline and that form validation blocks sending. The first test
 * runs only the services with no backend; the second drives the appointment and login screens.
 */
using System.IO;
using System.Threading.Tasks;
using Android;
using Xunit;
using ZalneNex.Shared.Services;

namespace ZalneNex.Tests
{
	public class BuildTests
	{
		[Fact]
		public async Task DataServiceFallsBackFromTheDeviceCacheToTheBundledData()
		{
			TestApp.Services(backend: false);
			File.WriteAllText(Path.Combine(TestApp.Home, "suppliers.json"), "{\"result\":{\"data\":[{\"uid\":1,\"title\":\"Nur im Cache\"}]}}");
			var data = ServiceLocator.GetService<DataService>();
			await data.RefreshData(true);

			// With no backend, the locations come from the bundled data, 8 of them, while the
			// suppliers come from the device cache written above.
			Assert.Equal(8, (await data.GetLocations()).Count);
			Assert.Equal("Nur im Cache", Assert.Single(await data.GetSuppliers()).Title);
		}

		[Fact]
		public void TheFormValidatorsMarkTheFieldsAndBlockTheSend()
		{
			TestApp.Start();
			Device.Tap("main_appointment");
			Device.Type("endCustomerEmailText", "erika@");
			var sent = TestApp.BackendOutput.Count;
			Device.Tap("sendBtn");
			var screen = TestApp.Screen();
			Assert.Contains("!Erforderliches Feld\n  endCustomerFirstNameText", screen);
			Assert.Contains("!Falsches Format\n  endCustomerEmailText", screen);
			// Validation errors appear only inline: no dialog opens and nothing reaches the
			// backend.
			Assert.Null(Device.Dialog);
			Assert.Equal(sent, TestApp.BackendOutput.Count);

			ServiceLocator.GetService<SettingsService>().UserNumber = "100234";
			Device.Back();
			Device.Tap("main_settings");
			Device.Tap("login");
			Device.Type("username", "demo");
			Device.Type("password", "demo123");
			// A number containing a letter fails the format check, so the login does not go
			// through.
			Device.Type("number", "12a");
			Device.Tap("login");
			Assert.Contains("!Falsches Format\n  number: [12a]", TestApp.Screen());
			Assert.False(ServiceLocator.GetService<AuthService>().IsLoggedIn);
		}
	}
}
