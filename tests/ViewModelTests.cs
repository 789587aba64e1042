/*
 * Exercises the shared view models and services mostly without tapping through screens. It covers
 * commissions with scanned articles and their export files, supplier grouping and category
 * filters, and location filters with appointment availability. It also covers video order and
 * brand filters, slug pages read from the cache, push notifications dispatched by type, and
 * article amount limits with rollback. Tests without an activity call TestApp.Services, which only
 * initializes the service locator. Work that builds view models touching the device runs inside
 * Device.Run, and asynchronous loads are awaited with Device.WaitFor or Wait.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Xunit;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;
using ZalneNex.Shared.ViewModels;

namespace ZalneNex.Tests
{
	public class ViewModelTests
	{
		[Fact]
		public void ACommissionGetsScannedTitlesEditsAndIsExportedAsCsvAndUgs()
		{
			TestApp.Start();
			var page = new CommissionViewModel();
			page.CommissionsViewModel.AddCommission("Keller");
			var list = page.CommissionsViewModel.AddCommission("Bad Müller");
			Assert.False(page.CommissionsViewModel.IsCommissionNameAvailable("Bad Müller"));
			// The scanned 13-digit 2029402100224 must end up as ID 402100224, and the unknown 999
			// gets a fixed not-found title; WaitFor is needed because both values are filled in
			// after construction.
			foreach (var number in new[] { "2029402100224", "999" })
				list.Articles.Add(Device.Run(() => new ScannedArticleViewModel(number, true)).Article);
			Assert.True(Device.WaitFor(() => list.Articles[0].ID == "402100224" && list.Articles[1].Title != null));
			Assert.Equal("Diese Nummer ist in unserem System nicht hinterlegt.", list.Articles[1].Title);

			page.Load();
			Assert.Equal(new[] { "Bad Müller", "Keller" }, page.CommissionsViewModel.Commissions.Select(c => c.Commission.Title));
			var detail = page.DetailViewModel;
			// Renames the commission, raises the first article from 1 to 2 and flags the unknown
			// one for removal. SaveChanges and ComposeMail then write Bad Meier.csv, Bad Meier.ugs
			// and the lists file into Home, and the asserts read these back.
			detail.CurrentCommissionTitle = "Bad Meier";
			detail.Articles[0].IncreaseAmount();
			detail.FlagRemoveArticle(detail.Articles[1].Article);
			Device.Run(() => { detail.SaveChanges(); detail.ComposeMail(); });

			string Read(string name) => File.ReadAllText(Path.Combine(TestApp.Home, name));
			Assert.Equal("Artikelnummer;Bezeichnung;Menge\r\n402100224;Thermostat-Brausebatterie DN 15, chrom;2\r\n", Read("Bad Meier.csv"));
			Assert.Equal("402100224;2\r\n", Read("Bad Meier.ugs"));
			Assert.Contains("\"Title\":\"Bad Meier\"", Read("lists"));
			// Load reports false for a commission id that does not exist.
			Assert.False(new CommissionDetailViewModel().Load("unbekannt"));

			// A lists file cut off in the middle leaves no commissions instead of stopping the start.
			File.WriteAllText(Path.Combine(TestApp.Home, "lists"), Read("lists")[..20]);
			// restart: true reuses the same Home, so the new start reads the cut-off file.
			TestApp.Start(restart: true);
			Assert.Empty(ServiceLocator.GetService<ScanningService>().ScannedLists);
		}

		[Fact]
		public void SuppliersAreGroupedByLetterAndNarrowedByACategory()
		{
			TestApp.Start();
			var page = new SupplierPageViewModel();
			Device.Run(page.Load);
			Assert.True(Device.WaitFor(() => page.DetailVM.Supplier != null));
			Assert.Equal("Aquatherm", page.DetailVM.Supplier.Title);
			Assert.Equal("Ersatzteile", page.DetailVM.SparePartAcquisitionHotline.Title);
			Assert.Null(page.DetailVM.EmergencyServiceHotline);
			// Waiting on SupplierService.Load makes the overview hold all groups before its
			// letters are read.
			ServiceLocator.GetService<SupplierService>().Load().Wait();
			Assert.Equal("A B C D K S V", string.Join(" ", page.OverviewVM.Suppliers.Select(g => g.Key)));

			var filter = page.OverviewVM.Filter;
			filter.ToggleSelection(filter.Filters.First(f => f.Name == "Heizung"));
			filter.AcceptSelection();
			// FilterSuppliers returns a task, which is waited on so the groups are filtered before
			// the asserts.
			Device.Run(page.OverviewVM.FilterSuppliers).Wait();

			Assert.Equal("Heizung", filter.FilterLabel);
			Assert.Equal(new[] { "A Aquatherm", "C Calora Wärmetechnik", "S Solvana Solar" }, page.OverviewVM.Suppliers.SelectMany(g => g.Select(s => g.Key + " " + s.Supplier.Title)));
		}

		[Fact]
		public void ALocationCategoryNarrowsTheBranchesAndTheDetailTellsIfAnAppointmentIsPossible()
		{
			TestApp.Start();
			var page = Device.Run(() => new LocationPageViewModel());
			Device.Run(page.LocationViewModel.Load).Wait();
			var filter = page.LocationViewModel.Filter;
			// Filter id 3 is labelled SE-Center, and four branches carry it.
			filter.ToggleSelection(filter.Filters.First(f => f.Id == 3));
			filter.AcceptSelection();
			page.LocationViewModel.ApplyFilter();

			Assert.Equal("SE-Center", page.LocationViewModel.FilterText);
			Assert.Equal(new[] { "Bonn", "Düsseldorf", "Essen", "Hamburg" }, page.LocationViewModel.FilteredLocations.Select(l => l.City));
			// The first filtered branch, Bonn, allows an appointment request; the third, Essen,
			// does not.
			page.SelectedLocation = new LocationSubViewModel { Location = page.LocationViewModel.FilteredLocations.First() };
			Assert.True(page.DetailViewModel.IsAppointmentRequestPossible);
			page.SelectedLocation = new LocationSubViewModel { Location = page.LocationViewModel.FilteredLocations.ElementAt(2) };
			Assert.False(page.DetailViewModel.IsAppointmentRequestPossible);

			// With filter 2 accepted, a location whose only type is 4 is left out of
			// FilterSearchResults.
			filter.ToggleSelection(filter.Filters.First(f => f.Id == 2));
			filter.AcceptSelection();
			var technik = new LocationSubViewModel { Location = new RFLocation { Types = new List<LocationType> { new LocationType { Type = 4 } } } };
			Assert.Empty(filter.FilterSearchResults(new[] { technik }));
		}

		[Fact]
		public void VideosComeNewestFirstAndABrandNarrowsThem()
		{
			TestApp.Services();
			var videos = new VideoViewModel();
			Device.Run(videos.Load);
			Assert.True(Device.WaitFor(() => videos.FilteredVideos != null));
			// UIDs run from 306 down to 301, newest first.
			Assert.Equal(new[] { 306, 305, 304, 303, 302, 301 }, videos.FilteredVideos.Select(v => v.Video.UID));

			videos.Filter.ToggleSelection(videos.Filter.Suppliers.First(s => s.Name == "Keramo"));
			videos.Filter.AcceptSelection();
			videos.UpdateFilteredVideos();

			Assert.Equal("Keramo", videos.Filter.FilterLabel);
			Assert.Equal(new[] { 306, 304, 301 }, videos.FilteredVideos.Select(v => v.Video.UID));

			// AbortSelection discards the pending toggle, so only Keramo stays selected.
			videos.Filter.ToggleSelection(videos.Filter.Suppliers.First(s => s.Name != "Keramo"));
			videos.Filter.AbortSelection();
			Assert.Equal(new[] { "Keramo" }, videos.Filter.Suppliers.Where(s => s.IsSelected).Select(s => s.Name));
			// A reload still fills Videos with all six, whatever the accepted filter.
			Device.Run(videos.Load);
			Assert.True(Device.WaitFor(() => !videos.IsLoading));
			Assert.Equal(6, videos.Videos.Count);
		}

		[Fact]
		public async Task TheSlugPageComesFromTheCacheWithoutABackend()
		{
			TestApp.Services();
			var data = ServiceLocator.GetService<DataService>();
			// The page fetched with true must have the same content as the call without the flag
			// returns.
			var fetched = await data.GetSlugPage(Slug.Privacy, true);
			Assert.StartsWith("<h2>Datenschutz", fetched.Content);
			Assert.Equal(fetched.Content, (await data.GetSlugPage(Slug.Privacy)).Content);

			// A backend-less start gets a fresh Home, so the Imprint file written here is what
			// SlugViewModel.Load finds.
			TestApp.Services(backend: false);
			File.WriteAllText(Path.Combine(TestApp.Home, "Imprint"), "{\"slug\":\"imprint\",\"title\":\"Impressum\",\"content\":\"<p>Aus dem Cache</p>\"}");
			var slug = new SlugViewModel();
			await slug.Load(Slug.Imprint);
			Assert.Equal("<p>Aus dem Cache</p>", slug.SlugPage.Content);
		}

		[Fact]
		public void AReceivedNewsNotificationReachesTheListenerOfItsType()
		{
			TestApp.Start();
			var notifications = ServiceLocator.GetService<NotificationService>();
			var received = new List<Notification>();
			notifications.RegisterNotificationReceivedListener<NewsNotification>(received.Add);
			// Both listeners append to received, yet only one entry arrives: the news push goes to
			// the NewsNotification listener and not also to the plain one, with "402" parsed to
			// 402.
			notifications.RegisterNotificationReceivedListener<Notification>(received.Add);
			Device.RaisePushReceived(new Dictionary<string, object> { ["type"] = "news", ["newsId"] = "402" });
			Assert.Equal(402, Assert.IsType<NewsNotification>(Assert.Single(received)).NewsID);
		}

		[Fact]
		public void APushOfAnUnknownTypeOrWithAnUnreadableFieldStillReachesTheListenerOfItsType()
		{
			TestApp.Start();
			var notifications = ServiceLocator.GetService<NotificationService>();
			var news = new List<Notification>();
			var plain = new List<Notification>();
			notifications.RegisterNotificationReceivedListener<NewsNotification>(news.Add);
			notifications.RegisterNotificationReceivedListener<Notification>(plain.Add);
			// The unknown type aktion reaches only the plain listener as a non-news notification;
			// a news push whose newsId is neu still reaches the news listener, with NewsID left at
			// 0.
			Device.RaisePushReceived(new Dictionary<string, object> { ["type"] = "aktion", ["newsId"] = "402" });
			Device.RaisePushReceived(new Dictionary<string, object> { ["type"] = "news", ["newsId"] = "neu" });
			Assert.IsNotType<NewsNotification>(Assert.Single(plain));
			Assert.Equal(0, Assert.IsType<NewsNotification>(Assert.Single(news)).NewsID);
		}

		[Fact]
		public void AnArticleAmountStaysWithin1And99999AndDiscardingRestoresTheCommission()
		{
			TestApp.Services(backend: false);
			var list = ServiceLocator.GetService<ScanningService>().CreateNewList("Keller");
			list.Articles.Add(new ScannedArticle { ID = "402100224", Title = "Thermostat-Brausebatterie DN 15, chrom", Amount = 1 });
			list.Articles.Add(new ScannedArticle { ID = "415125300", Title = "Vorwandelement WC, Bauhöhe 112 cm", Amount = 99998 });
			var detail = new CommissionDetailViewModel();
			detail.Load(list.ID);
			var (low, high) = (detail.Articles[0], detail.Articles[1]);
			// Decreasing at 1 stays at 1, and two increases from 99998 stop at 99999.
			low.DecreaseAmount();
			high.IncreaseAmount();
			high.IncreaseAmount();
			Assert.Equal((1, 99999), (low.Amount, high.Amount));

			detail.CurrentCommissionTitle = "Garage";
			detail.FlagRemoveArticle(low.Article);
			// RollbackChanges undoes the rename, the removal flag and the amount changes, both in
			// the view model and in the scanned list itself.
			detail.RollbackChanges();
			Assert.Equal("Keller", detail.CurrentCommissionTitle);
			Assert.Equal(new[] { 1, 99998 }, detail.Articles.Select(a => a.Amount));
			Assert.Equal(new[] { 1, 99998 }, list.Articles.Select(a => a.Amount));
		}
	}
}
