// Stand-in for Mono.Android's Android.Content (Context, Intent, IntentFilter, BroadcastReceiver,
// ContentResolver), Android.Content.Res (Resources read from the app's embedded values*/ XML, Configuration),
// Android.Content.PM (PackageManager reading the embedded AndroidManifest.xml) and Android.Database (ICursor),
// plus the resource table: ids and names from the app's generated Resource class, XML by qualifier.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.OS;
using Android.Util;

namespace Android
{
	/// <summary>The app's resources: ids by reflection over its Resource class, XML from its embedded files.</summary>
	internal static class AppRes
	{
		internal static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
		internal static Assembly Assembly;
		static Dictionary<int, (string kind, string name)> _names;
		static Dictionary<string, int> _ids;
		static Dictionary<string, string> _values;

		internal static void Reset() => _values = null;

		static void Map()
		{
			if (_names != null) return;
			_names = new Dictionary<int, (string, string)>();
			_ids = new Dictionary<string, int>();
			foreach (var kind in Assembly.GetType(Assembly.GetName().Name + ".Resource").GetNestedTypes())
				foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral))
				{
					var k = kind.Name == "Boolean" ? "bool" : kind.Name.ToLowerInvariant();
					_names[(int)f.GetValue(null)] = (k, f.Name);
					_ids[k + "/" + f.Name] = (int)f.GetValue(null);
				}
		}

		internal static int Id(string kind, string name)
		{
			Map();
			return _ids.TryGetValue(kind + "/" + name, out var id) ? id : throw new ArgumentException("no resource " + kind + "/" + name);
		}

		internal static string Name(int id)
		{
			Map();
			return _names.TryGetValue(id, out var n) ? n.name : null;
		}

		/// <summary>
		/// Only the sw600dp folders are tried besides the plain ones, and only when Device.Tablet
		/// is set; Android picks among all qualifiers, such as language, density or orientation.
		/// </summary>
		static string[] Dirs(string kind) => Device.Tablet ? new[] { kind + "-sw600dp", kind } : new[] { kind };

		/// <summary>The XML of a layout/menu resource, the sw600dp variant first on a tablet.</summary>
		internal static XElement Xml(int id)
		{
			Map();
			var (kind, name) = _names[id];
			foreach (var dir in Dirs(kind))
				using (var s = Assembly.GetManifestResourceStream("Resources/" + dir + "/" + name + ".xml"))
					if (s != null) return XDocument.Load(s).Root;
			throw new Resources.NotFoundException(kind + "/" + name);
		}

		/// <summary>A value of values*/ (bool, color, string, dimen ...), the sw600dp value first on a tablet.</summary>
		internal static string Value(int id)
		{
			Map();
			if (_values == null)
			{
				_values = new Dictionary<string, string>();
				foreach (var dir in Dirs("values").Reverse())
					foreach (var r in Assembly.GetManifestResourceNames().Where(n => n.StartsWith("Resources/" + dir + "/")))
						using (var s = Assembly.GetManifestResourceStream(r))
							foreach (var e in XDocument.Load(s).Root.Elements().Where(e => e.Attribute("name") != null))
								_values[e.Name.LocalName + "/" + e.Attribute("name").Value] = e.Value.Trim();
			}
			var key = _names.TryGetValue(id, out var n) ? n.kind + "/" + n.name : null;
			return key != null && _values.TryGetValue(key, out var v) ? v : throw new Resources.NotFoundException("0x" + id.ToString("x"));
		}

		/// <summary>A text attribute with a @string/.. reference resolved.</summary>
		internal static string Text(string value)
		{
			if (value == null || !value.StartsWith("@string/")) return value;
			return Value(Id("string", value.Substring(8)));
		}

		internal static int IdOf(string value) => value == null || value.StartsWith("@android:") ? 0 : Id("id", value.Split('/')[1]);

		static XElement _manifest;
		internal static XElement Manifest
		{
			get
			{
				if (_manifest == null)
					using (var s = Assembly.GetManifestResourceStream("AndroidManifest.xml")) _manifest = XDocument.Load(s).Root;
				return _manifest;
			}
		}
	}
}

namespace Android.Content
{
	/// <summary>Access to the app's environment: services, resources, activities, receivers.</summary>
	public class Context : Java.Lang.Object
	{
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";
		public const string LocationService = "location";
		static readonly Dictionary<string, Java.Lang.Object> _services = new Dictionary<string, Java.Lang.Object>();

		public Context() { }
		public Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

		public virtual Resources Resources => Resources.Instance;
		public virtual Context ApplicationContext => Application.Context;
		public ContentResolver ContentResolver { get; } = new ContentResolver();
		public PackageManager PackageManager { get; } = new PackageManager();
		public string PackageName => AppRes.Manifest.Attribute("package").Value;

		/// <summary>The app's cache folder, under the temp folder.</summary>
		public Java.IO.File CacheDir
		{
			get
			{
				// The folder lies under the system temp path, in a subfolder named by the package,
				// rather than in the app's private data folder as on Android.
				var dir = new Java.IO.File(Path.Combine(Path.GetTempPath(), PackageName, "cache"));
				Directory.CreateDirectory(dir.AbsolutePath);
				return dir;
			}
		}

		public Java.Lang.Object GetSystemService(string name)
		{
			lock (_services)
			{
				if (!_services.TryGetValue(name, out var s))
					_services[name] = s = name switch
					{
						ConnectivityService => new Android.Net.ConnectivityManager(),
						InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
						LocationService => new Android.Locations.LocationManager(),
						_ => null
					};
				return s;
			}
		}

		public string GetString(int resId) => Resources.GetString(resId);
		public Permission CheckSelfPermission(string permission) => Device.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;

		/// <summary>Starts the intent's activity, or hands an intent without component to the outside (recorded).</summary>
		public virtual void StartActivity(Intent intent) => Activity.Start(intent, -1, null);

		/// <summary>
		/// Always returns null here, where Android returns the last sticky broadcast matching the
		/// filter if there is one; the receiver is only recorded on Device.
		/// </summary>
		public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			receiver.Filter = filter;
			Device.Receivers.Add(receiver);
			return null;
		}
	}

	[Flags]
	public enum ActivityFlags { NewTask = 0x10000000, ClearTop = 0x4000000, SingleTop = 0x20000000 }

	/// <summary>A message to start an activity (component) or to ask the outside for something (action).</summary>
	public class Intent : Java.Lang.Object
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionDial = "android.intent.action.DIAL";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string CategoryOpenable = "android.intent.category.OPENABLE";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraTitle = "android.intent.extra.TITLE";

		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
		public Intent(Context packageContext, Type type) { Component = type; }

		public string Action { get; private set; }
		public Android.Net.Uri Data { get; private set; }
		public string Type { get; private set; }
		public Type Component { get; private set; }
		public ActivityFlags Flags { get; private set; }
		public List<string> Categories { get; } = new List<string>();
		public Bundle Extras { get; } = new Bundle();

		public Intent SetAction(string action) { Action = action; return this; }
		public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
		public Intent SetType(string type) { Type = type; return this; }
		public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		public Intent AddCategory(string category) { Categories.Add(category); return this; }

		public Intent PutExtra(string name, string value) => Put(name, value);
		public Intent PutExtra(string name, string[] value) => Put(name, value);
		public Intent PutExtra(string name, int value) => Put(name, value);
		public Intent PutExtra(string name, long value) => Put(name, value);
		public Intent PutExtra(string name, bool value) => Put(name, value);
		public Intent PutExtra(string name, double value) => Put(name, value);
		public Intent PutExtra(string name, IParcelable value) => Put(name, value);
		Intent Put(string name, object value) { Extras.Values[name] = value; return this; }
		public Intent PutExtras(Intent src) { Extras.PutAll(src.Extras); return this; }
		public Intent PutExtras(Bundle extras) { Extras.PutAll(extras); return this; }

		public string GetStringExtra(string name) => Extras.GetString(name);
		public int GetIntExtra(string name, int defaultValue) => Extras.GetInt(name, defaultValue);
		public bool GetBooleanExtra(string name, bool defaultValue) => Extras.GetBoolean(name, defaultValue);

		/// <summary>Wraps the target in a chooser intent that lets the user pick the app for it.</summary>
		public static Intent CreateChooser(Intent target, string title)
		{
			var chooser = new Intent(ActionChooser);
			chooser.Extras.Values[ExtraIntent] = target;
			chooser.Extras.Values[ExtraTitle] = title;
			return chooser;
		}

		public override string ToString()
		{
			var parts = new List<string> { Component?.Name ?? Action?.Substring(Action.LastIndexOf('.') + 1) };
			if (Data != null) parts.Add(Data.ToString());
			if (Type != null) parts.Add("type=" + Type);
			foreach (var e in Extras.Values)
				parts.Add(e.Key.Substring(e.Key.LastIndexOf('.') + 1) + "=" + (e.Value is string[] a ? string.Join(",", a) : e.Value is Intent i ? "(" + i + ")" : e.Value));
			return string.Join(" ", parts);
		}
	}

	public class IntentFilter : Java.Lang.Object
	{
		public IntentFilter(string action) { Actions.Add(action); }
		internal List<string> Actions { get; } = new List<string>();
	}

	/// <summary>Receives the broadcasts it is registered for.</summary>
	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		internal IntentFilter Filter;
		public abstract void OnReceive(Context context, Intent intent);
	}

	/// <summary>Content of file:// (or plain path) uris, as the document providers hand them out.</summary>
	public class ContentResolver : Java.Lang.Object
	{
		/// <summary>
		/// Only file uris and uris without a scheme are read; any other scheme, such as content,
		/// throws FileNotFoundException, where Android would ask the uri's content provider.
		/// </summary>
		static string PathOf(Android.Net.Uri uri) => uri.Scheme == null || uri.Scheme == "file" ? uri.Path : throw new FileNotFoundException("no provider for " + uri);

		public Stream OpenInputStream(Android.Net.Uri uri) => System.IO.File.OpenRead(PathOf(uri));

		public string GetType(Android.Net.Uri uri) => Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(Path.GetExtension(PathOf(uri)).TrimStart('.').ToLowerInvariant());

		/// <summary>One row for the file: display name, size and mime type as the projection asks for them.</summary>
		public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			var path = PathOf(uri);
			if (!System.IO.File.Exists(path)) return null;
			return new Cursor(projection, projection.Select(c => c switch
			{
				Android.Provider.OpenableColumns.DisplayName => Path.GetFileName(path),
				Android.Provider.OpenableColumns.Size => new FileInfo(path).Length,
				Android.Provider.MediaStore.Images.ImageColumns.MimeType => (object)GetType(uri),
				_ => null
			}).ToArray());
		}

		sealed class Cursor : Java.Lang.Object, ICursor
		{
			readonly string[] _columns;
			readonly object[] _row;
			int _position = -1;
			public Cursor(string[] columns, object[] row) { _columns = columns; _row = row; }
			public bool MoveToFirst() { _position = 0; return true; }
			object At(int i) => _position == 0 ? _row[i] : throw new InvalidOperationException("cursor not on a row");
			public string GetString(int column) => At(column)?.ToString();
			public long GetLong(int column) => Convert.ToInt64(At(column));
		}
	}
}

namespace Android.Database
{
	public interface ICursor : IDisposable
	{
		bool MoveToFirst();
		string GetString(int columnIndex);
		long GetLong(int columnIndex);
	}
}

namespace Android.Content.Res
{
	public enum Orientation { Portrait = 1, Landscape = 2 }

	public class Configuration : Java.Lang.Object
	{
		public Orientation Orientation { get; set; }
	}

	/// <summary>The app's values*/ resources; a tablet device reads the sw600dp ones first.</summary>
	public class Resources : Java.Lang.Object
	{
		internal static readonly Resources Instance = new Resources();

		public class NotFoundException : Exception
		{
			public NotFoundException(string name) : base("Resource not found: " + name) { }
		}

		/// <summary>
		/// Orientation here follows only Device.Tablet, landscape on a tablet and portrait
		/// otherwise; Android reports the screen's current orientation.
		/// </summary>
		public Configuration Configuration => new Configuration { Orientation = Device.Tablet ? Orientation.Landscape : Orientation.Portrait };
		public DisplayMetrics DisplayMetrics => new DisplayMetrics();
		public bool GetBoolean(int id) => bool.Parse(AppRes.Value(id));
		public string GetString(int id) => AppRes.Value(id);
		public Android.Graphics.Color GetColor(int id) => Android.Graphics.Color.ParseColor(AppRes.Value(id));
	}
}

namespace Android.Content.PM
{
	public enum Permission { Denied = -1, Granted = 0 }

	public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, Behind = 3 }

	[Flags]
	public enum PackageInfoFlags { }

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; internal set; }
		public string VersionName { get; internal set; }
		public int VersionCode { get; internal set; }
	}

	/// <summary>Answers about the installed app from its AndroidManifest.xml.</summary>
	public class PackageManager : Java.Lang.Object
	{
		public class NameNotFoundException : Exception
		{
			public NameNotFoundException(string name) : base(name) { }
		}

		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			var m = AppRes.Manifest;
			// Only the app's own package is known here; any other name throws
			// NameNotFoundException even where Android would find that package installed. A
			// missing versionCode gives 0.
			if (m.Attribute("package").Value != packageName) throw new NameNotFoundException(packageName);
			return new PackageInfo
			{
				PackageName = packageName,
				VersionName = (string)m.Attribute(AppRes.A + "versionName"),
				VersionCode = (int?)m.Attribute(AppRes.A + "versionCode") ?? 0
			};
		}
	}
}
