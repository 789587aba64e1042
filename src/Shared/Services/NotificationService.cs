/*
 * Receives Firebase push notifications, turns each payload into a typed Notification object and
 * passes it to listeners registered per notification class. Initialize scans the Notification
 * assembly once and maps each NotificationTypeAttribute string to its class. StartService
 * subscribes to the topics and the plugin events. Received and opened events each go through
 * ParseData and then InvokeListener, using separate listener tables. The device token is updated
 * whenever the plugin reports a refresh.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Plugin.FirebasePushNotification;
using PushAbstractions = Plugin.FirebasePushNotification.Abstractions;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Utils;

namespace ZalneNex.Shared.Services
{
	public class NotificationService : IServiceBase
	{
		public string Token { get; private set; }

		public delegate void NotificationDelegate(Notification notification);

		/// <summary>
		/// Each table maps an exact notification class to a multicast delegate; received and opened
		/// events are kept in separate tables.
		/// </summary>
		private Dictionary<Type, NotificationDelegate> notificationReceivedListener;
		private Dictionary<Type, NotificationDelegate> notificationOpenedListener;

		private string[] topics = { "news.droid" };
		private Dictionary<string, Type> typeMapping;
		private bool isInitialized = false;
		private bool isSubscribed = false;


		#region "IServiceBase"

		public void Initialize()
		{
			if(this.isInitialized)
			{
				return;
			}

			// prepare listener dictionaries
			this.notificationReceivedListener = new Dictionary<Type, NotificationDelegate>();
			this.notificationOpenedListener = new Dictionary<Type, NotificationDelegate>();

			// preset type mapping
			this.typeMapping = new Dictionary<string, Type>();

			var type = typeof(Notification);
			foreach(Type loopType in type.Assembly.GetTypes())
			{
				// Skips abstract classes and types not assignable to Notification; a concrete
				// Notification itself still needs the attribute to be mapped.
				if(loopType.IsAbstract || !type.IsAssignableFrom(loopType))
				{
					continue;
				}

				var typeCustomAttributes = loopType.GetCustomAttributes(typeof(NotificationTypeAttribute), false);
				// Only a class with exactly one attribute is mapped, and inherit is false, so an
				// attribute on a base class does not carry down to subclasses.
				if (typeCustomAttributes.Length == 1)
				{
					var notificationTypeAttribute = typeCustomAttributes[0] as NotificationTypeAttribute;

					if(!string.IsNullOrEmpty(notificationTypeAttribute.Type))
					{
						// Add throws on a duplicate key, so each type string must be unique across
						// the assembly.
						this.typeMapping.Add(notificationTypeAttribute.Type, loopType);
					}
				}
			}

			// done
			this.isInitialized = true;
		}

		#endregion "IServiceBase"

		public void StartService()
		{
			this.Initialize();

			// The flag keeps repeated StartService calls from attaching the handlers twice, which
			// would deliver each notification twice.
			if(!this.isSubscribed)
			{
				// start listening
				CrossFirebasePushNotification.Current.Subscribe(this.topics);
				CrossFirebasePushNotification.Current.OnTokenRefresh += this.Plugin_OnTokenRefresh;
				CrossFirebasePushNotification.Current.OnNotificationReceived += this.Plugin_OnNotificationReceived;
				CrossFirebasePushNotification.Current.OnNotificationOpened += this.Plugin_OnNotificationOpened;
				this.isSubscribed = true;
			}
		}

		public void StopService()
		{
			if(this.isSubscribed)
			{
				// stop listening
				CrossFirebasePushNotification.Current.Unsubscribe(this.topics);
				CrossFirebasePushNotification.Current.OnTokenRefresh -= this.Plugin_OnTokenRefresh;
				CrossFirebasePushNotification.Current.OnNotificationReceived -= this.Plugin_OnNotificationReceived;
				CrossFirebasePushNotification.Current.OnNotificationOpened -= this.Plugin_OnNotificationOpened;
				this.isSubscribed = false;
			}
		}

		#region "Register / Unregister"

		/// <summary>
		/// Initialize, called directly or through StartService, must run first, because the
		/// listener dictionaries are created there.
		/// </summary>
		public void RegisterNotificationReceivedListener<T>(NotificationDelegate listener)
			where T: Notification
		{
			this.RegisterListener<T>(this.notificationReceivedListener, listener);
		}

		public void UnregisterNotificationReceivedListener<T>(NotificationDelegate listener)
			where T: Notification
		{
			this.UnregisterListener<T>(this.notificationReceivedListener, listener);
		}

		public void RegisterNotificationOpenedListener<T>(NotificationDelegate listener)
			where T: Notification
		{
			this.RegisterListener<T>(this.notificationOpenedListener, listener);
		}

		public void UnregisterNotificationOpenedListener<T>(NotificationDelegate listener)
			where T: Notification
		{
			this.UnregisterListener<T>(this.notificationOpenedListener, listener);
		}

		#endregion "Register / Unregister"

		#region "Callback handling"

		private void Plugin_OnTokenRefresh(object sender, PushAbstractions.FirebasePushNotificationTokenEventArgs args)
		{
			this.Token = args.Token;
		}

		private void Plugin_OnNotificationReceived(object sender, PushAbstractions.FirebasePushNotificationDataEventArgs args)
		{
			var result = ParseData(args.Data);
			this.InvokeListener(this.notificationReceivedListener, result);
		}
		
		private void Plugin_OnNotificationOpened(object sender, PushAbstractions.FirebasePushNotificationResponseEventArgs args)
		{
			var result = ParseData(args.Data);
			this.InvokeListener(this.notificationOpenedListener, result);
		}

		#endregion "Callback handling"

		#region "helper"

		private void RegisterListener<T>(Dictionary<Type, NotificationDelegate> dict, NotificationDelegate listener)
		{
			if(listener == null)
			{
				return;
			}

			var type = typeof(T);
			if (!dict.ContainsKey(type))
			{
				dict.Add(type, listener);
			}
			else
			{
				// Delegates are combined, so several listeners for one class are all called, in
				// registration order.
				dict[type] += listener;
			}
		}

		private void UnregisterListener<T>(Dictionary<Type, NotificationDelegate> dict, NotificationDelegate listener)
		{
			if(listener == null)
			{
				return;
			}

			var type = typeof(T);
			if(dict.ContainsKey(type))
			{
				// Removing the last listener leaves a null entry in place of the key;
				// InvokeListener's null-conditional call handles that.
				dict[type] -= listener;
			}
		}

		private void InvokeListener(Dictionary<Type, NotificationDelegate> dict, Notification notification)
		{
			if (notification == null)
			{
				return;
			}

			// The lookup uses the exact runtime class, so a listener registered for Notification
			// does not receive instances of its subclasses.
			var type = notification.GetType();
			if (dict.ContainsKey(type))
			{
				dict[type]?.Invoke(notification);
			}
		}

		private Notification ParseData(IDictionary<string, object> data)
		{
			var type = string.Empty;
			if(this.HasValue(data, "type"))
			{
				type = data["type"] as string;
			}

			var notificationType = typeof(Notification);
			// A missing type key leaves the empty string, which is never mapped, so the payload
			// becomes a plain Notification; unknown type strings fall back the same way.
			if(this.typeMapping.ContainsKey(type))
			{
				notificationType = this.typeMapping[type];
			}

			// The chosen class must have a parameterless constructor.
			var notification = Activator.CreateInstance(notificationType) as Notification;

			// fill properties
			var bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			var properties = notification.GetType().GetProperties(bindingFlags);
			foreach(var prop in properties)
			{
				var attribute = prop.GetCustomAttribute<NotificationFieldAttribute>();
				if (attribute == null)
				{
					continue;
				}

				if (string.IsNullOrEmpty(attribute.FieldName))
				{
					continue;
				}

				var key = attribute.FieldName;
				if(this.HasValue(data, key))
				{
					try
					{
						// For example, a payload value "42" becomes 42 for an int property. A
						// value that cannot convert, such as "abc", is skipped and the property
						// keeps its default.
						var val = Convert.ChangeType(data[key], prop.PropertyType);
						prop.SetValue(notification, val);
					}
					catch(Exception)
					{
						continue;
					}
				}
			}

			return notification;
		}

		private bool HasValue(IDictionary<string, object> dict, string key)
		{
			// A key present with a null value counts as missing.
			return dict.TryGetValue(key, out object val) && val != null;
		}

		#endregion "helper"
	}
}
