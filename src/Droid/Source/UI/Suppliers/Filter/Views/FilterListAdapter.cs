/*
 * Shows FilterItems in a RecyclerView as rows with a title and a checkmark, and keeps the first
 * row exclusive of the rest. A row tap toggles its FilterItem and raises the holder's OnCheck
 * event. The adapter then unchecks the first row or all the others, refreshes those rows, and
 * reports the tapped item, or null for the first row, through OnFilterSelected. SetFilters keeps a
 * reference to the caller's list, so the toggled flags are visible to whoever owns that list.
 */
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Content;
using System;

namespace ZalneNex.Droid.Source.UI.Suppliers.Filter.Views
{
    public class FilterListAdapter : RecyclerView.Adapter
    {
        public delegate void OnFilterSelectedDelegate(FilterItem filter);

        public OnFilterSelectedDelegate OnFilterSelected { get; set; }

        private List<FilterItem> filters = new List<FilterItem>();

        public override int ItemCount
        {
            get
            {
                // Handles a null list from SetFilters by showing no rows.
                return filters?.Count ?? 0;
            }
        }
			
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = (FilterViewHolder)holder;
            vh.Filter = filters[position];
            // Holders are recycled and rebound many times; removing before adding keeps exactly
            // one OnChecked subscription per holder.
            vh.OnCheck -= OnChecked;
            vh.OnCheck += OnChecked;
        }

        private void OnChecked(object sender, EventArgs args)
        {
            // The holder raises OnCheck with its FilterItem as sender, not itself, which is why
            // this cast works.
            var filter = (sender as FilterItem);

	    // The first row is recognised by its title. Tapping it unchecks every other checked row
	    // and reports null; tapping any other row unchecks the first row and reports that item.
	    if (filter.Title == filters[0].Title) {
		    for (var i = 0; i < filters.Count; i++) {
			if (filters[i].IsChecked && filters[i].Title != filter.Title) {
				filters[i].IsChecked = false;
				NotifyItemChanged(i);
			}
		    }
		    OnFilterSelected?.Invoke(null);
	    } else {
		    filters[0].IsChecked = false;
		    NotifyItemChanged(0);
		    OnFilterSelected?.Invoke(filter);
	    }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.view_viewholder_supplier_filter, parent, false);
            return new FilterViewHolder(view);
        }

        public void SetFilters(List<FilterItem> filters){
            this.filters = filters;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Mirrors one FilterItem into the row's title text and checkmark; the checkmark is hidden
        /// with Invisible, so the row keeps its space.
        /// </summary>
        private class FilterViewHolder : RecyclerView.ViewHolder
        {
            private bool isChecked;

            public bool IsChecked
            {
                get
                {
                    return isChecked;
                }

                set
                {
                    isChecked = value;
                    if (checkmark != null)
                    {
                        checkmark.Visibility = isChecked ? ViewStates.Visible : ViewStates.Invisible;
                    }
                }
            }

            private string title;

            public string Title
            {
                get
                {
                    return title;
                }

                set
                {
                    title = value;
                    if (titleView != null)
                    {
                        titleView.Text = value;
                    }
                }
            }

            private FilterItem filter;

            public FilterItem Filter
            {
                get
                {
                    return filter;
                }

                set
                {
                    filter = value;
                    // A null filter leaves the row showing whatever it was bound to before.
                    if (filter != null){
                        IsChecked = filter.IsChecked;
                        Title = filter.Title;
                    }
                }
            }

            public event EventHandler OnCheck;

            private TextView titleView;
            private ImageView checkmark;
            public FilterViewHolder(View itemView) : base(itemView)
            {
                titleView = itemView.FindViewById<TextView>(Resource.Id.title_view);
                checkmark = itemView.FindViewById<ImageView>(Resource.Id.check_imageview);

                itemView.Click += ItemView_Click;
            }

            private void ItemView_Click(object sender, EventArgs e)
            {
                if (Filter != null)
                {
                    // The model flag is flipped first, then copied to the checkmark, so OnCheck
                    // handlers already see the new state.
                    Filter.IsChecked = !Filter.IsChecked;
                    IsChecked = filter.IsChecked;
                    OnCheck?.Invoke(Filter, EventArgs.Empty);
                }
            }
        }
    }
}
