// Stand-in for the Microsoft.AppCenter.Analytics package: an event is recorded on the device (Device.AnalyticsHits)
// instead of being sent to App Center.
using System.Collections.Generic;
using System.Linq;
using Android;

namespace Microsoft.AppCenter.Analytics
{
	public static class Analytics
	{
		public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
			Device.RecordHit("event " + name + (properties == null ? "" : " " + string.Join(",", properties.Select(p => p.Key + "=" + p.Value))));
	}
}
