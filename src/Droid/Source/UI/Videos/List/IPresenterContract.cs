/*
 * Contract for the video list: the presenter plays a chosen video and takes the filtered brands,
 * and the view shows videos and toggles a loading indicator.
 */
#region

using System.Collections.Generic;
using ZalneNex.Droid.Source.UI.Base.Presenters;
using ZalneNex.Shared.Models;

#endregion

namespace ZalneNex.Droid.Source.UI.Videos.List
{
    public interface IPresenterContract<in TView> : IBasePresenter<TView>
    {
        void PlayVideo(Video video);

        void SetFilteredBrands(List<string> brands);
    }

    public interface IViewContract
    {
        void SetVideos(List<Video> items);
        void SetLoadingIndicatorVisibility(bool visible);
    }
}
