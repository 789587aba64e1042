using System.Linq;
using Android.OS;
using ZalneNex.Shared.Services;

namespace ZalneNex.Droid.Source.UI.News.Feed
{
	/// <summary>
	/// Hands the view the news, newest first, with their unread flags on every attach.
	/// </summary>
	public class NewsFeedPresenter : IPresenterContract<IViewContract>
	{
		private readonly NewsService _newsService = ServiceLocator.GetService<NewsService>();
		private IViewContract _view;

		public void OnDestroyed()
		{
		}

		public void OnRestoreState(Bundle savedState)
		{
		}

		public void OnSaveState(Bundle outState)
		{
		}

		public void OnViewAttached(IViewContract view, bool newInstance)
		{
			_view = view;
			Update();
		}

		public void OnViewDetached()
		{
			_view = null;
		}

		/// <summary>
		/// Marks the item read once and stores the read marks.
		/// </summary>
		public async void OnNewsItemClicked(int newsItemId)
		{
			var news = _newsService.GetArticle(newsItemId).NewsObject;
			if (!_newsService.WasRead(news))
			{
				_newsService.MarkAsRead(news);
				Update();
				await _newsService.Save();
			}
		}

		/// <summary>
		/// The feed is one page, flagged while any item is unread.
		/// </summary>
		public void Update()
		{
			var items = _newsService.NewsList
				.Select(x => NewsFeedItemModel.From(x.NewsObject, !_newsService.WasRead(x.NewsObject)))
				.OrderByDescending(x => x.Date)
				.ToList();
			_view?.SetNews(items);
			_view?.SetPagesUnreadFlags(new[] { items.Any(x => x.Unread) });
		}
	}
}
