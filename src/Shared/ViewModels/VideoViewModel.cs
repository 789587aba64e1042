/*
 * Loads videos with the highest UID first and passes their brands to the brand filter. Videos
 * holds every entry, and FilteredVideos holds those the filter passes; IsLoading stays set while a
 * load runs. ReloadOnVideoExpiration sends a HEAD request for one preview link and reloads
 * everything when the server answers Forbidden. Each VideoSubViewModel fixes its preview link when
 * it is created and fetches its playback link only in UpdateVideoUrl.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;
using System.Net;

namespace ZalneNex.Shared.ViewModels
{
    public class VideoViewModel : RfBaseViewModel
    {
        ObservableCollection<VideoSubViewModel> videos = new ObservableCollection<VideoSubViewModel>();
        ObservableCollection<VideoSubViewModel> filteredVideos;
        public VideoFilterViewModel Filter { get; set; } = new VideoFilterViewModel();

        bool isLoading;

        /// <summary>
        /// Async void: callers cannot await it. A null result from GetVideos loads no videos.
        /// </summary>
        public async void Load()
        {
            IsLoading = true;

            var data = (await ServiceLocator.GetService<DataService>().GetVideos())?.OrderByDescending(o => o.UID) ?? Enumerable.Empty<Video>();
            
            // The filter must be loaded before UpdateFilteredVideos runs, because that call asks
            // it for the brand selection.
            Filter.Load(data);

            // A reload replaces the entries, whose links may have expired.
            Videos.Clear();
            foreach (var o in data)
            {
                Videos.Add(new VideoSubViewModel(o));
            }
            
            UpdateFilteredVideos();

            IsLoading = false;
        }

        public void UpdateFilteredVideos()
        {
            // A new collection is assigned rather than refilled, so bindings receive a single
            // FilteredVideos change.
            FilteredVideos = new ObservableCollection<VideoSubViewModel>(Filter.FilterVideos(Videos));
        }

        public async void ReloadOnVideoExpiration()
        {
            IsLoading = true;

            // Only the first entry is checked, which after Load is the video with the highest UID.
            // With no videos or no preview link, no request is sent and loading ends.
            var url = videos.FirstOrDefault()?.PreviewUrl;

            if (!string.IsNullOrEmpty(url))
            {
                var code = await ServiceLocator.GetService<ApiService>().HeadRequest(url);

                // Any status other than Forbidden, including success, keeps the current list.
                if (code == HttpStatusCode.Forbidden)
                {
                    // Load is not awaited; it keeps IsLoading set until it is done.
                    Load();
                    return;
                }
            }

            IsLoading = false;
        }

        public ObservableCollection<VideoSubViewModel> Videos
        {
            get
            {
                return videos;
            }
            set
            {
                SetProperty(ref videos, value);
            }
        }

        public ObservableCollection<VideoSubViewModel> FilteredVideos
        {
            get
            {
                return filteredVideos;
            }
            set
            {
                SetProperty(ref filteredVideos, value);
            }
        }

        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                SetProperty(ref isLoading, value);
            }
        }

        string currentVideoUrl;
        public string CurrentVideoUrl
        {
            get
            {
                return currentVideoUrl;
            }
            set
            {
                SetProperty(ref currentVideoUrl, value);
            }
        }
    }

    public class VideoSubViewModel : RfBaseViewModel
    {
        Video video;
        string videoUrl;
        string previewUrl;

        public VideoSubViewModel(Video video)
        {
            Video = video;

            // The preview link is taken only once, here; a reload creates new wrappers and so new
            // links.
            PreviewUrl = video.GetImageUrl("preview");
        }

        public Video Video
        {
            get
            {
                return video;
            }
            set
            {
                SetProperty(ref video, value);
            }
        }

        public string VideoUrl
        {
            get
            {
                return videoUrl;
            }
            set
            {
                SetProperty(ref videoUrl, value);
            }
        }

        public string PreviewUrl
        {
            get
            {
                return previewUrl;
            }
            set
            {
                SetProperty(ref previewUrl, value);
            }
        }

        public void UpdateVideoUrl()
        {
            // Fetches the medium variant link on demand, and each call also records a video detail
            // screen view.
            VideoUrl = Video.GetVideoUrl("medium");
            
            ServiceLocator.GetService<TrackingService>().TrackScreen(TrackingScreen.VIDEOS_DETAIL);
        }
    }
}
