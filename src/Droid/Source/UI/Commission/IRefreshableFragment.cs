/*
 * Internal contract for fragments in the commission area that can be told to refresh.
 */
#region

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

#endregion

namespace ZalneNex.Droid.Source.UI.Commission
{
    internal interface IRefreshableFragment
    {
        void Refresh();
    }
}
