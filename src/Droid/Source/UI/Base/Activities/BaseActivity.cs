/*
 * Serves as the common base for the app's activities. In OnCreate it initializes services, records
 * whether the device is a tablet in settings, and requests an orientation. It then sets the shared
 * layout with its toolbar and back indicator. AppointmentActivity relies on this order by calling
 * base.OnCreate before asking the ServiceLocator for DataService. Back presses go first to
 * fragments implementing IBackPressListenable, and data is refreshed on every start.
 */
using System;
using Android.Support.V7.Widget;
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using ZalneNex.Droid.Source.UI.Base.Fragments;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using ZalneNex.Shared.Services;
using Android.Content.Res;
using Android.Content.PM;
using Android.Graphics.Drawables;

namespace ZalneNex.Droid.Source.UI.Base.Activities
{
    [Activity(Theme = "@style/AppTheme")]
    public abstract class BaseActivity : AppCompatActivity
    {
        private TrackingService _tracking;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // This runs before anything below, or in a subclass, asks the locator for a service.
            ServiceLocator.InitServices();
            ServiceLocator.GetService<SettingsService>().IsTablet = IsTablet();
            var currentOrientation = Resources.Configuration.Orientation;
            // Tablets are pushed to landscape and phones to portrait, but only while not already
            // in landscape. A tablet in portrait gets a landscape request, while a device already
            // in landscape gets no request at all.
            if (IsTablet() && !currentOrientation.Equals(Android.Content.Res.Orientation.Landscape))
            {
                RequestedOrientation = ScreenOrientation.Landscape;
            }
            else if (!IsTablet() && !currentOrientation.Equals(Android.Content.Res.Orientation.Landscape))
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }

            _tracking = ServiceLocator.GetService<TrackingService>();
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.layout_activity_base);

            Window.SetBackgroundDrawable(GetBackgroundDrawable());
            // DrawsSystemBarBackgrounds exists from API 21 and lets the window paint the system
            // bar backgrounds.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            }
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_back);
        }

        public override void OnBackPressed()
        {
            try
            {
                // Fragments are asked in fragment manager order, and the first one returning true
                // consumes the press. An exception while asking falls back to the default back
                // handling.
                if (SupportFragmentManager.Fragments != null)
                {
                    foreach (var fragment in SupportFragmentManager.Fragments)
                    {
                        if (fragment is IBackPressListenable listenable)
                        {
                            if (listenable.OnBackPress())
                            {
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            base.OnBackPressed();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            { 
                // On tablets Up closes the activity outright and bypasses the fragments' back
                // handling.
                if(IsTablet())
                {
                    Finish();
                }
                else
                {
                    OnBackPressed();
                }

                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected override void OnStart()
        {
            base.OnStart();

            // This runs on every start, including a return from the background.
            ServiceLocator.GetService<DataService>().RefreshData(false);
        }

        protected bool IsTablet()
        {
            return Resources.GetBoolean(Resource.Boolean.isTablet);
        }

        protected void TrackScreen(TrackingScreen screen)
        {
            _tracking.TrackScreen(screen);
        }

        /// <summary>
        /// Subclasses override this to give the window a background; null sets none.
        /// </summary>
        protected virtual Drawable GetBackgroundDrawable() => null;
    }
}
