/*
 * View contract for a news detail screen: it shows one item and reports whether it is a tablet.
 */
#region

using ZalneNex.Droid.Source.UI.Base.Presenters;
using ZalneNex.Shared.Models;

#endregion

namespace ZalneNex.Droid.Source.UI.News.Detail
{
    public interface IViewContract
    {
        void SetNews(NewsFeedItemModel items);

        bool IsTablet();
    }
}
