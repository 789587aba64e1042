/*
 * Drives the branch list through the simulated device: position, permissions, typed filters, the
 * address search, the category filter and the branch detail. Rows reduces the screen text to its
 * header, town and distance lines in order, so whole list states can be compared. Two tests write
 * locations.json with the backend off and then restart, so the app starts from that cache.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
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
			// At this position Köln is nearest at 5 km and is listed above the full list.
			Assert.Matches("IN IHRER UMGEBUNG\\s+titleView: Köln\\s+subtitleView: [^\\n]*\\s+distanceView: 5 km", screen);
			Assert.Contains("ALLE STANDORTE", screen);
			Assert.Contains("titleView: München", screen);

			Device.Type("txtSearch", "Zeil");
			// An address search with a single hit goes straight to the branches around it and
			// drops the nearby and full sections.
			Device.Tap("empty_results_start_search");
			screen = TestApp.Screen();
			Assert.Contains("STANDORTE IN DER UMGEBUNG VON ZEIL 100", screen);
			Assert.Contains("titleView: Frankfurt am Main", screen);
			Assert.DoesNotContain("titleView: Köln", screen);
			Assert.DoesNotContain("ALLE STANDORTE", screen);

			// A later position change leaves the address results in place.
			Device.SetPosition(50.95, 6.97);
			Assert.Matches("STANDORTE IN DER UMGEBUNG VON ZEIL 100\\s+titleView: Frankfurt am Main", TestApp.Screen());
		}

		[Fact]
		public void AnOpeningTimeKeyBeyondTheWeekdaysIsSkippedInTheBranchDetail()
		{
			TestApp.Start(backend: false);
			File.WriteAllText(Path.Combine(TestApp.Home, "locations.json"), "{\"result\":{\"data\":[{\"uid\":901,\"title\":\"ZalneNex Test\",\"zip\":\"50829\",\"city\":\"Köln\",\"types\":[{\"uid\":9010,"
				+ "\"title\":\"SE-Center\",\"type\":3,\"opening_times\":{\"monday\":{\"start\":27000,\"end\":59400},\"holiday\":{\"start\":36000,\"end\":43200}}}]}]}}");
			// The restart makes the app load the cache written above.
			TestApp.Start(backend: false, restart: true);
			Device.Tap("main_locations");
			Device.GrantPermissions(false);
			Device.Tap("titleView");
			// Monday's 27000 and 59400 seconds print as 07:30 and 16:30; the extra holiday key
			// doesn't stop the detail from showing.
			Assert.Contains("monday: 07:30 Uhr - 16:30 Uhr", TestApp.Screen());
		}

		/// <summary>The section headers, towns and distances the list shows, in order.</summary>
		private static string Rows() => string.Join(", ", Regex.Matches(TestApp.Screen(), "(?m)^(?:txtHeader|titleView|distanceView): (.*)").Select(m => m.Groups[1].Value));

		[Fact]
		public void TypingFiltersByTitleOrZipAndTheAddressSearchFindsNoneOrSeveralOrIsOffline()
		{
			TestApp.Start();
			Device.Tap("main_locations");
			Device.GrantPermissions(false);
			// Typed text filters the full list by zip or title regardless of case: 40 keeps
			// Düsseldorf and PORZ keeps Köln.
			Device.Type("txtSearch", "40");
			Assert.Equal("ALLE STANDORTE, Düsseldorf", Rows());
			Device.Type("txtSearch", "PORZ");
			Assert.Equal("ALLE STANDORTE, Köln", Rows());

			Device.Type("txtSearch", "xyzzy");
			Device.Tap("empty_results_start_search");
			Assert.Contains("[dialog] Fehler Keine Suchergebnisse gefunden!", TestApp.Screen());
			Device.PressDialogButton("positive");
			Device.Type("txtSearch", "00");
			Device.Tap("empty_results_start_search");
			// With two hits, the addresses are offered as choices; picking the first lists
			// branches by their distance from it.
			Assert.Contains("addressText: Aachener Straße 1000, 50858 Köln\naddressText: Zeil 100, 60313 Frankfurt am Main\n", TestApp.Screen());
			Device.Tap("addressText");
			Assert.Equal("STANDORTE IN DER UMGEBUNG VON AACHENER STRAßE 1000, Köln, 5 km, Köln, 14 km, Bonn, 30 km, Düsseldorf, 32 km", Rows());

			Device.Connected = false;
			Device.Type("txtSearch", "Zeil");
			Device.Tap("empty_results_start_search");
			Assert.Contains("[dialog] Keine Internetverbindung", TestApp.Screen());
		}

		[Fact]
		public void TheCategoryFilterNarrowsBothSectionsAndTheDetailRaisesItsActions()
		{
			TestApp.Start();
			Device.Tap("main_locations");
			Device.GrantPermissions();
			Device.SetPosition(50.94, 6.96);
			Device.Tap("filterbtn");
			Device.Tap("title_view", 2);
			Device.Back();
			Assert.Contains("filterbtn\n  subtitleView: SE-Center\n", TestApp.Screen());
			Assert.Equal("IN IHRER UMGEBUNG, Bonn, 26 km, Düsseldorf, 33 km, ALLE STANDORTE, Bonn, Düsseldorf, Essen, Hamburg", Rows());

			// titleView indexes count rows across both sections, so 4 is Essen in the filtered
			// list; its detail has no appointment action.
			Device.Tap("titleView", 4);
			Assert.DoesNotContain("detailsAppointment", TestApp.Screen());
			foreach (var action in new[] { "detailsPhone", "detailsMail", "detailsRoute" })
				Device.Tap(action);
			// Each action raises one intent: a dial, an email chooser and a map view at the
			// branch's coordinates.
			Assert.Equal(new[] { "DIAL tel:0201 83422-0", "CHOOSER INTENT=(SEND type=message/rfc822 EMAIL=essen@zalnenex.de) TITLE=Email senden...",
				"VIEW geo:51.4851,7.0026?q=51.4851,7.0026(ZalneNex%20Essen-Altenessen)" }, Device.Intents.Select(i => i.ToString()));
			Device.Back();

			Device.Tap("filterbtn");
			Device.Tap("title_view", 0);
			Device.Back();
			Assert.Contains("filterbtn\n  subtitleView: Alle Kategorien\n", TestApp.Screen());
			Device.Tap("titleView", 5);
			Assert.Contains("txtHeader: ZALNENEX DORTMUND", TestApp.Screen());
			Assert.Contains("detailsAppointment", TestApp.Screen());
			Device.Back();
			// With all categories shown, index 12 is München, and its appointment button opens the
			// inquiry for that branch.
			Device.Tap("titleView", 12);
			Device.Tap("detailsAppointment");
			Assert.Contains("header: TERMINANFRAGE MÜNCHEN", TestApp.Screen());
		}
	}
}
