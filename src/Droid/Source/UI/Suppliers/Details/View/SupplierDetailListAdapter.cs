/*
 * Builds a single-column list of supplier contact cards. Initialize turns each hotline, plus the
 * supplier notes when present, into a DetailListItem. OnBindViewHolder fills a hotline_cell with a
 * header, the first email, the first phone and one row per weekday of service times. Taps on the
 * email or phone text raise events carrying the tapped hotline. DetailListItem and
 * DetailItemViewHolder are shared with the two-column adapter, which uses them for each half of a
 * row.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using ZalneNex.Shared.Models;

namespace ZalneNex.Droid.Source.UI.Suppliers.Details.View
{
    /// <summary>
    /// One card, holding either a hotline or the supplier notes.
    /// </summary>
    public class DetailListItem
    {
        public SupplierHotline Hotline { get; set; }
        /// <summary>
        /// The Has flags are false for a null hotline or list, because a null Count compares as
        /// false against 0; a notes item therefore reports none of them.
        /// </summary>
        public bool HasEmail
        {
            get 
            {
                return Hotline?.Emails?.Count > 0;
            }
        }

        public bool HasPhone
        {
            get
            {
                return Hotline?.PhoneNumbers?.Count > 0;
            }
        }

        public bool HasServices
        {
            get
            {
                return Hotline?.ServiceTimes?.Count > 0;
            }
        }

        public bool IsNotes { get; private set; }
        public string Notes { get; set; }


        public DetailListItem(SupplierHotline hotline)
        {
            this.Hotline = hotline;
            IsNotes = false;
        }

        /// <summary>
        /// Initialize only calls this with non-empty notes, so IsNotes is then true and Hotline
        /// stays null.
        /// </summary>
        public DetailListItem(string notes)
        {
            Notes = notes;
            IsNotes = !string.IsNullOrEmpty(notes);
        }
    }
    public class SupplierDetailListAdapter : RecyclerView.Adapter, ISupplierDetailListAdapter
    {
        List<DetailListItem> items = new List<DetailListItem>();
        public event EventHandler<SupplierHotline> OnEmailSendClickEvent;
        public event EventHandler<SupplierHotline> OnPhoneCallClickEvent;

        public override int ItemCount
        {
            get
            {
                return items.Count;
            }
        }

        /// <summary>
        /// Rebuilds the list with one item per hotline in their order, then a notes item last when
        /// the supplier has notes. Example: two hotlines and notes give three cards.
        /// </summary>
        public void Initialize(Supplier sup)
        {
            items.Clear();
            foreach (var hotline in sup.Hotlines)
            {
                items.Add(new DetailListItem(hotline));
            }
            if (!string.IsNullOrEmpty(sup.Notes))
            {
                items.Add(new DetailListItem(sup.Notes));
            }
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Every view is set on each bind, shown or hidden, because a recycled holder may still
        /// show another card's values.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = items[position];
            var vh = holder as DetailItemViewHolder;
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

            // Only the first email and the first phone number are shown; the fragment's tap
            // handlers also use index 0.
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
                // All day rows are hidden first, so a day missing from ServiceTimes does not keep
                // what the recycled holder showed before.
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
                    // A day shows hours only when both times are set and it is not marked closed.
                    // A closed day shows the closed text, and any other combination leaves the row
                    // hidden.
                    if (day.Start != null && day.End != null && (day.Closed == null || day.Closed == false))
                    {
                        // Values are taken as seconds. Example: Start 28800 and End 64800 give
                        // 08:00 and 18:00, so the row reads "Mo:\t08:00 Uhr - 18:00 Uhr".
                        var start = TimeSpan.FromSeconds(day.Start.Value);
                        var end = TimeSpan.FromSeconds(day.End.Value);
                        string prefix = GetDayPrefix(key);
                        vh.Days[key].Visibility = ViewStates.Visible;
                        SpannableString s = null;
                        // Start and end both at 00:00 are shown as 00:00 to 24:00. Only hours and
                        // minutes are compared, so an end of 86400 seconds, one whole day, matches
                        // too.
                        if (start.Hours == 0 && start.Minutes == 0 && end.Hours == 0 && end.Minutes == 0)
                        {
                            s = new SpannableString(String.Format("{0}:\t{1:00}:{2:00} Uhr - {3:00}:{4:00} Uhr", prefix, 0, 0, 24, 0));
                        }
                        else
                        {
                            s = new SpannableString(String.Format("{0}:\t{1:00}:{2:00} Uhr - {3:00}:{4:00} Uhr", prefix, start.Hours, start.Minutes, end.Hours, end.Minutes));
                        }

                        // Index 3 is the tab after the two-letter prefix and colon; TabSpan widens
                        // it so that every day's times begin at _tabWidth pixels.
                        s.SetSpan(new TabSpan(_tabWidth), 3, 4, SpanTypes.ExclusiveExclusive);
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
        /// Maps a ServiceTimes key to its two-letter prefix; keys are filtered by Days.ContainsKey
        /// first, so binding never reaches the null default.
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
        /// Width in pixels that TabSpan pads to. It is set once from 40 dp in the first
        /// OnCreateViewHolder, which runs before any bind; at density 2.0 it is 80.
        /// </summary>
        int _tabWidth = -1;
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.hotline_cell, parent, false);
            var vh = new DetailItemViewHolder(itemView);
            // The position is read from AdapterPosition at tap time, so a recycled holder reports
            // the card it currently shows.
            vh.Mail.Click += delegate
            {
                OnEmailSendClickEvent?.Invoke(this,items[vh.AdapterPosition].Hotline);
            };

            vh.Phone.Click += delegate
            {
                OnPhoneCallClickEvent?.Invoke(this, items[vh.AdapterPosition].Hotline);
            };
            if (_tabWidth == -1)
            {
                _tabWidth = (int)(40f * parent.Context.Resources.DisplayMetrics.Density);
            }
            return vh;
        }

        /// <summary>
        /// Looks up the card's views once. Days maps each weekday key used in ServiceTimes to its
        /// row, from tv_day1 for monday to tv_day7 for sunday.
        /// </summary>
        public class DetailItemViewHolder : RecyclerView.ViewHolder
        {
            public TextView Header;
            public TextView Phone;
            public TextView Mail;
            public TextView Notes;

            public Dictionary<string, TextView> Days = new Dictionary<string, TextView>();

            public DetailListItem Item { get; set; }
            public DetailItemViewHolder(Android.Views.View itemView)
                : base(itemView)
            {
                Header = itemView.FindViewById<TextView>(Resource.Id.tv_header);
                Phone = itemView.FindViewById<TextView>(Resource.Id.tv_phone);
                Mail = itemView.FindViewById<TextView>(Resource.Id.tv_mail);
                Notes = itemView.FindViewById<TextView>(Resource.Id.tv_notes);
                Days.Add("monday", itemView.FindViewById<TextView>(Resource.Id.tv_day1));
                Days.Add("tuesday", itemView.FindViewById<TextView>(Resource.Id.tv_day2));
                Days.Add("wednesday", itemView.FindViewById<TextView>(Resource.Id.tv_day3));
                Days.Add("thursday", itemView.FindViewById<TextView>(Resource.Id.tv_day4));
                Days.Add("friday", itemView.FindViewById<TextView>(Resource.Id.tv_day5));
                Days.Add("saturday", itemView.FindViewById<TextView>(Resource.Id.tv_day6));
                Days.Add("sunday", itemView.FindViewById<TextView>(Resource.Id.tv_day7));
            }
        }
    }
}
