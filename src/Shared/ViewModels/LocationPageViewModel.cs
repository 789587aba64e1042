/*
 * Page-level state for the location screen: the list view model, the selected location and its
 * detail pane, and flags for the appointment request form. Selecting a location moves the
 * IsSelected mark from the old row to the new one. It also hides the appointment request and loads
 * the detail pane, which is hidden again when the selection is null.
 */
using System;
using ZalneNex.Shared.Services;
using ZalneNex.Shared.Models;

namespace ZalneNex.Shared.ViewModels
{
    public class LocationPageViewModel : RfBaseViewModel
    {
        private bool appointmentRequestVisible;
        private bool isAppointmentRequestIdle = true;
        private LocationSubViewModel selectedLocation;

        /// <summary>
        /// async void, so callers cannot tell when the list has finished loading.
        /// </summary>
        public async void Load()
        {
            await LocationViewModel.Load();
        }

        public LocationsViewModel LocationViewModel { get; set; } = new LocationsViewModel();

        public bool AppointmentRequestVisible {
            get => appointmentRequestVisible;
            set => SetProperty (ref appointmentRequestVisible, value);
        }

        public LocationSubViewModel SelectedLocation {
            get => selectedLocation;
            set {
                // The old row is unticked through the current value before SetProperty replaces
                // it.
                if (SelectedLocation != null) {
                    SelectedLocation.IsSelected = false;
                }

                if (value != null) {
                    value.IsSelected = true;
                }

                // Any open appointment request is closed whenever the selection changes, even to
                // the same location.
                AppointmentRequestVisible = false;
                SetProperty(ref selectedLocation, value);

                // Uses the field after SetProperty, so a null selection passes null and the detail
                // pane is marked not loaded.
                DetailViewModel.Load(selectedLocation?.Location);
            }
        }

        public bool IsAppointmentRequestIdle {
            get => isAppointmentRequestIdle;
            set => SetProperty (ref isAppointmentRequestIdle, value);
        }

        public LocationDetailViewModel DetailViewModel { get; set; } = new LocationDetailViewModel();
    }
}
