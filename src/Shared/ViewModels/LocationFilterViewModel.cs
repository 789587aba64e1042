/*
 * Keeps the location category filter. Filters holds the ticked state being edited, and
 * SelectedFilters holds the accepted set that FilterLocations and FilterSearchResults apply.
 * Ticking goes through ToggleSelection or UnselectAll. AcceptSelection copies the ticked items
 * into SelectedFilters, while AbortSelection puts the ticks back. Category 2 implies type 10:
 * before filtering, HandleRFHomeIdStuff adds or removes a hidden id-10 entry in SelectedFilters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;

namespace ZalneNex.Shared.ViewModels
{
    public class LocationFilterViewModel : RfBaseViewModel
    {

        private ObservableCollection<LocationTypeSubViewModel> filter;
        private ObservableCollection<LocationTypeSubViewModel> selectedFilters = new ObservableCollection<LocationTypeSubViewModel>();
        private string filterText;
        private string filterLabel;
        /// <summary>
        /// Hidden extra filter that is never in Filters; one instance is reused so that Remove can
        /// find it by reference.
        /// </summary>
        private LocationTypeSubViewModel RFHomeFilter = new LocationTypeSubViewModel(10, "Vela Home");

        /// <summary>
        /// Replaces the categories and clears their ticks, but leaves SelectedFilters as it was.
        /// </summary>
        public void Load()
        {
            ObservableCollection<LocationTypeSubViewModel> tmp = new ObservableCollection<LocationTypeSubViewModel> {
                new LocationTypeSubViewModel(2, "Bad-Center/Vela HOME"),
                new LocationTypeSubViewModel(3, "SE-Center"),
                new LocationTypeSubViewModel(4, "Technik-Center")
            };
            Filters = tmp;
            UpdateFilterLabel();
        }

        public ObservableCollection<LocationTypeSubViewModel> Filters {
            get => filter;
            set => SetProperty(ref filter, value);
        }

        public ObservableCollection<LocationTypeSubViewModel> SelectedFilters {
            get => selectedFilters;
            set {
                SetProperty(ref selectedFilters, value);
                UpdateFilterLabel();
            }
        }

        public string FilterText {
            get => filterText;
            set => SetProperty(ref filterText, value);
        }

        public string FilterLabel {
            get => filterLabel;
            set => SetProperty(ref filterLabel, value);
        }

        /// <summary>
        /// Reads the ticks in Filters, not the accepted set, so it reflects edits not yet accepted.
        /// </summary>
        public bool IsNoSelection => Filters.Any(w => w.IsSelected) == false;

        /// <summary>
        /// Example: accepted {2,3} becomes {2,3,10}, three entries against Filters.Count 4 (three
        /// plus one), so only locations with type 2, 3 or 10 remain. Accepted {2,3,4} becomes four
        /// entries, matching Filters.Count + 1, so every location passes. The text then matches a
        /// city, ignoring case, or the start of a zip code, with case kept. The result is ordered
        /// by city.
        /// </summary>
        public List<LocationSubViewModel> FilterLocations(IEnumerable<LocationSubViewModel> locs)
        {

            if(locs == null)
            {
                return new List<LocationSubViewModel>();
            }

            string ftext = FilterText?.Trim();
            IEnumerable<LocationSubViewModel> subset;

            // Must run before the count check below, since it changes SelectedFilters.Count.
            HandleRFHomeIdStuff();

            if(SelectedFilters.Count == 0 || SelectedFilters.Count == Filters.Count + 1)
            {
                subset = locs.ToList(); // shallow copy, yo
            } else {
                subset = locs.Where(w => SelectedFilters.Any(a => w.Location.Types.Any(b => b.Type == a.Id)));
            }

            if(!string.IsNullOrEmpty(ftext))
            {
                subset = subset.Where(w => w.Location.City.ToUpper().Contains(ftext.ToUpper())
                                        || w.Location.Zip.StartsWith(ftext));
            }

            return subset.OrderBy(o => o.Location.City).ToList();

        }

        /// <summary>
        /// Same category rule as FilterLocations, but without the text filter, and the result is
        /// ordered by Distance instead of city.
        /// </summary>
        public List<LocationSubViewModel> FilterSearchResults(IEnumerable<LocationSubViewModel> locs)
        {

            if(locs == null)
            {
                return new List<LocationSubViewModel>();
            }

            IEnumerable<LocationSubViewModel> subset;

            HandleRFHomeIdStuff();

            // Filters.Count + 1 means every category plus the added 10, as in FilterLocations.
            if(SelectedFilters.Count == 0 || SelectedFilters.Count == Filters.Count + 1)
            {
                subset = locs.ToList(); // shallow copy, yo
            } else {
                subset = locs.Where(w => SelectedFilters.Any(a => w.Location.Types.Any(b => b.Type == a.Id)));
            }

            return subset.OrderBy(o => o.Distance).ToList();

        }

        /// <summary>
        /// With category 2 accepted, the id-10 entry is added once; without it, the entry is
        /// removed, and Remove does nothing if it was absent.
        /// </summary>
        private void HandleRFHomeIdStuff() {
            if (SelectedFilters.Any(a => a.Id == 2)) {
                if (!SelectedFilters.Any(a => a.Id == 10)) {
                    SelectedFilters.Add(RFHomeFilter);
                }
            } else {
                SelectedFilters.Remove(RFHomeFilter);
            }

        }

        public void UpdateSelectionState()
        {
            RaisePropertyChanged("IsNoSelection");
        }

        /// <summary>
        /// Passes a null model so the items raise no per-item update, then one update is raised at
        /// the end.
        /// </summary>
        public void UnselectAll()
        {
            foreach(LocationTypeSubViewModel ltsvm in Filters)
            {
                ltsvm.SetIsSelected(false, null);
            }
            UpdateSelectionState();
        }

        /// <summary>
        /// Passing this makes the item raise UpdateSelectionState when it changes, and it is raised
        /// once more here.
        /// </summary>
        public void ToggleSelection(LocationTypeSubViewModel locvm)
        {
            locvm.SetIsSelected(!locvm.IsSelected, this);
            UpdateSelectionState();
        }

        public void AcceptSelection()
        {
            // Going through the setter refreshes FilterLabel; then one tracking event is sent for
            // each accepted category.
            SelectedFilters = new ObservableCollection<LocationTypeSubViewModel>(Filters.Where(w => w.IsSelected));
            foreach(LocationTypeSubViewModel ltsvm in SelectedFilters) {
                switch (ltsvm.Id) {
                    case 2:
                    ServiceLocator.GetService<TrackingService>().TrackScreen(TrackingScreen.STANDORTE_KATEGORIE_BAD);
                    break;
                    case 3:
                    ServiceLocator.GetService<TrackingService>().TrackScreen(TrackingScreen.STANDORTE_KATEGORIE_SE);
                    break;
                    case 4:
                    ServiceLocator.GetService<TrackingService>().TrackScreen(TrackingScreen.STANDORTE_KATEGORIE_TECHNIK);
                    break;
                }
            }
        }

        /// <summary>
        /// Ticks exactly the accepted categories again, so boxes ticked or cleared since the last
        /// accept are reset.
        /// </summary>
        public void AbortSelection()
        {
            foreach(LocationTypeSubViewModel ltsvm in Filters)
            {
                ltsvm.SetIsSelected(SelectedFilters.Contains(ltsvm), null);
            }
            UpdateSelectionState();
        }

        /// <summary>
        /// An empty set and a set with every category both read as all categories; otherwise the
        /// accepted names are joined with commas.
        /// </summary>
        public void UpdateFilterLabel()
        {
            if(SelectedFilters.Count == 0 || SelectedFilters.Count == Filters.Count)
            {
                FilterLabel = "Alle Kategorien";
                return;
            }

            FilterLabel = string.Join(", ", SelectedFilters.Select(s => s.Name));
        }
    }

    /// <summary>
    /// One category checkbox. The setter of IsSelected is private, so ticks change only through
    /// SetIsSelected.
    /// </summary>
    public class LocationTypeSubViewModel : RfBaseViewModel
    {
        private bool isSelected;
        public LocationTypeSubViewModel(int id, string name)
        {
            Id = id;
            Name = name;
        }
        public int Id { get; set; }
        public string Name { get; set; }

        public bool IsSelected {
            get => isSelected;
            private set => SetProperty (ref isSelected, value);
        }

        /// <summary>
        /// Does nothing when the value is unchanged; a null model skips the selection-state
        /// notification.
        /// </summary>
        public void SetIsSelected(bool value, LocationFilterViewModel model)
        {
            if(value != IsSelected)
            {
                IsSelected = value;
                model?.UpdateSelectionState();
            }

        }

    }
}
