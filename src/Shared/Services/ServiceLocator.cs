/*
 * Static registry that maps each service type to one shared instance. Initialize creates and
 * registers a fixed set of services, then runs InitServices unless isAndroid is set. InitServices
 * calls Initialize on each service once, so on the Android path the caller must call InitServices
 * itself.
 */
using System;
using System.Collections.Generic;
namespace ZalneNex.Shared.Services
{
	public static class ServiceLocator
	{

		static Dictionary<Type, IServiceBase> services = new Dictionary<Type, IServiceBase>();

		static bool registered = false;


		public static T GetService<T>()
		{
			// The first lookup before any registration registers and initializes everything.
			if (!registered)
			{
				Initialize(false);
			}

			if (services.ContainsKey(typeof(T)))
			{
				// The cast goes through object because T is unconstrained. Unregistered types give
				// default, which is null for classes.
				return (T)(object)services[typeof(T)];
			}

			return default(T);
		}

		public static void RegisterService(Type serviceType, IServiceBase serviceInstance)
		{
			services[serviceType] = serviceInstance;
		}

		static bool initialized = false;

		public static void Initialize(bool isAndroid = false)
		{
			RegisterService(typeof(SettingsService), new SettingsService());
			RegisterService(typeof(ApiService), new ApiService());
			RegisterService(typeof(AuthService), new AuthService());
			RegisterService(typeof(FileService), new FileService());
			RegisterService(typeof(DataService), new DataService());
			RegisterService(typeof(NewsService), new NewsService());
			RegisterService(typeof(LocationService), new LocationService());
			RegisterService(typeof(SupplierService), new SupplierService());
			RegisterService(typeof(ScanningService), new ScanningService());
			RegisterService(typeof(SerializationService), new SerializationService());
			RegisterService(typeof(NotificationService), new NotificationService());
			registered = true;

			if (isAndroid)
			{
				return;
			}

			InitServices();
		}

		public static void InitServices()
		{
			if (initialized)
			{
				return;
			}

			// All services are registered before any Initialize runs, so their GetService calls
			// find each other.
			foreach (var service in services.Values)
			{
				service.Initialize();
			}

			initialized = true;
		}
	}
}
