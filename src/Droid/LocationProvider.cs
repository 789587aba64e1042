using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.Support.V4.Content;
using ZalneNex.Shared.Services;
using ZalneNex.Shared.Utils;

namespace ZalneNex.Droid
{
    /// <summary>
    /// One position update; Success is false when the location permission is missing.
    /// </summary>
    public class UpdateLocationResult
    {
        public bool Success { get; set; }

        public RFLoc Location { get; set; }
    }

    /// <summary>
    /// Device position from the network provider of the LocationManager, which needs the coarse
    /// location permission.
    /// </summary>
    public class LocationProvider : Java.Lang.Object, ILocationProvider, ILocationListener
    {
        private readonly Context _context;
        private readonly LocationManager _manager;
        private readonly List<Action<RFLoc>> _waiting = new List<Action<RFLoc>>();
        private Action<UpdateLocationResult> _updateCallback;

        public LocationProvider(Context context)
        {
            _context = context;
            _manager = (LocationManager)context.GetSystemService(Context.LocationService);
        }

        /// <summary>
        /// The last known position, or null without a fix or without the permission.
        /// </summary>
        public RFLoc GetCurrentLocation()
        {
            var loc = Permitted(_context) ? _manager.GetLastKnownLocation(LocationManager.NetworkProvider) : null;
            return loc == null ? null : new RFLoc(loc.Latitude, loc.Longitude);
        }

        public Task<RFLoc> GetCurrentLocationAsync()
        {
            var tcs = new TaskCompletionSource<RFLoc>();
            GetCurrentLocationAsync(tcs.SetResult);
            return tcs.Task;
        }

        /// <summary>
        /// Calls back at once with a known position, otherwise with the next fix.
        /// </summary>
        public void GetCurrentLocationAsync(Action<RFLoc> callback)
        {
            var loc = GetCurrentLocation();
            if (loc != null)
            {
                callback(loc);
                return;
            }
            _waiting.Add(callback);
            Start();
        }

        public void Start()
        {
            if (Permitted(_context))
            {
                _manager.RequestLocationUpdates(LocationManager.NetworkProvider, 5000, 10, this);
            }
        }

        public void Stop()
        {
            _manager.RemoveUpdates(this);
        }

        /// <summary>
        /// Reports every fix to the callback until StopUpdateLocationRequest; without the permission
        /// it reports one failed result instead.
        /// </summary>
        public void StartUpdateLocationRequest(Context context, Action<UpdateLocationResult> callback)
        {
            if (!Permitted(context))
            {
                callback(new UpdateLocationResult { Success = false });
                return;
            }
            _updateCallback = callback;
            Start();
        }

        public void StopUpdateLocationRequest()
        {
            _updateCallback = null;
            Stop();
        }

        public void OnLocationChanged(Location location)
        {
            var loc = new RFLoc(location.Latitude, location.Longitude);
            var waiting = _waiting.ToArray();
            _waiting.Clear();
            foreach (var callback in waiting)
            {
                callback(loc);
            }
            _updateCallback?.Invoke(new UpdateLocationResult { Success = true, Location = loc });
        }

        private static bool Permitted(Context context)
        {
            return ContextCompat.CheckSelfPermission(context, Android.Manifest.Permission.AccessCoarseLocation) == Permission.Granted;
        }
    }
}
