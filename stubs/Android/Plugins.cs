// Stand-in for the Xam.Plugins.Settings package (Plugin.Settings: values kept in a JSON file in the personal
// folder, so they outlive a run) and the Xamarin Firebase push plugin (Plugin.FirebasePushNotification: a token
// issued on Initialize, topic subscriptions recorded on the device, pushes raised by the host through Device).
using System;
using System.Collections.Generic;
using System.IO;
using Android;
using Android.App;
using Android.Content;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.FirebasePushNotification.Abstractions;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
	public interface ISettings
	{
		T GetValueOrDefault<T>(string key, T defaultValue);
		bool AddOrUpdateValue<T>(string key, T value);
	}
}

namespace Plugin.Settings
{
	public static class CrossSettings
	{
		static Lazy<ISettings> _current = New();

		static Lazy<ISettings> New() => new Lazy<ISettings>(() => new FileSettings(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), ".zalnenex-settings.json")));

		/// <summary>The settings in the personal folder (created if missing) as it is on first use in a process or after a device restart.</summary>
		public static ISettings Current => _current.Value;

		internal static void Reset() => _current = New();
	}

	/// <summary>Every value as JSON under its key; each change rewrites the file. A null value removes the key.</summary>
	sealed class FileSettings : ISettings
	{
		readonly string _path;
		readonly JObject _values;

		public FileSettings(string path)
		{
			_path = path;
			_values = File.Exists(path) ? JsonConvert.DeserializeObject<JObject>(File.ReadAllText(path), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) : new JObject();
		}

		public T GetValueOrDefault<T>(string key, T defaultValue)
		{
			lock (_values) return _values.TryGetValue(key, out var v) ? v.ToObject<T>() : defaultValue;
		}

		public bool AddOrUpdateValue<T>(string key, T value)
		{
			lock (_values)
			{
				if (value == null) _values.Remove(key);
				else _values[key] = JToken.FromObject(value);
				File.WriteAllText(_path, _values.ToString());
			}
			return true;
		}
	}
}

namespace Plugin.FirebasePushNotification.Abstractions
{
	public interface IFirebasePushNotification
	{
		string Token { get; }
		event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
		event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
		event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;
		void Subscribe(string[] topics);
		void Unsubscribe(string[] topics);
	}

	public class FirebasePushNotificationTokenEventArgs : EventArgs
	{
		public FirebasePushNotificationTokenEventArgs(string token) { Token = token; }
		public string Token { get; }
	}

	public class FirebasePushNotificationDataEventArgs : EventArgs
	{
		public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) { Data = data; }
		public IDictionary<string, object> Data { get; }
	}

	public class FirebasePushNotificationResponseEventArgs : EventArgs
	{
		public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data) { Data = data; }
		public IDictionary<string, object> Data { get; }
	}
}

namespace Plugin.FirebasePushNotification
{
	public static class CrossFirebasePushNotification
	{
		public static IFirebasePushNotification Current => FirebasePushNotificationManager.Instance;
	}

	/// <summary>The plugin's Android side: token, topics, and the opened notification handed in by the launch intent.</summary>
	public class FirebasePushNotificationManager : IFirebasePushNotification
	{
		internal static FirebasePushNotificationManager Instance = new FirebasePushNotificationManager();

		public static string DefaultNotificationChannelId { get; set; } = "FirebasePushNotificationChannel";
		public static string DefaultNotificationChannelName { get; set; } = "General";

		public string Token { get; private set; }
		public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
		public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
		public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;

		/// <summary>With auto registration a token is issued (a new one on reset); its refresh is raised once the UI thread is idle, as Firebase answers later.</summary>
		public static void Initialize(Context context, bool resetToken, bool createDefaultNotificationChannel = true, bool autoRegistration = true)
		{
			if (autoRegistration && (resetToken || Instance.Token == null)) Device.WhenIdle(Instance.RefreshToken);
		}

		/// <summary>Raises OnNotificationOpened when the launch intent carries the data of a tapped notification.</summary>
		public static void ProcessIntent(Activity activity, Intent intent)
		{
			var extras = intent?.Extras.Values;
			if (extras == null || extras.Count == 0) return;
			Instance.OnNotificationOpened?.Invoke(Instance, new FirebasePushNotificationResponseEventArgs(new Dictionary<string, object>(extras)));
		}

		public void Subscribe(string[] topics)
		{
			lock (Device.PushTopics) Device.PushTopics.UnionWith(topics);
		}

		public void Unsubscribe(string[] topics)
		{
			lock (Device.PushTopics) Device.PushTopics.ExceptWith(topics);
		}

		internal void RefreshToken()
		{
			Token = "fcm-" + Guid.NewGuid().ToString("N");
			OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(Token));
		}

		internal void Receive(IDictionary<string, object> data) => OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
	}
}
