// Stand-in for Mono.Android's Android.App: Application, Activity with its stack and lifecycle (run by the device's
// UI thread), the manifest attributes, AlertDialog / DatePickerDialog (shown on the device for the host to answer).
using System;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public enum Result { Canceled = 0, Ok = -1 }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute
	{
		public string Label { get; set; }
		public string Theme { get; set; }
	}

	/// <summary>The app's process-wide object; the first one created is the application context.</summary>
	public class Application : Context
	{
		public Application(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
			Context = this;
			AppRes.Assembly = GetType().Assembly;
		}

		public static Context Context { get; private set; }
		public virtual void OnCreate() { }
	}

	/// <summary>One screen: created, started and resumed when launched; paused, stopped, destroyed when finished.</summary>
	public class Activity : Context
	{
		bool _started, _resumed;
		string _title;
		Action<int, Result, Intent> _deliver;
		int _requestCode;
		Result _resultCode = Result.Canceled;
		Intent _resultData;
		internal readonly ViewGroup Decor;
		internal IMenu OptionsMenu;

		public Activity()
		{
			Decor = new FrameLayout(this) { Id = global::Android.Resource.Id.Content };
		}

		public Intent Intent { get; set; }
		public string Title { get => _title ?? (string)AppRes.Manifest.Element("application")?.Attribute(AppRes.A + "label"); set => _title = value; }
		public bool IsFinishing { get; private set; }
		public bool IsDestroyed { get; private set; }
		public ScreenOrientation RequestedOrientation { get; set; }
		public Window Window { get; } = new Window();
		public LayoutInflater LayoutInflater => LayoutInflater.From(this);
		public MenuInflater MenuInflater => new MenuInflater();
		public override Context ApplicationContext => Application.Context;

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnRestart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
		public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
		/// <summary>Back without a handler closes the screen.</summary>
		public virtual void OnBackPressed() => Finish();

		/// <summary>Hooks for the support library: menu and item dispatch also reach the fragments there.</summary>
		internal virtual bool DispatchCreateOptionsMenu(IMenu menu) => OnCreateOptionsMenu(menu);
		internal virtual bool DispatchOptionsItemSelected(IMenuItem item) => OnOptionsItemSelected(item);

		public void SetContentView(int layoutResID)
		{
			Decor.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, Decor, true);
		}

		public void SetContentView(View view)
		{
			Decor.RemoveAllViews();
			Decor.AddView(view);
		}

		public View FindViewById(int id) => Decor.FindViewById(id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

		public void RunOnUiThread(Action action)
		{
			if (Device.OnUiThread) action();
			else Device.Enqueue(action);
		}

		internal void CreateOptionsMenu()
		{
			OptionsMenu = new Menu();
			DispatchCreateOptionsMenu(OptionsMenu);
		}

		public void SetResult(Result resultCode) => SetResult(resultCode, null);
		public void SetResult(Result resultCode, Intent data) { _resultCode = resultCode; _resultData = data; }

		public void StartActivityForResult(Intent intent, int requestCode) => StartActivityForResult(intent, requestCode, OnActivityResult);

		/// <summary>For fragments: the result goes to the given callback.</summary>
		internal void StartActivityForResult(Intent intent, int requestCode, Action<int, Result, Intent> deliver) => Start(intent, requestCode, deliver);

		public void RequestPermissions(string[] permissions, int requestCode) => RequestPermissions(permissions, requestCode, OnRequestPermissionsResult);

		/// <summary>For fragments: the answer goes to the given callback. Granted ones are answered at once.</summary>
		internal void RequestPermissions(string[] permissions, int requestCode, Action<int, string[], Permission[]> deliver)
		{
			if (permissions.All(Device.Granted.Contains))
				Device.Enqueue(() => deliver(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));
			else
				Device.PermissionRequests.Add(new Device.PermissionRequest { Permissions = permissions, RequestCode = requestCode, Deliver = deliver });
		}

		/// <summary>Closes this screen; the one below comes back.</summary>
		public void Finish()
		{
			IsFinishing = true;
			Device.Enqueue(Close);
		}

		internal static void Start(Intent intent, int requestCode, Action<int, Result, Intent> deliver)
		{
			// An intent without component starts nothing here: it is only recorded in
			// Device.Intents for the host, and a wanted result waits on the host's answer; Android
			// would start a matching activity or throw ActivityNotFoundException.
			if (intent.Component == null)
			{
				Device.Intents.Add(intent);
				if (deliver != null) Device.AwaitChooser(requestCode, deliver);
			}
			else Device.Enqueue(() => Launch(intent, requestCode, deliver));
		}

		internal static void Launch(Intent intent, int requestCode, Action<int, Result, Intent> deliver)
		{
			// Each launch makes a new instance here; intent flags such as ClearTop or SingleTop,
			// which on Android can bring back an existing instance, are not read.
			var activity = (Activity)Activator.CreateInstance(intent.Component);
			activity.Intent = intent;
			activity._title = intent.Component.GetCustomAttribute<ActivityAttribute>()?.Label;
			activity._deliver = deliver;
			activity._requestCode = requestCode;
			var below = Device.Top;
			below?.Pause();
			Device.Activities.Add(activity);
			// savedInstanceState is always null here, since activities are never re-created with
			// saved state as Android does after a configuration change or process death.
			activity.OnCreate(null);
			if (!activity.IsFinishing)
			{
				activity.StartUp();
				activity.Resume();
				activity.CreateOptionsMenu();
			}
			below?.Stop();
		}

		void Close()
		{
			if (IsDestroyed || !Device.Activities.Contains(this)) return;
			var wasTop = Device.Top == this;
			Pause();
			Device.Activities.Remove(this);
			var below = Device.Top;
			if (wasTop && below != null && !below._started) { below.OnRestart(); below.StartUp(); }
			_deliver?.Invoke(_requestCode, _resultCode, _resultData);
			if (wasTop) below?.Resume();
			Stop();
			IsDestroyed = true;
			OnDestroy();
		}

		void StartUp() { _started = true; OnStart(); }
		void Resume() { _resumed = true; OnResume(); }
		void Pause() { if (_resumed) { _resumed = false; OnPause(); } }
		void Stop() { if (_started) { _started = false; OnStop(); } }
	}

	/// <summary>A dialog window; shown ones are on the device until a button or back closes them.</summary>
	public class Dialog : Java.Lang.Object
	{
		public Dialog(Context context) { Context = context; }
		public Context Context { get; }
		internal string TitleText;
		internal bool Cancelable = true;

		public void Show() { if (!Device.Dialogs.Contains(this)) Device.Dialogs.Add(this); }
		internal void Dismiss() => Device.Dialogs.Remove(this);

		internal virtual string Describe() => TitleText;
		internal virtual void Press(string button) => throw new ArgumentException("no button " + button);
	}

	public class AlertDialog : Dialog
	{
		internal string Message;
		internal readonly (string text, EventHandler<DialogClickEventArgs> handler)[] Buttons = new (string, EventHandler<DialogClickEventArgs>)[2];
		static readonly string[] Kinds = { "positive", "negative" };

		protected AlertDialog(Context context) : base(context) { }

		internal override string Describe() =>
			string.Join(" ", new[] { TitleText, Message }.Where(t => t != null).Concat(Buttons.Where(b => b.text != null).Select(b => "[" + b.text + "]")));

		/// <summary>Closes the dialog and runs the button's handler; which is -1 or -2 as on Android.</summary>
		internal override void Press(string button)
		{
			var i = Array.FindIndex(Kinds, k => k == button.ToLowerInvariant());
			if (i < 0) i = Array.FindIndex(Buttons, b => string.Equals(b.text, button, StringComparison.OrdinalIgnoreCase));
			if (i < 0 || Buttons[i].text == null) throw new ArgumentException("no dialog button " + button);
			Dismiss();
			Buttons[i].handler?.Invoke(this, new DialogClickEventArgs(-1 - i));
		}

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog _dialog;
			public Builder(Context context) { _dialog = new AlertDialog(context); }
			public Builder SetTitle(string title) { _dialog.TitleText = title; return this; }
			public Builder SetMessage(string message) { _dialog.Message = message; return this; }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.Buttons[0] = (text, handler); return this; }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.Buttons[1] = (text, handler); return this; }
			/// <summary>
			/// Create hands back the single dialog this builder fills, so later builder calls still
			/// change it; Android's create builds a new dialog on each call.
			/// </summary>
			public AlertDialog Create() => _dialog;
			public AlertDialog Show() { _dialog.Show(); return _dialog; }
		}
	}

	/// <summary>A date picker dialog; its OK reports the picked date (month 0..11, as on Android).</summary>
	public class DatePickerDialog : AlertDialog
	{
		readonly EventHandler<DateSetEventArgs> _callBack;

		public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
		{
			_callBack = callBack;
			DatePicker = new DatePicker(context);
			DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
			// The button labels are fixed texts here, where Android takes them from the system's
			// localized strings.
			Buttons[0] = ("OK", (s, e) => _callBack?.Invoke(this, new DateSetEventArgs(DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth)));
			Buttons[1] = ("Abbrechen", null);
		}

		public DatePicker DatePicker { get; }

		internal override string Describe() => "Datum " + new DateTime(DatePicker.Year, DatePicker.Month + 1, DatePicker.DayOfMonth).ToString("dd.MM.yyyy") + " [OK] [Abbrechen]";

		internal void Pick(int year, int month, int day)
		{
			DatePicker.UpdateDate(year, month, day);
			Press("positive");
		}

		public class DateSetEventArgs : EventArgs
		{
			public DateSetEventArgs(int year, int month, int dayOfMonth) { Year = year; Month = month; DayOfMonth = dayOfMonth; }
			public int Year { get; }
			public int Month { get; }
			public int DayOfMonth { get; }
			public DateTime Date => new DateTime(Year, Month + 1, DayOfMonth);
		}
	}
}

namespace Android.Content
{
	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}
}
