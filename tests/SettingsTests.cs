using Android;
using Xunit;
using ZalneNex.Shared.Services;

namespace ZalneNex.Tests
{
	public class SettingsTests
	{
		[Fact]
		public void SigningInWithAWrongThenTheRightPasswordTurnsTheMenuToLogout()
		{
			TestApp.Start();
			Device.Tap("main_settings");
			Assert.Contains("login_text: Jetzt anmelden", TestApp.Screen());
			Device.Tap("login");
			Device.Type("username", "demo");
			Device.Type("password", "falsch");
			Device.Tap("login");
			Assert.Contains("Ihre Zugangsdaten sind nicht korrekt", TestApp.Screen());
			Device.PressDialogButton("positive");
			Device.Type("password", "demo123");
			Device.Tap("login");
			Assert.Contains("login_text: Jetzt abmelden", TestApp.Screen());
			Assert.Equal("100234", ServiceLocator.GetService<SettingsService>().UserNumber);
		}
	}
}
