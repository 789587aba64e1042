/*
 * Holds one scanned article for editing. It creates or wraps a ScannedArticle, fills the title and
 * number from the scanning service in the background, and keeps a working Amount apart from the
 * article's stored amount. Changes made through IncreaseAmount and DecreaseAmount stay local until
 * AcceptChanges copies them into the article, and ResetChanges copies the stored amount back.
 * Commission, when set, lets the lookup find out that a substituted number is already in that
 * list.
 */
using System;
using System.Linq;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;

namespace ZalneNex.Shared.ViewModels
{
    public class ScannedArticleViewModel : RfBaseViewModel
    {
        ScannedArticle article;
        int amount;
        bool isAlreadyInCommission;
        bool isScanPage;

        /// <summary>
        /// Starts a new scan with amount 1 and the current time, then always looks the number up.
        /// The lookup is not awaited, so the constructor returns before the title and number are
        /// filled.
        /// </summary>
        public ScannedArticleViewModel(string artNr, bool scanPage = false)
        {
            Article = new ScannedArticle()
            {
                ID = artNr,
                Amount = 1,
                Added = DateTime.Now
            };

            Amount = Article.Amount;

            IsScanPage = scanPage;

            FetchDataForArticle();
        }

        public ScannedArticleViewModel(ScannedArticle scannedArticle, bool scanPage = false)
        {
            Article = scannedArticle;
            Amount = Article.Amount;

            IsScanPage = scanPage;

            // Only an article without a title is looked up. An article that already has a title
            // keeps its data and causes no service call.
            if (string.IsNullOrEmpty(article.Title))
            {
                FetchDataForArticle();
            }
        }

        public ScannedList Commission
        {
            get;
            set;
        }

        public ScannedArticle Article
        {
            get
            {
                return article;
            }
            set
            {
                SetProperty(ref article, value);
            }
        }

        public int Amount
        {
            get
            {
                return amount;
            }
            set
            {
                SetProperty(ref amount, value);
            }
        }

        public bool IsAlreadyInCommission
        {
            get
            {
                return isAlreadyInCommission;
            }
            set
            {
                SetProperty(ref isAlreadyInCommission, value);
            }
        }

        public bool IsScanPage
        {
            get
            {
                return isScanPage;
            }
            set
            {
                SetProperty(ref isScanPage, value);
            }
        }

        async void FetchDataForArticle()
        {
            try
            {
                // Any exception from the lookup or from the assignments below ends in the empty
                // catch, and the article keeps its scanned values.
                var articleinfo = await ServiceLocator.GetService<ScanningService>().GetArticleInfos(Article.ID);
                Article.Title = articleinfo.Title;

                Article.ID = articleinfo.ArticleNumber;

                // hack for substitutes
                if (articleinfo.OriginalNumber != articleinfo.ArticleNumber && Commission != null)
                {
                    var matchingitem = Commission.Articles.FirstOrDefault(a => a.ID == articleinfo.ArticleNumber);

                    if (matchingitem != null)
                    {
                        IsAlreadyInCommission = true;
                        Amount = matchingitem.Amount;
                    }
                }
                
                // Title and ID were changed inside the same object, which SetProperty does not
                // notice, so bindings on Article are told explicitly.
                RaisePropertyChanged(nameof(Article));
            }
            catch
            {
                
            }
        }

        public void IncreaseAmount()
        {
            // Keeps the working amount between 1 and 99999. At 99999 an increase does nothing, and
            // at 1 a decrease does nothing.
            if (Amount < 99999)
            {
                Amount++;
            }
        }

        public void DecreaseAmount()
        {
            if (Amount > 1)
            {
                Amount--;
            }
        }

        public void AcceptChanges()
        {
            Article.Amount = Amount;
        }

        public void ResetChanges()
        {
            Amount = Article.Amount;
        }
    }
}
