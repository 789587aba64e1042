using ZalneNex.Droid.Source.UI.Base.Presenters;

namespace ZalneNex.Droid.Source.UI.Settings.Menu
{
	/// <summary>
	/// Presenter of the settings menu screen; only the base lifecycle is called.
	/// </summary>
	public interface IPresenterContract<in TView> : IBasePresenter<TView>
	{
	}

	public interface IViewContract
	{
	}
}
