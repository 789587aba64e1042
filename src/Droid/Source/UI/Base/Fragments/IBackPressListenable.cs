/*
 * Contract for fragments that react to a back press and return a bool result.
 */
#region


#endregion

namespace ZalneNex.Droid.Source.UI.Base.Fragments
{
    public interface IBackPressListenable
    {
        bool OnBackPress();
    }
}
