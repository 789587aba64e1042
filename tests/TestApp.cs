using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Android;
using Android.Runtime;
using Xunit;
using ZalneNex.Droid;
using BackendStandIn = ZalneNex.Example.Backend;
using ZalneNex.Shared.Services;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalneNex.Tests
{
	/// <summary>
	/// Starts the app as a fresh process would: a new personal folder, the service locator as the runtime
	/// loads it, the backend stand-in (one per test run) or an address where nothing listens.
	/// </summary>
	public static class TestApp
	{
		private static BackendStandIn _backend;

		static TestApp() => AppDomain.CurrentDomain.ProcessExit += (s, e) => _backend?.Dispose();

		public static string Home { get; private set; }

		/// <summary>What the backend stand-in printed (each appointment request as a JSON line).</summary>
		public static System.Collections.Concurrent.ConcurrentQueue<string> BackendOutput { get; } = new();

		/// <summary>Starts the app; restart: as a new process on the personal folder of the last start.</summary>
		public static void Start(bool backend = true, bool tablet = false, bool restart = false)
		{
			UseBackend(backend, restart);
			Device.Start(new App(IntPtr.Zero, JniHandleOwnership.DoNotTransfer), tablet);
		}

		/// <summary>Services only, as the view models use them without a screen.</summary>
		public static void Services(bool backend = true)
		{
			UseBackend(backend);
			ServiceLocator.Initialize(false);
		}

		/// <summary>Restarts the backend stand-in on its port, so every video link it gave before expires.</summary>
		public static void RestartBackend()
		{
			var port = new Uri(_backend.Url).Port;
			_backend.Dispose();
			_backend = new BackendStandIn(BackendOutput.Enqueue, port);
		}

		private static void UseBackend(bool backend, bool restart = false)
		{
			var home = restart ? Environment.GetEnvironmentVariable("HOME") : Directory.CreateTempSubdirectory("zalnenex").FullName;
			Environment.SetEnvironmentVariable("HOME", home);
			Home = Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify)).FullName;
			if (backend)
			{
				_backend ??= new BackendStandIn(BackendOutput.Enqueue);
				Environment.SetEnvironmentVariable("ZALNENEX_API_URL", _backend.Url);
			}
			else
			{
				var l = new TcpListener(IPAddress.Loopback, 0);
				l.Start();
				var port = ((IPEndPoint)l.LocalEndpoint).Port;
				l.Stop();
				Environment.SetEnvironmentVariable("ZALNENEX_API_URL", $"http://127.0.0.1:{port}/rpc");
			}
			typeof(Plugin.Settings.CrossSettings).GetMethod("Reset", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			typeof(ServiceLocator).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		}

		public static string Screen() => Device.Render();
	}
}
