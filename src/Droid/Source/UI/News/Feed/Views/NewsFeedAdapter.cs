/*
 * Binds NewsFeedItemModel rows into recycler views and reports taps by item id. A tap first moves
 * the selection to the tapped item and redraws every row, then raises NewsItemClicked. The
 * selection mark shows only when the adapter was built with showSelectIndicator. Items and
 * selection are replaced as a whole, and each change redraws all rows.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace ZalneNex.Droid.Source.UI.News.Feed.Views
{
	/// <summary>
	/// Feed rows with date, title, teaser and an unread mark; the selected row is marked only when
	/// the adapter shows a selection.
	/// </summary>
	public class NewsFeedAdapter : RecyclerView.Adapter
	{
		private List<NewsFeedItemModel> _items = new List<NewsFeedItemModel>();
		private readonly bool _showSelectIndicator;
		/// <summary>
		/// Compared with each item's Id when binding; it is 0 until set, and -1 marks no row.
		/// </summary>
		private int _selectedItemId;

		public event Action<int> NewsItemClicked;

		public NewsFeedAdapter(bool showSelectIndicator)
		{
			_showSelectIndicator = showSelectIndicator;
		}

		public override int ItemCount => _items.Count;

		public void SetItems(List<NewsFeedItemModel> items)
		{
			// The list is held by reference, so later changes to it show only after another
			// notify.
			_items = items;
			NotifyDataSetChanged();
		}

		public void SetSelectedItemId(int id)
		{
			_selectedItemId = id;
			NotifyDataSetChanged();
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			var vh = holder as NewsItemViewHolder;
			var item = _items[position];
			vh.Item = item;
			vh.Title.Text = item.Title;
			// Two-digit day, two-digit month and four-digit year, separated by dots.
			vh.Date.Text = item.Date.ToString("dd.MM.yyyy");
			vh.Teaser.Text = item.Teaser;
			vh.Unread.Visibility = item.Unread ? ViewStates.Visible : ViewStates.Gone;
			vh.Indicator.Visibility = _showSelectIndicator && item.Id == _selectedItemId ? ViewStates.Visible : ViewStates.Gone;
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			var vh = new NewsItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.view_news_feed_item, parent, false));
			// The handler reads vh.Item at tap time, so a recycled holder reports the item it
			// shows now, not the one it was first bound to.
			vh.ItemView.Click += (s, e) =>
			{
				var id = vh.Item.Id;
				SetSelectedItemId(id);
				NewsItemClicked?.Invoke(id);
			};
			return vh;
		}

		public class NewsItemViewHolder : RecyclerView.ViewHolder
		{
			public NewsFeedItemModel Item;
			public TextView Title;
			public TextView Date;
			public TextView Teaser;
			public View Unread;
			public View Indicator;

			public NewsItemViewHolder(View itemView) : base(itemView)
			{
				Title = itemView.FindViewById<TextView>(Resource.Id.newsItemTitle);
				Date = itemView.FindViewById<TextView>(Resource.Id.newsItemDate);
				Teaser = itemView.FindViewById<TextView>(Resource.Id.newsItemTeaser);
				Unread = itemView.FindViewById(Resource.Id.newsItemUnread);
				Indicator = itemView.FindViewById(Resource.Id.selected_indicator);
			}
		}
	}
}
