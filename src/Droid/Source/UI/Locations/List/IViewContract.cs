/*
 * View contract for the locations list, taking a LocationsViewModel and, separately, all locations
 * plus the nearLocations sub view models.
 */
#region

using System.Collections.Generic;
using ZalneNex.Droid.Source.UI.Base.Presenters;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.ViewModels;

#endregion

namespace ZalneNex.Droid.Source.UI.Locations.List
{
    public interface IViewContract
    {
        void SetViewModel(LocationsViewModel vm);
        void SetLocations(List<RFLocation> locations, List<LocationSubViewModel> nearLocations);
    }
}
