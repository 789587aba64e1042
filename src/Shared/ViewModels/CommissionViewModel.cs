/*
 * Pairs the commission list with a detail pane: setting SelectedCommission marks that row and
 * loads the detail view model for it, or marks the detail as not loaded when nothing is selected.
 * Load picks the selection either by a given commission id or by taking the first row. Refresh
 * keeps the current id, clears the selection and loads again.
 */
using System.Linq;
using ZalneNex.Shared.Services;
using ZalneNex.Shared.Models;

namespace ZalneNex.Shared.ViewModels
{
    public class CommissionViewModel : RfBaseViewModel
    {
        private AllCommissionsViewModel commissionsViewModel = new AllCommissionsViewModel();
        private CommissionDetailViewModel detailViewModel = new CommissionDetailViewModel();
        private ScannedListSubViewModel selectedCommission;
        private bool isRelocationModeEnabled;
        private ScannedArticle articleToRelocate;

        /// <summary>
        /// With an id, the detail is loaded first so its Commission title can be used to find the
        /// matching row; the first row with an equal title wins. Assigning SelectedCommission then
        /// loads the detail a second time through ShowDetails. Without an id, the first (newest)
        /// row is chosen, or null for an empty list.
        /// </summary>
        public void Load(string commissionId = null)
        {
            CommissionsViewModel.Load();

            if(!string.IsNullOrEmpty(commissionId)) {
                DetailViewModel.Load(commissionId);
                SelectedCommission = CommissionsViewModel.Commissions.Where(w => w.Commission.Title == detailViewModel.Commission.Title).FirstOrDefault();
            } else {
                SelectedCommission = CommissionsViewModel.Commissions.FirstOrDefault();
            }

        }

        public void Refresh()
        {
            // Read before clearing, since setting SelectedCommission to null below loses it; with
            // no selection the id is null and Load falls back to the first row.
            string commissionID = SelectedCommission?.Commission.ID;
            SelectedCommission = null; // trigger that we refresh even if the goes back to the one we were already looking at
            Load(commissionID);
        }

        /// <summary>
        /// A null row sets IsLoaded false, so the detail pane can hide instead of showing stale
        /// data.
        /// </summary>
        public void ShowDetails(ScannedListSubViewModel slvm)
        {
            if(slvm != null) {
                DetailViewModel.Load(slvm.Commission.ID);
            } else {
                DetailViewModel.IsLoaded = false;
            }
        }

        public AllCommissionsViewModel CommissionsViewModel {
            get => commissionsViewModel;
            set => SetProperty(ref commissionsViewModel, value);
        }
        public CommissionDetailViewModel DetailViewModel {
            get => detailViewModel;
            set => SetProperty(ref detailViewModel, value);
        }

        /// <summary>
        /// The old row is unticked before the new one is ticked, so reselecting the same row leaves
        /// it ticked. ShowDetails runs on every assignment, even when SetProperty finds no change,
        /// which is what lets Refresh force a reload.
        /// </summary>
        public ScannedListSubViewModel SelectedCommission {
            get => selectedCommission;
            set {
                if (selectedCommission != null)
                {
                    selectedCommission.IsSelected = false;
                }

                if(value != null)
                {
                    value.IsSelected = true;
                }

                SetProperty(ref selectedCommission, value);
                ShowDetails(value);
            }
        }

        public bool IsRelocationModeEnabled {
            get => isRelocationModeEnabled;
            set => SetProperty(ref isRelocationModeEnabled, value);
        }

        public ScannedArticle ArticleToRelocate {
            get => articleToRelocate;
            set => SetProperty(ref articleToRelocate, value);
        }
    }
}
