/*
 * View contract for editing one commission's scanned list, with save and revert actions.
 */
using ZalneNex.Shared.Models;

namespace ZalneNex.Droid.Source.UI.Commission.EditDetails
{
    public interface IViewContract
    {
        void SetCommissionEntries(ScannedList list);
        string GetCommissionID();
        void SaveData();
        void RevertChanges();
    }
}
