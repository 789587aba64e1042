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

		/// <summary>The toolbar becomes the action bar; it shows the up arrow once that is enabled.</summary>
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

	/// <summary>A list whose children are the views of all its adapter's items, bound in order; laid out anew after a change.</summary>
	public class RecyclerView : ViewGroup
	{
		public const int NoPosition = -1;
		readonly List<ViewHolder> _holders = new List<ViewHolder>();
		readonly RecycledViewPool _pool = new RecycledViewPool();
		readonly HashSet<int> _changed = new HashSet<int>();
		Adapter _adapter;
		LayoutManager _layout;
		bool _layoutRequested, _full;

		public RecyclerView(Context context) : base(context) { }
		public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public void SetAdapter(Adapter adapter)
		{
			if (_adapter != null) _adapter.Owner = null;
			_adapter = adapter;
			if (adapter != null) adapter.Owner = this;
			DataSetChanged();
		}

		public void SetLayoutManager(LayoutManager layout)
		{
			_layout = layout;
			DataSetChanged();
		}

		public LayoutManager GetLayoutManager() => _layout;
		public RecycledViewPool GetRecycledViewPool() => _pool;

		/// <summary>Changes are laid out on the next pass of the UI thread, as a requested layout is.</summary>
		internal void DataSetChanged()
		{
			_full = true;
			RequestLayout();
		}

		internal void ItemChanged(int position)
		{
			_changed.Add(position);
			RequestLayout();
		}

		void RequestLayout()
		{
			if (_layoutRequested) return;
			_layoutRequested = true;
			Device.Enqueue(Layout);
		}

		/// <summary>Rebinds the changed items, or all of them: the holders go to the pool and are reused by type. Without a layout manager nothing is laid out.</summary>
		void Layout()
		{
			_layoutRequested = false;
			if (!_full)
			{
				foreach (var p in _changed.Where(p => p < _holders.Count))
					if (_adapter.GetItemViewType(p) == _holders[p].ItemViewType) _adapter.OnBindViewHolder(_holders[p], p);
					else _full = true;
				_changed.Clear();
				if (!_full) return;
			}
			_full = false;
			_changed.Clear();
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

		internal override string Describe()
		{
			var d = new[] { _layout is GridLayoutManager g ? g.Span + " columns" : null, _layout?.First > 0 ? "scrolled to " + _layout.First : null }.Where(s => s != null);
			return d.Any() ? string.Join(", ", d) : null;
		}

		public abstract class Adapter : Java.Lang.Object
		{
			internal RecyclerView Owner;

			public abstract int ItemCount { get; }
			public virtual int GetItemViewType(int position) => 0;
			public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
			public abstract void OnBindViewHolder(ViewHolder holder, int position);

			public void NotifyDataSetChanged() => Owner?.DataSetChanged();
			public void NotifyItemChanged(int position) => Owner?.ItemChanged(position);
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
			readonly Dictionary<int, Queue<ViewHolder>> _scrap = new Dictionary<int, Queue<ViewHolder>>();

			public void Clear() => _scrap.Clear();

			internal void Put(ViewHolder holder)
			{
				if (!_scrap.TryGetValue(holder.ItemViewType, out var s)) _scrap[holder.ItemViewType] = s = new Queue<ViewHolder>();
				s.Enqueue(holder);
			}

			internal ViewHolder Take(int viewType) => _scrap.TryGetValue(viewType, out var s) && s.Count > 0 ? s.Dequeue() : null;
		}
	}

	public class LinearLayoutManager : RecyclerView.LayoutManager
	{
		public const int Vertical = 1;

		/// <summary>The screen print lists the items in order, whatever the orientation.</summary>
		public LinearLayoutManager(Context context) { }
		public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { }

		/// <summary>Scrolls so the item at position is the first one shown.</summary>
		public void ScrollToPositionWithOffset(int position, int offset) => First = position;
	}

	public class GridLayoutManager : LinearLayoutManager
	{
		public GridLayoutManager(Context context, int spanCount) : base(context) { Span = spanCount; }
		internal readonly int Span;
	}
}
