using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;

namespace ZalneNex.Shared.ViewModels
{
    /// <summary>
    /// Detail and edit state for one commission. Title and article edits are buffered here and
    /// written back only in SaveChanges, or discarded in RollbackChanges.
    /// </summary>
    public class CommissionDetailViewModel : RfBaseViewModel
    {
        private ScanningService scansvc = ServiceLocator.GetService<ScanningService>();
        private string comissionId;
        private ScannedList commission;
        private string currentCommissionTitle;
        private List<ScannedArticle> toDelete = new List<ScannedArticle>();
        private bool isLoaded;
        private bool isEditModeEnabled;
        private ObservableCollection<ScannedArticleViewModel> articles = new ObservableCollection<ScannedArticleViewModel> ();
        private bool mailComposingBusy;

        /// <summary>
        /// Returns false when no list has this id. IsLoaded is set true even then, and the
        /// articles are left empty.
        /// </summary>
        public bool Load(string commissionId) {
            this.comissionId = commissionId;
            IsLoaded = true;
            Commission = scansvc.GetList(commissionId);
            Articles = new ObservableCollection<ScannedArticleViewModel>(GetCurrentArticlesAsViewModels());

            return Commission != null;
        }

        /// <summary>
        /// Reloads by the id stored in Load, so Load must run first.
        /// </summary>
        public void Refresh()
        {
            Commission = scansvc.GetList(comissionId);
            Articles = new ObservableCollection<ScannedArticleViewModel>(GetCurrentArticlesAsViewModels());
        }

        public ScannedList Commission {
            get => commission;
            // Each new commission copies its title into CurrentCommissionTitle, which is the
            // editable copy; a null commission gives a null title.
            set {
                SetProperty(ref commission, value);
                CurrentCommissionTitle = commission?.Title;
            }
        }

        public string CurrentCommissionTitle {
            get => currentCommissionTitle;
            set => SetProperty (ref currentCommissionTitle, value);
        }

        public ObservableCollection<ScannedArticleViewModel> Articles {
            get => articles;
            set => SetProperty(ref articles, value);
        }

        public bool IsLoaded {
            get => isLoaded;
            set => SetProperty (ref isLoaded, value);
        }

        public bool IsEditModeEnabled {
            get => isEditModeEnabled;
            set => SetProperty (ref isEditModeEnabled, value);
        }

        /// <summary>
        /// Wraps each article with false as the second argument; a null Commission gives none.
        /// </summary>
        private List<ScannedArticleViewModel> GetCurrentArticlesAsViewModels()
        {
            List<ScannedArticleViewModel> tmp = new List<ScannedArticleViewModel>();

            foreach(ScannedArticle sa in Commission?.Articles ?? new List<ScannedArticle>())
            {
                tmp.Add(new ScannedArticleViewModel(sa, false));
            }

            return tmp;
        }
        /// <summary>
        /// Hides the article's row at once and queues the article; it stays in the commission until
        /// RemoveFlaggedArticles.
        /// </summary>
        public void FlagRemoveArticle(ScannedArticle scannedArticle)
        {
            if(scannedArticle != null)
            {
                Articles.Remove(Articles.Where(w => w.Article == scannedArticle).FirstOrDefault());
                toDelete.Add(scannedArticle);
            }
        }
        /// <summary>
        /// async void: callers cannot await the save.
        /// </summary>
        public async void RemoveFlaggedArticles()
        {
            foreach(ScannedArticle sa in toDelete)
            {
                commission.Articles.Remove(sa);
            }

            toDelete.Clear();
            await scansvc.Save();
        }

        public void ResetRemoveFlags()
        {
            toDelete.Clear();
            Articles = new ObservableCollection<ScannedArticleViewModel>(GetCurrentArticlesAsViewModels());
        }

        /// <summary>
        /// Order: the remaining rows commit their edits, the edited title is written back, then
        /// flagged articles leave the commission and the lists are saved. Property change is raised
        /// by hand because the Commission reference itself stays the same.
        /// </summary>
        public void SaveChanges()
        {
            foreach(ScannedArticleViewModel sa in Articles)
            {
                sa.AcceptChanges();
            }

            Commission.Title = CurrentCommissionTitle;
            RemoveFlaggedArticles();
            RaisePropertyChanged("Commission");
        }

        /// <summary>
        /// Restores the removed rows first so that every article, including ones flagged for
        /// removal, has its edits reset below.
        /// </summary>
        public void RollbackChanges()
        {
            ResetRemoveFlags();

            CurrentCommissionTitle = Commission.Title;

            foreach(ScannedArticleViewModel sa in Articles)
            {
                sa.ResetChanges();
            }
        }

        /// <summary>
        /// Guard against a second tap while files are still being written. Any export error is
        /// swallowed; the busy flag is cleared either way, the tracking event is sent only when
        /// both files were written.
        /// </summary>
        public async void ComposeMail()
        {
            if(!mailComposingBusy) {
                mailComposingBusy = true;
                // File names come from the title; characters invalid in file names become '_',
                // e.g. "A/B" gives "A_B.csv".
                string csvName = $"{Commission.Title}.csv";
                string ugsName = $"{Commission.Title}.ugs";

                try {
                    string csv = Commission.ToCSV();
                    string ugs = Commission.ToUGS();
                    FileService fs = ServiceLocator.GetService<FileService>();

                    foreach (char c in Path.GetInvalidFileNameChars()) {
                        csvName = csvName.Replace(c, '_');
                        ugsName = ugsName.Replace(c, '_');
                    }

                    if (await fs.WriteFile(csvName, csv) & await fs.WriteFile(ugsName, ugs)) {
                        ServiceLocator.GetService<TrackingService>().TrackScreen(TrackingScreen.SCANNEN_MAIL_VERSENDET);
                    }
                } catch (Exception) {
                }
            mailComposingBusy = false;
            }
        }
    }
}
