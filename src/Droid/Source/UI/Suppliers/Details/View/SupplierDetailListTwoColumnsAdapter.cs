/*
 * Lays out the same supplier cards two per row. Initialize pairs hotlines left and right in order
 * and puts the notes into the next free half. OnBindViewHolder fills each half through
 * BindViewHolder, which keeps the single-column binding rules, and hides the right half when a row
 * has only one card. Each half is a SupplierDetailListAdapter.DetailItemViewHolder built on a
 * sub-view of hotline_cell_2column. Taps raise the same email and phone events as the
 * single-column adapter.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using ZalneNex.Shared.Models;

namespace ZalneNex.Droid.Source.UI.Suppliers.Details.View
{
    /// <summary>
    /// One row of the grid; Initialize always sets Left, and Right may be null on the last row.
    /// </summary>
    public class TwoColumnsDetailListItem
    {
        public DetailListItem Left { get; set; }
        public DetailListItem Right { get; set; }
    }

    public class SupplierDetailListTwoColumnsAdapter : RecyclerView.Adapter, ISupplierDetailListAdapter
    {
        List<TwoColumnsDetailListItem> items = new List<TwoColumnsDetailListItem>();
        public event EventHandler<SupplierHotline> OnEmailSendClickEvent;
        public event EventHandler<SupplierHotline> OnPhoneCallClickEvent;

        public override int ItemCount
        {
            get
            {
                return items.Count;
            }
        }

        public void Initialize(Supplier sup)
        {
            items.Clear();

            // columnsItem is the row being filled; a new row starts when there is none yet or its
            // right half is taken. Example: hotlines A, B, C give rows [A,B] and [C,-].
            TwoColumnsDetailListItem columnsItem = null;
            foreach (var hotline in sup.Hotlines)
            {
                if(columnsItem == null || columnsItem.Right != null)
                {
                    columnsItem = new TwoColumnsDetailListItem();
                    columnsItem.Left = new DetailListItem(hotline);
                    items.Add(columnsItem);
                }
                else
                {
                    columnsItem.Right = new DetailListItem(hotline);
                }

            }

            // Notes join the last row when its right half is free and start a new row otherwise.
            // Example: with A, B, C the rows become [A,B] and [C,notes]; with A, B they become
            // [A,B] and [notes,-]; with no hotlines there is one row, [notes,-].
            if (!string.IsNullOrEmpty(sup.Notes))
            {
                if (columnsItem == null || columnsItem.Right != null)
                {
                    columnsItem = new TwoColumnsDetailListItem();
                    columnsItem.Left = new DetailListItem(sup.Notes);
                    items.Add(columnsItem);
                }
                else
                {
                    columnsItem.Right = new DetailListItem(sup.Notes);
                }
            }
            NotifyDataSetChanged();
        }

        /// <summary>
        /// The right half is hidden when the row has no second card. A Gone view receives no taps,
        /// so the right-half click handlers only fire for rows whose Right is set.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = items[position];
            var vh = holder as TwoColumnsDetailItemViewHolder;
            BindViewHolder(vh.Left, item.Left);
            if(item.Right != null)
            {
                BindViewHolder(vh.Right, item.Right);
                vh.Right.ItemView.Visibility = ViewStates.Visible;
            }
            else
            {
                vh.Right.ItemView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Binds one half of a row. Every view is reset on each call, because both halves are
        /// recycled together with the outer holder.
        /// </summary>
        private void BindViewHolder(SupplierDetailListAdapter.DetailItemViewHolder vh, DetailListItem item)
        {
            vh.Item = item;
            if (item.IsNotes)
            {
                vh.Header.Text = "ANMERKUNGEN";
                vh.Notes.Text = item.Notes;
                vh.Notes.Visibility = ViewStates.Visible;
            }
            else
            {
                vh.Header.Text = item.Hotline.Title?.ToUpper();
                vh.Notes.Visibility = ViewStates.Gone;
            }

            // The header background is cleared here only; the single-column adapter keeps the
            // background from the inflated layout.
            vh.Header.Background = null;

            // Only the first email and phone number are shown, matching the index 0 the fragment
            // uses on tap.
            if (item.HasEmail)
            {
                vh.Mail.Visibility = ViewStates.Visible;
                vh.Mail.Text = item.Hotline.Emails[0];
            }
            else
            {
                vh.Mail.Visibility = ViewStates.Gone;
            }

            if (item.HasPhone)
            {

                vh.Phone.Visibility = ViewStates.Visible;
                vh.Phone.Text = item.Hotline.PhoneNumbers[0];
            }
            else
            {
                vh.Phone.Visibility = ViewStates.Gone;
            }

            if (item.HasServices)
            {
                // Same rules as the single-column adapter: seconds since midnight, 00:00 to 00:00
                // shown as 24 hours, and the tab at index 3. All day rows are hidden first, so a
                // day missing from ServiceTimes does not keep what the recycled holder showed.
                foreach (var row in vh.Days.Values)
                {
                    row.Visibility = ViewStates.Gone;
                }
                foreach (string key in item.Hotline.ServiceTimes.Keys)
                {
                    // A key other than the seven weekdays has no row and is skipped.
                    if (!vh.Days.ContainsKey(key))
                    {
                        continue;
                    }
                    var day = item.Hotline.ServiceTimes[key];
                    // Hours need both times and no closed flag; a closed day shows the closed
                    // text, and a day with neither is hidden.
                    if (day.Start != null && day.End != null && (day.Closed == null || day.Closed == false))
                    {
                        var start = TimeSpan.FromSeconds(day.Start.Value);
                        var end = TimeSpan.FromSeconds(day.End.Value);
                        string prefix = GetDayPrefix(key);
                        vh.Days[key].Visibility = ViewStates.Visible;
                        Android.Text.SpannableString s = null;
                        if (start.Hours == 0 && start.Minutes == 0 && end.Hours == 0 && end.Minutes == 0)
                        {
                            // Example: Start 0 and End 0 show "Mo:\t00:00 Uhr - 24:00 Uhr", while
                            // Start 30600 and End 61200 show 08:30 to 17:00.
                            s = new Android.Text.SpannableString(String.Format("{0}:\t{1:00}:{2:00} Uhr - {3:00}:{4:00} Uhr", prefix, 0, 0, 24, 0));
                        }
                        else
                        {
                            s = new Android.Text.SpannableString(String.Format("{0}:\t{1:00}:{2:00} Uhr - {3:00}:{4:00} Uhr", prefix, start.Hours, start.Minutes, end.Hours, end.Minutes));
                        }

                        // With _tabWidth at 80 px, if "Di:" measures 30 px the tab becomes 50 px
                        // wide, so the times of all days line up.
                        s.SetSpan(new TabSpan(_tabWidth), 3, 4, Android.Text.SpanTypes.ExclusiveExclusive);
                        vh.Days[key].TextFormatted = s;
                    }
                    else if (day.Closed != null && day.Closed == true)
                    {
                        vh.Days[key].Visibility = ViewStates.Visible;
                        vh.Days[key].Text = "Geschlossen!";
                    }
                    else
                    {
                        vh.Days[key].Visibility = ViewStates.Gone;
                    }
                }
            }
            else
            {

                foreach (var day in vh.Days.Values)
                {
                    day.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Same mapping as in SupplierDetailListAdapter; only weekday keys reach it, so binding
        /// never gets null back.
        /// </summary>
        string GetDayPrefix(string key)
        {
            switch (key)
            {
                case "monday":
                    return "Mo";
                case "tuesday":
                    return "Di";
                case "wednesday":
                    return "Mi";
                case "thursday":
                    return "Do";
                case "friday":
                    return "Fr";
                case "saturday":
                    return "Sa";
                case "sunday":
                    return "So";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Computed once from the first parent's density and reused for all rows; for example, 40
        /// dp at density 3.0 gives 120 px.
        /// </summary>
        int _tabWidth = -1;
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.hotline_cell_2column, parent, false);
            var vh = new TwoColumnsDetailItemViewHolder(itemView);
            // Each half gets its own handlers. The outer holder's AdapterPosition picks the row at
            // tap time, and Left or Right picks the card within it.
            vh.Left.Mail.Click += delegate
            {
                OnEmailSendClickEvent?.Invoke(this, items[vh.AdapterPosition].Left.Hotline);
            };

            vh.Left.Phone.Click += delegate
            {
                OnPhoneCallClickEvent?.Invoke(this, items[vh.AdapterPosition].Left.Hotline);
            };

            vh.Right.Mail.Click += delegate
            {

                OnEmailSendClickEvent?.Invoke(this, items[vh.AdapterPosition].Right.Hotline);
            };

            vh.Right.Phone.Click += delegate
            {
                OnPhoneCallClickEvent?.Invoke(this, items[vh.AdapterPosition].Right.Hotline);
            };

            if (_tabWidth == -1)
            {
                _tabWidth = (int)(40f * parent.Context.Resources.DisplayMetrics.Density);
            }
            return vh;
        }

        /// <summary>
        /// Wraps row_1 and row_2 in the single-column holder, so each half looks up its header,
        /// phone, mail, notes and day views within its own sub-view.
        /// </summary>
        public class TwoColumnsDetailItemViewHolder : RecyclerView.ViewHolder
        {
            public SupplierDetailListAdapter.DetailItemViewHolder Left;
            public SupplierDetailListAdapter.DetailItemViewHolder Right;

            public TwoColumnsDetailItemViewHolder(Android.Views.View itemView)
               : base(itemView)
            {
                Left = new SupplierDetailListAdapter.DetailItemViewHolder(itemView.FindViewById(Resource.Id.row_1));
                Right = new SupplierDetailListAdapter.DetailItemViewHolder(itemView.FindViewById(Resource.Id.row_2));
            }
        }
    }
}
