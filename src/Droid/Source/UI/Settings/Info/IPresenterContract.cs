using ZalneNex.Droid.Source.UI.Base.Presenters;

namespace ZalneNex.Droid.Source.UI.Settings.Info
{
	/// <summary>
	/// Presenter of the legal page screen; only the base lifecycle is called.
	/// </summary>
	public interface IPresenterContract<in TView> : IBasePresenter<TView>
	{
	}

	public interface IViewContract
	{
	}
}
