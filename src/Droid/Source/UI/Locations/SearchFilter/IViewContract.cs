/*
 * View contract for location search that receives a list of address results.
 */
using System.Collections.Generic;
using ZalneNex.Shared.Services;

namespace ZalneNex.Droid.Source.UI.Locations.SearchFilter
{
    public interface IViewContract
    {
        void SetAddressList(List<AddressResult> results);
    }
}
