/*
 * Runs an appointment inquiry screen for one location. It reads a location id from the launching
 * intent and loads that location, or the first of all locations when the id is not positive, and
 * finishes if none results. An inquiry fragment is placed in the full container, and each child
 * fragment's events are wired in OnAttachFragment. The inquiry's location-select request stacks a
 * filter list fragment, whose applied ids replace the inquiry's location before it is popped, and
 * a sent inquiry finishes the activity. Fragments are found again by string tag, so the tag used
 * when adding must match the one looked up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using ZalneNex.Droid.Source.UI.Base.Activities;
using ZalneNex.Droid.Source.UI.Appointment.Inquiry;
using ZalneNex.Droid.Source.UI.Suppliers.Filter;
using ZalneNex.Shared.Services;
using ZalneNex.Shared.ViewModels;
using ZalneNex.Droid.Source.UI.Locations.List;
using Android.Support.V7.Widget;
using ZalneNex.Droid.Source.UI.Locations.List.Views;
using static Android.Support.V7.Widget.Toolbar;
using ZalneNex.Shared.Models;

namespace ZalneNex.Droid.Source.UI.Appointment
{
    /// <summary>
    /// BaseActivity.OnCreate may still set RequestedOrientation at runtime, which takes precedence
    /// over this attribute.
    /// </summary>
    [Activity(Label = "TERMINANFRAGE", ScreenOrientation = ScreenOrientation.Behind)]
    public class AppointmentActivity : BaseActivity
    {
        /// <summary>
        /// Each tag is both the name given when a fragment is added and the key FindFragmentByTag
        /// uses to find it again.
        /// </summary>
        private readonly string FilterFragmentTag = "filter";
        private readonly string LocationsFragmentTag = "locations";
        private readonly string AppointmentFragmentTag = "appointment";
        private LocationsViewModel _viewModel = new LocationsViewModel();

        private ViewGroup _containerLeft;
        private ViewGroup _containerRight;
        private DataService _dataService;

        /// <summary>
        /// Control returns to Android at the await below, so the fragment transaction may run after
        /// other lifecycle callbacks.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);

            // A missing intent and a missing extra both give -1. GetLaunchIntent(context) also
            // stores -1, so the first location is used.
            var locationId = Intent?.GetIntExtra("locationId", -1) ?? -1;
            _dataService = ServiceLocator.GetService<DataService>();

            var location = default(Shared.Models.RFLocation);
            // Zero and negative ids fall through to the full list.
            if (locationId > 0)
            {
                location = _dataService.GetLocation(locationId);
            }
            else
            {
                location = (await _dataService.GetLocations()).FirstOrDefault();
            }


            // Neither lookup produced a location, so the screen closes without adding a fragment.
            if(location == null)
            {
                Finish();
                return;
            }

            // After recreation the fragment manager restores the inquiry fragment itself; adding
            // it again would duplicate it. The locations may arrive after the activity was
            // destroyed, or stopped with its state saved, so nothing is added to a destroyed one
            // and the commit allows state loss.
            if (savedInstanceState == null && !IsDestroyed)
            {
                var appointmentInquiryFragment = new AppointmentInquiryFragment();
                appointmentInquiryFragment.SetLocation(location);
                SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.containerFull, appointmentInquiryFragment, AppointmentFragmentTag)
                    .CommitAllowingStateLoss();
            }
        }

        /// <summary>
        /// Handlers are attached here, not where fragments are created, so fragments the fragment
        /// manager restores after recreation are wired as well.
        /// </summary>
        public override void OnAttachFragment(Android.Support.V4.App.Fragment fragment)
        {
            base.OnAttachFragment(fragment);
            if (fragment is AppointmentInquiryFragment)
            {
                (fragment as AppointmentInquiryFragment).OnInquirySentEvent += AppointmentFragment_OnInquirySentEvent;
                (fragment as AppointmentInquiryFragment).OnLocationSelectEvent += AppointmentFragment_OnLocationSelectEvent;
            }
            else if (fragment is FilterListFragment)
            {
                (fragment as FilterListFragment).OnFilterIdsAppliedEvent += OnFiltersAppliedEvent;
                (fragment as FilterListFragment).OnCloseEvent += (s, e) => { SupportFragmentManager.PopBackStack(); };
            }
            else if (fragment is LocationListFragment)
            {
                (fragment as LocationListFragment).LocationSelected += OnLocationSelected;
                (fragment as LocationListFragment).OnGotoFilter += GotoLocationFilter;
            }
        }

        /// <summary>
        /// The default of -1 makes OnCreate fall back to the first location.
        /// </summary>
        public static Intent GetLaunchIntent(Context context, int locationId = -1)
        {
            var intent = new Intent(context, typeof(AppointmentActivity));
            intent.PutExtra("locationId", locationId);
            return intent;
        }

        /// <summary>
        /// The chosen location replaces the inquiry's location. The back stack is popped only when
        /// _containerRight is null.
        /// </summary>
        private void OnLocationSelected(Shared.Models.RFLocation location)
        {
            var fragment = SupportFragmentManager.FindFragmentByTag(AppointmentFragmentTag) as AppointmentInquiryFragment;
            fragment.SetLocation(location);

            if (_containerRight == null)
            {
                SupportFragmentManager.PopBackStack();
            }
        }

        /// <summary>
        /// An existing filter fragment is shown again as a new back-stack entry, so Back reverses
        /// the show. If no filter fragment is present, nothing happens.
        /// </summary>
        private void GotoLocationFilter(object sender, EventArgs e)
        {
            var fragment = SupportFragmentManager.FindFragmentByTag(FilterFragmentTag);
            if (fragment != null)
            {
                SupportFragmentManager.BeginTransaction()
                    .SetTransition(Android.Support.V4.App.FragmentTransaction.TransitFragmentOpen)
                    .Show(fragment)
                    .AddToBackStack(null)
                    .Commit();
            }
        }

        private void AppointmentFragment_OnLocationSelectEvent(object sender, EventArgs e)
        {
            // This guard keeps a second filter fragment from being stacked while one is already
            // present.
            if (SupportFragmentManager.FindFragmentByTag(FilterFragmentTag) != null)
            {
                return;
            }
            // Add rather than Replace keeps the inquiry fragment and its state underneath the
            // filter list.
            FilterListFragment fragment = FilterListFragment.GetInstance("BAD-CENTER AUSWÄHLEN", FilterMode.BadCenter);
            SupportFragmentManager.BeginTransaction()
                .Add(Resource.Id.containerFull, fragment, FilterFragmentTag)
                .AddToBackStack(null)
                .Commit();
        }

        /// <summary>
        /// Only the first applied id is used: ids [7, 3] set location 7. An empty list changes
        /// nothing but still closes the filter.
        /// </summary>
        private void OnFiltersAppliedEvent(object sender, List<int> e)
        {

            var fragment = SupportFragmentManager.FindFragmentByTag(AppointmentFragmentTag) as AppointmentInquiryFragment;
            if (fragment != null && e.Count > 0)
            {
                fragment.SetLocation(_dataService.GetLocation(e.First()));
            }
            SupportFragmentManager.PopBackStack();
        }

        /// <summary>
        /// Sending the inquiry ends the whole screen.
        /// </summary>
        private void AppointmentFragment_OnInquirySentEvent(object sender, EventArgs e)
        {
            Finish();
        }

    }
}
