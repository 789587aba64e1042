/*
 * Checks the video screen: titles come newest first, and a brand picked in the filter narrows
 * them. A tap while Device.Connected is false shows the no-internet dialog and starts no intent.
 * Picking the first filter entry brings all six videos back. Titles reads the titles from the
 * rendered screen in order.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Android;
using Xunit;

namespace ZalneNex.Tests
{
	public class VideoTests
	{
		[Fact]
		public void TheVideoScreenListsTheVideosNewestFirstAndABrandFromTheFilterNarrowsIt()
		{
			TestApp.Start();
			Device.Tap("main_videos");
			Assert.Equal(new[] { "Duschrinne abdichten", "Umwälzpumpe tauschen", "Vorwandelement setzen", "Gas-Brennwertkessel warten", "Thermostat-Armatur einstellen", "Wandhängendes WC montieren" }, Titles());
			Device.Tap("filterButtonView");
			Device.Tap("filter_textview_title", 2);
			Device.Tap("filter_close_button");
			Assert.Equal(new[] { "Gas-Brennwertkessel warten" }, Titles());
		}

		[Fact]
		public void AVideoTappedOfflineShowsTheNoInternetDialogAndAlleLieferantenBringsAllBack()
		{
			TestApp.Start();
			Device.Tap("main_videos");
			Device.Tap("filterButtonView");
			Device.Tap("filter_textview_title", 2);
			Device.Tap("filter_close_button");
			Device.Connected = false;
			Device.Tap("viewVideoItemTitle");
			var screen = TestApp.Screen();
			Assert.Contains("[dialog] Keine Internetverbindung", screen);
			Assert.DoesNotContain("[intent]", screen);
			Device.PressDialogButton("positive");
			Device.Connected = true;
			Device.Tap("viewVideoItemTitle");
			// Once connected, the same tap starts a VIEW intent for video 303, the fourth newest
			// of UIDs 306 to 301 and the only title left by the filter.
			Assert.Matches(@"\[intent\] VIEW \S+/media/303/medium\.mp4\S* type=video/\*", TestApp.Screen());

			Device.Tap("filterButtonView");
			Device.Tap("filter_textview_title", 0);
			Device.Tap("filter_close_button");
			Assert.Equal(6, Titles().Length);
		}

		private static string[] Titles() => Regex.Matches(TestApp.Screen(), "viewVideoItemTitle: (.*)").Select(m => m.Groups[1].Value).ToArray();
	}
}
