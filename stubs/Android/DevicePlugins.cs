// Stand-in for the device's side of the plugins (no Mono.Android counterpart): push topics and analytics hits
// the app made, and the host raising push messages as Firebase would deliver them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Plugin.FirebasePushNotification;

namespace Android
{
	public static partial class Device
	{
		/// <summary>The push topics the app is subscribed to.</summary>
		public static HashSet<string> PushTopics { get; } = new HashSet<string>();
		/// <summary>Analytics hits and events, e.g. "screenview NEWS".</summary>
		public static List<string> AnalyticsHits { get; } = new List<string>();
		/// <summary>The app's activity marked MainLauncher.</summary>
		internal static Type LauncherActivity() => AppRes.Assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

		/// <summary>Runs the action on the UI thread once nothing else is queued there.</summary>
		internal static void WhenIdle(Action action) => Enqueue(() => { if (_busy > 1) WhenIdle(action); else action(); });

		internal static void RecordHit(string hit)
		{
			lock (AnalyticsHits) AnalyticsHits.Add(hit);
		}

		/// <summary>A fresh device: no topics or hits; the plugins' state is new (settings re-read from their file).</summary>
		internal static void ResetPlugins()
		{
			PushTopics.Clear(); AnalyticsHits.Clear();
			FirebasePushNotificationManager.Instance = new FirebasePushNotificationManager();
			Plugin.Settings.CrossSettings.Reset();
		}

		/// <summary>Firebase hands the app a new token.</summary>
		public static void RaisePushTokenRefresh() => Command(() => FirebasePushNotificationManager.Instance.RefreshToken());

		/// <summary>A push message arrives while the app runs.</summary>
		public static void RaisePushReceived(IDictionary<string, object> data) => Command(() => FirebasePushNotificationManager.Instance.Receive(data));

		/// <summary>The user taps the notification of a push: the launcher activity starts with its data as (string) extras.</summary>
		public static void RaisePushOpened(IDictionary<string, object> data) => Command(() =>
		{
			var intent = new Intent(Application.Context, LauncherActivity()).AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.SingleTop);
			foreach (var d in data) intent.PutExtra(d.Key, d.Value?.ToString());
			Application.Context.StartActivity(intent);
		});
	}
}
