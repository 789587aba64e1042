using ZalneNex.Droid.Source.UI.Base.Presenters;

namespace ZalneNex.Droid.Source.UI.News.Detail
{
	/// <summary>
	/// Presenter for a single news item; it hands the item to the view on attach.
	/// </summary>
	public interface IPresenterContract<in TView> : IBasePresenter<TView>
	{
	}
}
