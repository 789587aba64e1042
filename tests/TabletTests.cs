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
			Assert.Matches(@"fragment_container_left\n(  .*\n)+fragment_container_right\n  tv_title: Aquatherm\n  row_1\n    tv_header: TECHNISCHE HOTLINE\n", TestApp.Screen());
			Device.Tap("title_view", 4);
			var screen = TestApp.Screen();
			Assert.Contains("  selected_indicator\n  title_view: Keramo Bad\n", screen);
			Assert.Contains("fragment_container_right\n  tv_title: Keramo Bad\n  row_1\n    tv_header: PRODUKTBERATUNG\n", screen);
			Assert.DoesNotContain("tv_title: Aquatherm", screen);
		}
	}
}
