// Stand-in for Mono.Android's Android.Views (View, ViewGroup, LayoutInflater reading the app's layout XML,
// menus read from menu XML, Window, MotionEvent), Android.Views.InputMethods and the framework ids (Android.Resource).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;

namespace Android
{
	/// <summary>Framework resource ids.</summary>
	public static class Resource
	{
		public static class Id
		{
			public const int Home = 16908332;
			public const int Content = 16908290;
		}
	}
}

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public enum MeasureSpecMode { Unspecified = 0, Exactly = 1073741824, AtMost = -2147483648 }

	public interface IViewParent
	{
		IViewParent Parent { get; }
	}

	/// <summary>A view of the tree: id, visibility, state, click events, posting onto the UI thread.</summary>
	public class View : Java.Lang.Object
	{
		EventHandler _click;
		EventHandler<LongClickEventArgs> _longClick;

		public View(Context context) { Context = context; }

		public View(Context context, IAttributeSet attrs) : this(context)
		{
			var a = attrs as XmlAttributeSet;
			Id = AppRes.IdOf(a?.Get("id"));
			Visibility = a?.Get("visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
			Clickable = a?.Get("clickable") == "true";
			PaddingLeft = Dimension(a?.Get("paddingLeft") ?? a?.Get("padding"));
			PaddingRight = Dimension(a?.Get("paddingRight") ?? a?.Get("padding"));
		}

		public Context Context { get; }
		public Resources Resources => Context.Resources;
		public int Id { get; set; }
		public ViewStates Visibility { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Clickable { get; set; }
		public bool LongClickable { get; set; }
		public Java.Lang.Object Tag { get; set; }
		public IViewParent Parent { get; internal set; }
		public int PaddingLeft { get; }
		public int PaddingRight { get; }
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }
		public bool WillNotDraw { get; private set; }
		public Drawable Background { get; set; }

		View RootView => Parent is View p ? p.RootView : this;
		/// <summary>The token of the activity window the view is attached to, null while detached.</summary>
		public IBinder WindowToken => RootView.Id == Android.Resource.Id.Content ? _tokens.GetValue(RootView, v => new Token()) : null;
		static readonly System.Runtime.CompilerServices.ConditionalWeakTable<View, Token> _tokens = new System.Runtime.CompilerServices.ConditionalWeakTable<View, Token>();
		sealed class Token : IBinder { }

		internal bool IsClickable => Clickable && Enabled;
		internal bool IsLongClickable => LongClickable && Enabled;

		public event EventHandler Click { add { _click += value; Clickable = true; } remove => _click -= value; }
		public event EventHandler<LongClickEventArgs> LongClick { add { _longClick += value; LongClickable = true; } remove => _longClick -= value; }

		internal virtual bool PerformClick()
		{
			if (_click == null) return false;
			_click(this, EventArgs.Empty);
			return true;
		}

		internal bool PerformLongClick()
		{
			if (_longClick == null) return false;
			var args = new LongClickEventArgs(true);
			_longClick(this, args);
			return args.Handled;
		}

		public bool Post(Action action)
		{
			Device.Enqueue(action);
			return true;
		}

		public View FindViewById(int id) => FindViewTraversal(id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
		internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

		public void SetWillNotDraw(bool willNotDraw) => WillNotDraw = willNotDraw;
		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { MeasuredWidth = measuredWidth; MeasuredHeight = measuredHeight; }
		/// <summary>
		/// Always takes the spec's size, whatever its mode; Android's default View takes the
		/// suggested minimum size for an Unspecified spec.
		/// </summary>
		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) => SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
		internal void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);
		protected virtual void OnDraw(Canvas canvas) { }
		/// <summary>
		/// Here any event clicks a clickable view, and the result is false when no click handler
		/// exists; Android's View clicks only on the up action of a tap and returns true for any
		/// enabled clickable view.
		/// </summary>
		public virtual bool OnTouchEvent(MotionEvent e) => IsClickable && PerformClick();

		/// <summary>A dimension attribute ("8dp", "12sp", "4px") in pixels.</summary>
		int Dimension(string value)
		{
			if (value == null) return 0;
			var unit = value.EndsWith("px") ? ComplexUnitType.Px : value.EndsWith("sp") ? ComplexUnitType.Sp : ComplexUnitType.Dip;
			return (int)TypedValue.ApplyDimension(unit, float.Parse(value.TrimEnd('d', 'i', 'p', 's', 'x'), System.Globalization.CultureInfo.InvariantCulture), Resources.DisplayMetrics);
		}

		/// <summary>What the screen print shows for this view besides its id name; null for nothing.</summary>
		internal virtual string Describe() => null;

		public class LongClickEventArgs : EventArgs
		{
			public LongClickEventArgs(bool handled) { Handled = handled; }
			public bool Handled { get; set; }
		}

		public static class MeasureSpec
		{
			const int ModeMask = unchecked((int)0xC0000000);
			public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);
			public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;
			public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | (int)mode;
		}
	}

	/// <summary>A view holding child views.</summary>
	public class ViewGroup : View, IViewParent
	{
		readonly List<View> _children = new List<View>();

		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

		IViewParent IViewParent.Parent => Parent;
		public Android.Animation.LayoutTransition LayoutTransition { get; set; }
		public int ChildCount => _children.Count;
		public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

		public virtual void AddView(View child) => AddView(child, -1);

		public virtual void AddView(View child, int index)
		{
			// Android throws Java.Lang.IllegalStateException for a child that already has a
			// parent; this stub throws InvalidOperationException.
			if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			child.Parent = this;
			_children.Insert(index < 0 ? _children.Count : index, child);
		}

		public virtual void RemoveView(View view)
		{
			if (_children.Remove(view)) view.Parent = null;
		}

		public void RemoveViewAt(int index) => RemoveView(_children[index]);

		public virtual void RemoveAllViews()
		{
			foreach (var c in _children) c.Parent = null;
			_children.Clear();
		}

		internal override View FindViewTraversal(int id)
		{
			if (Id == id) return this;
			foreach (var c in _children)
			{
				var v = c.FindViewTraversal(id);
				if (v != null) return v;
			}
			return null;
		}
	}

	/// <summary>The attributes of one layout XML element.</summary>
	internal sealed class XmlAttributeSet : IAttributeSet
	{
		readonly XElement _element;
		public XmlAttributeSet(XElement element) { _element = element; }
		public int AttributeCount => _element.Attributes().Count();
		public string GetAttributeValue(string namespaceUri, string name) => (string)_element.Attribute(XName.Get(name, namespaceUri ?? ""));
		/// <summary>An android: attribute, @string/ references resolved.</summary>
		internal string Get(string name) => AppRes.Text((string)_element.Attribute(AppRes.A + name));
	}

	/// <summary>Builds views from the app's layout XML: element name = view class, attributes through (Context, IAttributeSet).</summary>
	public class LayoutInflater : Java.Lang.Object
	{
		static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
		static readonly string[] Prefixes = { "Android.Widget.", "Android.Views.", "Android.Webkit." };

		LayoutInflater(Context context) { Context = context; }
		public Context Context { get; }

		public static LayoutInflater From(Context context) => new LayoutInflater(context);
		public static LayoutInflater FromContext(Context context) => From(context);

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		/// <summary>Inflates the layout; attached to root it returns root, else the layout's top view.</summary>
		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var view = Create(AppRes.Xml(resource));
			// When root is given but attachToRoot is false, the stub ignores root; Android still
			// uses it to build the top view's layout parameters.
			if (root == null || !attachToRoot) return view;
			root.AddView(view);
			return root;
		}

		View Create(XElement e)
		{
			if (e.Name.LocalName == "include")
			{
				var included = Create(AppRes.Xml(AppRes.Id("layout", ((string)e.Attribute("layout")).Split('/')[1])));
				var id = (string)e.Attribute(AppRes.A + "id");
				if (id != null) included.Id = AppRes.IdOf(id);
				return included;
			}
			View view;
			try { view = (View)Activator.CreateInstance(TypeOf(e.Name.LocalName), Context, new XmlAttributeSet(e)); }
			catch (TargetInvocationException x) { ExceptionDispatchInfo.Capture(x.InnerException).Throw(); throw; }
			if (view is ViewGroup g)
				foreach (var child in e.Elements()) g.AddView(Create(child));
			return view;
		}

		static Type TypeOf(string name)
		{
			lock (_types)
			{
				if (_types.TryGetValue(name, out var t)) return t;
				var own = typeof(View).Assembly;
				t = name.Contains('.')
					? own.GetTypes().Concat(AppRes.Assembly.GetTypes()).FirstOrDefault(x => string.Equals(x.FullName, name, StringComparison.OrdinalIgnoreCase))
					: Prefixes.Select(p => own.GetType(p + name)).FirstOrDefault(x => x != null);
				return _types[name] = t ?? throw new InvalidOperationException("Binary XML: Error inflating class " + name);
			}
		}
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		string Title { get; }
	}

	public interface IMenu
	{
		IMenuItem FindItem(int id);
	}

	internal sealed class MenuItem : IMenuItem
	{
		public MenuItem(int id, string title) { ItemId = id; Title = title; }
		public int ItemId { get; }
		public string Title { get; }
	}

	internal sealed class Menu : IMenu
	{
		internal readonly List<IMenuItem> Items = new List<IMenuItem>();
		public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
	}

	/// <summary>Fills a menu from the app's menu XML.</summary>
	public class MenuInflater : Java.Lang.Object
	{
		internal MenuInflater() { }

		public void Inflate(int menuRes, IMenu menu)
		{
			// Reads only top-level item elements, and only their id and title; Android's
			// MenuInflater also reads group and submenu elements and the other item attributes.
			foreach (var item in AppRes.Xml(menuRes).Elements("item"))
			{
				((Menu)menu).Items.Add(new MenuItem(AppRes.IdOf((string)item.Attribute(AppRes.A + "id")), AppRes.Text((string)item.Attribute(AppRes.A + "title"))));
			}
		}
	}

	[Flags]
	public enum WindowManagerFlags { DrawsSystemBarBackgrounds = unchecked((int)0x80000000) }

	/// <summary>The activity's window: its background and flags.</summary>
	public class Window : Java.Lang.Object
	{
		public Drawable Background { get; private set; }
		public WindowManagerFlags Flags { get; private set; }
		public void SetBackgroundDrawable(Drawable drawable) => Background = drawable;
		public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
	}

	/// <summary>A touch at a point of the view.</summary>
	public sealed class MotionEvent : Java.Lang.Object
	{
		readonly float _y;
		/// <summary>
		/// The event carries only a y position, with no action or x, unlike Android's MotionEvent.
		/// </summary>
		public MotionEvent(float y) { _y = y; }
		public float GetY() => _y;
	}
}

namespace Android.Views.InputMethods
{
	[Flags]
	public enum HideSoftInputFlags { None = 0 }

	/// <summary>The soft keyboard; it is hidden for a window token of an attached view.</summary>
	public class InputMethodManager : Java.Lang.Object
	{
		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
	}
}
