/*
 * Tracks which news articles the user has read and wraps news objects from DataService in News
 * items for listing and lookup. Read article UIDs are kept in readList, which Initialize loads
 * from the "readNews" file and only Save writes back. Initialize, SetNews and LoadOrUpdateNews
 * each replace NewsList wholesale, and the counts and lookups read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZalneNex.Shared.Common;
using ZalneNex.Shared.Models;

namespace ZalneNex.Shared.Services
{
	public class NewsService : IServiceBase
	{
		ApiService api;
		FileService file;

		/// <summary>
		/// Counts every UID ever marked, including articles no longer in NewsList.
		/// </summary>
		public int ReadCount
		{
			get
			{
				return readList.Count;
			}
		}

		/// <summary>
		/// Declared async void, so callers cannot await it; NewsList stays empty until
		/// DataService.GetNews completes.
		/// </summary>
		public async void Initialize() 
		{
			api = ServiceLocator.GetService<ApiService>();
			file = ServiceLocator.GetService<FileService>();

			if (file.FileExists("readNews"))
			{
				var content = await file.ReadFile("readNews");
				// Joins the saved ids with the marks made while the file was read; a file
				// containing "null" throws here.
				readList = JsonConvert.DeserializeObject<List<int>>(content).Union(readList).ToList();
			}

			var news = await ServiceLocator.GetService<DataService>().GetNews(false);
			NewsList = news.Select(x => new News() { NewsObject = x }).ToList();
		}


		public bool WasRead(NewsObject obj)
		{
			return obj != null && readList.Contains(obj.UID);
		}

		public void MarkAsRead(NewsObject obj)
		{
			// Each article is counted once in ReadCount. Changes only persist after Save.
			if (!readList.Contains(obj.UID))
			{
				readList.Add(obj.UID);
			}
		}

		public async Task Save()
		{
			var json = JsonConvert.SerializeObject(readList);
			await file.WriteFile("readNews", json);
		}

		public void SetNews(List<NewsObject> news)
		{
			// Null or empty input is ignored and the previous NewsList is kept.
			if (news != null && news.Count > 0)
			{
				NewsList = news.Select(x => new News() { NewsObject = x }).ToList();

			}
		}

		public async Task<List<News>> LoadOrUpdateNews(bool force = false)
		{
			var data = await ServiceLocator.GetService<DataService>().GetNews(force);
			NewsList = data.Select(x => new News() { NewsObject = x }).ToList();
			return NewsList;
		}

		public int GetUnreadNewsCount()
		{
			return NewsList.Where(w => !WasRead(w.NewsObject)).Count();
		}

		public int GetTotalNewsCount()
		{
			return NewsList.Count();
		}

		public News GetArticle(int articleId)
		{
			var filter = NewsList.Where(w => w.NewsObject.UID == articleId);
			return filter.FirstOrDefault();
		}

		public delegate void NewsLoadedDelegate(News news);
		public event NewsLoadedDelegate OnNewsArticleLoaded;

		public async Task<News> GetArticleAsync(int articleId)
		{

			var a = GetArticle(articleId);
			// A miss triggers one forced reload. The event fires even when the article is still
			// null.
			if (a == null)
			{
				await LoadOrUpdateNews(true);
				a = GetArticle(articleId);
			}
			OnNewsArticleLoaded?.Invoke(a);
			return a;
		}

		public List<News> NewsList {get;set;} = new List<News>();

		List<int> readList = new List<int>();
	}
}
