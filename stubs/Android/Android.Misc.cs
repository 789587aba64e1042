// Stand-in for the smaller Mono.Android namespaces the app uses: Android.Net (Uri, ConnectivityManager following
// Device.Connected, SslError), Android.Webkit (WebView with its history and client calls, MimeTypeMap),
// Android.Locations (LocationManager following Device.SetPosition), Android.Provider (column names),
// Android.Util (attributes, dimensions, Base64), Android.Animation and Android.Manifest.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
		}
	}
}

namespace Android.Net
{
	/// <summary>A uri: hierarchical (scheme://host/path, file:///path), opaque (tel:123) or a plain path.</summary>
	public class Uri : Java.Lang.Object
	{
		readonly string _text;
		Uri(string text) { _text = text; }

		public static Uri Parse(string uriString) => new Uri(uriString);
		public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);

		internal string Scheme
		{
			get
			{
				var i = _text.IndexOf(':');
				return i > 0 && _text.Take(i).All(c => char.IsLetterOrDigit(c) || c == '+' || c == '.' || c == '-') && char.IsLetter(_text[0]) ? _text.Substring(0, i) : null;
			}
		}

		/// <summary>The decoded path; null for an opaque uri.</summary>
		public string Path => Scheme == null ? _text : _text.StartsWith(Scheme + "://") ? System.Uri.UnescapeDataString(new System.Uri(_text).AbsolutePath) : null;

		public override string ToString() => _text;
	}

	public class NetworkInfo : Java.Lang.Object
	{
		internal NetworkInfo(bool connected) { IsConnected = connected; }
		public bool IsConnected { get; }
	}

	/// <summary>The network state, as the host sets it through Device.Connected.</summary>
	public class ConnectivityManager : Java.Lang.Object
	{
		public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";
		/// <summary>Null while there is no network, as on Android.</summary>
		public NetworkInfo ActiveNetworkInfo => Device.Connected ? new NetworkInfo(true) : null;
	}
}

namespace Android.Net.Http
{
	public class SslError : Java.Lang.Object
	{
		public SslError(string url) { Url = url; }
		public string Url { get; }
	}
}

namespace Android.Webkit
{
	public class WebSettings : Java.Lang.Object
	{
		public bool JavaScriptEnabled { get; set; }
	}

	public class SslErrorHandler : Java.Lang.Object
	{
		internal bool Cancelled;
		public void Cancel() => Cancelled = true;
	}

	/// <summary>Told when a page starts and finishes loading.</summary>
	public class WebViewClient : Java.Lang.Object
	{
		public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
		public virtual void OnPageFinished(WebView view, string url) { }
		public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error) => handler.Cancel();
	}

	/// <summary>Loads pages by URL (recorded, not fetched) and keeps their history for back.</summary>
	public class WebView : View
	{
		readonly List<string> _history = new List<string>();
		int _current = -1;
		WebViewClient _client = new WebViewClient();

		public WebView(Context context) : base(context) { }
		public WebView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

		public WebSettings Settings { get; } = new WebSettings();
		public string Url => _current < 0 ? null : _history[_current];

		public void SetWebViewClient(WebViewClient client) => _client = client;

		public void LoadUrl(string url)
		{
			_history.RemoveRange(_current + 1, _history.Count - _current - 1);
			_history.Add(url);
			_current++;
			Load(url);
		}

		public bool CanGoBack() => _current > 0;

		public void GoBack()
		{
			if (!CanGoBack()) return;
			_current--;
			Load(Url);
		}

		void Load(string url)
		{
			_client.OnPageStarted(this, url, null);
			Post(() => _client.OnPageFinished(this, url));
		}

		internal override string Describe() => Url;
	}

	/// <summary>File extensions to mime types.</summary>
	public class MimeTypeMap : Java.Lang.Object
	{
		static readonly Dictionary<string, string> _types = new Dictionary<string, string>
		{
			["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["png"] = "image/png", ["gif"] = "image/gif", ["bmp"] = "image/bmp",
			["pdf"] = "application/pdf", ["txt"] = "text/plain", ["csv"] = "text/csv", ["mp4"] = "video/mp4",
			["doc"] = "application/msword", ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document"
		};

		public static MimeTypeMap Singleton { get; } = new MimeTypeMap();
		public string GetMimeTypeFromExtension(string extension) => _types.TryGetValue(extension, out var t) ? t : null;
	}
}

namespace Android.Locations
{
	public class Location : Java.Lang.Object
	{
		public Location(string provider) { Provider = provider; }
		public string Provider { get; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}

	public interface ILocationListener
	{
		void OnLocationChanged(Location location);
	}

	/// <summary>The device position the host sets with Device.SetPosition; listeners get each new one.</summary>
	public class LocationManager : Java.Lang.Object
	{
		public const string NetworkProvider = "network";
		internal static readonly List<ILocationListener> Listeners = new List<ILocationListener>();

		static Location Current => Device.Position is var (lat, lon) ? new Location(NetworkProvider) { Latitude = lat, Longitude = lon } : null;

		public Location GetLastKnownLocation(string provider) => Current;

		/// <summary>The next fix comes when there is a position: at once if the device has one.</summary>
		public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
		{
			if (!Listeners.Contains(listener)) Listeners.Add(listener);
			if (Current != null) Device.Enqueue(() => { if (Listeners.Contains(listener) && Current != null) listener.OnLocationChanged(Current); });
		}

		public void RemoveUpdates(ILocationListener listener) => Listeners.Remove(listener);

		internal static void Moved()
		{
			foreach (var l in Listeners.ToList()) l.OnLocationChanged(Current);
		}
	}
}

namespace Android.Provider
{
	public static class OpenableColumns
	{
		public const string DisplayName = "_display_name";
		public const string Size = "_size";
	}

	public static class MediaStore
	{
		public static class Images
		{
			public static class ImageColumns
			{
				public const string MimeType = "mime_type";
			}
		}
	}
}

namespace Android.Util
{
	/// <summary>The attributes a view is inflated with.</summary>
	public interface IAttributeSet
	{
		int AttributeCount { get; }
		string GetAttributeValue(string namespaceUri, string name);
	}

	/// <summary>Screen size and density: a phone in portrait, or a tablet in landscape.</summary>
	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density => 2f;
		public float ScaledDensity => 2f;
	}

	public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }

	public static class TypedValue
	{
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
		{
			ComplexUnitType.Dip => value * metrics.Density,
			ComplexUnitType.Sp => value * metrics.ScaledDensity,
			_ => value
		};
	}

	[Flags]
	public enum Base64Flags { Default = 0 }

	public static class Base64
	{
		/// <summary>Base64 as Android's Default writes it: lines of 76 characters, each ending in \n.</summary>
		public static string EncodeToString(byte[] input, Base64Flags flags)
		{
			var s = Convert.ToBase64String(input);
			return string.Concat(Enumerable.Range(0, (s.Length + 75) / 76).Select(i => s.Substring(i * 76, Math.Min(76, s.Length - i * 76)) + "\n"));
		}
	}
}

namespace Android.Animation
{
	/// <summary>Animates views added to or removed from a ViewGroup; the stand-in changes them at once.</summary>
	public class LayoutTransition : Java.Lang.Object { }
}
