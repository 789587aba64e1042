/*
 * Shows the video list and opens a chosen video in another app. The presenter pushes the loaded or
 * filtered videos through SetVideos and toggles the loading indicator. The hosting activity
 * forwards brand filters through SetFilteredBrands to the presenter, and the filter button raises
 * OnGotoFilter so the activity can show the filter fragment. A tap in the adapter reaches
 * OnVideoClicked, which tracks the screen, checks connectivity and hands the video URL to an
 * external player.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using ZalneNex.Droid.Source.UI.Base.Fragments;
using ZalneNex.Droid.Source.UI.Videos;
using ZalneNex.Droid.Source.UI.Videos.List.Views;
using Android.Support.V7.Widget;
using ZalneNex.Shared.Models;
using Android.Net;
using Android.Widget;
using Android.Support.V4.App;
using ZalneNex.Shared.Services;
using Plugin.Settings;
using ZalneNex.Droid.Source.UI.Base.Presenters;
using System.Collections.Generic;
using ZalneNex.Shared.Utils;

namespace ZalneNex.Droid.Source.UI.Videos.List
{
    public class VideoListFragment : BaseFragment<IPresenterContract<IViewContract>, IViewContract>, IViewContract
    {
        /// <summary>
        /// A field kept across view recreation, so the items given to SetItems and the click
        /// handler outlive any single view.
        /// </summary>
        VideoListAdapter _videoListAdapter = new VideoListAdapter();


        View _loadingIndicator;

        public event EventHandler OnGotoFilter;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var inflatedView = (ViewGroup)inflater.Inflate(Resource.Layout.fragment_video_list_content, container, false);

            // The adapter is a field and outlives a recreated view, so the handler is removed
            // before it is added again; it stays added once.
            _videoListAdapter.OnVideoClick -= OnVideoClicked;
            _videoListAdapter.OnVideoClick += OnVideoClicked;

            var videoListContent = inflatedView.FindViewById<RecyclerView>(Resource.Id.RecyclerViewList);

            // A resource flag picks the layout: a three-column grid when it is set, a
            // single-column list otherwise.
            if (Resources.GetBoolean(Resource.Boolean.showroom_grid_videos))
            {
                videoListContent.SetLayoutManager(new GridLayoutManager(Context, 3));
            }
            else
            {
                videoListContent.SetLayoutManager(new LinearLayoutManager(Context));
            }

            videoListContent.SetAdapter(_videoListAdapter);

            // The filter button is optional in the layout. It belongs to the newly inflated view,
            // so its handler is added once per view.
            var _filterButtonView = inflatedView.FindViewById<RelativeLayout>(Resource.Id.filterButtonView);
            if (_filterButtonView != null)
            {
                _filterButtonView.Click += FilterButtonView_Click;
            }

            // SetLoadingIndicatorVisibility dereferences this field, so that call needs this
            // method to have run first.
            _loadingIndicator = inflatedView.FindViewById<View>(Resource.Id.loadingIndicator);

            return inflatedView;
        }

        private void FilterButtonView_Click(object sender, EventArgs e)
        {
            OnGotoFilter?.Invoke(this, EventArgs.Empty);
        }

        void OnVideoClicked(Video video)
        {
            // The detail screen is tracked before the connectivity check, so it is recorded even
            // when the video cannot be opened.
            TrackScreen(TrackingScreen.VIDEOS_DETAIL);
            try
            {
                if(!NetworkHelper.Connected())
                {
                    DialogHelper.ShowNoInternet(Context);
                    return;
                }

                string videoUrl = video.GetVideoUrl("medium");
                if (!string.IsNullOrEmpty(videoUrl))
                {
                    var intent = new Intent(Intent.ActionView);
                    intent.SetDataAndType(Android.Net.Uri.Parse(videoUrl), "video/*");
                    Context.StartActivity(intent);
                }
            }
            catch (Exception e)
            {
            }
        }

        public void SetVideos(List<Video> items)
        {
            // Post runs the adapter update from the view's message queue on the UI thread. When
            // the fragment has no view, View is null and the items are dropped.
            View?.Post(() =>
            {
                _videoListAdapter.SetItems(items);
            });
        }

        public void SetFilteredBrands(List<string> brands)
        {
            Presenter?.SetFilteredBrands(brands);
        }

        public void SetLoadingIndicatorVisibility(bool visible)
        {
            _loadingIndicator.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Attaches an empty arguments bundle.
        /// </summary>
        public static VideoListFragment GetInstance()
        {
            var videoListFragment = new VideoListFragment();
            var args = new Bundle();
            videoListFragment.Arguments = args;
            return videoListFragment;
        }

        /// <summary>
        /// Each fragment gets a new VideoListPresenter, and the context argument is not used.
        /// </summary>
        protected override System.Func<Android.Content.Context, IPresenterContract<IViewContract>> GetPresenterFactory()
        {
            return (appContext) =>
            {
                return new VideoListPresenter();
            };

        }

        protected override IViewContract GetPresenterView()
        {
            return this;
        }
    }
}
