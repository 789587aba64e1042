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

		private static string[] Titles() => Regex.Matches(TestApp.Screen(), "viewVideoItemTitle: (.*)").Select(m => m.Groups[1].Value).ToArray();
	}
}
