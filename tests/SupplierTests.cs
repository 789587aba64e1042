using System.Linq;
using Android;
using Xunit;

namespace ZalneNex.Tests
{
	public class SupplierTests
	{
		[Fact]
		public void SupplierScreenListsTheBundledSuppliersUnderLetterHeadersAndACategoryNarrowsIt()
		{
			TestApp.Start(backend: false);
			Device.Tap("main_suppliers");
			Assert.Contains("head: K\ntitle_view: Keramo Bad\ntitle_view: Klimatec Lüftung\nhead: S\n", TestApp.Screen());
			Device.Tap("relativeFilterButtonLayout");
			Device.Tap("title_view", 3);
			Device.Tap("supplier_filter_header");
			var screen = TestApp.Screen();
			Assert.Contains("filterTextView: Lüftung", screen);
			Assert.Equal(new[] { "Klimatec Lüftung", "Ventra Lüftungssysteme" }, System.Text.RegularExpressions.Regex.Matches(screen, "title_view: (.*)").Select(m => m.Groups[1].Value.Trim()));
		}

		[Fact]
		public void ANoMatchLeavesTheFooterAllCategoriesClearsTheChecksTheIndexFindsTheNextLetterAndHotlinesCallOut()
		{
			TestApp.Start(backend: false);
			Device.Tap("main_suppliers");
			Device.Type("searchText", "xyz");
			Assert.Matches("filterTextView: Alle Kategorien\nhead: Sie haben den gewünschten Lieferanten-Kontakt nicht gefunden[^\n]*\n(\\[push\\] news.droid\n)?$", TestApp.Screen());
			Device.Type("searchText", "");
			Device.Tap("relativeFilterButtonLayout");
			Device.Tap("title_view", 2);
			Device.Tap("title_view", 4);
			Device.Tap("title_view", 0);
			Assert.Contains("title_view: Alle Kategorien\ncheck_imageview: <ic_check>\ntitle_view: Heizung\ntitle_view: Installation\ntitle_view: Lüftung\ntitle_view: Sanitär\n", TestApp.Screen());
			Device.Tap("supplier_filter_header");
			Assert.Equal(8, System.Text.RegularExpressions.Regex.Matches(TestApp.Screen(), "title_view: ").Count);

			Device.Touch("alphabetScrollBar", 3.5f / 26);
			Assert.Contains("recyclerView: scrolled to 6\n  head: A\n", TestApp.Screen());
			Device.Touch("alphabetScrollBar", 4.5f / 26);
			Assert.Contains("recyclerView: scrolled to 8\n", TestApp.Screen());

			Device.Tap("title_view", 4);
			Device.Tap("tv_phone", 1);
			Device.Tap("tv_mail", 0);
			Assert.Equal(new[] { "DIAL tel:+49 6864 81-2200", "CHOOSER INTENT=(SEND type=message/rfc822 EMAIL=beratung@keramo.example) TITLE=Send mail..." }, Device.Intents.Select(i => i.ToString()));
			Device.Back();
			Assert.Contains("searchText: [(Lieferant suchen)]", TestApp.Screen());
		}
	}
}
