/*
 * Shows the address results the activity supplies through SetAddressList, which may be called
 * before the view exists. OnCreateView then builds the rows from whatever list was stored, and
 * each row's text raises OnAddressSelected with its own result.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using ZalneNex.Shared.Services;

namespace ZalneNex.Droid.Source.UI.Locations.SearchFilter
{
    /// <summary>
    /// The addresses an address search found; tapping one raises OnAddressSelected with it.
    /// </summary>
    public class SearchFilterFragment : Fragment, IViewContract
    {
        private List<AddressResult> _results = new List<AddressResult>();
        private ViewGroup _addressList;

        public event Action<AddressResult> OnAddressSelected;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_location_search_results, container, false);
            _addressList = view.FindViewById<ViewGroup>(Resource.Id.addressList);
            // Builds the rows for results stored before the view was made, or an empty list when
            // none were given.
            SetAddressList(_results);
            return view;
        }

        /// <summary>
        /// Before OnCreateView the results are only kept; the rows are built with the view.
        /// </summary>
        public void SetAddressList(List<AddressResult> results)
        {
            _results = results;
            if (_addressList == null)
            {
                return;
            }
            // Clearing first makes a later call replace the rows instead of appending to them.
            _addressList.RemoveAllViews();
            foreach (var result in results)
            {
                var row = LayoutInflater.From(Context).Inflate(Resource.Layout.item_location_address, _addressList, false);
                var text = row.FindViewById<TextView>(Resource.Id.addressText);
                text.Text = result.Address;
                // Each handler captures the result of its own pass, because foreach gives a fresh
                // variable on every pass.
                text.Click += (s, e) => OnAddressSelected?.Invoke(result);
                _addressList.AddView(row);
            }
        }
    }
}
