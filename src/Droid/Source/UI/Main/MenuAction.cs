/*
 * Main menu targets as an enum; the members take implicit values 0 through 7.
 */
#region


#endregion

namespace ZalneNex.Droid.Source.UI.Main
{
    public enum MenuAction
    {
        Shop,
        Finder,
        PriceList,
        OnlineDeals,
        Heating,
        ProFinder,
        Forum,
        RealityMobile
    }
}
