/*
 * Loads all suppliers, builds the category filter from them, and shows the filtered suppliers
 * grouped by the upper-cased first letter of their title. Load fills AllSuppliers with wrappers.
 * FilterSuppliers applies the current filter to that unfiltered list and regroups the result on a
 * worker thread. After loading, ContactPerson is set from the current user's Clerk when a user is
 * returned.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;

namespace ZalneNex.Shared.ViewModels
{
    public class SupplierOverviewViewModel : RfBaseViewModel
    {
        List<GroupInfoList> suppliers;
        Clerk contactPerson;

        public SupplierFilterViewModel Filter
        {
            get;
            private set;
        } = new SupplierFilterViewModel();

        private DataService dsvc = ServiceLocator.GetService<DataService>();

        public async Task Load()
        {
            var res = await dsvc.GetSuppliers();

            // The filter categories must exist before FilterSuppliers runs, because filtering
            // compares the accepted count against Filter.Filters.Count.
            await Filter.Load(res);

            foreach (var s in res)
            {
                AllSuppliers.Add(new SupplierSubViewModel()
                {
                    Supplier = s
                });
            }

            await FilterSuppliers();

            var user = await ServiceLocator.GetService<AuthService>().GetCurrentUserInfo();

            if (user != null)
            {
                ContactPerson = user.Clerk;
            }
        }

        /// <summary>
        /// Holds an unfiltered wrapper for each loaded supplier; FilterSuppliers reads from this
        /// list rather than from Suppliers.
        /// </summary>
        private List<SupplierSubViewModel> AllSuppliers = new List<SupplierSubViewModel>();

        public async Task FilterSuppliers()
        {
            var filteredList = Filter.FilterSuppliers(AllSuppliers);

            Suppliers = await GroupData(filteredList);
        }

        private async Task<List<GroupInfoList>> GroupData(IEnumerable<SupplierSubViewModel> data)
        {
            var groupedData = await Task.Run(() =>
            {

                var groups = new List<GroupInfoList>();

                // Sorting before grouping keeps both the groups and their members alphabetical,
                // since GroupBy keeps first-seen order. For example, the titles Beta, alpha and
                // Bravo give the groups A: alpha and B: Beta, Bravo.
                foreach (var g in data.OrderBy(element => element.Supplier.Title).GroupBy(element => element.Supplier.Title[0].ToString().ToUpper()).Select(g => new { g.Key, g }))
                {
                    var group = new GroupInfoList();
                    group.Key = g.Key;

                    foreach (var k in g.g)
                    {
                        group.Add(k);
                    }

                    groups.Add(group);
                }

                return groups;
            });

            return groupedData;
        }

        public List<GroupInfoList> Suppliers
        {
            get
            {
                return suppliers;
            }
            set
            {
                SetProperty(ref suppliers, value);
            }
        }

        public Clerk ContactPerson
        {
            get
            {
                return contactPerson;
            }
            set
            {
                SetProperty(ref contactPerson, value);
            }
        }
    }

    /// <summary>
    /// A list of suppliers with a group key; GroupData stores the upper-cased first letter as a
    /// string in Key.
    /// </summary>
    public class GroupInfoList : List<SupplierSubViewModel>
    {
        public object Key
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Wraps one supplier with an IsSelected flag, which SupplierPageViewModel sets on its current
    /// selection.
    /// </summary>
    public class SupplierSubViewModel : RfBaseViewModel
    {
        Supplier supplier;
        bool isSelected;

        public Supplier Supplier
        {
            get
            {
                return supplier;
            }
            set
            {
                SetProperty(ref supplier, value);
            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                SetProperty(ref isSelected, value);
            }
        }
    }
}
