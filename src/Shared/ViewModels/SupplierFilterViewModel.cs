/*
 * Filters suppliers by category in two stages. Each SupplierCategorieSubViewModel carries a
 * working IsSelected flag that the user toggles, and AcceptSelection copies the flagged entries
 * into SelectedFilters, which FilterSuppliers and the label use. AbortSelection sets the flags
 * back to match SelectedFilters. Flag changes go through SetIsSelected, which notifies this model
 * about IsNoSelection when it is given one; the bulk operations pass null and notify once at the
 * end.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using ZalneNex.Shared.Models;

namespace ZalneNex.Shared.ViewModels
{
    public class SupplierFilterViewModel : RfBaseViewModel
    {
        /// <summary>
        /// Holds the accepted filter set. It starts empty, which FilterSuppliers and
        /// UpdateFilterLabel treat the same as all categories.
        /// </summary>
        ObservableCollection<SupplierCategorieSubViewModel> selectedFilters = new ObservableCollection<SupplierCategorieSubViewModel>();
        ObservableCollection<SupplierCategorieSubViewModel> filter;
        string filterText;
        string filterLabel;

        public async Task Load(IEnumerable<Supplier> supplier)
        {
            // Builds one entry per distinct category name, in sorted order, on a worker thread;
            // Filters is assigned after the await. SelectedFilters is not reset here.
            var filters = await Task.Run(() =>
            {
                var x = new ObservableCollection<SupplierCategorieSubViewModel>();

                foreach (var categoryName in supplier.Select(s => s.Category).Distinct().OrderBy(o => o))
                {
                    x.Add(new SupplierCategorieSubViewModel(categoryName));
                }

                return x;
            });

            Filters = filters;

            UpdateFilterLabel();
        }

        public ObservableCollection<SupplierCategorieSubViewModel> Filters
        {
            get
            {
                return filter;
            }
            set
            {
                SetProperty(ref filter, value);
            }
        }

        public ObservableCollection<SupplierCategorieSubViewModel> SelectedFilters
        {
            get
            {
                return selectedFilters;
            }
            set
            {
                SetProperty(ref selectedFilters, value);
            }
        }

        public string FilterText
        {
            get
            {
                return filterText;
            }
            set
            {
                SetProperty(ref filterText, value);
            }
        }

        public string FilterLabel
        {
            get
            {
                return filterLabel;
            }
            set
            {
                SetProperty(ref filterLabel, value);
            }
        }

        public bool IsNoSelection
        {
            get
            {
                // By operator precedence this is !(Filters?.Any(...)) ?? true, so a null Filters
                // counts as no selection.
                return !Filters?.Any(w => w.IsSelected) ?? true;
            }
        }

        public List<SupplierSubViewModel> FilterSuppliers(IEnumerable<SupplierSubViewModel> sups)
        {
            List<SupplierSubViewModel> list;

            // Selecting no category and selecting every category both mean no restriction. For
            // example, with 2 of 5 categories accepted, only suppliers whose Category equals one
            // of those two names are kept.
            if (SelectedFilters.Count == 0 || SelectedFilters.Count == Filters.Count)
            {
                list = sups.ToList();
            }
            else
            {
                list = sups.Where(w => SelectedFilters.Any(a => a.Name == w.Supplier.Category)).ToList();
            }

            if (!string.IsNullOrEmpty(FilterText))
            {
                // Runs after the category step. The search text matches anywhere in the title, and
                // case is ignored because both sides are upper-cased.
                list = list.Where(w => w.Supplier.Title.ToUpper().Contains(filterText.ToUpper())).ToList();
            }

            return list;
        }

        public void UpdateSelectionState()
        {
            RaisePropertyChanged(nameof(IsNoSelection));
        }

        public void UnselectAll()
        {
            foreach (var f in Filters)
            {
                // Passing null skips the notification for each item; one IsNoSelection update
                // follows the loop.
                f.SetIsSelected(false, null);
            }

            UpdateSelectionState();
        }

        public void ToggleSelection(SupplierCategorieSubViewModel locvm)
        {
            locvm.SetIsSelected(!locvm.IsSelected, this);

            UpdateSelectionState();
        }

        public void AcceptSelection()
        {
            // Copies the flagged entries into a new collection in Filters order, so later toggles
            // do not change it until the next accept.
            SelectedFilters = new ObservableCollection<SupplierCategorieSubViewModel>(Filters.Where(w => w.IsSelected));

            UpdateFilterLabel();
        }

        /// <summary>
        /// Marks exactly the accepted filters as selected again, so toggles made since the last
        /// accept are undone.
        /// </summary>
        public void AbortSelection()
        {
            foreach (var f in Filters)
            {
                f.SetIsSelected(SelectedFilters.Contains(f), null);
            }

            UpdateSelectionState();
        }

        public void UpdateFilterLabel()
        {
            // With none or all categories accepted, the label is the fixed all-categories text.
            // Otherwise the accepted names are joined, so accepting A and B out of three
            // categories gives "A, B".
            if (SelectedFilters.Count == 0 || SelectedFilters.Count == Filters.Count)
            {
                FilterLabel = "Alle Kategorien";
            }
            else
            {
                FilterLabel = string.Join(", ", SelectedFilters.Select(s => s.Name));
            }
        }
    }

    /// <summary>
    /// One category entry; IsSelected can change only through SetIsSelected.
    /// </summary>
    public class SupplierCategorieSubViewModel : RfBaseViewModel
    {
        bool isSelected;

        public SupplierCategorieSubViewModel(string name)
        {
            Name = name;
        }

        public string Name
        {
            get;
            set;
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            private set
            {     
                SetProperty(ref isSelected, value);
            }
        }

        public void SetIsSelected(bool value, SupplierFilterViewModel model)
        {
            // Does nothing when the value is unchanged, so neither IsSelected nor the owning
            // filter is notified.
            if (value != IsSelected)
            {
                IsSelected = value;

                model?.UpdateSelectionState();
            }
        }
    }
}
