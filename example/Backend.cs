using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace ZalneNex.Example
{
	/// <summary>
	/// Starts the backend stand-in (stubs/Backend, built next to this program) on a free loopback port and
	/// points the app at it through ZALNENEX_API_URL; disposing stops it.
	/// </summary>
	public sealed class Backend : IDisposable
	{
		private readonly Process _process;
		public string Url { get; }

		public Backend(Action<string> output = null, int port = 0)
		{
			var dll = Path.Combine(AppContext.BaseDirectory, "ZalneNex.Backend.dll");
			_process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" {port}")
			{
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			});
			_process.ErrorDataReceived += (s, e) => { };
			_process.BeginErrorReadLine();
			var first = _process.StandardOutput.ReadLine() ?? throw new InvalidOperationException("backend stand-in did not start");
			Url = first.Substring(first.IndexOf("http", StringComparison.Ordinal));
			// A thread, not a pool task: the device counts running tasks as work still to wait for.
			new Thread(() =>
			{
				string line;
				while ((line = _process.StandardOutput.ReadLine()) != null) output?.Invoke(line);
			}) { IsBackground = true }.Start();
			Environment.SetEnvironmentVariable("ZALNENEX_API_URL", Url);
		}

		public void Dispose()
		{
			try { _process.Kill(); _process.WaitForExit(); } catch (InvalidOperationException) { }
		}
	}
}
