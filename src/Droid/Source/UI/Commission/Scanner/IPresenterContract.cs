/*
 * Contract for the scanner screen: the presenter receives scanned barcodes and chosen counts, and
 * the view shows or updates a count selector for a barcode.
 */
using ZalneNex.Droid.Source.UI.Base.Presenters;

namespace ZalneNex.Droid.Source.UI.Commission.Scanner
{
    public interface IPresenterContract<in TView> : IBasePresenter<TView>
    {
        void OnItemScanned(string barcode);

        void OnItemCountSpecified(string barcode, int count);
    }

    public interface IViewContract
    {
        /// <summary>
        /// alreadyInList defaults to false, so callers may omit it for a barcode not yet listed.
        /// </summary>
        void ShowItemCountSelector(string title, string barcode, string category, int initialCount, bool alreadyInList = false);

        void UpdateItemCountSelectorTitle(string title, string articleId);

        void UpdateItemCountSelector(string title, string barcode, string category, int initialCount, bool alreadyInList = false);
    }
}
