/*
 * Flattens nearby and all locations into one row list for a RecyclerView. A nearby header and its
 * distance-labelled rows come first, then an all-locations header and its rows. When both lists
 * are empty, a single prompt row is shown instead. The unfiltered lists from SetLocations are kept
 * so that FilterList can rebuild the rows from them on each query. SetPerimeterResults shows only
 * a nearby section, titled after a searched address. Tapping a location row moves the highlight
 * and raises LocationSelected, and tapping the prompt raises SearchRequest.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;
using ZalneNex.Shared.ViewModels;

namespace ZalneNex.Droid.Source.UI.Locations.List.Views
{
    /// <summary>
    /// One row of the adapter. What Title holds depends on the row: header text for a header row, a
    /// distance such as "4 km" for a nearby row, and the location title for a row in the
    /// all-locations section.
    /// </summary>
    public class LocationItem
    {
        public string Title { get; set; }

        public RFLocation Location { get; set; }

        public LocationItemType Type { get; set; }

        public bool IsNear { get; set; }
    }

    public class LocationListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// View type ids returned by GetItemViewType and turned into holders by OnCreateViewHolder.
        /// </summary>
        private const int HEADER_VIEW_TYPE = 0;
        private const int ITEM_VIEW_TYPE = 1;
        private const int NO_RESULTS_START_SEARCH = 2;

        /// <summary>
        /// The unfiltered lists from the last SetLocations call. FilterList always searches these,
        /// not the rows currently shown.
        /// </summary>
        private List<RFLocation> allLocations;
        private List<LocationSubViewModel> allNearLocations;

        /// <summary>
        /// UID of the highlighted location. SetSelectedItemId and row clicks update it.
        /// </summary>
        private int _selectedItemId;
        private bool _showSelectIndicator;

        AddressResult lastResult;

        public LocationSelectedDelegate LocationSelected { get; set; }
        public event Action SearchRequest;

        public override int ItemCount
        {
            get { return items.Count; }
        }

        List<LocationItem> items = new List<LocationItem>();

        /// <summary>
        /// The searched address cut at its first comma, used in the nearby header for perimeter
        /// results.
        /// </summary>
        string lastResultName = "";

        public LocationListAdapter(bool showSelectIndicator)
        {
            _showSelectIndicator = showSelectIndicator;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // Any exception during binding is caught, and the row keeps whatever its views
                // showed before.
                var item = items[position];

                if (holder is HeaderViewHolder)
                {
                    (holder as HeaderViewHolder).Header = item.Title;
                }
                else if (holder is ItemViewHoler)
                {
                    (holder as ItemViewHoler).Title = item.Location.City;
                    (holder as ItemViewHoler).Item = item;
                    (holder as ItemViewHoler).Subtitle = item.Location.GetSubtitle();

                    var vh = (holder as ItemViewHoler);
                    (holder as ItemViewHoler).Distance = item.IsNear ? item.Title : "";
                    // Rebinding a recycled holder would add another handler each time, so the old
                    // one is removed first.
                    vh.OnClick -= Vh_OnClick;
                    vh.OnClick += Vh_OnClick;

                    // A row is highlighted only when its UID matches and the adapter was created
                    // with the indicator enabled.
                    vh.IsSelected = _selectedItemId == item.Location.UID && _showSelectIndicator;
                }
                else if (holder is SearchNearViewHoler)
                {
                    (holder as SearchNearViewHoler).StartSearch -= StartSearch_Clicked;
                    (holder as SearchNearViewHoler).StartSearch += StartSearch_Clicked;
                }
            }
            catch (Exception)
            {
            }
        }

        private void StartSearch_Clicked(object sender, EventArgs e)
        {
            SearchRequest?.Invoke();
        }

        private void Vh_OnClick(object sender, EventArgs e)
        {
            var vh = sender as ItemViewHoler;
            if (vh != null)
            {
                _selectedItemId = vh.Item.Location.UID;
                // Rebinding every row removes the old highlight and draws the new one before
                // listeners are told about the selection.
                NotifyDataSetChanged();

                LocationSelected?.Invoke(vh.Item.Location);
            }

        }

        public void SetSelectedItemId(int id)
        {
            _selectedItemId = id;
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Any view type other than header or item gets the search-prompt layout.
            if (viewType == HEADER_VIEW_TYPE)
                return new HeaderViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_location_list_header, parent, false));
            else if (viewType == ITEM_VIEW_TYPE)
                return new ItemViewHoler(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_location_list, parent, false));
            else
                return new SearchNearViewHoler(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_location_list_empty_nresults, parent, false));
        }

        internal void SetPerimeterResults(List<LocationSubViewModel> subs, AddressResult result)
        {
            lastResult = result;
            lastResultName = result.Address;
            var idx = lastResultName.IndexOf(",");
            // Example: "Main Street 5, Springfield" becomes "Main Street 5". If the comma is at
            // index 0 or missing, the full address is kept.
            if (idx > 0)
            {
                lastResultName = lastResultName.Substring(0, idx);
            }
            // Passing an empty all-locations list leaves out the all-locations section and makes
            // the nearby header use the address title.
            SetLocations(new List<RFLocation>(), subs);
        }

        public void SetLocations(List<RFLocation> locations, List<LocationSubViewModel> nearLocations)
        {
            this.allLocations = locations;
            this.allNearLocations = nearLocations;

            InitalizeInternal(locations, nearLocations);
        }

        void InitalizeInternal(List<RFLocation> locations, List<LocationSubViewModel> nearLocations)
        {
            items.Clear();
            // The first notification reports the cleared list. The second, at the end, reports the
            // rebuilt rows.
            NotifyDataSetChanged();

            // With both lists empty, the only row is the prompt, and tapping it raises
            // SearchRequest so the fragment can start an address search.
            if (locations.Count == 0 && nearLocations.Count == 0)
            {
                items.Add(new LocationItem
                {
                    Type = LocationItemType.NoItemsSearch,
                });

                return;
            }

            if (nearLocations != null && nearLocations.Count > 0)
            {
                items.Add(new LocationItem
                {
                    Type = LocationItemType.Header,
                    Title = allLocations.Count>0 ? "IN IHRER UMGEBUNG" : $"Standorte in der Umgebung von {lastResultName}".ToUpper()
                });

                items.AddRange(nearLocations.Select(x => new LocationItem
                {
                    Type = LocationItemType.Item,
                    Location = x.Location,
                    Title = $"{x.Distance:0} km",
                    IsNear = true
                }));
            }

            //add all locations
            if(locations.Count > 0)
            {
                items.Add(new LocationItem
                {
                    Type = LocationItemType.Header,
                    Title = "ALLE STANDORTE"
                });

                items.AddRange(locations.Select(x => new LocationItem
                    {
                        Type = LocationItemType.Item,
                        Location = x,
                        Title = x.Title,
                        IsNear = false
                    }));
            }

            NotifyDataSetChanged();
        }

        public void FilterList(string query)
        {
            // A null or empty query brings back the full unfiltered sections.
            if (string.IsNullOrEmpty(query))
            {
                InitalizeInternal(allLocations, allNearLocations);
                return;
            }

            // The title match ignores case, but the zip match is a case-sensitive prefix. For
            // example, "10" matches zip "10115" and any title containing "10".
            var result = allLocations.Where(x => (x.Title.ToLower().Contains(query.ToLower())
                                            || x.Zip.StartsWith(query)));

            var resultNear = allNearLocations.Where(x => (x.Location.Title.ToLower().Contains(query.ToLower())
                                                    || x.Location.Zip.StartsWith(query)));

            InitalizeInternal(result.ToList(), resultNear.ToList());
        }

        public override int GetItemViewType(int position)
        {
            // The prompt row maps to its own type. Every other non-header row is a location item.
            if (items[position].Type == LocationItemType.NoItemsSearch)
                return NO_RESULTS_START_SEARCH;

            return items[position].Type != LocationItemType.Header ? ITEM_VIEW_TYPE : HEADER_VIEW_TYPE;
        }

        /// <summary>
        /// Holder for the empty-results prompt. Tapping its text raises StartSearch, which the
        /// adapter forwards as SearchRequest.
        /// </summary>
        public class SearchNearViewHoler : RecyclerView.ViewHolder
        {
            public event EventHandler StartSearch;

            public SearchNearViewHoler(View itemView) : base(itemView)
            {
                var tv = itemView.FindViewById<TextView>(Resource.Id.empty_results_start_search);
                tv.Click += (s, e) =>
                {
                    StartSearch?.Invoke(this, EventArgs.Empty);
                };
            }
        }

        /// <summary>
        /// Holder for a section header. If the layout has no header TextView, the text is ignored
        /// and read back as empty.
        /// </summary>
        public class HeaderViewHolder : RecyclerView.ViewHolder
        {
            private TextView headerView;

            public string Header
            {
                get
                {
                    if (headerView != null) return headerView.Text;
                    return string.Empty;
                }
                set
                {
                    if (headerView != null) headerView.Text = value;
                }
            }

            public HeaderViewHolder(View itemView) : base(itemView)
            {
                headerView = itemView.FindViewById<TextView>(Resource.Id.txtHeader);
            }
        }

        /// <summary>
        /// Holder for a location row. Its properties write straight into the row's views, and a
        /// view missing from the layout is skipped. Item keeps the bound row so the click handler
        /// can find the location.
        /// </summary>
        public class ItemViewHoler : RecyclerView.ViewHolder
        {
            private bool _isSelected;
            private TextView titleView;
            private TextView subtitleView;
            private TextView distanceView;
            private View indicator;

            public LocationItem Item
            {
                get;
                set;
            }

            public string Title
            {
                get
                {
                    if (titleView != null) return titleView.Text;
                    return string.Empty;
                }
                set
                {
                    if (titleView != null) titleView.Text = value;
                }
            }

            public string Subtitle
            {
                get
                {
                    if (subtitleView != null) return subtitleView.Text;
                    return string.Empty;
                }
                set
                {
                    if (subtitleView != null) subtitleView.Text = value;
                }
            }

            public string Distance
            {
                get
                {
                    if (distanceView != null) return distanceView.Text;
                    return string.Empty;
                }
                set
                {
                    if (distanceView != null) distanceView.Text = value;
                }
            }

            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    _isSelected = value;
                    if (indicator != null)
                    {
                        // The selection indicator is the view with id divider, shown only while
                        // the row is selected.
                        indicator.Visibility = _isSelected ? ViewStates.Visible : ViewStates.Gone;
                    }
                }
            }

            public event EventHandler OnClick;

            public ItemViewHoler(View itemView) : base(itemView)
            {
                titleView = itemView.FindViewById<TextView>(Resource.Id.titleView);
                subtitleView = itemView.FindViewById<TextView>(Resource.Id.subtitleView);
                distanceView = itemView.FindViewById<TextView>(Resource.Id.distanceView);
                indicator = itemView.FindViewById(Resource.Id.divider);
                // The row click is raised again with the holder as sender, so the adapter can read
                // Item from it.
                ItemView.Click += ItemView_Click;
            }

            void ItemView_Click(object sender, EventArgs e)
            {
                OnClick?.Invoke(this, e);
            }
        }

        public delegate void LocationSelectedDelegate(RFLocation location);
    }
}
