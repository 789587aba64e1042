/*
 * Builds supplier filter entries from the loaded videos and turns their check states into the
 * brand titles to apply. On a new instance it loads the videos and lets VideoFilterViewModel
 * derive the suppliers. It then sorts them by name and puts a checked all-suppliers entry in
 * front. On reattach it reuses the entries it already built. OnFiltersSelectionUpdate reads
 * IsChecked from those entries and reports the resulting titles to the view.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ZalneNex.Shared.Models;
using ZalneNex.Droid.Source.UI.Base.Presenters;
using ZalneNex.Shared.Services;
using ZalneNex.Shared.ViewModels;

namespace ZalneNex.Droid.Source.UI.Filter.List
{
    public class FilterItem
    {
        public String Title { get; set; }
        public Boolean IsChecked { get; set; }
    }

    public class FilterListPresenter : IPresenterContract<IViewContract>
    {
        IViewContract _view;
        List<FilterItem> _filters;
        public void OnDestroyed()
        {
        }

        public void OnRestoreState(Android.OS.Bundle savedState)
        {
        }

        public void OnSaveState(Android.OS.Bundle outState)
        {
        }

        /// <summary>
        /// This is async void, so the view may be detached by the time the await returns; _view is
        /// then null and the filters are not handed over. A failure while loading leaves _filters
        /// as it was.
        /// </summary>
        public async void OnViewAttached(IViewContract view, bool newInstance)
        {
            _view = view;

            if (newInstance)
            {
                try
                {
                    var videos = await ServiceLocator.GetService<DataService>().GetVideos(false);
                    if (videos != null)
                    {
                        VideoFilterViewModel viewModel = new VideoFilterViewModel();
                        viewModel.Load(videos);

                        _filters = viewModel.SelectedSuppliers?.OrderBy(x => x.Name).Select(x => new FilterItem()
                        {
                            Title = x.Name,
                            IsChecked = x.IsSelected
                        }).ToList();

                        // It is inserted at index 0 after sorting, so the all-suppliers entry
                        // stays first whatever the supplier names are.
                        _filters.Insert(0, new FilterItem() { Title = "Alle Lieferanten", IsChecked = true });
                    }
                }
                catch (Exception ex)
                {
                }


            }

            _view?.SetFilters(_filters);
        }

        public void OnViewDetached()
        {
            _view = null;
        }

        public void OnFiltersSelectionUpdate()
        {
            // Example: the entries [Alle Lieferanten checked, A unchecked, B checked] give
            // selectAll true and brands [Alle Lieferanten, A, B]. With the first entry unchecked,
            // they give [B].
            bool selectAll = _filters.FirstOrDefault(x => x.Title.Equals("Alle Lieferanten") && x.IsChecked) != null;

            List<string> brands = new List<string>(_filters
                .Where(x => x.IsChecked | selectAll)
                .Select(x => x.Title));

            _view?.FireFiltersAppliedEvent(brands);
        }
    }
}
