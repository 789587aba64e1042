/*
 * Declares a class whose only member is an empty constructor.
 */
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Java.Lang;

namespace ZalneNex.Droid.Source.UI.Utils
{
    public class RichTextUtils
    {
        public RichTextUtils()
        {
        }
    }
}
