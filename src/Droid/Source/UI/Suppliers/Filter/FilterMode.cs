/*
 * Selects which data a filter screen works on; the filter view contract exposes it as a settable
 * property.
 */
#region

using ZalneNex.Droid.Source.UI.Base.Presenters;
using ZalneNex.Shared.Services;
using ZalneNex.Shared.Utils;

#endregion

namespace ZalneNex.Droid.Source.UI.Suppliers.Filter
{
    public enum FilterMode
    {
        Suppliers,
        Locations,
        BadCenter
    }
}
