/*
 * Shows the saved scanned lists as commissions, newest first, each wrapped in a
 * ScannedListSubViewModel that carries a selection flag. Adding goes straight to ScanningService.
 * Removal has two steps: FlagRemoveCommission only hides a row and queues it. The queue is then
 * either committed with RemoveFlaggedCommissions, which deletes and saves, or dropped with
 * ResetRemoveFlags, which reloads from the service so hidden rows come back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;

namespace ZalneNex.Shared.ViewModels
{

    public class AllCommissionsViewModel : RfBaseViewModel
    {
        private ScanningService scanservice = ServiceLocator.GetService<ScanningService>();
        private ObservableCollection<ScannedListSubViewModel> commissions;
        /// <summary>
        /// Rows hidden by FlagRemoveCommission but not yet deleted in the service; it is emptied by
        /// both commit and reset.
        /// </summary>
        private List<ScannedListSubViewModel> toDelete = new List<ScannedListSubViewModel>();

        private bool isEditModeEnabled;
        /// <summary>
        /// Builds a new collection on each call, so the bound view gets one property change instead
        /// of per-item events; the order is by Created, latest first.
        /// </summary>
        public void Load() {
            Commissions = new ObservableCollection<ScannedListSubViewModel> (
                scanservice.ScannedLists.OrderByDescending(o => o.Created).Select(s => new ScannedListSubViewModel(s))
            );
        }
        public ObservableCollection<ScannedListSubViewModel> Commissions {
            get => commissions;
            set => SetProperty(ref commissions, value);
        }
        public bool IsEditModeEnabled {
            get => isEditModeEnabled;
            set => SetProperty(ref isEditModeEnabled, value);
        }
        /// <summary>
        /// Tracks the screen before creating the list. Commissions is not reloaded here, so the new
        /// list shows only after the next Load.
        /// </summary>
        public ScannedList AddCommission(string name) {

            ServiceLocator.GetService<TrackingService>().TrackScreen(TrackingScreen.SCANNEN_NEUE_KOMMISSION);

            return scanservice.CreateNewList(name);
        }

        public bool IsCommissionNameAvailable(string name) => !scanservice.DoesListTitleExist(name);

        /// <summary>
        /// Touches only the visible collection and the queue; the service still holds the list
        /// until RemoveFlaggedCommissions runs.
        /// </summary>
        public void FlagRemoveCommission(ScannedListSubViewModel slvm)
        {
            Commissions.Remove(slvm);
            toDelete.Add(slvm);
        }
        /// <summary>
        /// Deletes every queued list, clears the queue, then saves once; being async void, callers
        /// cannot await the save.
        /// </summary>
        public async void RemoveFlaggedCommissions()
        {
            foreach(ScannedListSubViewModel slvm in toDelete)
            {
                scanservice.DeleteList(slvm.Commission);
            }
            toDelete.Clear();
            await scanservice.Save();
        }

        /// <summary>
        /// Reloading from the service restores any rows that were hidden by flagging.
        /// </summary>
        public void ResetRemoveFlags()
        {
            toDelete.Clear();
            Load();
        }
    }

    /// <summary>
    /// Row wrapper; IsSelected is set by CommissionViewModel.SelectedCommission so the list can
    /// mark the current row.
    /// </summary>
    public class ScannedListSubViewModel : RfBaseViewModel
    {
        private ScannedList commission;
        public ScannedListSubViewModel(ScannedList commission)
        {
            Commission = commission;
        }

        public ScannedList Commission {
            get => commission;
            set => SetProperty (ref commission, value);
        }

        private bool isSelected;
        public bool IsSelected {
            get => isSelected;
            set => SetProperty (ref isSelected, value); }
    }
}
