/*
 * Fragment that shows a vertical filter list and relays changes outward. GetInstance stores the
 * filter mode and header text in the arguments, and OnCreateView reads them back while it wires
 * the list to the adapter and makes a header tap raise OnCloseEvent. A selection change in the
 * adapter is passed on only as a call to the presenter's OnFiltersSelectionUpdate. The public Fire
 * methods raise OnFiltersAppliedEvent and OnFilterIdsAppliedEvent for the host, and the fragment
 * serves as its own presenter's view.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using ZalneNex.Droid.Source.UI.Base.Fragments;
using ZalneNex.Droid.Source.UI.Suppliers.Filter.Views;

namespace ZalneNex.Droid.Source.UI.Suppliers.Filter
{
    public class FilterListFragment : BaseFragment<IPresenterContract<IViewContract>, IViewContract>, IViewContract
    {
        /// <summary>
        /// Created with the fragment, not its view, so SetFilters can be called before OnCreateView
        /// and the same adapter is attached to every new view.
        /// </summary>
        FilterListAdapter _filterListAdapter = new FilterListAdapter();

        public event EventHandler<List<string>> OnFiltersAppliedEvent;
        public event EventHandler<List<int>> OnFilterIdsAppliedEvent;
        public event EventHandler OnCloseEvent;

        public FilterMode FilterMode { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var v = (View)(ViewGroup)inflater.Inflate(Resource.Layout.fragment_supplier_filter, container, false);

            var list = v.FindViewById<RecyclerView>(Resource.Id.supplier_filter_list);
            list.SetLayoutManager(new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false));
            list.SetAdapter(_filterListAdapter);

            // OnCreateView runs again when the view is recreated, so the FilterSelected
            // subscription is removed before it is added to the same adapter again.
            _filterListAdapter.OnFilterSelected -= FilterSelected;
            _filterListAdapter.OnFilterSelected += FilterSelected;

            var header = v.FindViewById<TextView>(Resource.Id.supplier_filter_header);
            if (header != null)
            {
                // The handler belongs to this freshly inflated header, so no earlier subscription
                // has to be removed.
                header.Click += (s, e) => { OnCloseEvent?.Invoke(this, EventArgs.Empty); };
            }

            if (Arguments != null)
            {
                // Bundle.GetInt gives 0 for a missing key; FilterMode is reset from the arguments
                // each time the view is built.
                var mode = Arguments.GetInt("filterMode");
                FilterMode = (FilterMode)mode;

                var text = Arguments.GetString("header");
                if(header != null)
                {
                    header.Text = text;
                }
            }

            return v;
        }

        public static FilterListFragment GetInstance(string header, FilterMode filter = FilterMode.Suppliers)
        {
            var fragment = new FilterListFragment();
            var bundle = new Bundle();
            bundle.PutInt("filterMode", (int)filter);
            bundle.PutString("header", header);

            fragment.Arguments = bundle;

            return fragment;
        }

        private void FilterSelected(FilterItem filter)
        {
            // With no presenter the selection change goes nowhere.
            Presenter?.OnFiltersSelectionUpdate();
        }

        public void SetFilters(List<FilterItem> filters)
        {
            _filterListAdapter.SetFilters(filters);
        }

        protected override Func<Android.Content.Context, IPresenterContract<IViewContract>> GetPresenterFactory()
        {
            // The context is not used; each call of the factory yields a new presenter.
            return appContext => new FilterListPresenter();
        }

        protected override IViewContract GetPresenterView()
        {
            return this;
        }

        public void FireFiltersAppliedEvent(List<string> categories)
        {
            OnFiltersAppliedEvent?.Invoke(this, categories);
        }

        public void FireFilterIdsAppliedEvent(List<int> categories)
        {
            OnFilterIdsAppliedEvent?.Invoke(this, categories);
        }
    }
}
