/*
 * Runs the supplier and location screens with tablet: true, where the list fills a left container
 * and the selected entry's details fill a right one. The tests check that a tap replaces the
 * details and moves the highlight. They also check that SupplierTests.HolidaySuppliers gives the
 * same five day rows on a tablet. Finally, Back must restore the earlier details with their
 * highlight and leave one highlighted row, not two.
 */
using System.IO;
using System.Text.RegularExpressions;
using Android;
using Xunit;

namespace ZalneNex.Tests
{
	public class TabletTests
	{
		[Fact]
		public void TabletSupplierScreenShowsListAndDetailsSideBySideAndATapReplacesTheDetails()
		{
			TestApp.Start(tablet: true);
			Device.Tap("main_suppliers");
			// Before any tap, the right side already shows the first supplier, Aquatherm.
			Assert.Matches(@"fragment_container_left\n(  .*\n)+fragment_container_right\n  tv_title: Aquatherm\n  row_1\n    tv_header: TECHNISCHE HOTLINE\n", TestApp.Screen());
			Device.Tap("title_view", 4);
			var screen = TestApp.Screen();
			Assert.Contains("  selected_indicator\n  title_view: Keramo Bad\n", screen);
			Assert.Contains("fragment_container_right\n  tv_title: Keramo Bad\n  row_1\n    tv_header: PRODUKTBERATUNG\n", screen);
			Assert.DoesNotContain("tv_title: Aquatherm", screen);
		}

		[Fact]
		public void OnATabletAServiceTimeKeyBeyondTheWeekdaysIsSkipped()
		{
			TestApp.Start(backend: false, tablet: true);
			File.WriteAllText(Path.Combine(TestApp.Home, "suppliers.json"), SupplierTests.HolidaySuppliers);
			Device.Tap("main_suppliers");
			Device.Tap("title_view", 1);
			Assert.Matches("fragment_container_right\n  tv_title: Beta Wärme\n  tv_header: NOTDIENST\n  tv_phone: 0221 2\n(  tv_day\\d: \\w\\w:\t07:00 Uhr - 17:00 Uhr\n){5}(\\[.*\n)*$", TestApp.Screen());
		}

		[Fact]
		public void OnATabletBackBringsThePreviousDetailsBackWithTheirHighlight()
		{
			TestApp.Start(tablet: true);
			Device.Tap("main_locations");
			// The permission request is answered with false; the branch list and the details of
			// Bonn must still appear.
			Device.GrantPermissions(false);
			Assert.Matches("divider\n  titleView: Bonn\n(.*\n)*container_right\n  txtHeader: ZALNENEX BONN-BEUEL\n", TestApp.Screen());
			Device.Tap("titleView", 8);
			Device.Tap("titleView", 3);
			Device.Back();
			var screen = TestApp.Screen();
			// After two taps and one Back, there is one divider, and it sits on München, the first
			// tapped entry, with its details on the right.
			Assert.Single(Regex.Matches(screen, "divider"));
			Assert.Matches("divider\n  titleView: München\n  subtitleView: .*\ncontainer_right\n  txtHeader: ZALNENEX WOHN-CENTER MÜNCHEN\n", screen);
			Device.Back();
			Device.Back();

			Device.Tap("main_suppliers");
			Device.Tap("title_view", 4);
			Device.Tap("title_view", 6);
			Device.Back();
			screen = TestApp.Screen();
			Assert.Contains("  selected_indicator\n  title_view: Keramo Bad\n", screen);
			Assert.Contains("tv_title: Keramo Bad\n", screen);
			Assert.Single(Regex.Matches(screen, "selected_indicator"));
		}
	}
}
