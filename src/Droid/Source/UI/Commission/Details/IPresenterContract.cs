/*
 * Contract for the commission details screen: the view supplies the commission ID, shows a title
 * and scanned articles, and accepts actions through Post, while the presenter reacts when the ID
 * changes.
 */
using System.Collections.Generic;
using ZalneNex.Droid.Source.UI.Base.Presenters;
using ZalneNex.Droid.Source.UI.Locations.Details.Views;
using ZalneNex.Shared.Models;

namespace ZalneNex.Droid.Source.UI.Commission.Details
{
    public interface IPresenterContract<in TView> : IBasePresenter<TView>
    {
        void CommissionIdChanged();
    }

    public interface IViewContract
    {
        void SetTitle(string title);
        void SetCommissionEntries(List<ScannedArticle> items);
        string GetCommissionID();

        void Post(System.Action action);
    }
}
