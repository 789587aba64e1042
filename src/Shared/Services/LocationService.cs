/*
 * Keeps a local cache of locations in step with the API, finds places near a geocoded address, and
 * checks whether a location can be reached before it closes. Location lists come from the cache
 * file plus API deltas through LoadOrUpdateLocations. FindLocationsByAddressResult reads locations
 * from DataService and ranks them with CalculateDistance. The device position comes from the
 * settable LocationProvider: GetLocationWhenReady polls it on a background task until a fix
 * arrives, and GetCurrentLocation reads it once. Initialize must run before any API or file call,
 * because it fills the api and file fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZalneNex.Shared.Common;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Utils;

namespace ZalneNex.Shared.Services
{
	public class LocationService : IServiceBase
	{
		/// <summary>
		/// Cache file name passed to FileService. It holds the serialized
		/// Response&lt;LocationResponse&gt; envelope, including the Date of the last sync.
		/// </summary>
		string cacheFile = "locations.json";

		/// <summary>
		/// Degrees-to-radians factor, pi / 180.
		/// </summary>
		const double toRad = 0.017453292519943295;

		ApiService api;
		FileService file;

		/// <summary>
		/// Platform source of device fixes. When it is null, GetLocationWhenReady does nothing and
		/// GetCurrentLocation returns null.
		/// </summary>
		public ILocationProvider LocationProvider { get; set; }

		/// <summary>
		/// Initialize service
		/// </summary>
		public void Initialize()
		{
			api = ServiceLocator.GetService<ApiService>();
			file = ServiceLocator.GetService<FileService>();
		}

		/// <summary>
		/// Replaced on every GetLocationWhenReady call, so StopLocationUpdates cancels only the
		/// poll started most recently.
		/// </summary>
		CancellationTokenSource cts;
		Task locationUpdateTask;


		/// <summary>
		/// Update local location data async
		/// </summary>
		/// <param name="callback"></param>
		public void LoadOrUpdateLocations(Action<List<RFLocation>> callback)
		{
			// The callback runs on a continuation thread; if the task faulted, it gets null.
			LoadOrUpdateLocations().ContinueWith(t =>
			{
				callback(t.IsFaulted ? null : t.Result);
			});
		}

		/// <summary>
		/// Update local location data
		/// </summary>
		/// <returns>Locations</returns>
		public async Task<List<RFLocation>> LoadOrUpdateLocations()
		{
			LocationResponse response = null;

			// With a cache the method asks only for changes since the cached Date; without one it
			// requests the full list.
			if (file.FileExists(cacheFile))
			{
				var content = await file.ReadFile(cacheFile);
				response = JsonConvert.DeserializeObject<Response<LocationResponse>>(content)?.Result;
			}

			if (response != null)
			{
				var req = new Request<LocationRequest>(Constants.METHOD_FIND_LOCATIONS, new LocationRequest(response.Date));
				var update = await api.Load<LocationResponse>(req.ToJson(), true);
				// An empty or failed update leaves the cached list and its Date untouched and does
				// not rewrite the file.
				if (update != null && update.Locations != null && update.Locations.Count > 0)
				{
					for (var i = 0; i < update.Locations.Count; i++)
					{
						// Merging goes by UID: unknown entries are added, a location already cached
						// is replaced by its updated version.
						var loc = response.Locations.Where(x => x.UID == update.Locations[i].UID).FirstOrDefault();
						if (loc == null)
						{
							response.Locations.Add(update.Locations[i]);
						}
						else
						{
							response.Locations[response.Locations.IndexOf(loc)] = update.Locations[i];
						}
					}
					// Date is local time and becomes the since-value of the next delta request.
					response.Date = DateTime.Now;
					await file.WriteFile(cacheFile, JsonConvert.SerializeObject(new Response<LocationResponse> { Result = response }));
				}
			}
			else
			{
				// A null date requests all locations. If the call returns null, nothing is cached
				// and the method returns null.
				var req = new Request<LocationRequest>(Constants.METHOD_FIND_LOCATIONS, new LocationRequest(null));
				var update = await api.Load<LocationResponse>(req.ToJson(), true);
				response = update;
				if (response != null)
				{
					response.Date = DateTime.Now;
					await file.WriteFile(cacheFile, JsonConvert.SerializeObject(new Response<LocationResponse> { Result = response }));
				}
			}


			return response?.Locations;
		}

		/// <summary>
		/// Calculate the distance between two locations
		/// </summary>
		/// <param name="lat1"></param>
		/// <param name="lon1"></param>
		/// <param name="lat2"></param>
		/// <param name="lon2"></param>
		/// <returns></returns>
		public double CalculateDistance(double lat1, double lon1, double lat2, double lon2)
		{
			lat1 *= toRad;
			lat2 *= toRad;
			lon1 *= toRad;
			lon2 *= toRad;
			var y = lat2 - lat1;
			// Equirectangular approximation: the longitude difference is shrunk by the cosine of
			// the mean latitude, and Pythagoras times Earth's mean radius of 6371 gives
			// kilometres. Example: from (0,0) to (1,0) gives 0.01745 * 6371 ≈ 111.2 km.
			var x = (lon2 - lon1) * Math.Cos((lat1 + lat2) / 2);
			return Math.Sqrt((x * x) + (y * y)) * 6371;
		}



		/// <summary>
		/// Start location detection and execute callback when the location is ready
		/// </summary>
		/// <param name="callback"></param>
		public void GetLocationWhenReady(Action<RFLoc> callback)
		{
			if (LocationProvider == null)
			{
				return;
			}

			cts = new CancellationTokenSource();
			var token = cts.Token;
			// The background task starts the provider, then asks for a fix every 500 ms. It
			// invokes the callback on that background thread with the first non-null fix and ends.
			// The token only prevents a start that has not happened yet; once running, the loop
			// checks cts itself.
			locationUpdateTask = Task.Factory.StartNew(() =>
			{
				LocationProvider.Start();

				while (true)
				{
					if (cts.IsCancellationRequested)
					{
						return;
					}

					var loc = LocationProvider.GetCurrentLocation();
					if (loc != null)
					{
						callback?.Invoke(loc);
						return;
					}

					Task.Delay(500).Wait();
				}
			}, token);
		}

		/// <summary>
		/// Stop all running location detection operations
		/// </summary>
		public void StopLocationUpdates()
		{
			// Cancelling ends the poll at its next check, at most about 500 ms later. The provider
			// is stopped at once either way.
			cts?.Cancel();
			LocationProvider?.Stop();
		}

		/// <summary>
		/// Get the current location now
		/// </summary>
		/// <returns></returns>
		public RFLoc GetCurrentLocation()
		{
			RFLoc loc = null;

			if (LocationProvider != null)
			{
				loc = LocationProvider.GetCurrentLocation();
			}

			return loc;
		}

		/// <summary>
		/// Sends the same request as SendAppointmentRequest but returns the Response&lt;bool&gt;
		/// envelope from LoadResponse instead of the bare value.
		/// </summary>
		public async Task<Response<bool>> SendAppointmentRequestDebug(AppointmentRequest request)
		{
			var req = new Request<AppointmentRequest>(Constants.METHOD_APOOINTMENT_REQUEST, request);
			return await api.LoadResponse<bool>(req.ToJson(), true);
		}

		/// <summary>
		/// Send an appointment request about a location
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public async Task<bool> SendAppointmentRequest(AppointmentRequest request)
		{
			var req = new Request<AppointmentRequest>(Constants.METHOD_APOOINTMENT_REQUEST, request);
			return await api.Load<bool>(req.ToJson(), true);
		}

		/// <summary>
		/// Search for coordinates and addresses on query
		/// </summary>
		/// <param name="query"></param>
		/// <returns></returns>
		public async Task<List<AddressResult>> FindCurrentLocations(string query)
		{
			try
			{
				var results = new List<AddressResult>();

				// No network, an empty query or any thrown exception all yield an empty list,
				// never null.
				if (!NetworkHelper.Connected())
				{
					return results;
				}

				if (string.IsNullOrEmpty(query))
				{
					return results;
				}

				var io = new Request<GeocodeAddressRequest>(Constants.METHOD_NAVIGATION_GEOCODE_ADDRESS, new GeocodeAddressRequest(query));
				var geocode = await api.Load<GeocodeAddressResponse>(io.ToJson(), true);
				if (geocode != null && geocode.Locations != null)
				{
					foreach (var loc in geocode.Locations)
					{
						// Geocode hits without an address are dropped.
						if (!string.IsNullOrEmpty(loc.Address))
						{
							var res = new AddressResult();
							res.Address = loc.Address;
							res.Latitude = loc.Latitude;
							res.Longitude = loc.Longitude;
							results.Add(res);

						}
					}
				}

				return results;
			}
			catch (Exception)
			{
				return new List<AddressResult>();
			}
		}

		/// <summary>
		/// radius is in kilometres, like CalculateDistance, and only locations strictly closer are
		/// kept; the default 50 means under 50 km.
		/// </summary>
		public List<RFLocation> FindLocationsByAddressResult(AddressResult address, double radius = 50)
		{
			var locationsInRadius = new List<RFLocation>();

			if (address == null)
			{
				return locationsInRadius;
			}

			// Blocks on DataService.GetLocations through Result, so the calling thread waits for
			// it.
			var allLocationsSync = ServiceLocator.GetService<DataService>().GetLocations().Result;
			foreach (var loc in allLocationsSync)
			{

				var d = CalculateDistance(loc.Latitude, loc.Longitude, address.Latitude, address.Longitude);

				if (d < radius)
				{
					// Writes the distance onto each matching location object; it is the sort key
					// below.
					loc.RelativeRadiusDistance = d;
					locationsInRadius.Add(loc);
				}
			}

			// Sorting descending and then reversing yields nearest first: 12.0, 3.5 and 40.2 km
			// become 3.5, 12.0, 40.2.
			locationsInRadius.Sort((x, y) => (y.RelativeRadiusDistance.CompareTo(x.RelativeRadiusDistance)));
			locationsInRadius.Reverse();
			return locationsInRadius;
		}

		/// <summary>
		/// Calculate the number of seconds to reach a location within its opening times
		/// </summary>
		/// <param name="location"></param>
		/// <param name="locationType"></param>
		/// <returns></returns>
		public async Task<int> CanReachLocation(RFLocation location, LocationType locationType)
		{
			try
			{
				var day = DateTime.Now.DayOfWeek;
				// OpeningTimes keys are lowercase English day names such as "monday", taken from
				// DayOfWeek.ToString(). A missing table or missing day gives -1.
				if (locationType.OpeningTimes == null || !locationType.OpeningTimes.ContainsKey(day.ToString().ToLower()))
				{
					return -1;
				}

				var open = locationType.OpeningTimes[day.ToString().ToLower()];

				if (open.End == null || open.Start == null)
				{
					return -1;
				}

				// Times are compared as seconds since midnight; 16:30:00 gives 59400.
				var now = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
				var nowSeconds = (int)now.TotalSeconds;

				if (nowSeconds > open.End.Value)
				{
					return -1;
				}

				// Coordinates are formatted with the current culture, so a comma decimal separator
				// is swapped for a dot to build "lat,lon" text.
				var dest = $"{location.Latitude.ToString().Replace(',', '.')},{location.Longitude.ToString().Replace(',', '.')}";

				var currentLocation = GetCurrentLocation();
				if (currentLocation == null)
				{
					return -1;
				}

				var origin = $"{currentLocation.Latitude.ToString().Replace(',', '.')},{currentLocation.Longitude.ToString().Replace(',', '.')}";

				var io = new Request<GeocodeTimeDistanceRequest>(Constants.METHOD_NAVIGATION_TRAVEL_TIME_DISTANCE, new GeocodeTimeDistanceRequest(origin, dest));
				var travelTimeDistance = await api.Load<GeocodeTimeDistanceResponse>(io.ToJson(), true);
				if (travelTimeDistance != null && travelTimeDistance.Data != null)
				{
					var durationSeconds = travelTimeDistance.Data.Duration;
					var arrivalSeconds = nowSeconds + durationSeconds;

					// Arrival must fall strictly between Start and End. Example: now is 57600
					// (16:00), Duration is 1800 and End is 64800 (18:00), so arrival is 59400 <
					// 64800 and 1800 is returned if Start is below 59400. Arriving before opening
					// also yields -1.
					if (arrivalSeconds < open.End && arrivalSeconds > open.Start)
					{
						return durationSeconds;
					}
				}

				return -1;
			}
			catch (Exception)
			{
				// -1 is the only failure value; exceptions from the API or lookups are mapped to
				// it as well.
				return -1;
			}
		}
	}

	/// <summary>
	/// Geocoding hit produced by FindCurrentLocations and consumed by FindLocationsByAddressResult.
	/// </summary>
	public class AddressResult
	{
		public string Address { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}

	/// <summary>
	/// JSON shapes using the "status" and "results" names. Properties without JsonProperty, such as
	/// Geometry and Types, bind by name, which Json.NET matches case-insensitively when
	/// deserializing.
	/// </summary>
	public class ResultObject
	{
		[JsonProperty("status")]
		public string Status { get; set; }

		[JsonProperty("results")]
		public List<LocationResult> Results { get; set; }
	}

	public class LocationResult
	{
		[JsonProperty("formatted_address")]
		public string Address { get; set; }

		public geometry Geometry { get; set; }

		public string[] Types { get; set; }
	}

	public class geometry
	{
		public loc location { get; set; }
	}

	public class loc
	{
		public double Lat { get; set; }
		public double Lng { get; set; }
	}
}
