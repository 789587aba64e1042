/*
 * Shows the news feed as a vertical list and passes taps on. The adapter reports the tapped id,
 * and the fragment hands it to the presenter, which marks the item read and refreshes the list.
 * The fragment then raises OnNewsItemSelectedEvent for its host. The presenter sends data back
 * through SetNews and SetPagesUnreadFlags, and both use fields that OnCreateView sets, so they
 * need the view to be created first. The selected id travels in the arguments under "_newsId":
 * GetInstance writes it and OnCreateView reads it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using ZalneNex.Droid.Source.UI.Base.Fragments;
using ZalneNex.Droid.Source.UI.News.Feed.Views;

namespace ZalneNex.Droid.Source.UI.News.Feed
{
	/// <summary>
	/// The news feed; a tap has the presenter mark the item read and raises OnNewsItemSelectedEvent.
	/// </summary>
	public class NewsFeedFragment : BaseFragment<IPresenterContract<IViewContract>, IViewContract>, IViewContract
	{
		private NewsFeedAdapter _adapter;
		private View _unreadIndicator;

		public event EventHandler<int> OnNewsItemSelectedEvent;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.fragment_news_feed, container, false);

			var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.newsRecyclerView);
			recyclerView.SetLayoutManager(new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false));
			// The selection is shown only beside the detail pane on tablets.
			_adapter = new NewsFeedAdapter(IsTablet());
			// With no arguments, or no "_newsId" key, the value is -1, which matches no item, so
			// no row is marked.
			_adapter.SetSelectedItemId(Arguments?.GetInt("_newsId", -1) ?? -1);
			_adapter.NewsItemClicked += OnNewsItemClicked;
			recyclerView.SetAdapter(_adapter);

			_unreadIndicator = view.FindViewById(Resource.Id.newsUnreadIndicator);
			return view;
		}

		private void OnNewsItemClicked(int newsId)
		{
			// The presenter's read marking and list refresh run before its first await, so they
			// are done before listeners of the event are called.
			Presenter?.OnNewsItemClicked(newsId);
			OnNewsItemSelectedEvent?.Invoke(this, newsId);
		}

		public void SetNews(List<NewsFeedItemModel> items)
		{
			_adapter.SetItems(items);
		}

		public void SetPagesUnreadFlags(bool[] flags)
		{
			// The indicator shows while any flag is true; an empty array hides it.
			_unreadIndicator.Visibility = flags.Any(x => x) ? ViewStates.Visible : ViewStates.Gone;
		}

		/// <summary>
		/// The id marks the selected item; -1 selects none.
		/// </summary>
		public static NewsFeedFragment GetInstance(int newsId)
		{
			var fragment = new NewsFeedFragment();
			var args = new Bundle();
			args.PutInt("_newsId", newsId);
			fragment.Arguments = args;
			return fragment;
		}

		protected override Func<Context, IPresenterContract<IViewContract>> GetPresenterFactory()
		{
			return appContext => new NewsFeedPresenter();
		}

		protected override IViewContract GetPresenterView() => this;
	}
}
