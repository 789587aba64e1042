/*
 * Launcher activity that requests landscape on tablets and portrait on phones, then forwards its
 * launch intent's extras to MainActivity and finishes at once so it does not stay in the back
 * stack.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;

namespace ZalneNex.Droid.Source.UI.Splash
{
    [Activity(MainLauncher = true, Theme = "@style/SplashTheme", ScreenOrientation = ScreenOrientation.Behind)]
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The orientation is requested before base.OnCreate, and only when the current one
            // differs from the target.
            var currentOrientation = Resources.Configuration.Orientation;

            if (IsTablet() && !currentOrientation.Equals(global::Android.Content.Res.Orientation.Landscape))
            {
                this.RequestedOrientation = ScreenOrientation.Landscape;
            }
            else if (!IsTablet() && !currentOrientation.Equals(global::Android.Content.Res.Orientation.Portrait))
            {
                this.RequestedOrientation = ScreenOrientation.Portrait;
            }

            base.OnCreate(savedInstanceState);

            Intent startActivityIntent = new Intent(this, typeof(Main.MainActivity));
            startActivityIntent.PutExtras(Intent);
            StartActivity(startActivityIntent);

            Finish();
        }

        /// <summary>
        /// Reads the isTablet boolean resource, whose value comes from the resource qualifiers of
        /// the device.
        /// </summary>
        protected bool IsTablet()
        {
            return Resources.GetBoolean(Resource.Boolean.isTablet);
        }
    }
}
