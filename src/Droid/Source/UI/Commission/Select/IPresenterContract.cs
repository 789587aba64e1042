/*
 * Contract for choosing a commission: the presenter creates one by name or takes a clicked
 * position, and the view lists items and reports the chosen ID.
 */
using ZalneNex.Droid.Source.UI.Base.Presenters;
using System.Collections.Generic;

namespace ZalneNex.Droid.Source.UI.Commission.Select
{
    public interface IPresenterContract<in TView> : IBasePresenter<TView>
    {
        void CreateNewCommission(string name);

        void OnCommissionItemClicked(int position);
    }

    public interface IViewContract
    {
        void FireCommissionSelectedEvent(string commissionId);

        void SetCommissions(List<CommissionListItemModel> items);
    }
}
