/*
 * Loads the full supplier list from DataService on every attach and passes it to the view through
 * SetSuppliers. Unlike the filter presenter, it ignores newInstance and keeps no state of its own,
 * so the lifecycle hooks are empty.
 */
using System;
using Android.OS;
using ZalneNex.Droid.Source.UI.Base.Presenters;
using ZalneNex.Shared.Services;

namespace ZalneNex.Droid.Source.UI.Suppliers.List
{
    public class SupplierListPresenter : IPresenterContract<IViewContract>
    {
        private IViewContract _view;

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
            // Runs on each attach, including reattaches after rotation.
            var sups = await ServiceLocator.GetService<DataService>().GetSuppliers();
            _view.SetSuppliers(sups);
        }



        public void OnViewDetached()
        {

        }
    }
}
