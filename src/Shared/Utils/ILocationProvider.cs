/*
 * Contract for a location source that gives the current RFLoc synchronously, as a Task or through
 * a callback, and has Start and Stop.
 */
#region

using System;
using System.Threading.Tasks;
using ZalneNex.Shared.Services;

#endregion

namespace ZalneNex.Shared.Utils
{
    public interface ILocationProvider
    {
        RFLoc GetCurrentLocation();
        Task<RFLoc> GetCurrentLocationAsync();
        void GetCurrentLocationAsync(Action<RFLoc> callback);

        void Start();
        void Stop();
    }
}
