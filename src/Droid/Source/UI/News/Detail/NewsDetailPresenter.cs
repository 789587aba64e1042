using Android.OS;
using ZalneNex.Shared.Services;

namespace ZalneNex.Droid.Source.UI.News.Detail
{
	/// <summary>
	/// Shows one news item and marks it read.
	/// </summary>
	public class NewsDetailPresenter : IPresenterContract<IViewContract>
	{
		private readonly int _newsId;

		public NewsDetailPresenter(int newsId)
		{
			_newsId = newsId;
		}

		public void OnDestroyed()
		{
		}

		public void OnRestoreState(Bundle savedState)
		{
		}

		public void OnSaveState(Bundle outState)
		{
		}

		/// <summary>
		/// The read marks are stored only when the item was unread.
		/// </summary>
		public async void OnViewAttached(IViewContract view, bool newInstance)
		{
			var service = ServiceLocator.GetService<NewsService>();
			var news = service.GetArticle(_newsId).NewsObject;
			var unread = !service.WasRead(news);
			view.SetNews(NewsFeedItemModel.From(news, unread));
			if (unread)
			{
				service.MarkAsRead(news);
				await service.Save();
			}
		}

		public void OnViewDetached()
		{
		}
	}
}
