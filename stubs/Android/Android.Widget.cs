// Stand-in for Mono.Android's Android.Widget: text views and fields with their change events, buttons and
// checkable views, images (recorded), progress bars, the layout containers, DatePicker and Toast (on the device).
using System;
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { Vertical = (attrs as XmlAttributeSet)?.Get("orientation") == "vertical"; }
		/// <summary>android:orientation; horizontal (side by side) unless vertical.</summary>
		internal bool Vertical { get; }
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	/// <summary>Shows text; every change of it raises TextChanged.</summary>
	public class TextView : View
	{
		ICharSequence _text = new Java.Lang.String("");

		public TextView(Context context) : base(context) { }

		public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var a = attrs as XmlAttributeSet;
			_text = new Java.Lang.String(a?.Get("text"));
			Hint = a?.Get("hint");
		}

		public event EventHandler<TextChangedEventArgs> TextChanged;

		public string Text { get => _text.ToString(); set => TextFormatted = new Java.Lang.String(value); }

		public ICharSequence TextFormatted
		{
			get => _text;
			set
			{
				var before = _text.Length();
				_text = value ?? new Java.Lang.String("");
				TextChanged?.Invoke(this, new TextChangedEventArgs(_text, 0, before, _text.Length()));
			}
		}

		public string Hint { get; set; }
		public string Error { get; set; }

		internal override string Describe()
		{
			var t = Text.Length > 0 ? Text : null;
			return Error != null ? (t + " !" + Error).Trim() : t;
		}
	}

	/// <summary>A text field: the host types into it, which sets Text.</summary>
	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }

		internal override string Describe() => "[" + (Text.Length > 0 ? Text : Hint == null ? "" : "(" + Hint + ")") + "]" + (Enabled ? "" : " (read-only)") + (Error != null ? " !" + Error : "");
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { Clickable = true; }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
	}

	/// <summary>A checkable button: a click toggles Checked, every change raises CheckedChange.</summary>
	public class CompoundButton : Button
	{
		bool _checked;

		public CompoundButton(Context context) : base(context) { }
		public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { _checked = (attrs as XmlAttributeSet)?.Get("checked") == "true"; }

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public bool Checked
		{
			get => _checked;
			set
			{
				if (_checked == value) return;
				_checked = value;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
			}
		}

		public void Toggle() => Checked = !Checked;

		internal override bool PerformClick()
		{
			Toggle();
			base.PerformClick();
			return true;
		}

		internal override string Describe() => ((Checked ? "[x] " : "[ ] ") + base.Describe()).Trim();

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
			public bool IsChecked { get; }
		}
	}

	public class Switch : CompoundButton
	{
		public Switch(Context context) : base(context) { }
		public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	/// <summary>A text view with a check mark; the app toggles it itself.</summary>
	public class CheckedTextView : TextView
	{
		public CheckedTextView(Context context) : base(context) { }
		public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs) { Checked = (attrs as XmlAttributeSet)?.Get("checked") == "true"; }

		public bool Checked { get; set; }
		internal override string Describe() => ((Checked ? "[x] " : "[ ] ") + base.Describe()).Trim();
	}

	/// <summary>Shows an image; what it shows is recorded for the screen print.</summary>
	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { Image = (attrs as XmlAttributeSet)?.Get("src")?.Split('/')[^1]; }

		/// <summary>What is shown: the layout's android:src drawable, or what an image loader put there (its source).</summary>
		internal string Image { get; set; }

		internal override string Describe() => Image == null ? null : "<" + Image + ">";
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context) { }
		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		internal override string Describe() => "(progress)";
	}

	/// <summary>Year, month (0..11) and day; never before MinDate (ms since 1970).</summary>
	public class DatePicker : FrameLayout
	{
		public DatePicker(Context context) : base(context) { }
		public long MinDate { get; set; }
		public int Year { get; private set; }
		public int Month { get; private set; }
		public int DayOfMonth { get; private set; }

		public void UpdateDate(int year, int month, int dayOfMonth)
		{
			var date = new DateTime(year, month + 1, dayOfMonth);
			var min = DateTime.UnixEpoch.AddMilliseconds(MinDate).Date;
			if (date < min) date = min;
			Year = date.Year; Month = date.Month - 1; DayOfMonth = date.Day;
		}
	}

	public enum ToastLength { Short = 0 }

	/// <summary>A short message; shown ones go to Device.Toasts.</summary>
	public class Toast : Java.Lang.Object
	{
		readonly string _text;
		Toast(string text) { _text = text; }
		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
		public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.GetString(resId));
		public void Show() => Device.Toasts.Add(_text);
	}
}
