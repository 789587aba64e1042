/*
 * Contract for the commission list screen: the presenter creates commissions, refreshes, and
 * handles item clicks and scan requests, and the view reports results through events and a
 * duplicate-name error.
 */
#region

using Android.OS;
using ZalneNex.Droid.Source.UI.Base.Presenters;
using ZalneNex.Droid.Source.UI.Locations.List;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Utils;
using System.Collections.Generic;

#endregion

namespace ZalneNex.Droid.Source.UI.Commission.List
{
    public interface IPresenterContract<in TView> : IBasePresenter<TView>
    {
        /// <summary>
        /// articleToPlace defaults to null, so callers can create or select a commission with or
        /// without an article passed along.
        /// </summary>
        void CreateNewCommission(string name, ScannedArticle articleToPlace = null);
        void Refresh();
        void OnCommissionItemClicked(int position, ScannedArticle articleToPlace = null);
        void OnScanClicked();
    }

    public interface IViewContract
    {
        void FireCommissionSelectedEvent(string commissionId);
        void FireMoveCompletedEvent();
        void FireStartScanEvent(string commissionId);
        void SetCommissions(List<ScannedList> scannedLists);
        void FireCommissionCreatedEvent(string commissionId);
        void ShowNameAlreadyExistsError();
    }
}
