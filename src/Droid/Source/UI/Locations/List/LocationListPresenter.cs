using System.Linq;
using Android.OS;
using ZalneNex.Shared.ViewModels;

namespace ZalneNex.Droid.Source.UI.Locations.List
{
    /// <summary>
    /// Loads the branches on each attach and passes the view model and both sections to the view;
    /// without a view model from the fragment it makes its own.
    /// </summary>
    public class LocationListPresenter : IPresenterContract<IViewContract>
    {
        private readonly LocationsViewModel _viewModel;

        public LocationListPresenter(LocationsViewModel vm)
        {
            _viewModel = vm ?? new LocationsViewModel();
        }

        public void OnDestroyed()
        {

        }

        public void OnRestoreState(Bundle savedState)
        {

        }

        public void OnSaveState(Bundle outState)
        {

        }

        /// <summary>
        /// The view model is set before the load, so position fixes arriving meanwhile find it.
        /// </summary>
        public async void OnViewAttached(IViewContract view, bool newInstance)
        {
            view.SetViewModel(_viewModel);
            await _viewModel.Load();
            _viewModel.ApplyFilter();
            view.SetLocations(_viewModel.FilteredLocations.ToList(), _viewModel.NearLocations.ToList());
        }

        public void OnViewDetached()
        {

        }
    }
}
