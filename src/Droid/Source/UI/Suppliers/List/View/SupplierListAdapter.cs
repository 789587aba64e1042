/*
 * Turns the supplier list into a flat RecyclerView list of letter headers, supplier rows and one
 * closing footer. SetItems stores the full list. FilterItems and FilterByCategories each store one
 * criterion and rebuild from that full list through FilterInternal and InitInternal, so search
 * text and categories always combine. The selected supplier UID is kept here and shown as an
 * indicator only when the adapter was created with showSelectIndicator. GetFirstPositionForLetter
 * finds the scroll position for the alphabet scrollbar.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;
using Android.Content;
using ZalneNex.Droid.Source.UI.Base.Presenters;
using Newtonsoft.Json;

namespace ZalneNex.Droid.Source.UI.Suppliers.List.View
{
    public class SupplierListItem
    {
        public Supplier Supplier { get; set; }
        public bool IsHeader { get; set; }
        public bool IsFooter { get; set; }
        public string HeaderChar { get; set; }

        public SupplierListItem(Supplier sup)
        {
            this.Supplier = sup;
            this.IsHeader = false;
            // For supplier rows this is the raw first character, not upper-cased; the letter
            // lookup compares against it too.
            this.HeaderChar = sup.Title?.Substring(0, 1);
        }

        public SupplierListItem(string headerChar)
        {
            this.IsHeader = true;
            this.HeaderChar = headerChar;
        }
    }

    public class SupplierListAdapter : RecyclerView.Adapter
    {

        public delegate void SupplierSelectedDelegate(Supplier sup);

        /// <summary>
        /// Every rebuild starts from this unfiltered list, so clearing a filter brings back the
        /// suppliers it hid.
        /// </summary>
        List<Supplier> allSuppliers;

        public SupplierSelectedDelegate OnSupplierSelected;

        private const int HEADER_VT = 0;
        private const int ITEM_VT = 1;
        private const int FOOTER_VT = 2;

        private List<SupplierListItem> items = new List<SupplierListItem>();

        private int _selectedItemId;
        private bool _showSelectIndicator;

        public override int ItemCount
        {
            get
            {
                return this.items.Count;
            }
        }

        List<string> currentFilters = new List<string>();
        string currentFilterText = "";

        public SupplierListAdapter(bool showSelectIndicator){
            _showSelectIndicator = showSelectIndicator;
        }

        public void SetItems(List<Supplier> suppliers){
            allSuppliers = suppliers;
            InitInternal(allSuppliers);
        }

        private void InitInternal(IEnumerable<Supplier> suppliers){
            // Sorted first by the upper-cased letter used for grouping, then by title, so each
            // letter (an umlaut apart from its base letter) gets a single header.
            var sortedSuppliers = suppliers.OrderBy(x => x.Title.Substring(0, 1).ToUpper()).ThenBy(x => x.Title);
            // The footer is appended even when no supplier matches, so after the first build the
            // list always has at least one row.
            items.Clear();
            string lastLetter = "";
            foreach (var sup in sortedSuppliers){
                var letter = sup.Title.Substring(0, 1).ToUpper();
                if (letter != lastLetter)
                {
                    this.items.Add(new SupplierListItem(letter));
                    lastLetter = letter;
                }
                this.items.Add(new SupplierListItem(sup));
            }

            this.items.Add(new SupplierListItem("footer") { IsFooter = true });

            this.NotifyDataSetChanged();
        }

        private void FilterInternal(){
            IEnumerable<Supplier> results = allSuppliers;

            if (!string.IsNullOrEmpty(currentFilterText)) {
                // The search matches a substring case-insensitively by lowering both sides: "lie"
                // matches a title like "Lieferant X".
                results = results.Where(x => x.Title.ToLower().Contains(currentFilterText.ToLower()));
            }

            if (currentFilters.Count > 0)
            {
                // Category matching is exact membership; combined with the text search, a supplier
                // must pass both.
                results = results.Where(x => currentFilters.Contains(x.Category));
            }

            InitInternal(results);
        }

        public void FilterItems(string text)
        {
            currentFilterText = text;
            FilterInternal();
        }

        internal int GetFirstPositionForLetter(char letter)
        {
            var position = 0;
            foreach (var item in items)
            {
                Console.WriteLine((item.HeaderChar == letter.ToString()).ToString() + " " + item.HeaderChar + " " + letter.ToString());
                if (item.HeaderChar == letter.ToString())
                {
                    break;
                }
                else if (item.HeaderChar.CompareTo(letter.ToString()) == 1){
                    break;        
                }
                position++;
            }
            return position;
            
        }

        public void FilterByCategories(List<string> categories, string currentSearchText){
            // A selection holding only the catch-all entry means no category filter. It clears the
            // caller's list itself, not a copy.
            if (categories.Count == 1 && categories[0] == "Alle Kategorien")
            {
                categories.Clear();
            }
            // Copied into the adapter's own list, so later changes to the caller's list do not
            // affect filtering.
            currentFilters.Clear();
            currentFilters.AddRange(categories);

            FilterInternal();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var itembase = this.items[position];

            if (holder is HeaderViewHolder)
            {
                (holder as HeaderViewHolder).Head.Text = itembase.HeaderChar;
            }
            else if (holder is ItemViewHoler)
            {
                var vh = (holder as ItemViewHoler);
                vh.Supplier = itembase.Supplier;
                vh.titleView.Text = itembase.Supplier.Title;

                vh.OnClick -= Vh_OnClick;
                vh.OnClick += Vh_OnClick;

                // A row is marked only when its UID matches and the adapter shows indicators; -1
                // matches no supplier.
                vh.IsSelected = _selectedItemId == vh.Supplier.UID && _showSelectIndicator;
            }

            else if (holder is FooterViewHolder)
            {
                // The footer text is rebuilt on each bind. When the user is logged in and the
                // stored user info has a Clerk, the generic message is replaced by one giving that
                // clerk's Name, Phone and Mail.
                var authService = ServiceLocator.GetService<AuthService>();
                var settingsService = ServiceLocator.GetService<SettingsService>();

                string text = "Sie haben den gewünschten Lieferanten-Kontakt nicht gefunden? Kontaktieren Sie Ihren zuständigen Sachbearbeiter, er hilft Ihnen gerne weiter.";

                if (authService.IsLoggedIn)
                {
                    if (!string.IsNullOrEmpty(settingsService.UserInfoJson))
                    {
                        var userinfo = JsonConvert.DeserializeObject<UserData>(settingsService.UserInfoJson);
                        if (userinfo?.Clerk != null)
                        {
                            text = $"Sie haben den gewünschten Lieferanten-Kontakt nicht gefunden? Ihr zuständiger Sachbearbeiter {userinfo.Clerk.Name} hilft Ihnen gerne unter der Telefonnummer {userinfo.Clerk.Phone} oder per Mail {userinfo.Clerk.Mail} weiter";
                        }
                    }
                }

                (holder as FooterViewHolder).Head.Text = text;
            }
        }

        private void Vh_OnClick(object sender, EventArgs e)
        {
            var selectedItem = sender as ItemViewHoler;
            _selectedItemId = selectedItem.Supplier.UID;
            // A full rebind clears the indicator on the previously selected row before listeners
            // are told.
            NotifyDataSetChanged();
            OnSupplierSelected?.Invoke((sender as ItemViewHoler).Supplier);
        }

        public void SetSelectedItemId(int id)
        {
            _selectedItemId = id;
            this.NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Headers and the footer use the same layout and differ only in holder type; any view
            // type other than header or item gets a footer holder.
            if (viewType == HEADER_VT)
            {
                var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.view_viewholder_supplier, parent, false);
                return new HeaderViewHolder(view);
            }
            else if (viewType == ITEM_VT)
            {
                var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.view_viewholder_supplieritem, parent, false);
                return new ItemViewHoler(view);
            }
            else
            {
                var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.view_viewholder_supplier, parent, false);
                return new FooterViewHolder(view);
            }
        }

        public override int GetItemViewType(int position)
        {
            // The footer is built through the header constructor, so it also has IsHeader set;
            // checking IsFooter first keeps it from being treated as a header.
            if (items[position].IsFooter)
            {
                return FOOTER_VT;
            }
            else if (items[position].IsHeader)
            {
                return HEADER_VT;
            }
            else
                return ITEM_VT;
        }

        public class HeaderViewHolder : RecyclerView.ViewHolder
        {
            public TextView Head;

            public HeaderViewHolder(Android.Views.View itemView) : base(itemView)
            {
                Head = itemView.FindViewById<TextView>(Resource.Id.head);
            }
        }

        public class FooterViewHolder : RecyclerView.ViewHolder
        {
            public TextView Head;

            public FooterViewHolder(Android.Views.View itemView) : base(itemView)
            {
                Head = itemView.FindViewById<TextView>(Resource.Id.head);
            }
        }

        public class ItemViewHoler : RecyclerView.ViewHolder
        {
            public Supplier Supplier { get; set; }
            public TextView titleView;
            private Android.Views.View indicator;

            private bool _isSelected;
            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    _isSelected = value;
                    if (indicator != null)
                    {
                        // Gone rather than Invisible, so an unselected row takes no space for the
                        // indicator.
                        indicator.Visibility = _isSelected ? ViewStates.Visible : ViewStates.Gone;
                    }
                }
            }

            public event EventHandler OnClick;

            public ItemViewHoler(Android.Views.View itemView) : base(itemView)
            {
                titleView = itemView.FindViewById<TextView>(Resource.Id.title_view);
                indicator = itemView.FindViewById(Resource.Id.selected_indicator);
                this.ItemView.Click += ItemView_Click;
            }

            private void ItemView_Click(object sender, EventArgs e)
            {
                // Sends the holder itself as sender, so the adapter can read the bound Supplier.
                OnClick?.Invoke(this, e);
            }
        }
    }
}
