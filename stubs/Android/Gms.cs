// Stand-in for Xamarin.GooglePlayServices.Analytics (Android.Gms.Analytics, HitBuilders): a tracker records each
// hit it sends on the device (Device.AnalyticsHits) instead of sending it to Google Analytics.
using System.Collections.Generic;
using Android;
using Android.Content;

namespace Android.Gms.Analytics
{
	public sealed class GoogleAnalytics : Java.Lang.Object
	{
		static readonly GoogleAnalytics _instance = new GoogleAnalytics();

		public static GoogleAnalytics GetInstance(Context context) => _instance;

		public Tracker NewTracker(string trackingId) => new Tracker(trackingId);
	}

	/// <summary>Sends hits for one property; a set screen name goes with every later hit.</summary>
	public sealed class Tracker : Java.Lang.Object
	{
		readonly Dictionary<string, string> _fields = new Dictionary<string, string>();

		internal Tracker(string trackingId) { _fields["&tid"] = trackingId; }

		public void SetScreenName(string screenName) => _fields["&cd"] = screenName;

		/// <summary>Records the hit as "type screen", e.g. "screenview NEWS".</summary>
		public void Send(IDictionary<string, string> hit)
		{
			var all = new Dictionary<string, string>(_fields);
			foreach (var f in hit) all[f.Key] = f.Value;
			all.TryGetValue("&cd", out var screen);
			Device.RecordHit(all["&t"] + " " + screen);
		}
	}
}

namespace Android.Gms.Analytics.HitBuilders
{
	public sealed class ScreenViewBuilder : Java.Lang.Object
	{
		public IDictionary<string, string> Build() => new Dictionary<string, string> { ["&t"] = "screenview" };
	}
}
