/*
 * Contract for the news feed: the presenter handles item clicks by ID and updates, and the view
 * shows items and per-page unread flags as a bool array.
 */
#region

using ZalneNex.Droid.Source.UI.Base.Presenters;
using ZalneNex.Shared.Models;
using System.Collections.Generic;

#endregion

namespace ZalneNex.Droid.Source.UI.News.Feed
{
    public interface IPresenterContract<in TView> : IBasePresenter<TView>
    {
        void OnNewsItemClicked(int newsItemId);

        void Update();
    }

    public interface IViewContract
    {
        void SetNews(List<NewsFeedItemModel> items);
        void SetPagesUnreadFlags(bool[] flags);
    }
}
