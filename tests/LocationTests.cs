using Android;
using Xunit;

namespace ZalneNex.Tests
{
	public class LocationTests
	{
		[Fact]
		public void NearbyBranchesAndAOneResultAddressSearch()
		{
			TestApp.Start();
			Device.Tap("main_locations");
			Device.GrantPermissions();
			Device.SetPosition(50.94, 6.96);
			var screen = TestApp.Screen();
			Assert.Matches("IN IHRER UMGEBUNG\\s+titleView: Köln\\s+subtitleView: [^\\n]*\\s+distanceView: 5 km", screen);
			Assert.Contains("ALLE STANDORTE", screen);
			Assert.Contains("titleView: München", screen);

			Device.Type("txtSearch", "Zeil");
			Device.Tap("empty_results_start_search");
			screen = TestApp.Screen();
			Assert.Contains("STANDORTE IN DER UMGEBUNG VON ZEIL 100", screen);
			Assert.Contains("titleView: Frankfurt am Main", screen);
			Assert.DoesNotContain("titleView: Köln", screen);
			Assert.DoesNotContain("ALLE STANDORTE", screen);
		}
	}
}
