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
	}
}
