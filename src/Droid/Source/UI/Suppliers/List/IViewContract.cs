/*
 * View contract for the suppliers list, which receives the suppliers to show.
 */
#region

using System.Collections.Generic;
using ZalneNex.Droid.Source.UI.Base.Presenters;
using ZalneNex.Shared.Models;

#endregion

namespace ZalneNex.Droid.Source.UI.Suppliers.List
{
    public interface IViewContract
    {
        void SetSuppliers(List<Supplier> sups);
    }
}
