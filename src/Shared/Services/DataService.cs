/*
 * Loads and caches app content (locations, suppliers, promotions, news, videos and legal pages)
 * from the API, a local file store and resources embedded in the assembly. Initialize resolves the
 * services from ServiceLocator and starts DownloadAll in the background, which saves fresh JSON
 * responses to files. The getters later fill in-memory lists from those files, falling back to the
 * embedded copy. Once a list is non-empty it is returned as is until a forced call replaces it.
 * News refreshes are pushed to NewsService and announced through DataRefreshed with the unread
 * count, and video loads are announced through OnVideosLoaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZalneNex.Shared.Common;
using ZalneNex.Shared.Models;

namespace ZalneNex.Shared.Services
{
    public class DataService : IServiceBase
    {
        /// <summary>
        /// Set in Initialize, so every method that uses these services needs Initialize to have run
        /// first.
        /// </summary>
        private ApiService api;
        private AuthService auth;
        private FileService file;
        private SettingsService settings;

        /// <summary>
        /// In-memory caches; a non-empty list counts as loaded, so an empty result makes the next
        /// getter call read storage again.
        /// </summary>
        List<Supplier> suppliers = new List<Supplier>();
        List<NewsObject> news = new List<NewsObject>();
        List<RFLocation> locations = new List<RFLocation>();
        List<Video> videos = new List<Video>();
        List<Promotion> promotions = new List<Promotion>();

        private const string supplierFileName = "suppliers.json";
        private const string newsFileName = "news.json";
        private const string locationFileName = "locations.json";
        private const string videoFileName = "videos.json";
        private const string promoFileName = "promo.json";

        /// <summary>
        /// Prepended to each file name to form the manifest resource name, e.g. news.json becomes
        /// ZalneNex.Droid.Data.news.json.
        /// </summary>
        private string resourcePrefix = "ZalneNex.Droid.Data.";
        public bool LoadingInProgress { get; private set; } = false;

        private Task downloadTask;

        private Assembly currentAssembly;

        /// <summary>
        /// Receives the unread count that NewsService reports after the news list is replaced.
        /// </summary>
        public delegate void OnRefreshDelegate(int unreadNewsCount);
        public event OnRefreshDelegate DataRefreshed;

        /// <summary>
        /// Seeds the file store with the embedded locations, suppliers and videos, then records
        /// that the app has launched.
        /// </summary>
        private void InitializeCache()
        {
            Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            CopyResource(assembly, locationFileName);
            CopyResource(assembly, supplierFileName);
            CopyResource(assembly, videoFileName);
            settings.AppLaunched = true;
        }

        private void CopyResource(Assembly a, string fileName)
        {
            // A missing resource yields null, in which case nothing is written for that file.
            Stream stream = a.GetManifestResourceStream(resourcePrefix + fileName);
            if (stream != null)
            {
                string content = new StreamReader(stream).ReadToEnd();
                file.WriteFile(fileName, content).Result.ToString();
            }
        }

        /// <summary>
        /// Last fallback for the getters; returns an empty string when the resource is absent so
        /// callers can test the result with IsNullOrEmpty.
        /// </summary>
        private string ReadEmbeddedFile(string fileName)
        {
            using Stream stream = currentAssembly.GetManifestResourceStream(resourcePrefix + fileName);
            if (stream != null)
            {
                return new StreamReader(stream).ReadToEnd();
            }
            return string.Empty;
        }

        public void Initialize()
        {
            api = ServiceLocator.GetService<ApiService>();
            auth = ServiceLocator.GetService<AuthService>();
            file = ServiceLocator.GetService<FileService>();
            settings = ServiceLocator.GetService<SettingsService>();
            // The assembly of the runtime type holds the embedded JSON read by ReadEmbeddedFile.
            currentAssembly = GetType().Assembly;
            // Starts the background download only after the services are resolved, since
            // DownloadAll uses them.
            downloadTask = Task.Factory.StartNew(DownloadAll);
        }

        /// <summary>
        /// Refreshes the legal pages, then downloads locations, suppliers, promotions and news in
        /// that order, one request at a time. A response is written to its file only when
        /// non-empty, so a failed request keeps the previous file. Only news is parsed into memory
        /// here; the other lists are read from the files by their getters, and only while those
        /// lists are still empty.
        /// </summary>
        private async Task DownloadAll()
        {
            LoadingInProgress = true;
            var watch = new System.Diagnostics.Stopwatch();
            watch.Start();
            await UpdateSlugs();

            Request<LocationRequest> locationsRequest = new Request<LocationRequest>(Constants.METHOD_FIND_LOCATIONS, new LocationRequest(null));
            string locationResponse = await api.LoadString(locationsRequest.ToJson(), true);
            if (!string.IsNullOrEmpty(locationResponse))
            {
                await file.WriteFile(locationFileName, locationResponse);
            }

            Request<SupplierRequest> supplierRequest = new Request<SupplierRequest>(Constants.METHOD_FIND_SUPPLIERS, new SupplierRequest());
            string supplierResponse = await api.LoadString(supplierRequest.ToJson(), true);
            if (!string.IsNullOrEmpty(supplierResponse))
            {
                await file.WriteFile(supplierFileName, supplierResponse);
            }

            //promo
            Request<PromotionRequest> promoRequest = new Request<PromotionRequest>(Constants.METHOD_FIND_PROMO, new PromotionRequest());
            string promoResponse = await api.LoadString(promoRequest.ToJson(), true);

            if (!string.IsNullOrEmpty(promoResponse))
            {
                await file.WriteFile(promoFileName, promoResponse);
            }

            Request<NewsRequest> newsRequest = new Request<NewsRequest>(Constants.METHOD_FIND_NEWS, new NewsRequest(null));
            string newsResponse = await api.LoadString(newsRequest.ToJson(), true);

            watch.Stop();

            // If news parses with a non-null list it replaces the cache; otherwise the previous
            // list is still passed to NewsService, so listeners get a count either way.
            if (!string.IsNullOrEmpty(newsResponse)) {
                await file.WriteFile(newsFileName, newsResponse);
                // parse result
                NewsResponse nr = Parse<NewsResponse>(newsResponse);
                if (nr != null && nr.News != null) 
                {
                    news = nr.News;
                }

                // service news
                NewsService ns = ServiceLocator.GetService<NewsService>();
                ns.SetNews(news);
                DataRefreshed?.Invoke(ns.GetUnreadNewsCount());
            }
            LoadingInProgress = false;
        }

        /// <summary>
        /// Forces a reload of each of the three slug pages so their stored files are current.
        /// </summary>
        async Task UpdateSlugs() {
            SettingsService s = ServiceLocator.GetService<SettingsService>();
            Page imp = await GetSlugPage(Slug.Imprint, true);
            Page priv = await GetSlugPage(Slug.Privacy, true);
            Page terms = await GetSlugPage(Slug.Terms, true);
        }

        /// <summary>
        /// Unless forceReload is set, returns the page stored in a file named after the enum value,
        /// e.g. Imprint. Otherwise, or if that file is missing or empty, asks the API for the page
        /// by its slug string and stores the page data for next time. Returns null when the API
        /// gives no page data.
        /// </summary>
        public async Task<Page> GetSlugPage(Slug slug, bool forceReload = false) {
            SettingsService s = ServiceLocator.GetService<SettingsService>();
            FileService fs = ServiceLocator.GetService<FileService>();
            string json = "";

            if (!forceReload)
            {
                if (file.FileExists(slug.ToString()))
                {
                    json = await file.ReadFile(slug.ToString());
                }
                if (!string.IsNullOrEmpty(json))
                {
                    Page ip = JsonConvert.DeserializeObject<Page>(json);
                    return ip;
                }
            }
            // Maps the enum value to the slug string the API expects.
            string sslug = "";
            switch (slug)
            {
                case Slug.Imprint:
                    sslug = "imprint";
                    break;
                case Slug.Privacy:
                    sslug = "data-privacy";
                    break;
                case Slug.Terms:
                    sslug = "terms-of-use";
                    break;
            }
            PageRequest pr = new PageRequest(sslug);
            Request<PageRequest> r = new Request<PageRequest>(Constants.METHOD_FIND_PAGE_BY_SLUG, pr);
            PageResponse page = await api.Load<PageResponse>(r.ToJson(), true);
            if (page != null && page.PageData != null)
            {
                await file.WriteFile(slug.ToString(), JsonConvert.SerializeObject(page.PageData));
                return page.PageData;
            }
            return null;
        }

        /// <summary>
        /// Without force, a non-empty cache is returned directly. Otherwise the JSON comes from the
        /// API (only when forced), then the stored file, then the embedded resource, taking the
        /// first non-empty one. For example, a forced call whose request returns nothing falls back
        /// to news.json on disk. A forced network result is not written to the file here.
        /// </summary>
        public async Task<List<NewsObject>> GetNews(bool force = false)
        {
            if (news.Count > 0 && !force)
            {
                return news;
            }
            try
            {
                string json = string.Empty;
                if (force)
                {
                    Request<NewsRequest> newsRequest = new Request<NewsRequest>(Constants.METHOD_FIND_NEWS, new NewsRequest(null));
                    json = await api.LoadString(newsRequest.ToJson(), true);
                }

                if (string.IsNullOrEmpty(json))
                {
                    json = await file.ReadFile(newsFileName);
                }
                if (string.IsNullOrEmpty(json))
                {
                    json = ReadEmbeddedFile(newsFileName);
                }
                if (!string.IsNullOrEmpty(json))
                {
                    // try parse
                    NewsResponse response = Parse<NewsResponse>(json);
                    // A parse yielding no News keeps the previous list instead of clearing it; any
                    // exception is swallowed and the current list is returned.
                    if (response != null && response.News != null)
                    {
                        news = response.News;
                    }
                }
            }
            catch (Exception)
            {
            }
            return news;
        }

        /// <summary>
        /// Reads the stored file, else the embedded resource, and never calls the API, so fresh
        /// data arrive only through the file that DownloadAll writes. Errors are swallowed and the
        /// current list, possibly empty, is returned.
        /// </summary>
        public async Task<List<RFLocation>> GetLocations()
        {
            if (locations.Count > 0)
            {
                return locations;
            }
            try
            {
                string json = await file.ReadFile(locationFileName);
                if (string.IsNullOrEmpty(json))
                {
                    json = ReadEmbeddedFile(locationFileName);
                }
                if (!string.IsNullOrEmpty(json))
                {
                    // try parse
                    LocationResponse response = Parse<LocationResponse>(json);
                    if (response != null && response.Locations != null)
                    {
                        locations = response.Locations;
                    }
                }
            }
            catch (Exception)
            {
            }
            return locations;
        }

        /// <summary>
        /// Collects locations with at least one type of LocationTypes.BadCenter; break stops a
        /// location from being added twice.
        /// </summary>
        public async Task<List<RFLocation>> GetBathCenterLocations() {
            // Ensures the list is loaded; the result is then read from the field.
            await GetLocations();
            List<RFLocation> baths = new List<RFLocation>();
            for (int i = 0; i < locations.Count; i++) {
                foreach (LocationType t in locations[i].Types) {
                    if (t.Type == (int)LocationTypes.BadCenter) {
                        baths.Add(locations[i]);
                        break;
                    }
                }
            }

            return baths;
        }

        /// <summary>
        /// Runs when the last refresh is more than an hour away in either direction, or when
        /// forced. For example, 90 minutes ago gives 1.5 and refreshes, while 30 minutes gives 0.5
        /// and does not. The non-short-circuit | evaluates both sides. Videos and news are reloaded
        /// from the API, and the timestamp is stored between the two calls.
        /// </summary>
        public async Task RefreshData(bool force = false) {
            if (Math.Abs((settings.LastRefresh - System.DateTime.Now).TotalHours) > 1 | force)
            {
                await GetVideos(true);
                settings.LastRefresh = System.DateTime.SpecifyKind(System.DateTime.Now, DateTimeKind.Utc);
                await GetNews(true);
                // service news
                NewsService ns = ServiceLocator.GetService<NewsService>();
                ns.SetNews(news);
                DataRefreshed?.Invoke(ns.GetUnreadNewsCount());
            }
        }

        /// <summary>
        /// Looks only at the in-memory list and does not load it. Returns null when the list is
        /// empty or no UID matches, so GetLocations has to have run first.
        /// </summary>
        public RFLocation GetLocation(int uid)
        {
            if (locations == null || locations.Count == 0)
            {
                return null;
            }
            return locations.Where(x => x.UID == uid).FirstOrDefault();
        }

        /// <summary>
        /// Same UID lookup over suppliers; it needs GetSuppliers() to have filled the list.
        /// </summary>
        public Supplier GetSuppliers(int supId)
        {
            if (suppliers == null || suppliers.Count == 0)
            {
                return null;
            }
            return suppliers.Where(x => x.UID == supId).FirstOrDefault();
        }

        /// <summary>
        /// Stored file first, embedded resource second; never calls the API.
        /// </summary>
        public async Task<List<Supplier>> GetSuppliers() 
        {
            if (suppliers.Count > 0)
            {
                return suppliers;
            }
            try {
                string json = await file.ReadFile(supplierFileName);
                if (string.IsNullOrEmpty(json))
                {
                    json = ReadEmbeddedFile(supplierFileName);
                }
                if (!string.IsNullOrEmpty(json))
                {
                    // try parse
                    SupplierResponse response = Parse<SupplierResponse>(json);
                    if (response != null && response.Suppliers != null)
                    {
                        suppliers = response.Suppliers;
                    }
                }
            }
            catch (Exception)
            {
            }
            return suppliers;
        }

        /// <summary>
        /// With a cached list and no force, only checks whether the first video's preview link
        /// still works and swaps in a fresh list if not. Otherwise loads from the API (only when
        /// forced), the stored file or the embedded resource, then runs the same check.
        /// OnVideosLoaded fires on both paths, even with an empty list.
        /// </summary>
        public async Task<List<Video>> GetVideos(bool force = false)
        {
            if (videos.Count > 0 && !force)
            {
                try
                {
                    List<Video> newVideos = await CheckVideoTokens();
                    if (newVideos != null && newVideos.Count > 0)
                    {
                        videos = newVideos;
                    }
                }
                catch (Exception)
                {
                }
                OnVideosLoaded?.Invoke(videos);
                return videos;
            }
            try
            {
                string json = string.Empty;
                if (force)
                {
                    Request<VideoRequest> vr = new Request<VideoRequest>(Constants.METHOD_FIND_VIDEOS, new VideoRequest());
                    json = await api.LoadString(vr.ToJson(), true);
                }
                if (string.IsNullOrEmpty(json))
                {
                    json = await file.ReadFile(videoFileName);
                }
                if (string.IsNullOrEmpty(json))
                {
                    json = ReadEmbeddedFile(videoFileName);
                }
                
                if (!string.IsNullOrEmpty(json))
                {
                    // try parse
                    VideoResponse response = Parse<VideoResponse>(json);
                    if (response != null && response.Videos != null)
                    {
                        videos = response.Videos;
                    }
                }
            }
            catch (Exception)
            {
            }
            // This call sits outside the try, so an exception from the link check here reaches the
            // caller.
            List<Video> vids = await CheckVideoTokens();
            if (vids != null && vids.Count > 0)
            {
                videos = vids;
            }

            OnVideosLoaded?.Invoke(videos);

            return videos;
        }

        /// <summary>
        /// Sends a HEAD request for the first video's preview image as a sample, and only a 403
        /// triggers a new download. Returns null when there are no videos, no preview URL, or any
        /// other status; callers then keep the current list.
        /// </summary>
        async Task<List<Video>> CheckVideoTokens()
        {
            //check if first preview url returns 403, then re-download the videos
            if (videos.Count > 0)
            {
                string url = videos[0].GetImageUrl("preview");
                if (!string.IsNullOrEmpty(url))
                {
                    HttpStatusCode status = await api.HeadRequest(url);
                    if (status == HttpStatusCode.Forbidden)
                    {
                        return await ForceNewVideos();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Fetches videos from the API without writing them to the file; returns null on an empty
        /// or unparsable response.
        /// </summary>
        async Task<List<Video>> ForceNewVideos()
        {
            Request<VideoRequest> vr = new Request<VideoRequest>(Constants.METHOD_FIND_VIDEOS, new VideoRequest());
            string json = await api.LoadString(vr.ToJson(), true);
            if (!string.IsNullOrEmpty(json))
            {
                VideoResponse response = Parse<VideoResponse>(json);
                if (response != null && response.Videos != null)
                {
                    return response.Videos;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads only the stored promo file, with no embedded fallback, so before the first
        /// successful download this returns an empty list.
        /// </summary>
        public async Task<List<Promotion>> GetPromos()
        {
            if (promotions.Count > 0)
            {
                return promotions;
            }
            try {
                string json = await file.ReadFile(promoFileName);
                if (!string.IsNullOrEmpty(json))
                {
                    // try parse
                    PromotionResponse response = Parse<PromotionResponse>(json);
                    if (response != null && response.Promotions != null)
                    {
                        promotions = response.Promotions;
                    }
                }
            }
            catch (Exception)
            {
            }

            return promotions;
        }

        /// <summary>
        /// Fetches promotions from the API and, when they parse, caches and stores them. It then
        /// returns through GetPromos: with a non-empty list that is the cache, and if the API gave
        /// nothing usable it is whatever the stored file holds.
        /// </summary>
        public async Task<List<Promotion>> GetPromosAsync()
        {
            Request<PromotionRequest> pr = new Request<PromotionRequest>(Constants.METHOD_FIND_PROMO, new PromotionRequest());
            string json = await api.LoadString(pr.ToJson(), true);

            PromotionResponse response = Parse<PromotionResponse>(json);
            if (response != null && response.Promotions != null)
            {
                promotions = response.Promotions;
                if (!string.IsNullOrEmpty(json))
                {
                    await file.WriteFile(promoFileName, json);
                }
            }
            List<Promotion> prom = await GetPromos();
            return prom;
        }

        /// <summary>
        /// Multicast event collecting the callbacks that GetPromosAsyncOnAndroid invokes.
        /// </summary>
        event Action<List<Promotion>> promotionLoadedEvent;

        public void RegisterPromoCallback(Action<List<Promotion>> callback)
        {
            if (callback != null)
            {
                promotionLoadedEvent += callback;
            }
        }

        public void UnregisterPromoCallback(Action<List<Promotion>> callback)
        {
            if (callback != null)
            {
                promotionLoadedEvent -= callback;
            }
        }

        /// <summary>
        /// Runs the fetch and invokes every registered callback in the continuation, which is not
        /// bound to the caller's thread. t.Result rethrows if the fetch failed.
        /// </summary>
        public void GetPromosAsyncOnAndroid()
        {
            GetPromosAsync().ContinueWith(t => {
                promotionLoadedEvent?.Invoke(t.Result);
            });
        }

        /// <summary>
        /// Same flow, but it invokes only the single callback passed in, not the registered ones.
        /// </summary>
        public void GetPromosAsync(Action<List<Promotion>> callback)
        {
            GetPromosAsync().ContinueWith(t =>
            {
                callback?.Invoke(t.Result);
            });
        }

        public event Action<List<Video>> OnVideosLoaded;

        /// <summary>
        /// Unwraps the Response&lt;T&gt; envelope the API returns. Returns default, which is null
        /// for reference types, when the envelope or its Result is missing. Deserialization errors
        /// propagate to the caller.
        /// </summary>
        T Parse<T>(string json) 
        {
            Response<T> response = JsonConvert.DeserializeObject<Response<T>>(json);
            if (response != null && response.Result != null)
            {
                return response.Result;
            }
            return default(T);
        }
    }
}
