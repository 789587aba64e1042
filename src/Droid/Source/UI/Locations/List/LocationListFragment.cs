/*
 * Shows a searchable list of locations in two sections, nearby and all. The host fills the list
 * through SetViewModel and SetLocations. Text typed in the search box filters the adapter's
 * current lists. A near-search request geocodes the typed text and either hands several matches to
 * OnGotoSearchResults or directly shows the locations around a single match. Between OnStart and
 * OnStop, position updates run once the coarse location permission is granted, and each successful
 * fix rebuilds the list from the view model. The _addressResultsShown flag stops those rebuilds
 * from replacing results shown around a searched address.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

using Square.Picasso;
using Android.Support.V4.Content;
using Android.Support.Design.Widget;
using Android.Net;
using Android.Support.V7.Widget;

using ZalneNex.Droid.Source.UI.Base.Fragments;
using ZalneNex.Shared.ViewModels;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;
using ZalneNex.Shared.Utils;
using ZalneNex.Droid.Source.UI.Locations.List.Views;

namespace ZalneNex.Droid.Source.UI.Locations.List
{
    public class LocationListFragment : BaseFragment<IPresenterContract<IViewContract>, IViewContract>, IViewContract
    {
        private LocationListAdapter _listAdapter;

        /// <summary>
        /// Assigned by SetViewModel. If it is still null on the first text change,
        /// SearchText_TextChanged creates an empty one, so later position updates find an instance.
        /// </summary>
        private LocationsViewModel viewModel;

        private RecyclerView recyclerView;
        private EditText searchText;
        private TextView filterTextView;
        /// <summary>
        /// Set to true by FilterByAddressResult and cleared by SetLocations. While it is true,
        /// OnUpdateLocationResult leaves the list alone.
        /// </summary>
        private bool _addressResultsShown;

        public event EventHandler OnGotoFilter;

        public event Action<List<AddressResult>> OnGotoSearchResults;

        public LocationListAdapter.LocationSelectedDelegate LocationSelected { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ViewGroup view = (ViewGroup)inflater.Inflate(Resource.Layout.fragment_locationlist, container, false);

            recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recycleView1);
            recyclerView.SetLayoutManager(new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false));

            // The adapter highlights the selected row only when IsTablet returned true here.
            _listAdapter = new LocationListAdapter(IsTablet());

            recyclerView.SetAdapter(_listAdapter);
            _listAdapter.LocationSelected -= OnLocationSelected;
            _listAdapter.LocationSelected += OnLocationSelected;
            // Raised when the user taps the prompt row that the adapter shows when both sections
            // are empty.
            _listAdapter.SearchRequest += OnNearSearchRequest;

            var filterbtn = view.FindViewById<RelativeLayout>(Resource.Id.filterbtn);
            if (filterbtn != null)
            {
                // Removing the handler before adding it keeps at most one subscription.
                filterbtn.Click -= FilterButtonView_Click;
                filterbtn.Click += FilterButtonView_Click;

                filterTextView = filterbtn.FindViewById<TextView>(Resource.Id.subtitleView);
            }

            searchText = view.FindViewById<EditText>(Resource.Id.txtSearch);
            searchText.TextChanged -= SearchText_TextChanged;
            searchText.TextChanged += SearchText_TextChanged;

            // When there are no arguments or no stored id, -1 is used.
            _listAdapter.SetSelectedItemId(Arguments?.GetInt("selectedLocId", -1) ?? -1);
              
            return view;
        }

        private async void OnNearSearchRequest()
        {
            // Connectivity is checked before the lookup. When offline, a dialog is shown and no
            // search starts.
            if (!NetworkHelper.Connected())
            {
                DialogHelper.ShowNoInternet(this.Context);
                return;
            }

            var service = ServiceLocator.GetService<LocationService>();
            var result = await service.FindCurrentLocations(searchText.Text);
            // Zero matches show an error dialog. More than one match is passed to
            // OnGotoSearchResults so the host can choose one. Exactly one match is filtered at
            // once via FilterByAddressResult.
            if (result.Count == 0)
            {
                DialogHelper.ShowSimpleDialog("Fehler", "Keine Suchergebnisse gefunden!", Context);
            }
            else
            {
                if (result.Count > 1)
                {
                    OnGotoSearchResults?.Invoke(result);
                }
                else
                {
                    FilterByAddressResult(result[0]);
                }
            }
        }

        public void FilterByAddressResult(AddressResult result)
        {
            var service = ServiceLocator.GetService<LocationService>();
            // The locations returned for the address, with 50 passed through unchanged. Each one
            // gets its distance from the searched coordinates, and the adapter shows them only in
            // the nearby section.
            var locationsFiltered = service.FindLocationsByAddressResult(result, 50);
            List<LocationSubViewModel> items = new List<LocationSubViewModel>();
            foreach (var location in locationsFiltered)
            {
                items.Add(new LocationSubViewModel()
                {
                    Location = location,
                    Distance = service.CalculateDistance(result.Latitude, result.Longitude, location.Latitude, location.Longitude)
                });
            }

            ResetRecyclerView();

            // Setting the flag before filling the adapter means a position fix arriving later will
            // not overwrite these results.
            _addressResultsShown = true;
            _listAdapter.SetPerimeterResults(items, result);
        }

        public override void OnStart()
        {
            base.OnStart();

            List<string> permissions = new List<string>
            {
                Android.Manifest.Permission.AccessCoarseLocation
            };

            var neededPermissions = new List<string>();
            foreach (var p in permissions)
            {
                // Only permissions that are not yet granted are requested. If all are already
                // granted, updates start at once.
                if (ContextCompat.CheckSelfPermission(Activity, p) != Permission.Granted)
                    neededPermissions.Add(p);
            }

            if (neededPermissions.Count > 0)
            {
                // The answer arrives in OnRequestPermissionsResult under the same request code
                // 101, and updates are started there.
                RequestPermissions(neededPermissions.ToArray(), 101);
            }
            else
            {
                StartUpdateLocation();
            }
        }

        public override void OnStop()
        {
            base.OnStop();
            // Position updates run only while the fragment is started. OnStart turns them on
            // again.
            StopUpdateLocation();
        }

        private void StartUpdateLocation()
        {
            var service = ServiceLocator.GetService<LocationService>();
            // The as-cast gives null when the service's provider is not this LocationProvider
            // type, and the null-conditional call then does nothing.
            var provider = service.LocationProvider as LocationProvider;
            provider?.StartUpdateLocationRequest(Android.App.Application.Context, OnUpdateLocationResult);
        }

        private void StopUpdateLocation()
        {
            var service = ServiceLocator.GetService<LocationService>();
            var provider = service.LocationProvider as LocationProvider;
            provider?.StopUpdateLocationRequest();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Only request code 101 is handled. A single granted entry is enough to log the screen
            // and start updates. When everything is denied, nothing happens.
            switch (requestCode)
            {
                case 101:
                    bool hasAccess = false;
                    for (int i = 0; i < permissions.Length; i++)
                    {
                        Permission result = grantResults[i];
                        if (result == Permission.Granted)
                        {
                            hasAccess = true;
                        }
                    }
                    if (hasAccess)
                    {
                        TrackScreen(TrackingScreen.STANDORTE_ORTUNGSDIENSTE);
                        StartUpdateLocation();
                    }
                    break;
            }
        }

        /// <summary>
        /// Each successful position fix re-applies the view model filter and rebuilds both
        /// sections, unless the branches around a searched address are shown; this assumes
        /// SetViewModel has already been called.
        /// </summary>
        private void OnUpdateLocationResult(UpdateLocationResult result)
        {
            if (result.Success && !_addressResultsShown)
            {
                viewModel.ApplyFilter();
                SetLocations(viewModel.FilteredLocations.ToList(), viewModel.NearLocations.ToList());
            }
        }

        private void OnLocationSelected(RFLocation location)
        {
            LocationSelected?.Invoke(location);
        }

        void FilterButtonView_Click(object sender, EventArgs e)
        {
            OnGotoFilter?.Invoke(sender, e);
        }

        void SearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Creating an empty view model here means a later position fix never finds viewModel
            // null.
            if (viewModel == null)
            {
                viewModel = new LocationsViewModel();
            }
            // Filters only within the lists the adapter already holds. It does not reload data.
            _listAdapter.FilterList(searchText.Text);
        }

        public void SetViewModel(LocationsViewModel vm)
        {
            viewModel = vm;
            // SetViewModel may run before OnCreateView, when filterTextView is still null. In that
            // case only the model is stored and the label is not updated.
            if (filterTextView != null && vm != null)
            {
                filterTextView.Text = vm.FilterText;
            }
        }

        public void SetSelectedLocationId(int id)
        {
            _listAdapter.SetSelectedItemId(id);
        }

        public void SetLocations(List<RFLocation> locations, List<LocationSubViewModel> nearLocations)
        {
            ResetRecyclerView();

            // Clearing the flag lets position fixes refresh the list again after address results
            // were shown.
            _addressResultsShown = false;

            _listAdapter.SetLocations(locations, nearLocations);
            // The text already in the search box is applied again, so new data stays filtered the
            // way the user expects.
            _listAdapter.FilterList(searchText.Text);
        }

        void ResetRecyclerView()
        {
            // Discards recycled row views before the content changes. Any exception from clearing
            // the pool is caught and ignored, so the update that follows still runs.
            try
            {
                recyclerView?.GetRecycledViewPool()?.Clear();
            }
            catch (Exception)
            {
            }
        }

        public static LocationListFragment GetInstance(int selectedLocationId)
        {
            var fragment = new LocationListFragment();
            var args = new Bundle();
            // The key must match the one OnCreateView reads.
            args.PutInt("selectedLocId", selectedLocationId);
            fragment.Arguments = args;
            return fragment;
        }

        protected override System.Func<Context, IPresenterContract<IViewContract>> GetPresenterFactory()
        {
            return (appContext) =>
            {
                // The presenter receives whatever viewModel holds when the factory runs, which may
                // be null.
                var presenter = new LocationListPresenter(viewModel);
                return presenter;
            };
        }

        protected override IViewContract GetPresenterView()
        {
            return this;
        }
    }
}
