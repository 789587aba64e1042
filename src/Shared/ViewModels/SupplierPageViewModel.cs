/*
 * Combines the supplier overview and detail views. Load fills the overview and selects the first
 * supplier of the first group. Each selection change unmarks the previous wrapper, marks the new
 * one and loads the detail view for it.
 */
using System;
using System.Linq;
using ZalneNex.Shared.Models;

namespace ZalneNex.Shared.ViewModels
{
    public class SupplierPageViewModel : RfBaseViewModel
    {
        public SupplierOverviewViewModel OverviewVM
        {
            get;
        } = new SupplierOverviewViewModel();

        public SupplierDetailViewModel DetailVM
        {
            get;
        } = new SupplierDetailViewModel();

        SupplierSubViewModel currentSelection;

        public async void Load()
        {
            try
            {
                await OverviewVM.Load();

                // With no groups the selection becomes null and the detail view is not loaded. Any
                // exception from loading ends in the empty catch.
                CurrentSelection = OverviewVM.Suppliers.FirstOrDefault()?.FirstOrDefault();
            }
            catch (Exception)
            {
                

            }
        }

        public SupplierSubViewModel CurrentSelection
        {
            get
            {
                return currentSelection;
            }
            set
            {
                // Unmarking comes before marking, so reassigning the current item leaves it
                // selected.
                if (currentSelection != null)
                {
                    currentSelection.IsSelected = false;
                }

                if (value != null)
                {
                    value.IsSelected = true;
                }

                SetProperty(ref currentSelection, value);

                if (currentSelection != null)
                {
                    DetailVM.Load(currentSelection.Supplier);
                }
            }
        }
    }
}
