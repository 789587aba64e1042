/*
 * Shows the supplier filter list in a RecyclerView and relays the user's choices outward. The
 * presenter fills the list through SetFilters. Every selection change in the adapter makes the
 * presenter recompute the selection and call FireFiltersAppliedEvent, which raises
 * OnFiltersAppliedEvent for the hosting activity. The close button only raises OnCloseEvent;
 * hiding the fragment is left to whoever listens.
 */
using System.Collections.Generic;
using System;
using Android.App;
using Android.OS;
using Android.Views;
using ZalneNex.Droid.Source.UI.Base.Fragments;
using ZalneNex.Droid.Source.UI.Filter.List.Views;
using Android.Support.V7.Widget;
using Android.Widget;
using ZalneNex.Shared.Services;
using ZalneNex.Shared.Models;
using Android.Support.V4.App;
using ZalneNex.Droid.Source.UI.Base.Presenters;
using Plugin.Settings;
using ZalneNex.Shared.ViewModels;

namespace ZalneNex.Droid.Source.UI.Filter.List
{
    public class FilterListFragment : BaseFragment<IPresenterContract<IViewContract>, IViewContract>, IViewContract

    {

        /// <summary>
        /// Created with the fragment rather than with its view, so it survives a recreated view.
        /// </summary>
        FilterListAdapter _filterListAdapter = new FilterListAdapter();

        public event EventHandler<List<string>> OnFiltersAppliedEvent;
        public event EventHandler<List<int>> OnFilterIdsApplied;
        public event EventHandler OnCloseEvent;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var inflatedView = (ViewGroup)inflater.Inflate(Resource.Layout.fragment_filter_list_content, container, false);
            var filterListContent = inflatedView.FindViewById<RecyclerView>(Resource.Id.RecyclerViewFilterList);
            filterListContent.SetLayoutManager(new LinearLayoutManager(Context));
            filterListContent.SetAdapter(_filterListAdapter);
            // Any change in selection sends an update to the presenter, so filters apply at once
            // without a confirm step. The adapter outlives a recreated view, so the handler is
            // removed before it is added again.
            _filterListAdapter.OnFilterSelected -= FilterSelected;
            _filterListAdapter.OnFilterSelected += FilterSelected;

            // The close button is optional in the layout; without it this view raises no close
            // event.
            var button = inflatedView.FindViewById(Resource.Id.filter_close_button);
            if (button != null)
            {
                button.Click += (object sender, EventArgs e) =>
                {
                    OnCloseEvent?.Invoke(this, EventArgs.Empty);
                };
            }

            return inflatedView;
        }

        /// <summary>
        /// The chosen item is not passed on; the presenter recomputes the whole selection from its
        /// own entries.
        /// </summary>
        private void FilterSelected(FilterItem filter)
        {
            Presenter?.OnFiltersSelectionUpdate();
        }

        public void SetFilters(List<FilterItem> filters)
        {
            _filterListAdapter.SetFilters(filters);
        }

        /// <summary>
        /// Each presenter is a new FilterListPresenter, and the context argument is not used.
        /// </summary>
        protected override System.Func<Android.Content.Context, IPresenterContract<IViewContract>> GetPresenterFactory()
        {
            return (appContext) =>
            {
                return new FilterListPresenter();
            };
        }

        protected override IViewContract GetPresenterView()
        {
            return this;
        }

        /// <summary>
        /// Called by the presenter after each selection change. The list holds the titles of the
        /// checked filters, or every title when the all-suppliers entry is checked.
        /// </summary>
        public void FireFiltersAppliedEvent(List<string> brands)
        {
            OnFiltersAppliedEvent?.Invoke(this, brands);
        }
    }
}
