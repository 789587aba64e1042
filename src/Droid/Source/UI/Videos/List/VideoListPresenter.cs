/*
 * Holds the loaded videos and decides which of them the view shows. The constructor subscribes to
 * DataService.OnVideosLoaded, and OnDestroyed unsubscribes. A new instance starts a load; its
 * result arrives through that event, is sorted and shown, and the loading indicator is then
 * hidden. SetFilteredBrands narrows the stored list by brand without loading again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ZalneNex.Droid.Source.UI.Base.Presenters;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;

namespace ZalneNex.Droid.Source.UI.Videos.List
{
    public class VideoListPresenter : IPresenterContract<IViewContract>
    {
        IViewContract _view;
        private List<Video> _videos = new List<Video>();

        private DataService _dataService;
        public VideoListPresenter()
        {
            this._dataService = ServiceLocator.GetService<DataService>();
            _dataService.OnVideosLoaded += DataService_OnVideosLoaded;
        }

        public void OnDestroyed()
        {
            _dataService.OnVideosLoaded -= DataService_OnVideosLoaded;
        }

        public void OnRestoreState(Android.OS.Bundle savedState)
        {
        }

        public void OnSaveState(Android.OS.Bundle outState)
        {
        }

        public void OnViewAttached(IViewContract view, bool newInstance)
        {
            _view = view;

            if (newInstance)
            {
                // The returned task is not awaited; the videos reach this presenter only through
                // the OnVideosLoaded event.
                _dataService.GetVideos(false);
                _view.SetLoadingIndicatorVisibility(true);
            }
        }

        public void OnViewDetached()
        {
            _view = null;
        }

        public void PlayVideo(Video video)
        {
        }

        public void SetFilteredBrands(List<string> brands)
        {
            
            // A single entry starting with "Alle" means no filtering; before the videos have
            // loaded, _videos is empty and so is the list shown.
            if (brands.Count == 1 && brands[0].StartsWith("Alle"))
            {
                _view.SetVideos(_videos);
            }
            else
            {
                // Example: brands [Alle Lieferanten, A, B] has three entries, so the branch above
                // is skipped and only videos whose Brand is A or B are shown.
                _view.SetVideos(_videos.Where(x => brands.Contains(x.Brand)).ToList());
            }

        }

        private void DataService_OnVideosLoaded(List<Video> videos)
        {
            try
            {
                if (videos != null)
                {
                    _videos = videos;
                    // Sorts the list in place by UID, highest first: UIDs 3, 7, 5 become 7, 5, 3.
                    _videos.Sort((Video x, Video y) => { return y.UID.CompareTo(x.UID); });
                    _view?.SetVideos(_videos);
                }

                // The indicator is hidden even when videos is null, so a null result does not
                // leave it showing.
                _view?.SetLoadingIndicatorVisibility(false);
            }
            catch (Exception e)
            {
            }
        }

    }
}
