/*
 * Contract for a brand filter list: the presenter hears of selection changes, and the view shows
 * filters and reports the applied brands.
 */
using ZalneNex.Droid.Source.UI.Base.Presenters;
using System.Collections.Generic;

namespace ZalneNex.Droid.Source.UI.Filter.List
{
    public interface IPresenterContract<in TView> : IBasePresenter<TView>
    {
        void OnFiltersSelectionUpdate();
    }

    public interface IViewContract
    {
        void SetFilters(List<FilterItem> filters);
        void FireFiltersAppliedEvent(List<string> brands);
    }
}
