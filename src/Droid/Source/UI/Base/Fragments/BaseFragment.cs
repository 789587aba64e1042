/*
 * Serves as a base fragment that obtains its presenter through a PresenterFacade created in
 * OnViewCreated from the Context, the LoaderManager and the subclass factory. The presenter
 * arrives through the PresenterAttached event, and until then Presenter is null, so every
 * lifecycle call uses a null-conditional. The view is attached to the presenter on start and
 * detached on stop, and instance state passes through the presenter on save and restore.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using ZalneNex.Droid.Source.UI.Base.Presenters;
using ZalneNex.Shared.Services;

namespace ZalneNex.Droid.Source.UI.Base.Fragments
{
    public abstract class BaseFragment<TPresenter, TView> : Fragment where TPresenter : class, IBasePresenter<TView>
    {
        /// <summary>
        /// This is null until OnPresenterAttached runs and again after OnPresenterDestroyed.
        /// </summary>
        protected TPresenter Presenter;
        protected bool PresenterViewAttached;
        public bool Destroyed { get; private set; }

        private TrackingService _tracking;
        /// <summary>
        /// The factory is handed to PresenterFacade.Create, which receives it together with the
        /// Context.
        /// </summary>
        protected abstract Func<Context, TPresenter> GetPresenterFactory();
        protected abstract TView GetPresenterView();

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            Destroyed = false;
            _tracking = ServiceLocator.GetService<TrackingService>();
            base.OnViewCreated(view, savedInstanceState);

            var presenterFacade = new PresenterFacade<TPresenter, TView>();
            // The handlers are subscribed before Create, so an attachment raised during that call
            // still reaches OnPresenterAttached.
            presenterFacade.PresenterAttached += OnPresenterAttached;
            presenterFacade.PresenterDestroyed += OnPresenterDestroyed;
            presenterFacade.Create(Context, LoaderManager, GetPresenterFactory());
        }

        public override void OnStart()
        {
            Destroyed = false;
            base.OnStart();
            // Passing false marks this as a re-attach on start; the first attach in
            // OnPresenterAttached passes true.
            Presenter?.OnViewAttached(GetPresenterView(), false);
        }

        public override void OnStop()
        {
            Presenter?.OnViewDetached();
            base.OnStop();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            Presenter?.OnSaveState(outState);
            base.OnSaveInstanceState(outState);
        }

        public override void OnViewStateRestored(Bundle savedInstanceState)
        {
            Destroyed = false;
            base.OnViewStateRestored(savedInstanceState);
            // Presenter state is restored only when a saved bundle exists, which is the case on
            // recreation.
            if (savedInstanceState != null)
            {
                Presenter?.OnRestoreState(savedInstanceState);
            }
        }

        public override void OnDestroy()
        {
            Destroyed = true;
            base.OnDestroy();
        }

        private void OnPresenterAttached(TPresenter presenter)
        {
            Presenter = presenter;
            presenter.OnViewAttached(GetPresenterView(), true);
            // The flag is set only after the presenter has received the view.
            PresenterViewAttached = true;
        }

        private void OnPresenterDestroyed()
        {
            // The presenter is notified before the reference is cleared; after clearing, lifecycle
            // calls skip it.
            Presenter?.OnDestroyed();
            Presenter = default(TPresenter);
        }

        protected bool IsTablet()
        {
            return Resources.GetBoolean(Resource.Boolean.isTablet);
        }

        protected void TrackScreen(TrackingScreen screen)
        {
            _tracking.TrackScreen(screen);
        }
    }
}
