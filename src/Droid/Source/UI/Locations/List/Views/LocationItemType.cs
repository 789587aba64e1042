/*
 * Row kinds for the locations list: Header, Item and NoItemsSearch, valued 0 to 2.
 */
#region


#endregion

namespace ZalneNex.Droid.Source.UI.Locations.List.Views
{
    public enum LocationItemType
    {
        Header,
        Item,
        NoItemsSearch
    }
}
