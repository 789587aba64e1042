/*
 * Hides the soft keyboard for the window holding the given field, with no hide flags.
 */
using Android.Content;
using Android.Views.InputMethods;
using Android.Widget;

namespace ZalneNex.Droid.Source.UI.Utils
{
    public class KeyboardUtils
    {
        public static void HideKeyboard(Context context, EditText field)
        {
            var inputManager = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(field.WindowToken, 0);
        }
    }
}
