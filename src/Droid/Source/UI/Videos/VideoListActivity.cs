/*
 * Hosts the video list and the filter list in the same container and switches between them. On
 * first creation both fragments are added under fixed tags, with the filter hidden. Opening the
 * filter shows it on the back stack, so the close button or Back pops it and hides it again.
 * OnAttachFragment connects fragment events to the activity. Applied filters are routed by tag to
 * the video list fragment, which passes them to its presenter.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using ZalneNex.Droid.Source.UI.Base.Activities;
using ZalneNex.Droid.Source.UI.Filter.List;
using ZalneNex.Droid.Source.UI.Videos.List;

namespace ZalneNex.Droid.Source.UI.Videos
{
    [Activity(Label = "VIDEOS", ScreenOrientation = ScreenOrientation.Portrait)]
    public class VideoListActivity : BaseActivity
    {
        ViewGroup _containerMain;
        ViewGroup _containerPopup;
        /// <summary>
        /// Tags used to find the fragments again, including after the activity is recreated.
        /// </summary>
        readonly string FilterFragmentTag = "filter";
        readonly string VideosFragmentTag = "videos";
        /// <summary>
        /// Runs for each fragment attached to this activity, including fragments restored after
        /// recreation, so their events connect to the current activity.
        /// </summary>
        public override void OnAttachFragment(Android.Support.V4.App.Fragment fragment)
        {
            base.OnAttachFragment(fragment);
            if (fragment is VideoListFragment)
            {
                ((VideoListFragment)fragment).OnGotoFilter += VideoListActivity_OnGotoFilter;
            }
            else if (fragment is FilterListFragment)
            {
                var filterListFragment = (FilterListFragment)fragment;
                filterListFragment.OnFiltersAppliedEvent += VideoListActivity_OnFiltersAppliedEvent;
                filterListFragment.OnCloseEvent += (s, e) =>
                {
                    // Popping the back stack reverses the show transaction, hiding the filter list
                    // again.
                    SupportFragmentManager.PopBackStack();
                };
            }
        }

        private void VideoListActivity_OnFiltersAppliedEvent(object sender, List<string> brands)
        {
            // The fragment is looked up by tag each time instead of through a stored reference, so
            // a recreated fragment is reached too. When none exists, the brands are dropped.
            var videos = SupportFragmentManager.FindFragmentByTag(this.VideosFragmentTag) as VideoListFragment;
            if (videos != null)
            {
                videos.SetFilteredBrands(brands);
            }
        }

        private void VideoListActivity_OnGotoFilter(object sender, EventArgs e)
        {
            var filters = SupportFragmentManager.FindFragmentByTag(FilterFragmentTag);

            // Nothing happens when the filter fragment is missing. The show is added to the back
            // stack with a null name, so a single pop undoes it.
            if (filters != null)
            {
                SupportFragmentManager
                .BeginTransaction()
                .SetTransition(Android.Support.V4.App.FragmentTransaction.TransitFragmentOpen)
                .Show(filters)
                .AddToBackStack(null)
                .Commit();
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var inflatedView = LayoutInflater.Inflate(Resource.Layout.Content_VideoList, FindViewById<ViewGroup>(Resource.Id.content_frame));
            _containerMain = FindViewById<ViewGroup>(Resource.Id.container_main);
            _containerPopup = FindViewById<ViewGroup>(Resource.Id.container_popup);

            // Replace clears the main container. The filter fragment is then added on top and
            // hidden in the same transaction.
            if (savedInstanceState == null)
            {
                var filter = new FilterListFragment();
                SupportFragmentManager
                .BeginTransaction()
                .Replace(_containerMain.Id, VideoListFragment.GetInstance(), VideosFragmentTag)
                .Add(_containerMain.Id, filter, FilterFragmentTag)
                .Hide(filter)
                .Commit();
            }
            else
            {
                // After recreation the fragment manager restores both fragments, and the filter is
                // hidden again so the screen opens on the video list.
                var filters = SupportFragmentManager.FindFragmentByTag(FilterFragmentTag);
                if (filters != null)
                {
                    SupportFragmentManager
                    .BeginTransaction()
                    .Hide(filters)
                    .Commit();
                }
            }
        }

        public static Intent GetLaunchIntent(Context context)
        {
            return new Intent(context, typeof(VideoListActivity));
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The filter menu item is inflated only on tablets; elsewhere the filter opens only
            // through OnGotoFilter from the video list.
            if (IsTablet())
            {
                MenuInflater.Inflate(Resource.Menu.menu_videos, menu);
            }

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_filter)
            {
                // Reuses the filter button path, so both open the filter the same way.
                this.VideoListActivity_OnGotoFilter(this, EventArgs.Empty);
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
