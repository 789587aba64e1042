/*
 * Filters videos by brand in two stages. Each VideoSupplierViewModel carries a working IsSelected
 * flag that the user toggles, and AcceptSelection copies the flagged brands into
 * SelectedSuppliers. FilterVideos uses the working flags, through IsNoSelection, to choose between
 * returning all videos and matching brands, but it matches against the accepted SelectedSuppliers.
 * AbortSelection sets the flags back to the accepted set.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using ZalneNex.Shared.Models;

namespace ZalneNex.Shared.ViewModels
{
    public class VideoFilterViewModel: RfBaseViewModel
    {
        ObservableCollection<VideoSupplierViewModel> suppliers = new ObservableCollection<VideoSupplierViewModel>();
        ObservableCollection<VideoSupplierViewModel> selectedSuppliers;
        string filterLabel;

        /// <summary>
        /// Replaces the brands in Suppliers with those of the given videos.
        /// </summary>
        public void Load(IEnumerable<Video> videos)
        {
            Suppliers.Clear();
            // Adds one entry per distinct brand, in sorted order. The same Suppliers collection is
            // cleared and refilled, so existing bindings see its items change.
            foreach(var videoName in videos.Select(v => v.Brand).Distinct().OrderBy(o => o))
            {
                Suppliers.Add(new VideoSupplierViewModel() { Name = videoName });
            }

            // New entries start with IsSelected false, yet every brand is placed in the accepted
            // set. As a result, the label shows the all-categories text and IsNoSelection is true.
            SelectedSuppliers = new ObservableCollection<VideoSupplierViewModel>(suppliers);

            UpdateFilterLabel();
        }

        public ObservableCollection<VideoSupplierViewModel> SelectedSuppliers
        {
            get
            {
                return selectedSuppliers;
            }
            set
            {
                SetProperty(ref selectedSuppliers, value);
            }
        }

        public ObservableCollection<VideoSupplierViewModel> Suppliers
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

        public string FilterLabel
        {
            get
            {
                return filterLabel;
            }
            set
            {
                SetProperty(ref filterLabel, value);
            }
        }

        public bool IsNoSelection
        {
            get
            {
                // Reads the working flags, not SelectedSuppliers.
                return !suppliers.Any(w => w.IsSelected);
            }
        }

        public List<VideoSubViewModel> FilterVideos(ObservableCollection<VideoSubViewModel> videos)
        {
            // After Load no brand is flagged, so all videos are returned. Once any flag is set, a
            // video is kept only if its Brand equals the Name of an accepted brand.
            if (IsNoSelection)
            {
                return videos.ToList();
            }
            else
            {
                return videos.Where(w => SelectedSuppliers.Any(a => a.Name == w.Video.Brand)).ToList();
            }
        }

        public void UpdateSelectionState()
        {
            RaisePropertyChanged(nameof(IsNoSelection));
        }

        public void UnselectAll()
        {
            foreach (var s in Suppliers)
            {
                // Passing null skips the notification for each item; one update follows the loop.
                s.SetIsSelected(false, null);
            }

            UpdateSelectionState();
        }

        public void ToggleSelection(VideoSupplierViewModel supvm)
        {
            supvm.SetIsSelected(!supvm.IsSelected, this);

            UpdateSelectionState();
        }

        public void AcceptSelection()
        {         
            // Replaces the accepted set with a new collection of the flagged brands, in Suppliers
            // order.
            SelectedSuppliers = new ObservableCollection<VideoSupplierViewModel>(Suppliers.Where(w => w.IsSelected));

            UpdateFilterLabel();
        }

        /// <summary>
        /// Marks exactly the accepted brands as selected again, so toggles made since the last
        /// accept are undone. Right after Load this marks every brand.
        /// </summary>
        public void AbortSelection()
        {
            foreach (var s in Suppliers)
            {
                s.SetIsSelected(SelectedSuppliers.Contains(s), null);
            }

            UpdateSelectionState();
        }

        public void UpdateFilterLabel()
        {
            // With no brands or all brands accepted, the label is the fixed all-categories text.
            // Otherwise the accepted names are joined with a comma and a space.
            if (SelectedSuppliers.Count == 0 || SelectedSuppliers.Count == Suppliers.Count)
            {
                FilterLabel = "Alle Kategorien";
            }
            else
            {
                FilterLabel = string.Join(", ", SelectedSuppliers.Select(s => s.Name));
            }
        }
    }

    /// <summary>
    /// One brand entry. IsSelected changes only through SetIsSelected, which ignores unchanged
    /// values and notifies the given filter about IsNoSelection.
    /// </summary>
    public class VideoSupplierViewModel: RfBaseViewModel
    {
        string name;
        bool isSelected;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                SetProperty(ref name, value);
            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            private set
            {
                SetProperty(ref isSelected, value);
            }
        }

        public void SetIsSelected(bool value, VideoFilterViewModel model)
        {
            if (value != IsSelected)
            {
                IsSelected = value;

                model?.UpdateSelectionState();
            }
        }
    }
}
