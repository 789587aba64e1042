/*
 * Keeps the location passed in by the detail fragment. Every lifecycle, state and filter method
 * required by the presenter contracts has an empty body, so attaching, detaching, saving or
 * restoring state changes nothing here.
 */
using Android.OS;

using ZalneNex.Droid.Source.UI.Base.Presenters;
using ZalneNex.Shared.Models;

namespace ZalneNex.Droid.Source.UI.Locations.Details
{
    public class LocationDetailPresenter : IPresenterContract<IViewContract>, IBasePresenter<IViewContract>
    {
        IViewContract _view;

        RFLocation location;

        public LocationDetailPresenter(RFLocation location)
        {
            this.location = location;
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

        public void OnViewAttached(IViewContract view, bool newInstance)
        {
        }

        public void ShowFilters()
        {
        }

        public void OnViewDetached()
        {
        }
    }
}
