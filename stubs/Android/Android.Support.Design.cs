// Stand-in for the Xamarin.Android.Support.Design binding (Android.Support.Design.Widget): TextInputLayout, a
// wrapper around a text field that shows an error below it.
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Support.Design.Widget
{
	public class TextInputLayout : LinearLayout
	{
		bool _errorEnabled;
		string _error;

		public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		/// <summary>Turning the error off also removes its text.</summary>
		public bool ErrorEnabled
		{
			get => _errorEnabled;
			set { _errorEnabled = value; if (!value) _error = null; }
		}

		/// <summary>Setting an error turns the error on.</summary>
		public string Error
		{
			get => _error;
			set { if (value != null) ErrorEnabled = true; _error = value; }
		}

		internal override string Describe() => _error == null ? null : "!" + _error;
	}
}
