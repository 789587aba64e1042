/*
 * Internal contract for a supplier detail list adapter, initialized with a Supplier and raising
 * events that carry the clicked SupplierHotline.
 */
#region

using System;
using ZalneNex.Shared.Models;

#endregion

namespace ZalneNex.Droid.Source.UI.Suppliers.Details.View
{
    internal interface ISupplierDetailListAdapter
    {
        void Initialize(Supplier sup);

        event EventHandler<SupplierHotline> OnEmailSendClickEvent;

        event EventHandler<SupplierHotline> OnPhoneCallClickEvent;
    }
}
