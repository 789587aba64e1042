/*
 * Drives the settings screen: sign-in with a wrong and then the right password, the contact entry,
 * the push and tracking switches, and keeping a sign-in across restarts. Results are read from the
 * screen text, from services in ServiceLocator, from the settings file and from the device's push
 * topics and analytics hits.
 */
using System.IO;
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
			// The customer number comes from the sign-in, and the password never appears in the
			// settings file.
			Assert.Equal("100234", ServiceLocator.GetService<SettingsService>().UserNumber);
			Assert.DoesNotContain("demo123", File.ReadAllText(Path.Combine(TestApp.Home, ".zalnenex-settings.json")));
		}

		[Fact]
		public void ContactNeedsASignInThePushAndTrackingSwitchesActAndOfflineSignInIsRefused()
		{
			TestApp.Start();
			Device.Tap("main_settings");
			Device.Tap("contact");
			Assert.Matches("contact: Ansprechpartner\n(.*\n)*\\[toast\\] Bitte melden Sie sich an, um diese Funktion nutzen zu können.", TestApp.Screen());
			Device.Tap("push_switch");
			// The switch toggles the news.droid topic: off after the first tap, on again after the
			// second.
			Assert.DoesNotContain("news.droid", Device.PushTopics);
			Device.Tap("push_switch");
			Assert.Contains("news.droid", Device.PushTopics);

			Device.Tap("login");
			Assert.Contains("screenview EINSTELLUNGEN_ANMELDUNG", Device.AnalyticsHits);
			Device.Back();
			Device.Tap("privacy");
			Device.Tap("trackingSwitch");
			Device.Back();
			// Tracking is off from here on, so the later screens must add no analytics hits.
			var hits = Device.AnalyticsHits.Count;
			Device.Tap("login");
			Device.Type("username", "demo");
			Device.Type("password", "demo123");
			Device.Connected = false;
			Device.Tap("login");
			// Offline, the sign-in shows the no-connection dialog and leaves the user logged out.
			Assert.Contains("[dialog] Keine Internetverbindung", TestApp.Screen());
			Assert.False(ServiceLocator.GetService<AuthService>().IsLoggedIn);
			Device.PressDialogButton("positive");
			Device.Connected = true;
			Device.Tap("login");
			Assert.Contains("login_text: Jetzt abmelden", TestApp.Screen());
			Assert.Equal(hits, Device.AnalyticsHits.Count);
		}

		[Fact]
		public void ASignInOutlivesARestartOfTheAppAndTheBackend()
		{
			TestApp.Start();
			Device.Tap("main_settings");
			Device.Tap("login");
			Device.Type("username", "demo");
			Device.Type("password", "demo123");
			Device.Tap("login");

			TestApp.RestartBackend();
			TestApp.Start(restart: true);
			Device.Tap("main_settings");
			Device.Tap("contact");
			// The clerk's name still shows after both restarts, so the sign-in was kept.
			Assert.Contains("clerk_name: Jana Krüger", TestApp.Screen());
		}
	}
}
