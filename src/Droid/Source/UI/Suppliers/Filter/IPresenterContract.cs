/*
 * Contract for the filter screen whose FilterMode property sets the mode; applied filters go out
 * either as category names or as integer category IDs.
 */
#region

using System.Collections.Generic;
using ZalneNex.Droid.Source.UI.Base.Presenters;

#endregion

namespace ZalneNex.Droid.Source.UI.Suppliers.Filter
{
    public interface IPresenterContract<in TView> : IBasePresenter<TView>
    {
        void OnFiltersSelectionUpdate();
    }

    public interface IViewContract
    {
        FilterMode FilterMode { get; set; }

        void SetFilters(List<FilterItem> filters);
        void FireFiltersAppliedEvent(List<string> categories);
        void FireFilterIdsAppliedEvent(List<int> categories);
    }
}
