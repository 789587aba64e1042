using Android.Content;
using Android.Util;
using Android.Widget;

namespace ZalneNex.Droid.Source.UI.Base.Views
{
    /// <summary>
    /// TextView of the settings menu, inflated from the layout by its full name.
    /// </summary>
    public class CustomFontTextView : TextView
    {
        public CustomFontTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
