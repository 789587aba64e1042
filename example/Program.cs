using System;
using System.Collections.Generic;
using System.Linq;
using Android;
using Android.Runtime;
using ZalneNex.Droid;

namespace ZalneNex.Example
{
	/// <summary>
	/// The host's part: creates the App as Android does, starts it on the stand-in device (with the backend
	/// stand-in unless ZALNENEX_API_URL is set), prints the screen and then runs one command a line.
	/// </summary>
	public static class Program
	{
		private const string Help = "commands: tap ID [N] | longtap ID [N] | touch ID LETTER | type ID TEXT | back | up | menu ID | button positive|negative|TEXT"
			+ " | date Y M D | pick PATH | grant | deny | net on|off | pos LAT LON | push [opened|received] KEY=VALUE... | token | help | quit";

		public static void Main(string[] args)
		{
			// The using declaration keeps the backend alive until Main returns, after quit or end
			// of input, and then kills it; when the variable is already set, nothing is started
			// and the null is not disposed.
			using var backend = Environment.GetEnvironmentVariable("ZALNENEX_API_URL") == null ? new Backend(l => Console.WriteLine("[backend] " + l)) : null;
			Device.Start(new App(IntPtr.Zero, JniHandleOwnership.DoNotTransfer), args.Contains("--tablet"));
			Console.WriteLine(Device.Render());
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				var w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 0) continue;
				if (w[0] == "quit") break;
				try
				{
					Execute(w, line.Trim());
				}
				catch (Exception e)
				{
					// A bad command, such as a missing argument or an unparsable number, only
					// prints its message, and the loop goes on.
					Console.WriteLine("! " + e.Message);
				}
				Console.WriteLine(Device.Render());
			}
		}

		private static void Execute(string[] w, string line)
		{
			// A missing index counts as 0, so "tap ID" and "tap ID 0" do the same.
			int Index(int i) => w.Length > i ? int.Parse(w[i]) : 0;
			switch (w[0])
			{
				case "tap": Device.Tap(w[1], Index(2)); break;
				case "longtap": Device.LongTap(w[1], Index(2)); break;
				// A letter becomes the middle of its 26th share: A gives 0.5/26 ≈ 0.019 and Z
				// gives 25.5/26 ≈ 0.981; lowercase letters are uppercased first.
				case "touch": Device.Touch(w[1], (char.ToUpper(w[2][0]) - 'A' + .5f) / 26); break;
				case "type": Device.Type(w[1], line.Split(' ', 3).ElementAtOrDefault(2) ?? ""); break;
				case "back": Device.Back(); break;
				case "up": Device.Up(); break;
				case "menu": Device.TapMenu(w[1]); break;
				case "button": Device.PressDialogButton(string.Join(" ", w.Skip(1))); break;
				case "date": Device.PickDate(int.Parse(w[1]), int.Parse(w[2]), int.Parse(w[3])); break;
				case "pick": Device.ChooserResult(w.Length > 1 ? line.Split(' ', 2)[1] : null); break;
				case "grant": Device.GrantPermissions(); break;
				case "deny": Device.GrantPermissions(false); break;
				case "net": Device.Connected = w[1] == "on"; break;
				case "pos": Device.SetPosition(double.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture), double.Parse(w[2], System.Globalization.CultureInfo.InvariantCulture)); break;
				case "push":
					var opened = w.Length < 2 || w[1] != "received";
					// Only KEY=VALUE words are kept, split at the first '='; "push received a=1
					// b=x=y" gives a="1" and b="x=y", and a repeated key throws.
					var data = w.Skip(1).Where(x => x.Contains('=')).Select(x => x.Split('=', 2)).ToDictionary(x => x[0], x => (object)x[1]);
					if (opened) Device.RaisePushOpened(data); else Device.RaisePushReceived(data);
					break;
				case "token": Device.RaisePushTokenRefresh(); break;
				default: Console.WriteLine(Help); break;
			}
		}
	}
}
