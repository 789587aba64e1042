using ZalneNex.Droid.Source.UI.Base.Presenters;

namespace ZalneNex.Droid.Source.UI.Settings.Profile
{
	/// <summary>
	/// Presenter of the sign-in profile screen; only the base lifecycle is called.
	/// </summary>
	public interface IPresenterContract<in TView> : IBasePresenter<TView>
	{
	}

	public interface IViewContract
	{
	}
}
