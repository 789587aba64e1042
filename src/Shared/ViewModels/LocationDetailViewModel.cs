/*
 * Holds the location shown in a detail pane, whether one is loaded, and whether an appointment
 * request is possible there. Creating an instance starts the location provider, so travel-time
 * queries can use the current position.
 */
using System.Linq;
using System.Threading.Tasks;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;
using System;

namespace ZalneNex.Shared.ViewModels
{
    public class LocationDetailViewModel : RfBaseViewModel
    {
        private RFLocation location;
        private bool isLoaded;

        private LocationService locService = ServiceLocator.GetService<LocationService>();

        public LocationDetailViewModel()
        {
            // Runs for every new instance, including the one created by LocationPageViewModel.
            locService.LocationProvider.Start();
        }

        /// <summary>
        /// A null location clears IsLoaded, which is how LocationPageViewModel hides the pane when
        /// nothing is selected.
        /// </summary>
        public void Load(RFLocation loc)
        {
            Location = loc;
            if(Location != null){
                IsLoaded = true;
            }else{
                IsLoaded = false;
            }
        }

        public RFLocation Location {
            get => location;
            set
            {
                SetProperty(ref location, value);
                // IsAppointmentRequestPossible is derived from Location, so its change is raised
                // here by hand.
                RaisePropertyChanged("IsAppointmentRequestPossible");
            }
        }

        public bool IsLoaded {
            get => isLoaded;
            set => SetProperty (ref isLoaded, value);
        }

        public bool IsAppointmentRequestPossible {
            get {
                // True only if some type has id 2 or 10; a null location or null type list yields
                // false.
                return Location?.Types?.Any(a => a.Type == 2 || a.Type == 10) == true;
            }
        }

        public async Task<int> GetEstimatedTravelTime(LocationType locType) {
            return await locService.CanReachLocation(Location,locType);
        }
    }

}
