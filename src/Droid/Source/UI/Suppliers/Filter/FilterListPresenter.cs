/*
 * Builds the list of filter choices for the filter screen and reports which of them are checked.
 * On a new attach it loads the choices for the view's FilterMode: supplier categories, locations,
 * or bath-center locations. It sorts them, wraps each in a FilterItem and hands the list to the
 * view. Later, OnFiltersSelectionUpdate reads the IsChecked flags from that same list and raises
 * the title and ID selections through the view.
 */
using System;
using System.Linq;
using ZalneNex.Droid.Source.UI.Base.Presenters;
using ZalneNex.Shared.Services;
using ZalneNex.Shared.ViewModels;
using Android.OS;
using ZalneNex.Droid.Source.UI.Suppliers.List;

using System.Collections.Generic;

namespace ZalneNex.Droid.Source.UI.Suppliers.Filter
{
    
    public class FilterListPresenter : IPresenterContract<IViewContract>
    {
        private IViewContract _view;
        /// <summary>
        /// Built once per new attach and kept across detach and reattach; it is the only state that
        /// OnFiltersSelectionUpdate reads.
        /// </summary>
        private List<FilterItem> _filters;

        public void OnDestroyed()
        {

        }

        public void OnRestoreState(Bundle savedState)
        {

        }

        public void OnSaveState(Bundle outState)
        {

        }

        public async void OnViewAttached(IViewContract view, bool newInstance)
        {
            _view = view;

            // A reattach with newInstance false skips loading, so the view gets back the list
            // built earlier, with whatever check states it holds now.
            if (newInstance)
            {
                try
                {
                    if (view.FilterMode == FilterMode.Suppliers)
                    {
                    
                        var sups = await ServiceLocator.GetService<DataService>().GetSuppliers();
                        var catVm = new SupplierFilterViewModel();
                    
                        await catVm.Load(sups);
                    
                        // Ordered by name so the choices appear alphabetically; the entry inserted
                        // next goes in after sorting, so it stays first.
                        _filters = catVm.Filters?.OrderBy(x => x.Name).Select(x => new FilterItem
                            {
                                Title = x.Name,
                                IsChecked = x.IsSelected,
                            }).ToList();
                        // Index 0 holds a catch-all entry with ID -1; the adapter's OnChecked
                        // treats the item at index 0 as the entry that clears all others.
                        _filters.Insert(0, new FilterItem{
                            Title = "Alle Kategorien",
                            ID = -1,
			    IsChecked = false
                        }); 
                        
                    } else if (view.FilterMode == FilterMode.Locations)
                    {
                        var locVm = new LocationFilterViewModel();
                        locVm.Load();
                            
                        _filters = locVm.Filters?.OrderBy(x => x.Name).Select(x => new FilterItem
                            {
                                Title = x.Name,
                                ID = x.Id,
                                IsChecked = x.IsSelected,
                            }).ToList();
                        _filters.Insert(0, new FilterItem{
                            Title = "Alle Standorte",
                            ID = -1,
                            IsChecked = false
                        }); 
                    } else if (view.FilterMode == FilterMode.BadCenter)
                    {
                        var locations = await ServiceLocator.GetService<DataService>().GetBathCenterLocations();
                        // Sorted by the location's Title, not by the displayed text: zip "12345"
                        // and city "X" show as "12345 X". No catch-all entry is added in this
                        // mode.
                        _filters = locations.OrderBy(x => x.Title).Select(x => new FilterItem
                        {
                            Title = x.Zip + " " + x.City,
                            ID = x.UID
                        }).ToList();

                    }
                } catch(Exception)
                {
                }
            }
            // If loading throws, the exception is swallowed and whatever _filters held before is
            // sent, which on a first attach is null.
            _view?.SetFilters(_filters);
        }

        public void OnViewDetached()
        {
            _view = null;
        }

        /// <summary>
        /// Both events read the same checked items in list order, so titles[i] and ids[i] describe
        /// the same choice.
        /// </summary>
        public void OnFiltersSelectionUpdate()
        {
            var filterSelection = _filters.Where(x => x.IsChecked).Select(x => x.Title).ToList();
            _view?.FireFiltersAppliedEvent(filterSelection);
            
            var filterIdSelection = _filters.Where(x => x.IsChecked).Select(x => x.ID).ToList();
            _view?.FireFilterIdsAppliedEvent(filterIdSelection);
        }
    }
}
