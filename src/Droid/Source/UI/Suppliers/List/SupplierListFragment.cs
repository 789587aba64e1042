/*
 * Hosts the supplier list screen: a RecyclerView of suppliers, a search box, a filter button and
 * an alphabet scrollbar. BaseFragment builds a SupplierListPresenter through GetPresenterFactory,
 * and the presenter pushes suppliers in through SetSuppliers. Typing re-filters the adapter by
 * text, and SetFilteredCategories adds a category filter and updates the filter label. Taps in the
 * adapter are forwarded through OnSupplierSelected, while the filter button raises OnGotoFilter.
 * The preselected supplier ID travels in the fragment arguments under "selectedSupId".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using ZalneNex.Droid.Source.UI.Base.Fragments;
using ZalneNex.Droid.Source.UI.Suppliers.List.View;
using ZalneNex.Shared.Models;

namespace ZalneNex.Droid.Source.UI.Suppliers.List
{
    public class SupplierListFragment : BaseFragment<IPresenterContract<IViewContract>, IViewContract>, IViewContract
    {
        public event EventHandler OnGotoFilter;
        private EditText searchText;
        private SupplierListAdapter _adapter;
        public SupplierListAdapter.SupplierSelectedDelegate OnSupplierSelected;
        private TextView filterTextView;

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            var output = (ViewGroup)inflater.Inflate(Resource.Layout.fragment_supplierlist, container, false);

            var recyclerView = output.FindViewById<RecyclerView>(Resource.Id.recyclerView);

            recyclerView.SetLayoutManager(new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false));
            // IsTablet decides whether the adapter draws the selection indicator on the selected
            // row.
            _adapter = new SupplierListAdapter(IsTablet());
            recyclerView.SetAdapter(_adapter);

            _adapter.OnSupplierSelected -= SupplierSelected;
            _adapter.OnSupplierSelected += SupplierSelected;

            searchText = output.FindViewById<EditText>(Resource.Id.searchText);
            searchText.TextChanged -= SearchText_TextChanged;
            searchText.TextChanged += SearchText_TextChanged;

            var filterButtonView = output.FindViewById<RelativeLayout>(Resource.Id.relativeFilterButtonLayout);

            // The filter button layout may be absent; then no click handler is attached and
            // filterTextView stays null, which SetFilteredCategories checks for.
            if (filterButtonView != null)
            {
                filterButtonView.Click -= FilterButtonView_Click;
                filterButtonView.Click += FilterButtonView_Click;

                filterTextView = filterButtonView.FindViewById<TextView>(Resource.Id.filterTextView);
            }

            var alphabetScrollbar = output.FindViewById<AlphabetScrollbar>(Resource.Id.alphabetScrollBar);
            // Jumps so that the first row at or after the chosen letter sits at the top; for
            // example, picking 'C' when only A, B and D sections exist lands on the D header.
            alphabetScrollbar.OnLetterSelectedEvent += delegate (object s, char letter) {
                (recyclerView.GetLayoutManager() as Android.Support.V7.Widget.LinearLayoutManager).ScrollToPositionWithOffset(GetAdapterPositionForLetter(letter), 0);
            };

            // -1 stands for no selection, whether the arguments are missing or the key is absent.
            _adapter.SetSelectedItemId(Arguments?.GetInt("selectedSupId", -1) ?? -1);

            // Returns the new ViewGroup
            return output;
        }

        private int GetAdapterPositionForLetter(char letter){
            return _adapter.GetFirstPositionForLetter(letter);
        }

        private void FilterButtonView_Click(object sender, EventArgs e)
        {
            OnGotoFilter?.Invoke(sender, e);
        }

        private void SearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            _adapter.FilterItems(searchText.Text);
        }

        public void SetFilteredCategories(List<string> categories) {
            // The adapter may clear this same list in place when it is just the catch-all entry,
            // so the label below is built from whatever remains after this call.
            _adapter.FilterByCategories(categories, searchText?.Text);

            if (filterTextView != null)
            {
                filterTextView.Text = String.Join(", ", categories.ToArray());
            }
        }

        private void SupplierSelected(Supplier sup)
        {
            OnSupplierSelected?.Invoke(sup);
        }

        public void SetSuppliers(List<Supplier> sups){
            _adapter.SetItems(sups);
            // Reapplies the current search text so new data arriving after the user has typed is
            // filtered at once; the category filter kept in the adapter is applied too.
            _adapter.FilterItems(searchText.Text);
        }

        public void SetSelectedSupplierId(int id)
        {
            _adapter.SetSelectedItemId(id);
        }

        public static SupplierListFragment GetInstance(Supplier selectedSup){
            var fragment = new SupplierListFragment();
            var bundle = new Bundle();
            // A null supplier is stored as -1, which matches no UID in the adapter.
            bundle.PutInt("selectedSupId", selectedSup?.UID ?? -1);

            fragment.Arguments = bundle;
            return fragment;
        }

        protected override Func<Android.Content.Context, IPresenterContract<IViewContract>> GetPresenterFactory()
        {
            return (Android.Content.Context appContext) => new SupplierListPresenter();
        }

        protected override IViewContract GetPresenterView() => this;
    }
}
