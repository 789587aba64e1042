using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using ZalneNex.Droid.Source.UI.Appointment;
using ZalneNex.Droid.Source.UI.Base.Activities;
using ZalneNex.Droid.Source.UI.Locations.Details;
using ZalneNex.Droid.Source.UI.Locations.Details.Views;
using ZalneNex.Droid.Source.UI.Locations.List;
using ZalneNex.Droid.Source.UI.Locations.SearchFilter;
using ZalneNex.Droid.Source.UI.Suppliers.Filter;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;
using ZalneNex.Shared.ViewModels;

namespace ZalneNex.Droid.Source.UI.Locations.Detail
{
    /// <summary>
    /// Branch screen: the list with category filter and address results; a tap shows the branch
    /// detail over the list, or beside it where the layout has a right container.
    /// </summary>
    [Activity(Label = "STANDORTE", ScreenOrientation = ScreenOrientation.Behind)]
    public class LocationDetailActivity : BaseActivity
    {
        readonly string LocationsFragmentTag = "locations";
        readonly string FilterFragmentTag = "filter";
        readonly string DetailsFragmentTag = "details";
        readonly string SearchFragmentTag = "search";

        private ViewGroup _containerLeft;
        private ViewGroup _containerRight;

        /// <summary>
        /// Shared with the list's presenter, so the filter selection applies to the list.
        /// </summary>
        private readonly LocationsViewModel _viewModel = new LocationsViewModel();

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            LayoutInflater.Inflate(Resource.Layout.activity_locations, FindViewById<ViewGroup>(Resource.Id.content_frame));
            _containerLeft = FindViewById<ViewGroup>(Resource.Id.container_left);
            _containerRight = FindViewById<ViewGroup>(Resource.Id.container_right);

            // Keeps the list's highlight in step with the details shown.
            SupportFragmentManager.BackStackChanged += (s, e) =>
            {
                var details = SupportFragmentManager.FindFragmentByTag(DetailsFragmentTag) as LocationDetailFragment;
                GetListFragment()?.SetSelectedLocationId(details?.GetLocationId() ?? -1);
            };

            if (savedInstanceState == null)
            {
                // Two panes start with the first branch of the list selected and shown.
                RFLocation first = null;
                if (_containerRight != null)
                {
                    await _viewModel.Load();
                    _viewModel.ApplyFilter();
                    first = _viewModel.FilteredLocations.FirstOrDefault();
                }

                var filterFragment = FilterListFragment.GetInstance("KATEGORIE AUSWÄHLEN", FilterMode.Locations);
                var transaction = SupportFragmentManager.BeginTransaction()
                    .Replace(_containerLeft.Id, LocationListFragment.GetInstance(first?.UID ?? -1), LocationsFragmentTag)
                    .Add(Resource.Id.content_frame, filterFragment, FilterFragmentTag)
                    .Hide(filterFragment);
                if (first != null)
                {
                    transaction.Replace(_containerRight.Id, LocationDetailFragment.GetInstance(first.UID), DetailsFragmentTag);
                }
                // Two panes load the branches first, which may end after the activity was
                // destroyed, or stopped with its state saved.
                if (!IsDestroyed)
                {
                    transaction.CommitAllowingStateLoss();
                }
            }
        }

        /// <summary>
        /// Wires fragment events here so that fragments restored by the system are subscribed too;
        /// the list gets the view model before its presenter is made.
        /// </summary>
        public override void OnAttachFragment(Android.Support.V4.App.Fragment fragment)
        {
            base.OnAttachFragment(fragment);

            if (fragment is LocationListFragment list)
            {
                list.SetViewModel(_viewModel);
                list.LocationSelected += OnLocationSelected;
                list.OnGotoFilter += OnGotoFilter;
                list.OnGotoSearchResults += OnGotoSearchResults;
            }
            else if (fragment is FilterListFragment filter)
            {
                filter.OnFilterIdsAppliedEvent += OnFilterIdsApplied;
                filter.OnCloseEvent += (s, e) => { SupportFragmentManager.PopBackStack(); };
            }
            else if (fragment is LocationDetailFragment details)
            {
                details.LocationActionRequested += OnLocationActionRequested;
            }
            else if (fragment is SearchFilterFragment search)
            {
                search.OnAddressSelected += OnAddressSelected;
            }
        }

        private LocationListFragment GetListFragment()
        {
            return SupportFragmentManager.FindFragmentByTag(LocationsFragmentTag) as LocationListFragment;
        }

        private void OnGotoFilter(object sender, EventArgs e)
        {
            var fragment = SupportFragmentManager.FindFragmentByTag(FilterFragmentTag);
            if (fragment != null)
            {
                SupportFragmentManager.BeginTransaction().SetTransition(Android.Support.V4.App.FragmentTransaction.TransitFragmentFade).Show(fragment).AddToBackStack(null).Commit();
            }
        }

        /// <summary>
        /// Each change of the checked categories is accepted at once; the "Alle Standorte" id -1
        /// matches no category, so it alone leaves all branches.
        /// </summary>
        private void OnFilterIdsApplied(object sender, List<int> ids)
        {
            foreach (var category in _viewModel.Filter.Filters)
            {
                category.SetIsSelected(ids.Contains(category.Id), null);
            }
            _viewModel.Filter.AcceptSelection();
            _viewModel.ApplyFilter();

            var list = GetListFragment();
            list?.SetViewModel(_viewModel);
            list?.SetLocations(_viewModel.FilteredLocations.ToList(), _viewModel.NearLocations.ToList());
        }

        private void OnGotoSearchResults(List<AddressResult> results)
        {
            var fragment = new SearchFilterFragment();
            fragment.SetAddressList(results);
            // The results come after the address search, which may end once the state is saved.
            SupportFragmentManager.BeginTransaction().Add(_containerLeft.Id, fragment, SearchFragmentTag).AddToBackStack(null).CommitAllowingStateLoss();
        }

        private void OnAddressSelected(AddressResult result)
        {
            SupportFragmentManager.PopBackStack();
            GetListFragment()?.FilterByAddressResult(result);
        }

        /// <summary>
        /// On one pane the details are layered over the list, so back returns to the list as it was.
        /// </summary>
        private void OnLocationSelected(RFLocation location)
        {
            var fragment = LocationDetailFragment.GetInstance(location.UID);
            var transaction = SupportFragmentManager.BeginTransaction().SetTransition(Android.Support.V4.App.FragmentTransaction.TransitFragmentFade);
            if (_containerRight != null)
            {
                transaction.Replace(_containerRight.Id, fragment, DetailsFragmentTag);
            }
            else
            {
                transaction.Add(_containerLeft.Id, fragment, DetailsFragmentTag);
            }
            transaction.AddToBackStack(null).Commit();
        }

        private void OnLocationActionRequested(LocationAction action, RFLocation location)
        {
            switch (action)
            {
                case LocationAction.CallPhone:
                    StartActivity(new Intent(Intent.ActionDial, Android.Net.Uri.Parse("tel:" + location.Phone)));
                    break;
                case LocationAction.SendMail:
                    var emailIntent = new Intent(Intent.ActionSend);
                    emailIntent.PutExtra(Intent.ExtraEmail, new[] { location.EMail });
                    emailIntent.SetType("message/rfc822");
                    StartActivity(Intent.CreateChooser(emailIntent, "Email senden..."));
                    break;
                case LocationAction.CalculateRoute:
                    var geo = string.Format(CultureInfo.InvariantCulture, "geo:{0},{1}?q={0},{1}({2})", location.Latitude, location.Longitude, System.Uri.EscapeDataString(location.Title));
                    StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(geo)));
                    break;
                case LocationAction.SendAppointment:
                    StartActivity(AppointmentActivity.GetLaunchIntent(this, location.UID));
                    break;
            }
        }

        public static Intent GetLaunchIntent(Context context)
        {
            return new Intent(context, typeof(LocationDetailActivity));
        }
    }
}
