/*
 * Builds and shows alert dialogs with a title, a message and one positive button; ShowNoInternet
 * reuses ShowSimpleDialog with fixed German no-connection texts and the default button label.
 */
using System;
using Android.App;
using Android.Content;

namespace ZalneNex.Shared.Utils
{
    /// <summary>
    /// Shows the app's plain one-button alert dialogs.
    /// </summary>
    public static class DialogHelper
    {
        public static void ShowSimpleDialog(string title, string message, Context ctx, EventHandler<DialogClickEventArgs> onPositive = null, string positiveText = "OK")
        {
            // With a null onPositive the button is still shown, and pressing it only closes the
            // dialog.
            new AlertDialog.Builder(ctx).SetTitle(title).SetMessage(message).SetPositiveButton(positiveText, onPositive).Show();
        }

        public static void ShowNoInternet(Context ctx)
        {
            ShowSimpleDialog("Keine Internetverbindung", "Bitte überprüfen Sie Ihre Internetverbindung und versuchen Sie es erneut.", ctx);
        }
    }
}
