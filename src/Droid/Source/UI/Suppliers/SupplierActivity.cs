/*
 * Hosts the supplier screens: a supplier list, a details pane and a filter overlay kept hidden
 * until requested. The layout decides between two panes, with details on the right, and one pane,
 * where details are stacked over the list. OnAttachFragment wires list and filter events to this
 * activity, covering fragments created here as well as those restored by the fragment manager.
 * Fragments are found again by tag, and a back stack listener keeps the list's selected supplier
 * in line with the details fragment on screen.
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
using ZalneNex.Droid.Source.UI.Suppliers.Details;
using ZalneNex.Droid.Source.UI.Suppliers.Filter;
using ZalneNex.Droid.Source.UI.Suppliers.List;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;

namespace ZalneNex.Droid.Source.UI.Suppliers
{
    [Activity(Label = "LIEFERANTEN", ScreenOrientation = ScreenOrientation.Behind)]
    public class SupplierActivity : BaseActivity
    {
        /// <summary>
        /// Lookups after recreation and in the handlers rely on these tags, so every add or replace
        /// must use the matching one.
        /// </summary>
        readonly string SuppliersFragmentTag = "suppliers";
        readonly string FilterFragmentTag = "filter";
        readonly string DetailsFragmentTag = "details";

        private ViewGroup _containerLeft;
        private ViewGroup _containerRight;

        public override void OnAttachFragment(Android.Support.V4.App.Fragment fragment)
        {
            base.OnAttachFragment(fragment);

            // Runs for every attached fragment, restored ones included, so events are wired here.
            // Closing the filter pops the back stack, which reverses the Show pushed by
            // SupplierActivity_OnGotoFilter when that is the top entry, hiding the overlay.
            if (fragment is SupplierListFragment)
            {
                (fragment as SupplierListFragment).OnSupplierSelected += SupplierSelected;

                (fragment as SupplierListFragment).OnGotoFilter += SupplierActivity_OnGotoFilter;
            }
            else if (fragment is FilterListFragment)
            {
                (fragment as FilterListFragment).OnFiltersAppliedEvent += SupplierActivity_OnFiltersAppliedEvent;
                (fragment as FilterListFragment).OnCloseEvent += (s,e) => { this.SupportFragmentManager.PopBackStack(); };
            }
        }

        private void SupplierActivity_OnFiltersAppliedEvent(object sender, List<string> categories)
        {
            // Without a list fragment under that tag the categories are dropped.
            var fragment = this.SupportFragmentManager.FindFragmentByTag(SuppliersFragmentTag) as SupplierListFragment;
            fragment?.SetFilteredCategories(categories);
        }

        private void SupplierActivity_OnGotoFilter(object sender, EventArgs e)
        {
            Android.Support.V4.App.Fragment fragment = this.SupportFragmentManager.FindFragmentByTag(FilterFragmentTag);

            // The overlay was added hidden in OnCreate; showing it on the back stack lets Back or
            // the header tap hide it again.
            if (fragment != null)
            {
                this.SupportFragmentManager.BeginTransaction().SetTransition(Android.Support.V4.App.FragmentTransaction.TransitFragmentFade).Show(fragment).AddToBackStack(null).Commit();
            }
        }

        private void SupplierSelected(Supplier sup)
        {
            TrackScreen(Shared.Services.TrackingScreen.LIEFERANTEN_DETAIL);

            // Two panes: details replace the right pane. One pane: details are added over the list
            // in the left container, and popping returns to the list.
            if(_containerRight != null)
            {
                this.SupportFragmentManager.BeginTransaction().SetTransition(Android.Support.V4.App.FragmentTransaction.TransitFragmentFade).Replace(_containerRight.Id, SupplierDetailFragment.GetInstance(sup), DetailsFragmentTag).AddToBackStack(null).Commit();
            }
            else
            {
                this.SupportFragmentManager.BeginTransaction().SetTransition(Android.Support.V4.App.FragmentTransaction.TransitFragmentFade).Add(_containerLeft.Id, SupplierDetailFragment.GetInstance(sup), DetailsFragmentTag).AddToBackStack(null).Commit();
            }
        }

        /// <summary>
        /// Being async void, OnCreate returns to Android at the await; on first creation the
        /// fragments and the back stack listener are set up only after the suppliers arrive.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            LayoutInflater.Inflate(Resource.Layout.activity_supplier, FindViewById<ViewGroup>(Resource.Id.activity_container));

            _containerLeft = FindViewById<ViewGroup>(Resource.Id.fragment_container_left);
            _containerRight = FindViewById<ViewGroup>(Resource.Id.fragment_container_right);

            // Without a right pane, detail fragments restored from a two-pane layout are removed,
            // and ExecutePendingTransactions applies that at once so later transactions start from
            // the cleaned state.
            if (_containerRight == null)
            {
                // reset for a small screen
                var transaction = this.SupportFragmentManager.BeginTransaction();
                this.SupportFragmentManager.Fragments?.Where(x => x is SupplierDetailFragment).ToList().ForEach(x => transaction.Remove(x));
                transaction.Commit();
                this.SupportFragmentManager.ExecutePendingTransactions();
            }

            // Fragments are built only on first creation; afterwards the fragment manager restores
            // them.
            if (savedInstanceState == null)
            {
                var suppliers = await ServiceLocator.GetService<DataService>().GetSuppliers();
                // The screen may have been left while the suppliers loaded; a destroyed activity
                // takes no more fragments.
                if (IsDestroyed)
                {
                    return;
                }
                FilterListFragment filterFragment = FilterListFragment.GetInstance("LIEFERANT AUSWÄHLEN", FilterMode.Suppliers);
                
                SupplierListFragment supplierListFragment = null;
                // The list gets the first supplier, or null when the result is null or empty.
                if (suppliers != null && suppliers.Count > 0)
                    supplierListFragment = SupplierListFragment.GetInstance(suppliers[0]);
                else
                    supplierListFragment = SupplierListFragment.GetInstance(null);

                // The filter goes into the activity-wide container and is hidden in the same
                // transaction, so it never appears before it is requested.
                var transaction = this.SupportFragmentManager.BeginTransaction()
                        .Replace(_containerLeft.Id, supplierListFragment, SuppliersFragmentTag)
                        .Add(Resource.Id.activity_container, filterFragment, FilterFragmentTag)
                        .Hide(filterFragment);

                // Only a two-pane layout with at least one supplier prefills details, using the
                // same first supplier as the list.
                if(_containerRight != null && suppliers != null && suppliers.Count > 0)
                {
                    transaction.Replace(_containerRight.Id, SupplierDetailFragment.GetInstance(suppliers[0]), DetailsFragmentTag);
                }

                // The state may have been saved meanwhile (the app went to the background); the
                // fragments are still added then, only not into that saved state.
                transaction.CommitAllowingStateLoss();
            }
            else
            {
                // A restored filter overlay is hidden again after recreation.
                var f = this.SupportFragmentManager.FindFragmentByTag(FilterFragmentTag);
                if (f != null)
                {
                    this.SupportFragmentManager.BeginTransaction().Hide(f).Commit();
                }
            }

            // After every push or pop the list selection follows the details fragment on screen,
            // or gets -1 when there is none.
            this.SupportFragmentManager.BackStackChanged += (s,e) =>
            {
                var detailsFragment = this.SupportFragmentManager.FindFragmentByTag(DetailsFragmentTag) as SupplierDetailFragment;
                var listFragment = this.SupportFragmentManager.FindFragmentByTag(SuppliersFragmentTag) as SupplierListFragment;

                listFragment?.SetSelectedSupplierId(detailsFragment?.GetSupplierId() ?? -1);
            };
        }


        public static Intent GetLaunchIntent(Android.Content.Context context)
        {
            return new Intent(context, typeof(SupplierActivity));
        }
    }
}
