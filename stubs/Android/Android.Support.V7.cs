// Stand-in for the Xamarin.Android.Support.v7 AppCompat and RecyclerView bindings: Android.Support.V7.App
// (AppCompatActivity with its support action bar) and Android.Support.V7.Widget (Toolbar, RecyclerView with its
// adapter, view holders, recycled view pool and layout managers). The RecyclerView binds every item of its adapter.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.App
{
	public class AppCompatActivity : FragmentActivity
	{
		public ActionBar SupportActionBar { get; private set; }

		/// <summary>The toolbar becomes the action bar: it shows the activity's title and the up arrow.</summary>
		public void SetSupportActionBar(Toolbar toolbar)
		{
			SupportActionBar = new ActionBar();
			toolbar.ActionBar = SupportActionBar;
		}
	}

	public class ActionBar : Java.Lang.Object
	{
		internal bool HomeAsUp;
		internal int UpIndicator;

		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUp = showHomeAsUp;
		public void SetHomeAsUpIndicator(int resId) => UpIndicator = resId;
	}
}

namespace Android.Support.V7.Widget
{
	public class Toolbar : ViewGroup
	{
		internal Android.Support.V7.App.ActionBar ActionBar;

		public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }

		/// <summary>The screen print shows the up arrow (its drawable's name) when the action bar has it.</summary>
		internal override string Describe() => ActionBar?.HomeAsUp == true ? "[" + (ActionBar.UpIndicator == 0 ? "up" : AppRes.Name(ActionBar.UpIndicator)) + "]" : null;
	}

	/// <summary>A list whose children are the views of all its adapter's items, bound in order; rebuilt on every change.</summary>
	public class RecyclerView : ViewGroup
	{
		public const int NoPosition = -1;
		readonly List<ViewHolder> _holders = new List<ViewHolder>();
		readonly RecycledViewPool _pool = new RecycledViewPool();
		Adapter _adapter;
		LayoutManager _layout;

		public RecyclerView(Context context) : base(context) { }
		public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public void SetAdapter(Adapter adapter)
		{
			if (_adapter != null) _adapter.Owner = null;
			_adapter = adapter;
			if (adapter != null) adapter.Owner = this;
			Rebuild();
		}

		public void SetLayoutManager(LayoutManager layout)
		{
			_layout = layout;
			Rebuild();
		}

		public LayoutManager GetLayoutManager() => _layout;
		public RecycledViewPool GetRecycledViewPool() => _pool;

		/// <summary>Without a layout manager nothing is laid out. Holders of the old items go to the pool and are reused by type.</summary>
		internal void Rebuild()
		{
			foreach (var h in _holders) { h.Position = NoPosition; _pool.Put(h); }
			_holders.Clear();
			RemoveAllViews();
			if (_adapter == null || _layout == null) return;
			for (int i = 0; i < _adapter.ItemCount; i++)
			{
				var type = _adapter.GetItemViewType(i);
				var h = _pool.Take(type) ?? _adapter.OnCreateViewHolder(this, type);
				h.ItemViewType = type;
				h.Position = i;
				_adapter.OnBindViewHolder(h, i);
				_holders.Add(h);
				AddView(h.ItemView);
			}
		}

		internal void Rebind(int position)
		{
			if (position < 0 || position >= _holders.Count) return;
			if (_adapter.GetItemViewType(position) != _holders[position].ItemViewType) Rebuild();
			else _adapter.OnBindViewHolder(_holders[position], position);
		}

		internal override string Describe() => _layout?.First > 0 ? "scrolled to " + _layout.First : null;

		public abstract class Adapter : Java.Lang.Object
		{
			internal RecyclerView Owner;

			public abstract int ItemCount { get; }
			public virtual int GetItemViewType(int position) => 0;
			public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
			public abstract void OnBindViewHolder(ViewHolder holder, int position);

			public void NotifyDataSetChanged() => Owner?.Rebuild();
			public void NotifyItemChanged(int position) => Owner?.Rebind(position);
		}

		public abstract class ViewHolder : Java.Lang.Object
		{
			internal int ItemViewType;
			internal int Position = NoPosition;

			protected ViewHolder(View itemView) { ItemView = itemView; }

			public View ItemView { get; }
			/// <summary>The item's position in the adapter, NoPosition while the holder is not bound to one.</summary>
			public int AdapterPosition => Position;
		}

		public abstract class LayoutManager : Java.Lang.Object
		{
			internal int First;
		}

		/// <summary>Bound holders no longer shown, by view type, ready for reuse.</summary>
		public class RecycledViewPool : Java.Lang.Object
		{
			readonly Dictionary<int, Stack<ViewHolder>> _scrap = new Dictionary<int, Stack<ViewHolder>>();

			public void Clear() => _scrap.Clear();

			internal void Put(ViewHolder holder)
			{
				if (!_scrap.TryGetValue(holder.ItemViewType, out var s)) _scrap[holder.ItemViewType] = s = new Stack<ViewHolder>();
				s.Push(holder);
			}

			internal ViewHolder Take(int viewType) => _scrap.TryGetValue(viewType, out var s) && s.Count > 0 ? s.Pop() : null;
		}
	}

	public class LinearLayoutManager : RecyclerView.LayoutManager
	{
		public const int Horizontal = 0, Vertical = 1;

		public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
		public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; }

		public int Orientation { get; }

		/// <summary>Scrolls so the item at position is the first one shown.</summary>
		public void ScrollToPositionWithOffset(int position, int offset) => First = position;
	}

	public class GridLayoutManager : LinearLayoutManager
	{
		public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }

		public int SpanCount { get; }
	}
}
