/*
 * Shows a news feed in the left container and a news article beside it in two-pane layouts, or in
 * place of the feed otherwise. On the first OnStart the list is read from NewsService. If it is
 * empty, a loading overlay is shown, DataRefreshed is subscribed and a refresh is started, and the
 * screen is built once news arrive. InitializeWithNews places the feed fragment, chooses the
 * article id and asks NewsService to load that article; its load callback then calls ShowNews.
 * Articles picked in the feed, whose event is hooked in OnAttachFragment, also go through
 * ShowNews, and those are added to the back stack.
 */
using Android.App;
using Android.Content;
using Android.OS;
using System;
using ZalneNex.Shared.Services;
using ZalneNex.Droid.Source.UI.News.Feed;
using ZalneNex.Shared.Models;
using System.Collections.Generic;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Animation;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using ZalneNex.Droid.Source.UI.News.Detail;
using ZalneNex.Droid.Source.UI.Base.Activities;

namespace ZalneNex.Droid.Source.UI.News
{
	/// <summary>
	/// Behind makes the activity take the same orientation as the activity below it in the stack.
	/// </summary>
	[Activity(Label = "NEWS", ScreenOrientation = ScreenOrientation.Behind)]
	public class NewsActivity : BaseActivity
	{
		private ViewGroup _containerLeft;
		private ViewGroup _containerRight;
		private int _newsId;
		private DataService data;
		private View _overlay;
		/// <summary>
		/// Set after one refresh came back empty, so a second empty refresh ends the waiting and
		/// shows an empty feed.
		/// </summary>
		private bool _refreshRepeated;

		/// <summary>
		/// Stays null until the first OnStart, so later starts can tell that the screen was already
		/// set up.
		/// </summary>
		private List<Shared.Models.News> _news;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			LayoutInflater.Inflate(Resource.Layout.activity_news, FindViewById<ViewGroup>(Resource.Id.content_frame));
			_containerLeft = FindViewById<ViewGroup>(Resource.Id.container_left);
			_containerRight = FindViewById<ViewGroup>(Resource.Id.container_right);

			data = ServiceLocator.GetService<DataService>();
		}

		protected override void OnStart()
		{
			base.OnStart();
			if (_news == null)
			{
				_news = ServiceLocator.GetService<NewsService>().NewsList;
				if (_news.Count == 0)
				{
					// The handler is added before the refresh is started, so the completion of
					// that refresh is seen.
					data.DataRefreshed += DataService_DataRefreshed;
					ShowLoadingOverlay();
					data.RefreshData(true);
				}
				else
				{
					InitializeWithNews(_news);
				}
			}
			else if (_overlay?.Parent != null)
			{
				// Still waiting for the first news: OnStop removed the handler, and the refresh may
				// have finished meanwhile, so it is added again and the news are refreshed once more.
				data.DataRefreshed += DataService_DataRefreshed;
				data.RefreshData(true);
			}
		}

		protected override void OnStop()
		{
			// Keeps a stopped activity from being updated; OnStart adds the handler again while
			// the overlay is still attached.
			data.DataRefreshed -= DataService_DataRefreshed;
			base.OnStop();
		}

		/// <summary>
		/// A refresh that brings no news is repeated once; if that brings none either, the empty feed
		/// is shown. The start-up download raises DataRefreshed on a worker thread, so the screen is
		/// changed on the UI thread.
		/// </summary>
		private void DataService_DataRefreshed(int unreadNewsCount)
		{
			var news = ServiceLocator.GetService<NewsService>().NewsList;
			if (news.Count > 0 || _refreshRepeated)
			{
				data.DataRefreshed -= DataService_DataRefreshed;
				RunOnUiThread(() => InitializeWithNews(news));
			}
			else
			{
				_refreshRepeated = true;
				data.RefreshData(true);
			}
		}

		private void InitializeWithNews(List<Shared.Models.News> news)
		{
			HideLoadingOverlay();

			// Example: in a two-pane layout whose first news has UID 7 this gives 7; in
			// single-pane layouts it gives -1, so only the feed is shown.
			var targetNewsId = ((news != null && news.Count > 0) && _containerRight != null) ? news[0].NewsObject.UID : -1;
			// An id put into the intent by GetLaunchIntent takes precedence, e.g.
			// GetLaunchIntent(ctx, 12) gives 12 whatever the first news is.
			_newsId = Intent?.GetIntExtra("_newsId", targetNewsId) ?? targetNewsId;
			SupportFragmentManager
				.BeginTransaction()
				.Replace(_containerLeft.Id, NewsFeedFragment.GetInstance(_newsId))
				.Commit();

			// The detail is not shown yet; it is placed only from the load callback, after the
			// article is available.
			if (_newsId > -1)
			{
				ServiceLocator.GetService<NewsService>().OnNewsArticleLoaded += NewsActivity_OnNewsArticleLoaded;
				ServiceLocator.GetService<NewsService>().GetArticleAsync(_newsId);
			}

			Window.SetBackgroundDrawable(null);
		}

		private void NewsActivity_OnNewsArticleLoaded(Shared.Models.News news)
		{
			// Unsubscribes first, so each request shows the detail at most once; nothing is shown
			// for a destroyed activity or a null article.
			ServiceLocator.GetService<NewsService>().OnNewsArticleLoaded -= NewsActivity_OnNewsArticleLoaded;
			if (IsDestroyed || news == null) return;
			// Not put on the back stack, so Back does not pop this first article.
			ShowNews(_newsId, false);
		}

		public override void OnAttachFragment(Android.Support.V4.App.Fragment fragment)
		{
			base.OnAttachFragment(fragment);
			// Runs for every attached feed fragment, including ones the system recreates, so
			// selection keeps working.
			if (fragment is NewsFeedFragment)
			{
				(fragment as NewsFeedFragment).OnNewsItemSelectedEvent += OnNewsItemSelectedEvent;
			}
		}

		public static Intent GetLaunchIntent(Context context, int newsId = -1)
		{
			Intent launchIntent = new Intent(context, typeof(NewsActivity));
			// Values below 0 add no extra, and InitializeWithNews then falls back to its own
			// default id.
			if (newsId > -1)
			{
				launchIntent.PutExtra("_newsId", newsId);
			}
			return launchIntent;
		}

		private void OnNewsItemSelectedEvent(object sender, int newsId)
		{
			ShowNews(newsId);
		}

		private void ShowNews(int newsId, bool addToBackStack = true)
		{
			TrackScreen(TrackingScreen.NEWS_DETAIL);
			var transaction = SupportFragmentManager
				.BeginTransaction()
				.SetTransition(Android.Support.V4.App.FragmentTransaction.TransitFragmentOpen)
				.Replace(_containerRight?.Id ?? _containerLeft.Id, NewsDetailFragment.GetInstance(newsId));

			if (addToBackStack)
			{
				transaction = transaction.AddToBackStack("NewsDetailFragment");
			}

			// The article may finish loading after the activity was stopped and its state saved.
			transaction.CommitAllowingStateLoss();
		}

		private void ShowLoadingOverlay()
		{
			var container = FindViewById<ViewGroup>(Resource.Id.content_frame);
			if (container != null)
			{
				container.LayoutTransition = new LayoutTransition();
				// Inflated without attaching and then added explicitly. Because of this, _overlay
				// is the overlay view itself and its Parent shows whether it is still on screen.
				_overlay = LayoutInflater.FromContext(this).Inflate(Resource.Layout.view_overlay_loading, container, false);
				container.AddView(_overlay);
			}
		}

		private void HideLoadingOverlay()
		{
			// After removal Parent is null. OnStart uses that to see that loading has finished.
			if (_overlay != null)
				(_overlay.Parent as ViewGroup)?.RemoveView(_overlay);
		}

		protected override Drawable GetBackgroundDrawable()
		{
			return new ColorDrawable(Color.White);
		}
	}
}
