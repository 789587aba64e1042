/*
 * Checks the supplier screens: letter headers, the category filter, the empty-search footer, the
 * alphabet index, hotline taps that produce dial and mail intents, and the service-time day rows.
 * Every test starts with backend: false, so the API address is a loopback port that nothing
 * listens on. The suppliers therefore come from data on the device, and the last test writes its
 * own suppliers.json into Home first. That test also binds SupplierDetailListAdapter to a
 * RecyclerView by hand to check a reused row.
 */
using System.IO;
using System.Linq;
using Android;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Xunit;
using Resource = ZalneNex.Droid.Resource;
using ZalneNex.Droid.Source.UI.Suppliers.Details.View;
using ZalneNex.Shared.Services;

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
			// Opens the filter, taps index 3 (Lüftung, the fourth row of "Alle Kategorien,
			// Heizung, Installation, Lüftung, Sanitär"), then closes it through the header.
			Device.Tap("relativeFilterButtonLayout");
			Device.Tap("title_view", 3);
			Device.Tap("supplier_filter_header");
			var screen = TestApp.Screen();
			Assert.Contains("filterTextView: Lüftung", screen);
			// Only the two suppliers in Lüftung remain, read from the screen in display order.
			Assert.Equal(new[] { "Klimatec Lüftung", "Ventra Lüftungssysteme" }, System.Text.RegularExpressions.Regex.Matches(screen, "title_view: (.*)").Select(m => m.Groups[1].Value.Trim()));
		}

		[Fact]
		public void ANoMatchLeavesTheFooterAllCategoriesClearsTheChecksTheIndexFindsTheNextLetterAndHotlinesCallOut()
		{
			TestApp.Start(backend: false);
			Device.Tap("main_suppliers");
			Device.Type("searchText", "xyz");
			// A search with no match leaves only the filter label and the not-found footer; the
			// optional trailing push line lets the pattern pass whether or not it is rendered.
			Assert.Matches("filterTextView: Alle Kategorien\nhead: Sie haben den gewünschten Lieferanten-Kontakt nicht gefunden[^\n]*\n(\\[push\\] news.droid\n)?$", TestApp.Screen());
			Device.Type("searchText", "");
			Device.Tap("relativeFilterButtonLayout");
			// Checks Installation (2) and Sanitär (4), then taps Alle Kategorien (0); the rendered
			// list then shows a check only under Alle Kategorien, so that choice clears the other
			// checks.
			Device.Tap("title_view", 2);
			Device.Tap("title_view", 4);
			Device.Tap("title_view", 0);
			Assert.Contains("title_view: Alle Kategorien\ncheck_imageview: <ic_check>\ntitle_view: Heizung\ntitle_view: Installation\ntitle_view: Lüftung\ntitle_view: Sanitär\n", TestApp.Screen());
			Device.Tap("supplier_filter_header");
			// With no category narrowing the list, eight supplier titles are rendered.
			Assert.Equal(8, System.Text.RegularExpressions.Regex.Matches(TestApp.Screen(), "title_view: ").Count);

			// Touch positions are fractions of the bar height over 26 letters, so 3.5/26 is the
			// middle of the fourth slot and 4.5/26 the middle of the fifth; these must scroll the
			// list to positions 6 and 8.
			Device.Touch("alphabetScrollBar", 3.5f / 26);
			Assert.Contains("recyclerView: scrolled to 6\n  head: A\n", TestApp.Screen());
			Device.Touch("alphabetScrollBar", 4.5f / 26);
			Assert.Contains("recyclerView: scrolled to 8\n", TestApp.Screen());

			// Index 4 opens Keramo Bad; the tv_phone at index 1 produces a DIAL intent, and the
			// first mail address produces a chooser wrapping a SEND intent.
			Device.Tap("title_view", 4);
			Device.Tap("tv_phone", 1);
			Device.Tap("tv_mail", 0);
			Assert.Equal(new[] { "DIAL tel:+49 6864 81-2200", "CHOOSER INTENT=(SEND type=message/rfc822 EMAIL=beratung@keramo.example) TITLE=Send mail..." }, Device.Intents.Select(i => i.ToString()));
			Device.Back();
			Assert.Contains("searchText: [(Lieferant suchen)]", TestApp.Screen());
		}

		/// <summary>Two suppliers: one hotline open all seven days, one open Monday to Friday with a holiday key too.</summary>
		internal const string HolidaySuppliers = @"{""result"":{""data"":[
			{""uid"":901,""title"":""Alpha Bäder"",""category"":""Sanitär"",""hotlines"":[{""uid"":1,""title"":""Service"",""phone_numbers"":[""0221 1""],""service_times"":{
				""monday"":{""start"":28800,""end"":57600},""tuesday"":{""start"":28800,""end"":57600},""wednesday"":{""start"":28800,""end"":57600},""thursday"":{""start"":28800,""end"":57600},
				""friday"":{""start"":28800,""end"":57600},""saturday"":{""start"":32400,""end"":43200},""sunday"":{""closed"":true}}}]},
			{""uid"":902,""title"":""Beta Wärme"",""category"":""Heizung"",""hotlines"":[{""uid"":1,""title"":""Notdienst"",""phone_numbers"":[""0221 2""],""service_times"":{
				""monday"":{""start"":25200,""end"":61200},""tuesday"":{""start"":25200,""end"":61200},""wednesday"":{""start"":25200,""end"":61200},""thursday"":{""start"":25200,""end"":61200},
				""friday"":{""start"":25200,""end"":61200},""holiday"":{""start"":36000,""end"":43200}}}]}]}}";

		[Fact]
		public void AServiceTimeKeyBeyondTheWeekdaysIsSkippedAndARecycledHotlineShowsOnlyItsOwnDays()
		{
			TestApp.Start(backend: false);
			// The file is written before the screen opens, so the list is read from it; Beta Wärme
			// is index 1, after Alpha Bäder.
			File.WriteAllText(Path.Combine(TestApp.Home, "suppliers.json"), HolidaySuppliers);
			Device.Tap("main_suppliers");
			Device.Tap("title_view", 1);
			// 25200 and 61200 seconds are 07:00 and 17:00. Exactly five day rows must follow, so
			// the holiday key adds no row; any trailing bracketed lines are allowed.
			Assert.Matches("tv_title: Beta Wärme\ntv_header: NOTDIENST\ntv_phone: 0221 2\n(tv_day\\d: \\w\\w:\t07:00 Uhr - 17:00 Uhr\n){5}(\\[.*\n)*$", TestApp.Screen());

			var data = ServiceLocator.GetService<DataService>();
			var adapter = new SupplierDetailListAdapter();
			// The adapter is first bound to Alpha Bäder, with seven day keys, and then
			// re-initialized with Beta Wärme, so its first row is reused; days 6 and 7 must be
			// Gone again instead of keeping the earlier supplier's visibility.
			var list = Device.Run(() =>
			{
				var view = new RecyclerView(Device.Top);
				view.SetLayoutManager(new LinearLayoutManager(Device.Top));
				adapter.Initialize(data.GetSuppliers(901));
				view.SetAdapter(adapter);
				return view;
			});
			Device.RunUntilIdle();
			Device.Run(() => adapter.Initialize(data.GetSuppliers(902)));
			Device.RunUntilIdle();
			Assert.Equal(new[] { ViewStates.Visible, ViewStates.Gone, ViewStates.Gone }, Device.Run(() =>
				new[] { Resource.Id.tv_day5, Resource.Id.tv_day6, Resource.Id.tv_day7 }.Select(id => list.GetChildAt(0).FindViewById<TextView>(id).Visibility).ToArray()));
		}
	}
}
