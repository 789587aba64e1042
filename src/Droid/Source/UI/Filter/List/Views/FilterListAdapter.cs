/*
 * Binds a list of checkable filter items to RecyclerView rows and keeps the first entry apart from
 * all the others. A click on a row flips its FilterItem, redraws the row and raises the holder's
 * OnCheck, which the adapter routes to OnChecked. OnChecked unchecks or re-checks the first entry
 * as needed, redraws changed rows with NotifyItemChanged and reports the result through
 * OnFilterSelected.
 */
using Android.Support.V7.Widget;
using Android.Views;
using System;
using System.Collections.Generic;
using Android.Widget;
using ZalneNex.Shared.Models;

namespace ZalneNex.Droid.Source.UI.Filter.List.Views
{
    public class FilterListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Holders are recycled, so Filter is reassigned on each bind while the view references are
        /// looked up only once, in the constructor.
        /// </summary>
        private class FilterViewHolder : RecyclerView.ViewHolder
        {
            private bool isChecked;
            private string title;
            private FilterItem filter;

            private TextView titleView;
            private ImageView checkmark;

            public bool IsChecked
            {
                get => isChecked;
                set
                {
                    isChecked = value;

                    // FindViewById gives null when the layout lacks the view, and the setter then
                    // only stores the flag; Invisible rather than Gone keeps the row from
                    // shifting.
                    if(checkmark != null)
                    {
                        checkmark.Visibility = isChecked ? ViewStates.Visible : ViewStates.Invisible;
                    }
                }
            }

            public string Title
            {
                get => title;
                set
                {
                    title = value;

                    if(titleView != null)
                    {
                        titleView.Text = value;
                    }
                }
            }

            public FilterItem Filter
            {
                get => filter;
                set
                {
                    filter = value;
                    
                    // A null item leaves the previous title and mark on screen.
                    if(filter != null)
                    {
                        IsChecked = filter.IsChecked;
                        Title = filter.Title;
                    }
                }
            }

            public event EventHandler OnCheck;

            public FilterViewHolder(View itemView) : base(itemView)
            {
                titleView = itemView.FindViewById<TextView>(Resource.Id.filter_textview_title);
                checkmark = itemView.FindViewById<ImageView>(Resource.Id.filter_imageview_checkmark);

                // Subscribed once per holder, so each recycled row keeps a single click handler.
                itemView.Click += ItemView_Click;
            }

            private void ItemView_Click(object sender, EventArgs e)
            {
                // A click before the first bind is ignored. The item is flipped first and the row
                // follows; OnCheck passes the FilterItem itself as sender, which OnChecked casts
                // back.
                if(Filter != null)
                {
                    Filter.IsChecked = !Filter.IsChecked;
                    IsChecked = Filter.IsChecked;
                    OnCheck?.Invoke(Filter, EventArgs.Empty);
                }
            }
        }

        public delegate void OnFilterSelectedDelegate(FilterItem filter);

        /// <summary>
        /// Receives the chosen FilterItem, or null when the first entry is the result.
        /// </summary>
        public OnFilterSelectedDelegate OnFilterSelected { get; set; }

        List<FilterItem> filters = new List<FilterItem>();

        public override int ItemCount
        {
            get
            {
                // After SetFilters(null) the list is null and counts as zero rows.
                return filters?.Count ?? 0;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            FilterViewHolder viewHolder = holder as FilterViewHolder;

            viewHolder.Filter = filters[position];
            // A holder is bound many times; removing before adding leaves exactly one OnChecked
            // subscription.
            viewHolder.OnCheck -= OnChecked;
            viewHolder.OnCheck += OnChecked;
        }

        /// <summary>
        /// Example with [A, B, C] and A checked: clicking B checks B, unchecks A and reports B;
        /// clicking A then checks A, unchecks B and reports null; clicking B twice instead leaves
        /// nothing checked, so A is re-checked and null is reported.
        /// </summary>
        private void OnChecked(object sender, EventArgs args)
        {
            FilterItem filter = (FilterItem)sender;

            // The first entry is matched by title, so any item with the same title takes this
            // branch. The loop starts at 1 and redraws only rows it changes.
            if(filter.Title == filters[0].Title)
            {
                OnFilterSelected?.Invoke(null);

                for (int i = 1; i < ItemCount; i++)
                {
                    if (filters[i].IsChecked)
                    {
                        filters[i].IsChecked = false;
                        NotifyItemChanged(i);
                    }
                }
            }
            else
            {
                if(filter.IsChecked)
                {
                    filters[0].IsChecked = false;
                    NotifyItemChanged(0);
                }
                else // Restore first filter if all filters are unchecked
                {
                    // Becomes true as soon as any item is still checked; only when none is does
                    // the first entry get re-checked, reported as null instead of the clicked
                    // item.
                    var allUnchecked = false;
                    foreach (var filt in filters)
                    {
                        if(filt.IsChecked)
                        {
                            allUnchecked = true;
                            break;
                        }
                    }

                    if(!allUnchecked)
                    {
                        filters[0].IsChecked = true;
                        NotifyItemChanged(0);
                        OnFilterSelected?.Invoke(null);
                        return;
                    }
                }
                
                // Reached for a checked item and for an unchecked one while another stays checked.
                OnFilterSelected?.Invoke(filter);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new FilterViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.view_filter_item, parent, false));
        }

        /// <summary>
        /// The list is kept by reference, so check changes are written into the caller's FilterItem
        /// objects.
        /// </summary>
        public void SetFilters(List<FilterItem> filters)
        {
            this.filters = filters;
            NotifyDataSetChanged();
        }
    }
}
