/*
 * Flat copy of a NewsObject for the feed and detail views, with the unread state supplied by the
 * caller.
 */
using System;
using ZalneNex.Shared.Models;

namespace ZalneNex.Droid.Source.UI.News
{
	/// <summary>
	/// One news item as the feed and the detail show it.
	/// </summary>
	public class NewsFeedItemModel
	{
		public int Id { get; set; }
		public string Title { get; set; }
		public DateTime Date { get; set; }
		public string Teaser { get; set; }
		public string Text { get; set; }
		public string ImageUrl { get; set; }
		public bool Unread { get; set; }

		/// <summary>
		/// UID becomes Id and Image becomes ImageUrl; unread comes from the caller, such as
		/// !WasRead in the presenters, since NewsObject holds no read state.
		/// </summary>
		public static NewsFeedItemModel From(NewsObject news, bool unread)
		{
			return new NewsFeedItemModel
			{
				Id = news.UID,
				Title = news.Title,
				Date = news.Date,
				Teaser = news.Teaser,
				Text = news.Text,
				ImageUrl = news.Image,
				Unread = unread
			};
		}
	}
}
