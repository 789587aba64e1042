/*
 * Shows one location in detail: the location id is read from the fragment's arguments, the
 * location is loaded from DataService, and it is displayed through a LocationDetailAdapter in a
 * vertical RecyclerView. The location's title is also shown upper-cased in the header. GetInstance
 * creates the fragment with the id stored in its arguments bundle. Action requests raised by the
 * adapter are passed on to whoever has set LocationActionRequested. The presenter factory gives
 * the loaded location to a LocationDetailPresenter.
 */
using System;

using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Square.Picasso;

using ZalneNex.Droid.Source.UI.Base.Activities;
using ZalneNex.Droid.Source.UI.Base.Fragments;
using ZalneNex.Droid.Source.UI.Base.Presenters;
using ZalneNex.Droid.Source.UI.Locations.Details.Views;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;
using Microsoft.AppCenter.Analytics;

using Android.Support.V7.Widget;

namespace ZalneNex.Droid.Source.UI.Locations.Details
{
    public class LocationDetailFragment : BaseFragment<IPresenterContract<IViewContract>, IViewContract>, IViewContract
    {
        /// <summary>
        /// Loaded in OnCreateView from the argument id and shared by the adapter, the header and
        /// the presenter factory.
        /// </summary>
        RFLocation location;

        LocationDetailAdapter _listAdapter;

        public LocationDetailAdapter.OnLocationActionRequested LocationActionRequested { get; set; }

        /// <summary>
        /// Stays -1 until OnCreateView reads the arguments, so GetLocationId returns -1 before that
        /// or when no arguments were set.
        /// </summary>
        int _locationId = -1;

        public LocationDetailFragment()
        {

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ViewGroup view = (ViewGroup)inflater.Inflate(Resource.Layout.content_location_details, container, false);

            var dataService = ServiceLocator.GetService<DataService>();
            if (Arguments != null)
            {
                // The key must match the one GetInstance writes.
                _locationId = Arguments.GetInt("_locationId");
                location = dataService.GetLocation(_locationId);

                _listAdapter = new LocationDetailAdapter(location);
                // The lambda reads the LocationActionRequested property at the moment the adapter
                // raises the event, so a handler assigned after the view was created still
                // receives the request.
                _listAdapter.LocationActionRequested += (a, l) =>
                {
                    LocationActionRequested?.Invoke(a, l);
                };
            }

            var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recycleView1);
            recyclerView.SetLayoutManager(new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false));
            recyclerView.SetAdapter(_listAdapter);

            var header = view.FindViewById<TextView>(Resource.Id.txtHeader);
            // The header view is optional in the layout. When it is missing, the title is simply
            // not shown.
            if (header != null)
            {
                header.Text = location.Title.ToUpper();
            }

            return view;
        }

        /// <summary>
        /// The id is stored in Arguments rather than in a field because Android restores a
        /// fragment's arguments bundle when it recreates the fragment.
        /// </summary>
        public static LocationDetailFragment GetInstance(int locationId)
        {
            var fragment = new LocationDetailFragment();
            var args = new Bundle();
            args.PutInt("_locationId", locationId);
            fragment.Arguments = args;
            return fragment;
        }

        protected override Func<Context, IPresenterContract<IViewContract>> GetPresenterFactory()
        {
            return (appContext) =>
            {
                var presenter = new LocationDetailPresenter(location);
                return presenter;
            };
        }

        protected override IViewContract GetPresenterView()
        {
            return this;
        }

        public int GetLocationId()
        {
            return _locationId;
        }
    }
}
