using System;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;

namespace ZalneNex.Droid.Source.UI.Base.Presenters
{
    /// <summary>
    /// Keeps the presenter in a loader of the fragment's LoaderManager, so it outlives a recreated
    /// view; PresenterDestroyed is raised when the loader is reset with its fragment.
    /// </summary>
    public class PresenterFacade<TPresenter, TView> : Java.Lang.Object, LoaderManager.ILoaderCallbacks where TPresenter : class, IBasePresenter<TView>
    {
        private const int LoaderId = 1;
        private Context _context;
        private Func<Context, TPresenter> _factory;

        public event Action<TPresenter> PresenterAttached;
        public event Action PresenterDestroyed;

        public void Create(Context context, LoaderManager lm, Func<Context, TPresenter> factory)
        {
            _context = context;
            _factory = factory;
            lm.InitLoader(LoaderId, null, this);
        }

        public Loader OnCreateLoader(int id, Bundle args) => new PresenterLoader(_context, _factory);

        public void OnLoadFinished(Loader loader, Java.Lang.Object data) => PresenterAttached?.Invoke(((PresenterLoader)loader).Presenter);

        public void OnLoaderReset(Loader loader) => PresenterDestroyed?.Invoke();

        /// <summary>
        /// Creates the presenter through the factory on its first start and delivers it again on
        /// every later start.
        /// </summary>
        private class PresenterLoader : Loader
        {
            private readonly Func<Context, TPresenter> _factory;
            public TPresenter Presenter { get; private set; }

            public PresenterLoader(Context context, Func<Context, TPresenter> factory) : base(context)
            {
                _factory = factory;
            }

            protected override void OnStartLoading()
            {
                Presenter = Presenter ?? _factory(Context);
                DeliverResult(null);
            }

            protected override void OnReset()
            {
                Presenter = null;
            }
        }
    }
}
