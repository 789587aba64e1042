/*
 * Shows the details of one supplier. Load records a screen view with the tracking service and then
 * sets Supplier, whose setter also announces the three hotline properties. The hotlines are
 * computed from Supplier.Hotlines on every read rather than stored, so they change only when a new
 * Supplier is assigned.
 */
using System.Linq;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;

namespace ZalneNex.Shared.ViewModels
{
    public class SupplierDetailViewModel : RfBaseViewModel
    {
        Supplier supplier;

        public void Load(Supplier s)
        {
            ServiceLocator.GetService<TrackingService>().TrackScreen(TrackingScreen.LIEFERANTEN_DETAIL);

            Supplier = s;
        }

        public Supplier Supplier
        {
            get
            {
                return supplier;
            }
            set
            {
                SetProperty(ref supplier, value);

                // The hotline getters depend on Supplier, so bindings must be told to read them
                // again after each assignment.
                RaisePropertyChanged(nameof(TechnicalInformationHotline));
                RaisePropertyChanged(nameof(SparePartAcquisitionHotline));
                RaisePropertyChanged(nameof(EmergencyServiceHotline));
            }
        }

        public SupplierHotline TechnicalInformationHotline
        {
            get
            {
                // Each hotline getter filters on its own UID (1, 2, 3) and returns the first
                // match, or null when there is none.
                return Supplier.Hotlines.Where(w => w.UID == 1).FirstOrDefault();
            }
        }

        public SupplierHotline SparePartAcquisitionHotline
        {
            get
            {
                return Supplier.Hotlines.Where(w => w.UID == 2).FirstOrDefault();
            }
        }

        public SupplierHotline EmergencyServiceHotline
        {
            get
            {
                return Supplier.Hotlines.Where(w => w.UID == 3).FirstOrDefault();
            }
        }
    }
}
