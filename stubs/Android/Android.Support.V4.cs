// Stand-in for the Xamarin.Android.Support.v4 bindings: Android.Support.V4.App (Fragment, FragmentActivity,
// FragmentManager with transactions and back stack, LoaderManager) and Android.Support.V4.Content (ContextCompat,
// Loader). Transactions run the fragment lifecycle in step with the host activity, as the support library does.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Support.V4.Content;
using Android.Views;

namespace Android.Support.V4.App
{
	/// <summary>A part of an activity's screen with its own lifecycle, driven by the FragmentManager.</summary>
	public class Fragment : Java.Lang.Object
	{
		internal const int Initializing = 0, Created = 1, ActivityCreated = 2, Started = 3;
		internal int State, ContainerId;
		internal string TagName;
		internal bool Hidden;
		LoaderManager _loaderManager;

		public FragmentActivity Activity { get; internal set; }
		public Context Context => Activity;
		public Bundle Arguments { get; set; }
		public View View { get; internal set; }
		public Resources Resources => (Activity ?? throw new InvalidOperationException("Fragment " + GetType().Name + " not attached to Activity")).Resources;
		public LoaderManager LoaderManager => _loaderManager ??= new LoaderManager();

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
		public virtual void OnViewStateRestored(Bundle savedInstanceState) { }
		/// <summary>Starts the fragment's loaders.</summary>
		public virtual void OnStart() => _loaderManager?.DoStart();
		public virtual void OnStop() { }
		/// <summary>Destroys the fragment's loaders (their callbacks get OnLoaderReset).</summary>
		public virtual void OnDestroy() => _loaderManager?.DoDestroy();
		public virtual void OnSaveInstanceState(Bundle outState) { }
		public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

		public void StartActivity(Intent intent) => Activity.StartActivity(intent);
		public void StartActivityForResult(Intent intent, int requestCode) => Activity.StartActivityForResult(intent, requestCode, (c, r, d) => OnActivityResult(c, (int)r, d));
		public void RequestPermissions(string[] permissions, int requestCode) => Activity.RequestPermissions(permissions, requestCode, OnRequestPermissionsResult);

		internal void PerformStop()
		{
			OnStop();
			_loaderManager?.DoStop();
		}
	}

	/// <summary>An activity hosting support fragments; its lifecycle moves them along, back pops their back stack first.</summary>
	public class FragmentActivity : Activity
	{
		bool _viewsCreated;

		public FragmentActivity() { SupportFragmentManager = new FragmentManager(this); }

		public FragmentManager SupportFragmentManager { get; }

		/// <summary>Called for each fragment as it is attached.</summary>
		public virtual void OnAttachFragment(Fragment fragment) { }

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SupportFragmentManager.MoveAll(Fragment.Created);
		}

		/// <summary>Runs the transactions committed so far; fragment views are created on the first start.</summary>
		protected override void OnStart()
		{
			base.OnStart();
			if (!_viewsCreated) { _viewsCreated = true; SupportFragmentManager.MoveAll(Fragment.ActivityCreated); }
			SupportFragmentManager.ExecutePendingTransactions();
			SupportFragmentManager.MoveAll(Fragment.Started);
		}

		/// <summary>Stops the fragments; when the activity only goes behind another one, their state is saved too.</summary>
		protected override void OnStop()
		{
			base.OnStop();
			SupportFragmentManager.MoveAll(Fragment.ActivityCreated);
			if (!IsFinishing)
				foreach (var f in SupportFragmentManager.Active) f.OnSaveInstanceState(new Bundle());
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			SupportFragmentManager.MoveAll(Fragment.Initializing);
		}

		public override void OnBackPressed()
		{
			if (!SupportFragmentManager.PopBackStackImmediate()) base.OnBackPressed();
		}
	}

	/// <summary>The fragments of one activity: the added ones, those kept for the back stack, and the back stack.</summary>
	public class FragmentManager : Java.Lang.Object
	{
		readonly FragmentActivity _host;
		readonly List<Fragment> _added = new List<Fragment>();
		readonly List<FragmentTransaction> _backStack = new List<FragmentTransaction>();
		readonly Queue<Action> _pending = new Queue<Action>();
		int _state;

		internal FragmentManager(FragmentActivity host) { _host = host; }

		internal List<Fragment> Active { get; } = new List<Fragment>();
		public IList<Fragment> Fragments => _added.ToList();
		public event EventHandler BackStackChanged;

		public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

		public Fragment FindFragmentByTag(string tag) => _added.LastOrDefault(f => f.TagName == tag) ?? Active.LastOrDefault(f => f.TagName == tag);

		/// <summary>Undoes the last back-stack transaction once the UI thread is free.</summary>
		public void PopBackStack() => Enqueue(() => Pop());

		public bool PopBackStackImmediate()
		{
			ExecutePendingTransactions();
			return Pop();
		}

		public bool ExecutePendingTransactions()
		{
			var any = _pending.Count > 0;
			while (_pending.Count > 0) _pending.Dequeue()();
			return any;
		}

		internal void Enqueue(Action action)
		{
			_pending.Enqueue(action);
			Device.Enqueue(() => ExecutePendingTransactions());
		}

		internal void MoveAll(int state)
		{
			_state = state;
			foreach (var f in (state == Fragment.Initializing ? Active : _added).ToList()) MoveTo(f, state);
		}

		internal void Execute(FragmentTransaction t)
		{
			foreach (var op in t.Ops)
				switch (op.Cmd)
				{
					case FragmentTransaction.OpAdd: Add(op.Fragment, op.ContainerId, op.Tag); break;
					case FragmentTransaction.OpReplace:
						op.Removed = _added.Where(f => f.ContainerId == op.ContainerId && f != op.Fragment).ToList();
						foreach (var f in op.Removed) Remove(f, t.OnBackStack);
						Add(op.Fragment, op.ContainerId, op.Tag);
						break;
					case FragmentTransaction.OpRemove: Remove(op.Fragment, t.OnBackStack); break;
					default: SetHidden(op.Fragment, op.Cmd == FragmentTransaction.OpHide); break;
				}
			if (!t.OnBackStack) return;
			_backStack.Add(t);
			BackStackChanged?.Invoke(this, EventArgs.Empty);
		}

		bool Pop()
		{
			var t = _backStack.LastOrDefault();
			if (t == null) return false;
			_backStack.Remove(t);
			foreach (var op in Enumerable.Reverse(t.Ops))
				switch (op.Cmd)
				{
					case FragmentTransaction.OpAdd: Remove(op.Fragment, false); break;
					case FragmentTransaction.OpReplace:
						Remove(op.Fragment, false);
						foreach (var f in op.Removed) Add(f, f.ContainerId, f.TagName);
						break;
					case FragmentTransaction.OpRemove: Add(op.Fragment, op.Fragment.ContainerId, op.Fragment.TagName); break;
					default: SetHidden(op.Fragment, op.Cmd != FragmentTransaction.OpHide); break;
				}
			BackStackChanged?.Invoke(this, EventArgs.Empty);
			return true;
		}

		void Add(Fragment f, int containerId, string tag)
		{
			f.ContainerId = containerId;
			f.TagName = tag;
			_added.Add(f);
			MoveTo(f, _state);
		}

		/// <summary>A fragment removed by a back-stack transaction keeps its instance (view destroyed); otherwise it is destroyed.</summary>
		void Remove(Fragment f, bool keep)
		{
			_added.Remove(f);
			MoveTo(f, keep ? Math.Min(_state, Fragment.Created) : Fragment.Initializing);
		}

		static void SetHidden(Fragment f, bool hidden)
		{
			f.Hidden = hidden;
			if (f.View != null) f.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
		}

		void MoveTo(Fragment f, int target)
		{
			for (; f.State < target; f.State++)
				switch (f.State)
				{
					case Fragment.Initializing:
						f.Activity = _host;
						Active.Add(f);
						_host.OnAttachFragment(f);
						break;
					case Fragment.Created:
						var container = f.ContainerId == 0 ? null : _host.FindViewById(f.ContainerId) as ViewGroup
							?? throw new ArgumentException("No view found for id 0x" + f.ContainerId.ToString("x") + " (" + AppRes.Name(f.ContainerId) + ") for fragment " + f.GetType().Name);
						f.View = f.OnCreateView(LayoutInflater.From(_host), container, null);
						if (f.View != null)
						{
							container?.AddView(f.View);
							if (f.Hidden) f.View.Visibility = ViewStates.Gone;
							f.OnViewCreated(f.View, null);
						}
						f.OnViewStateRestored(null);
						break;
					case Fragment.ActivityCreated: f.OnStart(); break;
				}
			for (; f.State > target; f.State--)
				switch (f.State)
				{
					case Fragment.Started: f.PerformStop(); break;
					case Fragment.ActivityCreated:
						(f.View?.Parent as ViewGroup)?.RemoveView(f.View);
						f.View = null;
						break;
					case Fragment.Created:
						f.OnDestroy();
						Active.Remove(f);
						f.Activity = null;
						break;
				}
		}
	}

	/// <summary>Fragment operations run together on commit (once the UI thread is free) and undone together by a pop.</summary>
	public class FragmentTransaction : Java.Lang.Object
	{
		public const int TransitFragmentOpen = 4097;
		public const int TransitFragmentFade = 4099;
		internal const int OpAdd = 1, OpReplace = 2, OpRemove = 3, OpHide = 4, OpShow = 5;

		internal sealed class Op
		{
			public int Cmd, ContainerId;
			public Fragment Fragment;
			public string Tag;
			public List<Fragment> Removed;
		}

		readonly FragmentManager _manager;
		internal readonly List<Op> Ops = new List<Op>();
		internal bool OnBackStack;

		internal FragmentTransaction(FragmentManager manager) { _manager = manager; }

		FragmentTransaction With(int cmd, Fragment fragment, int containerId = 0, string tag = null)
		{
			Ops.Add(new Op { Cmd = cmd, Fragment = fragment, ContainerId = containerId, Tag = tag });
			return this;
		}

		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => With(OpAdd, fragment, containerViewId, tag);
		public FragmentTransaction Replace(int containerViewId, Fragment fragment) => With(OpReplace, fragment, containerViewId);
		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => With(OpReplace, fragment, containerViewId, tag);
		public FragmentTransaction Remove(Fragment fragment) => With(OpRemove, fragment);
		public FragmentTransaction Hide(Fragment fragment) => With(OpHide, fragment);
		public FragmentTransaction Show(Fragment fragment) => With(OpShow, fragment);
		/// <summary>The transition is an animation; the device shows the end state only.</summary>
		public FragmentTransaction SetTransition(int transit) => this;

		public FragmentTransaction AddToBackStack(string name)
		{
			OnBackStack = true;
			return this;
		}

		public void Commit() => _manager.Enqueue(() => _manager.Execute(this));
		/// <summary>As Commit; allowed after the activity's state was saved, which this device does not model.</summary>
		public void CommitAllowingStateLoss() => Commit();
	}

	/// <summary>The loaders of one fragment: started with it, stopped with it, reset when it is destroyed.</summary>
	public class LoaderManager : Java.Lang.Object
	{
		public interface ILoaderCallbacks
		{
			Loader OnCreateLoader(int id, Bundle args);
			void OnLoadFinished(Loader loader, Java.Lang.Object data);
			void OnLoaderReset(Loader loader);
		}

		sealed class Info
		{
			public Loader Loader;
			public ILoaderCallbacks Callbacks;
			public bool HaveData;
			public Java.Lang.Object Data;
		}

		readonly Dictionary<int, Info> _loaders = new Dictionary<int, Info>();
		bool _started;

		/// <summary>Creates the loader on first use (started if the fragment is); an existing one gets the new callbacks and its data again.</summary>
		public Loader InitLoader(int id, Bundle args, ILoaderCallbacks callback)
		{
			if (_loaders.TryGetValue(id, out var info))
			{
				info.Callbacks = callback;
				if (info.HaveData && _started) callback.OnLoadFinished(info.Loader, info.Data);
				return info.Loader;
			}
			info = _loaders[id] = new Info { Loader = callback.OnCreateLoader(id, args), Callbacks = callback };
			info.Loader.Listener = data => Complete(info, data);
			if (_started) info.Loader.StartLoading();
			return info.Loader;
		}

		/// <summary>New data (not the same as delivered before) goes to the callbacks while started.</summary>
		void Complete(Info info, Java.Lang.Object data)
		{
			if (info.HaveData && info.Data == data) return;
			info.Data = data;
			info.HaveData = true;
			if (_started) info.Callbacks.OnLoadFinished(info.Loader, data);
		}

		internal void DoStart()
		{
			_started = true;
			foreach (var info in _loaders.Values.ToList()) info.Loader.StartLoading();
		}

		internal void DoStop() => _started = false;

		internal void DoDestroy()
		{
			foreach (var info in _loaders.Values.ToList())
			{
				if (info.HaveData) info.Callbacks.OnLoaderReset(info.Loader);
				info.Loader.Reset();
			}
			_loaders.Clear();
		}
	}
}

namespace Android.Support.V4.Content
{
	public static class ContextCompat
	{
		/// <summary>Granted once the user granted it on the device.</summary>
		public static Permission CheckSelfPermission(Context context, string permission) => Device.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;

		public static int GetColor(Context context, int id) => context.Resources.GetColor(id);
	}

	/// <summary>Loads data for a LoaderManager: started and reset by it, hands results back through DeliverResult.</summary>
	public class Loader : Java.Lang.Object
	{
		internal Action<Java.Lang.Object> Listener;

		public Loader(Context context) { Context = context.ApplicationContext; }

		public Context Context { get; }

		internal void StartLoading() => OnStartLoading();

		internal void Reset()
		{
			OnReset();
			Listener = null;
		}

		public virtual void DeliverResult(Java.Lang.Object data) => Listener?.Invoke(data);
		protected virtual void OnStartLoading() { }
		protected virtual void OnReset() { }
	}
}
