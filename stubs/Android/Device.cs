// Stand-in for the Android device itself (no Mono.Android counterpart): the one UI thread ("main looper"),
// the activity stack the host drives, and what the app hands to the outside (intents, dialogs, toasts,
// permission requests). Hosts and tests use only this class.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;

namespace Android
{
	/// <summary>The device the app runs on, as the host sees it.</summary>
	public static partial class Device
	{
		sealed class Looper : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));
			public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
			public override SynchronizationContext CreateCopy() => this;
		}

		/// <summary>A permission request the app made, waiting for the user's answer.</summary>
		public class PermissionRequest
		{
			public string[] Permissions;
			public int RequestCode;
			internal Action<int, string[], Permission[]> Deliver;
			public override string ToString() => string.Join(", ", Permissions) + " (" + RequestCode + ")";
		}

		static readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
		static readonly Looper _looper = new Looper();
		static readonly Thread _thread;
		static int _busy, _http;
		static long _lastWork, _since;
		static Exception _crash;
		static TaskWatch _taskWatch;
		static bool _connected = true;
		static int _shownIntents, _shownToasts, _shownHits;
		static string _shownTopics;
		static (int code, Action<int, Result, Intent> deliver)? _pendingChooser;
		internal static readonly List<BroadcastReceiver> Receivers = new List<BroadcastReceiver>();
		internal static readonly HashSet<string> Granted = new HashSet<string>();

		/// <summary>Started as a tablet: sw600dp resources, landscape.</summary>
		public static bool Tablet { get; private set; }
		/// <summary>The activity stack, bottom first.</summary>
		public static List<Activity> Activities { get; } = new List<Activity>();
		public static Activity Top => Activities.LastOrDefault();
		/// <summary>Intents without a component the app sent out (dial, mail, view, chooser).</summary>
		public static List<Intent> Intents { get; } = new List<Intent>();
		/// <summary>The dialog on screen, or null.</summary>
		public static Dialog Dialog => Dialogs.LastOrDefault();
		internal static readonly List<Dialog> Dialogs = new List<Dialog>();
		public static List<string> Toasts { get; } = new List<string>();
		public static List<PermissionRequest> PermissionRequests { get; } = new List<PermissionRequest>();
		public static (double Latitude, double Longitude)? Position { get; private set; }

		static Device()
		{
			_thread = new Thread(() =>
			{
				SynchronizationContext.SetSynchronizationContext(_looper);
				foreach (var action in _queue.GetConsumingEnumerable())
				{
					try { action(); }
					catch (Exception e) { _crash ??= e; Console.Error.WriteLine("UI thread: " + e); }
					_lastWork = Environment.TickCount64;
					Interlocked.Decrement(ref _busy);
				}
			}) { IsBackground = true, Name = "main" };
			_thread.Start();
			_taskWatch = new TaskWatch();
			System.Diagnostics.DiagnosticListener.AllListeners.Subscribe(new Observer<System.Diagnostics.DiagnosticListener>(l =>
			{
				if (l.Name == "HttpHandlerDiagnosticListener")
					l.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
					{
						if (e.Key.EndsWith("HttpRequestOut.Start")) Interlocked.Increment(ref _http);
						else if (e.Key.EndsWith("HttpRequestOut.Stop")) { Interlocked.Decrement(ref _http); _lastWork = Environment.TickCount64; }
					}), n => n.StartsWith("System.Net.Http.HttpRequestOut"));
			}));
		}

		/// <summary>Counts the tasks running on the thread pool (Task.Run and the like), from the runtime's task events.</summary>
		sealed class TaskWatch : System.Diagnostics.Tracing.EventListener
		{
			/// <summary>Task id -> when it started.</summary>
			internal static readonly ConcurrentDictionary<object, long> Running = new ConcurrentDictionary<object, long>();
			protected override void OnEventSourceCreated(System.Diagnostics.Tracing.EventSource source)
			{
				if (source.Name == "System.Threading.Tasks.TplEventSource") EnableEvents(source, System.Diagnostics.Tracing.EventLevel.Informational, (System.Diagnostics.Tracing.EventKeywords)0x42);
			}
			protected override void OnEventWritten(System.Diagnostics.Tracing.EventWrittenEventArgs e)
			{
				if (e.EventId == 8 && !OnUiThread) Running[e.Payload[2]] = Environment.TickCount64;
				else if (e.EventId == 9) Running.TryRemove(e.Payload[2], out _);
			}
		}

		sealed class Observer<T> : IObserver<T>
		{
			readonly Action<T> _next;
			public Observer(Action<T> next) { _next = next; }
			public void OnNext(T value) => _next(value);
			public void OnError(Exception error) { }
			public void OnCompleted() { }
		}

		internal static bool OnUiThread => Thread.CurrentThread == _thread;

		/// <summary>Queues work on the UI thread.</summary>
		internal static void Enqueue(Action action)
		{
			Interlocked.Increment(ref _busy);
			_queue.Add(action);
		}

		/// <summary>Runs the action on the UI thread and waits for it; its exception comes back to the caller.</summary>
		public static void Run(Action action) => Run<object>(() => { action(); return null; });

		public static T Run<T>(Func<T> func)
		{
			if (OnUiThread) return func();
			T result = default;
			ExceptionDispatchInfo error = null;
			using (var done = new ManualResetEventSlim())
			{
				Enqueue(() =>
				{
					try { result = func(); }
					catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
					finally { done.Set(); }
				});
				done.Wait();
			}
			error?.Throw();
			return result;
		}

		/// <summary>
		/// Waits until the UI thread has had nothing to do for a short quiet time and no HTTP request,
		/// background task or thread-pool work is pending; rethrows an exception that crashed the UI thread meanwhile.
		/// </summary>
		public static void RunUntilIdle(int timeoutMs = 20000)
		{
			var end = Environment.TickCount64 + timeoutMs;
			while (Environment.TickCount64 < end)
			{
				// Neither the pool's completed-item count nor tasks begun before the last command: a test host's own work never rests.
				if (_busy > 0 || _http > 0 || TaskWatch.Running.Values.Any(t => t >= _since) || ThreadPool.PendingWorkItemCount > 0)
					_lastWork = Math.Max(_lastWork, Environment.TickCount64);
				if (Environment.TickCount64 - _lastWork >= 150) break;
				Thread.Sleep(10);
			}
			var crash = Interlocked.Exchange(ref _crash, null);
			if (crash != null) ExceptionDispatchInfo.Capture(crash).Throw();
		}

		/// <summary>Lets the UI thread work until cond (checked on it) holds; false when ms ran out.</summary>
		public static bool WaitFor(Func<bool> cond, int ms = 5000)
		{
			var end = Environment.TickCount64 + ms;
			do
			{
				if (Run(cond)) return true;
				Thread.Sleep(20);
			} while (Environment.TickCount64 < end);
			return false;
		}

		/// <summary>Runs App.OnCreate and starts the activity marked MainLauncher.</summary>
		public static void Start(Application app, bool tablet = false)
		{
			_since = Environment.TickCount64;
			Run(() =>
			{
				Activities.Clear(); Intents.Clear(); Toasts.Clear(); PermissionRequests.Clear(); Receivers.Clear(); Granted.Clear(); Android.Locations.LocationManager.Listeners.Clear();
				Dialogs.Clear(); _pendingChooser = null; _shownIntents = _shownToasts = _shownHits = 0; _shownTopics = null; _connected = true; Position = null;
				Tablet = tablet;
				AppRes.Reset();
				ResetPlugins();
				app.OnCreate();
				var intent = new Intent(app, LauncherActivity());
				intent.SetAction(Intent.ActionMain);
				Activity.Launch(intent, -1, null);
			});
			RunUntilIdle();
		}

		/// <summary>The network state; setting it sends the connectivity broadcast to the registered receivers.</summary>
		public static bool Connected
		{
			get => _connected;
			set => Command(() =>
			{
				_connected = value;
				foreach (var r in Receivers.Where(r => r.Filter.Actions.Contains(Android.Net.ConnectivityManager.ConnectivityAction)).ToList())
					r.OnReceive(Application.Context, new Intent(Android.Net.ConnectivityManager.ConnectivityAction));
			});
		}

		/// <summary>Moves the device; location listeners get the new position.</summary>
		public static void SetPosition(double latitude, double longitude) => Command(() =>
		{
			Position = (latitude, longitude);
			Android.Locations.LocationManager.Moved();
		});

		/// <summary>The back key: denies an open permission request, cancels a cancelable dialog, else the top activity's OnBackPressed.</summary>
		public static void Back() => Command(() =>
		{
			if (PermissionRequests.Count > 0) Answer(false);
			else if (Dialog != null) { if (Dialog.Cancelable) Dialog.Dismiss(); }
			else Top?.OnBackPressed();
		});

		/// <summary>The toolbar's Up (home) arrow.</summary>
		public static void Up() => Command(() => Opened().DispatchOptionsItemSelected(new MenuItem(Resource.Id.Home, "Up")));

		static Activity Opened() => Top ?? throw new InvalidOperationException("the app is closed");

		/// <summary>Taps the options menu item with that id name.</summary>
		public static void TapMenu(string idName) => Command(() =>
		{
			var id = AppRes.Id("id", idName);
			var item = Opened().OptionsMenu?.FindItem(id);
			if (item == null) throw new ArgumentException("no menu item " + idName);
			Top.DispatchOptionsItemSelected(item);
		});

		/// <summary>Taps the index-th visible view with that id name; the tap goes to it or its nearest clickable ancestor.</summary>
		public static void Tap(string idName, int index = 0) => Command(() =>
		{
			var v = Find(idName, index);
			while (v != null && !v.IsClickable) v = v.Parent as View;
			if (v == null) throw new ArgumentException(idName + " is not clickable");
			v.PerformClick();
		});

		public static void LongTap(string idName, int index = 0) => Command(() =>
		{
			var v = Find(idName, index);
			while (v != null && !v.IsLongClickable) v = v.Parent as View;
			if (v == null) throw new ArgumentException(idName + " is not long-clickable");
			v.PerformLongClick();
		});

		/// <summary>Touches the index-th visible view with that id name at y, a fraction (0..1) of its height, once laid out on the screen.</summary>
		public static void Touch(string idName, float y, int index = 0) => Command(() =>
		{
			var v = Find(idName, index);
			v.Measure(View.MeasureSpec.MakeMeasureSpec(Tablet ? 2560 : 1080, MeasureSpecMode.AtMost), View.MeasureSpec.MakeMeasureSpec(Tablet ? 1600 : 1920, MeasureSpecMode.Exactly));
			v.OnTouchEvent(new MotionEvent(y * v.MeasuredHeight));
		});

		/// <summary>Replaces the text of the index-th visible view with that id name, as typing does.</summary>
		public static void Type(string idName, string text, int index = 0) => Command(() =>
		{
			if (!(Find(idName, index) is EditText e)) throw new ArgumentException(idName + " is no text field");
			e.Text = text;
		});

		/// <summary>Presses a button of the open dialog: "positive", "negative" or its text.</summary>
		public static void PressDialogButton(string button) => Command(() =>
		{
			if (Dialog == null) throw new InvalidOperationException("no dialog open");
			Dialog.Press(button);
		});

		/// <summary>Picks a date (month 1..12) in the open date picker and confirms it.</summary>
		public static void PickDate(int year, int month, int day) => Command(() =>
		{
			if (!(Dialog is DatePickerDialog d)) throw new InvalidOperationException("no date picker open");
			d.Pick(year, month - 1, day);
		});

		/// <summary>Answers every open permission request (grant false: denies them).</summary>
		public static void GrantPermissions(bool grant = true) => Command(() => Answer(grant));

		static void Answer(bool grant)
		{
			foreach (var r in PermissionRequests.ToList())
			{
				PermissionRequests.Remove(r);
				if (grant) Granted.UnionWith(r.Permissions);
				r.Deliver(r.RequestCode, r.Permissions, r.Permissions.Select(p => grant ? Permission.Granted : Permission.Denied).ToArray());
			}
		}

		/// <summary>Answers the last chooser / get-content request with the file (null: the user cancelled).</summary>
		public static void ChooserResult(string path) => Command(() =>
		{
			var p = _pendingChooser ?? throw new InvalidOperationException("no chooser open");
			_pendingChooser = null;
			var data = path == null ? null : new Intent().SetData(Android.Net.Uri.FromFile(new Java.IO.File(path)));
			p.deliver(p.code, path == null ? Result.Canceled : Result.Ok, data);
		});

		internal static void AwaitChooser(int code, Action<int, Result, Intent> deliver) => _pendingChooser = (code, deliver);

		static void Command(Action action)
		{
			_since = Environment.TickCount64;
			Run(action);
			RunUntilIdle();
		}

		static View Find(string idName, int index)
		{
			var id = AppRes.Id("id", idName);
			var found = Visible(Opened().Decor).Where(v => v.Id == id).ElementAtOrDefault(index);
			return found ?? throw new ArgumentException("no visible view " + idName + (index > 0 ? "[" + index + "]" : ""));
		}

		static IEnumerable<View> Visible(View v)
		{
			if (v == null || v.Visibility != ViewStates.Visible) yield break;
			yield return v;
			if (v is ViewGroup g)
				foreach (var child in Shown(g))
					foreach (var c in Visible(child)) yield return c;
		}

		/// <summary>The children one sees: a FrameLayout stacks them, so only its top child that shows anything.</summary>
		static IEnumerable<View> Shown(ViewGroup g)
		{
			var children = Enumerable.Range(0, g.ChildCount).Select(g.GetChildAt).Where(c => c.Visibility == ViewStates.Visible);
			return g is FrameLayout ? children.Where(c => !(c is ViewGroup cg) || Shown(cg).Any()).TakeLast(1) : children;
		}

		/// <summary>A short text print of the screen: title, visible views, dialog, new toasts, intents and analytics hits, changed push topics.</summary>
		public static string Render() => Run(() =>
		{
			var sb = new StringBuilder();
			var top = Top;
			if (top == null) sb.AppendLine("(app closed)");
			else
			{
				sb.AppendLine("== " + top.Title + " (" + top.GetType().Name + ")");
				foreach (var item in ((Menu)top.OptionsMenu)?.Items ?? Enumerable.Empty<IMenuItem>()) sb.AppendLine("[menu] " + AppRes.Name(item.ItemId) + ": " + item.Title);
				Print(sb, top.Decor, 0);
			}
			if (Dialog != null) sb.AppendLine("[dialog] " + System.Text.RegularExpressions.Regex.Replace(Dialog.Describe() ?? "", @"\s*\n\s*", " / "));
			foreach (var t in Toasts.Skip(_shownToasts)) sb.AppendLine("[toast] " + t);
			foreach (var i in Intents.Skip(_shownIntents)) sb.AppendLine("[intent] " + i);
			foreach (var p in PermissionRequests) sb.AppendLine("[permission] " + p);
			lock (AnalyticsHits)
			{
				foreach (var h in AnalyticsHits.Skip(_shownHits)) sb.AppendLine("[hit] " + h);
				_shownHits = AnalyticsHits.Count;
			}
			string topics;
			lock (PushTopics) topics = PushTopics.Count == 0 ? "(none)" : string.Join(", ", PushTopics.OrderBy(t => t));
			if (topics != _shownTopics) sb.AppendLine("[push] " + topics);
			_shownTopics = topics;
			_shownToasts = Toasts.Count;
			_shownIntents = Intents.Count;
			return sb.ToString();
		});

		static void Print(StringBuilder sb, View v, int depth)
		{
			if (v.Visibility != ViewStates.Visible) return;
			var name = v.Id > 0 ? AppRes.Name(v.Id) : null;
			var text = v.Describe();
			// Marked by id name too: side-by-side panes (a horizontal LinearLayout's groups) and bare markers (a selection indicator).
			var pane = v is ViewGroup && v.Parent is LinearLayout { Vertical: false } row && Shown(row).Count(c => c is ViewGroup) > 1;
			if (text != null || (name != null && (v.IsClickable || pane || v.GetType() == typeof(View))))
			{
				text = text?.Replace("\n", " / ");
				if (text?.Length > 90) text = text.Substring(0, 87) + "...";
				sb.Append(' ', depth * 2).AppendLine(name == null ? text : text == null ? name : name + ": " + text);
				depth++;
			}
			if (v is ViewGroup g)
				foreach (var child in Shown(g)) Print(sb, child, depth);
		}
	}
}
