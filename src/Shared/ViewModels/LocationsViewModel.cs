using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;

namespace ZalneNex.Shared.ViewModels
{
    /// <summary>
    /// All branches and the branches near the current position, both narrowed by the accepted
    /// categories of Filter.
    /// </summary>
    public class LocationsViewModel : RfBaseViewModel
    {
        /// <summary>
        /// Branches closer than this many km to the current position count as near.
        /// </summary>
        private const double NearRadius = 50;

        private List<RFLocation> locations = new List<RFLocation>();
        private IEnumerable<RFLocation> filteredLocations = new List<RFLocation>();
        private IEnumerable<LocationSubViewModel> nearLocations = new List<LocationSubViewModel>();

        public LocationsViewModel()
        {
            Filter.Load();
        }

        public LocationFilterViewModel Filter { get; } = new LocationFilterViewModel();

        public async Task Load()
        {
            locations = await ServiceLocator.GetService<DataService>().GetLocations();
        }

        /// <summary>
        /// FilteredLocations is sorted by town; NearLocations by distance, and stays empty while
        /// there is no position.
        /// </summary>
        public void ApplyFilter()
        {
            var service = ServiceLocator.GetService<LocationService>();
            var pos = service.GetCurrentLocation();
            var subs = Filter.FilterLocations(locations.Select(x => new LocationSubViewModel
            {
                Location = x,
                Distance = pos == null ? double.MaxValue : service.CalculateDistance(pos.Latitude, pos.Longitude, x.Latitude, x.Longitude)
            }));
            FilteredLocations = subs.Select(x => x.Location).ToList();
            NearLocations = subs.Where(x => x.Distance < NearRadius).OrderBy(x => x.Distance).ToList();
        }

        public IEnumerable<RFLocation> FilteredLocations {
            get => filteredLocations;
            private set => SetProperty(ref filteredLocations, value);
        }

        public IEnumerable<LocationSubViewModel> NearLocations {
            get => nearLocations;
            private set => SetProperty(ref nearLocations, value);
        }

        /// <summary>
        /// The label of the accepted categories, e.g. "Alle Kategorien".
        /// </summary>
        public string FilterText => Filter.FilterLabel;
    }

    /// <summary>
    /// One branch with its distance in km from a position.
    /// </summary>
    public class LocationSubViewModel : RfBaseViewModel
    {
        private bool isSelected;

        public RFLocation Location { get; set; }

        public double Distance { get; set; }

        public bool IsSelected {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }
    }
}
