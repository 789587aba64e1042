/*
 * Contract for editing the list of commissions: the presenter saves a new list, restores data or
 * refreshes, and the view shows commissions and signals that editing is complete.
 */
#region

using System.Collections.Generic;
using ZalneNex.Droid.Source.UI.Base.Presenters;
using ZalneNex.Droid.Source.UI.Commission.Select;
using ZalneNex.Shared.Models;

#endregion

namespace ZalneNex.Droid.Source.UI.Commission.EditList
{
    public interface IPresenterContract<in TView> : IBasePresenter<TView>
    {
        void SaveData(List<ScannedList> newItems);
        void RestoreData();
        void Refresh();
    }

    public interface IViewContract
    {
        void SetCommissions(List<ScannedList> items);
        void FireEditCompletedEvent();
    }
}
