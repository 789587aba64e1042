/*
 * Manages the user's scanned article lists and resolves scanned numbers to article titles through
 * the API, caching number-to-title pairs. Initialize restores the title cache from the "products"
 * file and the lists from "lists". LoadUnknownArticles then fills titles from the cache and queues
 * the rest for a background lookup loop. GetArticleInfos performs each lookup, updates the cache
 * and saves both files through Save. GetShopUrl turns a list's numeric articles with a positive
 * amount into a shop basket request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZalneNex.Shared.Common;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Utils;

namespace ZalneNex.Shared.Services
{
	public class ScanningService : IServiceBase
	{
		List<string> devProducts = new List<string> {
						"2029402100224",
						"2029415125300",
						"2029418270000",
						"2029420080000",
						"2029421160000",
						"2029422030000",
						"2029423120000",
						"2029424080000",
						"2029428100000",
						"2029452080010",
		};

		Random rnd = new Random();
		public string GetRandomProductId()
		{
			// Next's upper bound is exclusive, so the index stays within 0..Count-1.
			var x = rnd.Next(0, devProducts.Count);
			return devProducts[x];
		}

		ApiService api;

		/// <summary>
		/// Maps article number to title. Lookups fill it, and it is read before any API call.
		/// </summary>
		Dictionary<string, string> knownProducts = new Dictionary<string, string>();
		/// <summary>
		/// Articles without a title waiting for the background loop to look them up.
		/// </summary>
		Queue<ScannedArticle> unknownArticles = new Queue<ScannedArticle>();

		public event Action UnknownArticlesLoaded;

		public delegate void OnRefreshDelegate();
		public event OnRefreshDelegate DataRefreshed;

		List<ScannedList> scannedLists = new List<ScannedList>();

		public List<ScannedList> ScannedLists { get => scannedLists; set => scannedLists = value; }

		/// <summary>
		/// Declared async void, so callers cannot await it; lists and titles finish loading after
		/// it returns.
		/// </summary>
		public async void Initialize()
		{
			api = ServiceLocator.GetService<ApiService>();

			var file = ServiceLocator.GetService<FileService>();
			if (file.FileExists("products"))
			{
				var content = await file.ReadFile("products");
				if (!string.IsNullOrEmpty(content))
				{
					// A corrupt products file is ignored and the empty dictionary is kept; the
					// lists file is guarded the same way.
					try
					{
						knownProducts = JsonConvert.DeserializeObject<Dictionary<string, string>>(content);
					}
					catch (Exception)
					{

					}
				}
			}

			if (file.FileExists("lists"))
			{
				var content = await file.ReadFile("lists");
				if (!string.IsNullOrEmpty(content))
				{
					try
					{
						ScannedLists = JsonConvert.DeserializeObject<List<ScannedList>>(content);
					}
					catch (Exception)
					{

					}
				}
			}

			LoadUnknownArticles();
		}

		public void LoadUnknownArticles()
		{
			for (var i = 0; i < ScannedLists.Count; i++)
			{
				for (var j = 0; j < ScannedLists[i].Articles.Count; j++)
				{

					var article = ScannedLists[i].Articles[j];
					// Only untitled articles are touched: numbers already in the cache get their
					// title directly, and the rest are queued.
					if (string.IsNullOrEmpty(article.Title))
					{
						if (knownProducts.ContainsKey(article.ID))
						{
							article.Title = knownProducts[article.ID];
						}
						else
						{
							unknownArticles.Enqueue(article);
						}
					}
				}
			}

			if (unknownArticles.Count > 0)
			{
				cancelSource = new CancellationTokenSource();
				// StartNew with an async lambda returns a Task<Task>, so task completes at the
				// lambda's first await, not when the loop ends.
				task = Task.Factory.StartNew(async () =>
				{
					while (true)
					{
						// Once the queue is drained, the event fires and both files are saved,
						// then the loop ends.
						if (unknownArticles.Count == 0)
						{
							UnknownArticlesLoaded?.Invoke();
							await Save();
							return;
						}

						var article = unknownArticles.Dequeue();
						if (knownProducts.ContainsKey(article.ID))
						{
							article.Title = knownProducts[article.ID];
						}
						else
						{
							// The lookup is made without passing the article, so this loop sets
							// Title and ID itself; on success the ID becomes the API's
							// ArticleNumber. A failed lookup leaves the title empty, and a later
							// LoadUnknownArticles call queues the article again.
							var info = await GetArticleInfos(article.ID);
							if (info != null && !string.IsNullOrEmpty(info.Title))
							{
								article.Title = info.Title;
								article.ID = info.ArticleNumber;
								knownProducts[info.ArticleNumber] = info.Title;
							}
						}
					}
				});
			}
		}

		CancellationTokenSource cancelSource;
		Task task;

		private void ArticleLoadFunc()
		{

		}

		/// <summary>
		/// Delete a list
		/// </summary>
		/// <param name="ID"></param>
		public void DeleteList(string ID)
		{
			// Because the search runs backwards, only the last list with a matching ID is removed.
			// Nothing is persisted until Save.
			for (var i = scannedLists.Count - 1; i >= 0; i--)
			{
				if (scannedLists[i].ID == ID)
				{
					scannedLists.RemoveAt(i);
					break;
				}
			}
		}

		/// <summary>
		/// Delete a list
		/// </summary>
		/// <param name="list"></param>
		public void DeleteList(ScannedList list)
		{
			if (list == null)
			{
				return;
			}

			DeleteList(list.ID);
		}

		/// <summary>
		/// Create a new list
		/// </summary>
		/// <param name="title"></param>
		/// <returns></returns>
		public ScannedList CreateNewList(string title)
		{
			// Title uniqueness is not checked here; DoesListTitleExist is the separate check.
			var list = new ScannedList(title);
			this.scannedLists.Add(list);
			return list;
		}

		/// <summary>
		/// Get a list by ID
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public ScannedList GetList(string id)
		{
			// A null or empty id returns null.
			if (!string.IsNullOrEmpty(id))
			{
				return ScannedLists.Where(w => w.ID == id).FirstOrDefault();
			}

			return null;
		}

		/// <summary>
		/// Check if a list with a certain title does exist
		/// </summary>
		/// <param name="title"></param>
		/// <returns></returns>
		public bool DoesListTitleExist(string title)
		{
			return ScannedLists.Where(w => w.Title == title).Count() > 0;
		}

		/// <summary>
		/// Get shop url for list
		/// </summary>
		/// <param name="commissionId"></param>
		/// <returns></returns>
		public async Task<string> GetShopUrl(string commissionId, bool isTablet = false)
		{
			// commissionId is matched against list IDs.
			var list = GetList(commissionId);
			if (list == null)
			{
				return string.Empty;
			}

			try
			{
				var model = new ShopRequest
				{
					Page = "basket",
					DeviceType = isTablet ? "tablet" : "smartphone"
				};
				model.Articles = new List<ShopArticle>();
				foreach (var article in list.Articles)
				{
					var shopArticle = new ShopArticle();
					shopArticle.Amount = article.Amount;
					// Articles whose ID does not parse as a long, or whose Amount is zero or less,
					// are left out of the basket.
					if (long.TryParse(article.ID, out var articleNumber))
					{
						shopArticle.ArticleNumber = articleNumber;
						if (shopArticle.Amount > 0)
						{
							model.Articles.Add(shopArticle);
						}
					}
				}

				var req = new Request<ShopRequest>(Constants.METHOD_SHOP_GET_URI, model);

				var result = await api.Load<String>(req.ToJson(), true);
				return result;

			}
			catch (Exception)
			{

			}

			// Reached after any exception; an unknown list also returns an empty string.
			return string.Empty;
		}

		public async Task Save()
		{
			var file = ServiceLocator.GetService<FileService>();
			if (file == null)
			{
				return;
			}

			// Each file is written in its own try, so a failure on one does not stop the other.
			try
			{
				var json = JsonConvert.SerializeObject(knownProducts);
				await file.WriteFile("products", json);
			}
			catch (Exception)
			{

			}

			try
			{
				var json = JsonConvert.SerializeObject(scannedLists);
				await file.WriteFile("lists", json);
			}
			catch (Exception)
			{

			}
		}

		public void GetArticleInfos(string productNumber, Action<Article> callback, ScannedArticle article = null)
		{
			GetArticleInfos(productNumber, article).ContinueWith(t =>
			{
				// Reading Exception marks a fault as observed. t.Result then rethrows it and the
				// catch swallows it, so DataRefreshed fires only after a successful callback.
				_ = t.Exception;
				try
				{
					callback(t.Result);
					DataRefreshed?.Invoke();
				}
				catch (Exception)
				{

				}
			}).IgnoreExceptions();
		}

		public async Task<Article> GetArticleInfos(string productNumber, ScannedArticle article = null)
		{
			try
			{
				if (!NetworkHelper.Connected())
				{
					return null;
				}

				var request = new Request<ArticleRequest>(Constants.METHOD_FIND_ARTICLE_BY_NUMBER, new ArticleRequest(productNumber));
				var response = await api.Load<ArticleResponse>(request.ToJson(), true);
				if (response?.ArticleData != null)
				{
					// OriginalNumber keeps the number as scanned, which the returned ArticleNumber
					// may differ from.
					response.ArticleData.OriginalNumber = productNumber;

					if (!string.IsNullOrEmpty(response.ArticleData.Title))
					{
						// When an article is passed, its scanned ID moves to OriginalID and ID
						// becomes the API's number.
						if (article != null)
						{
							article.Title = response.ArticleData.Title;
							article.OriginalID = article.ID;
							article.ID = response.ArticleData.ArticleNumber;
						}

						// The cache is keyed by the returned number and saved at once.
						knownProducts[response.ArticleData.ArticleNumber] = response.ArticleData.Title;
						await Save();
					}
					else
					{
						// A result without a title gets a fixed German message saying the number
						// is not on file. It is returned but not cached.
						response.ArticleData.Title = "Diese Nummer ist in unserem System nicht hinterlegt.";
					}


					return response.ArticleData;
				}
				else
				{
					// With no article data, a cached title for the requested number is returned as
					// a minimal Article; otherwise the method falls through to null.
					var req = request.Params.ArticleNumber;
					if (knownProducts.ContainsKey(req))
					{
						var ret = new Article();
						ret.ArticleNumber = req;
						ret.Title = knownProducts[req];
						return ret;
					}
				}

			}
			catch (Exception)
			{

			}

			// Being offline, an unknown number or any exception all end here with null.
			return null;
		}
	}
}
