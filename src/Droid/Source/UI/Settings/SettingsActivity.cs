/*
 * Hosts the settings screen. A menu fragment fills the left container. Profile, contact and info
 * pages go into the right container when the layout has one, and replace the menu otherwise. Menu
 * and profile events are wired in OnAttachFragment, so handlers attach to fragments the system
 * restores as well as to ones created here. On non-tablets each detail page is pushed on the back
 * stack, so Back returns to the menu. GetLaunchIntent sets the extra that tells OnCreate to open
 * the profile at once.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using ZalneNex.Droid.Source.UI.Base.Activities;
using Android.Support.V4.App;
using Android.Widget;
using ZalneNex.Shared.Services;
using ZalneNex.Droid.Source.UI.Settings.Menu;
using ZalneNex.Droid.Source.UI.Settings.Profile;
using ZalneNex.Droid.Source.UI.Settings.Contact;
using ZalneNex.Droid.Source.UI.Settings.Info;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;

namespace ZalneNex.Droid.Source.UI.Settings
{
    [Activity(Label = "EINSTELLUNGEN", ScreenOrientation = Android.Content.PM.ScreenOrientation.Behind)]
    public class SettingsActivity : BaseActivity
    {
        ViewGroup _containerLeft;
        /// <summary>
        /// Null when settings_activity has no settings_containerFragmentRight view; every detail
        /// transaction then targets the left container and replaces the menu.
        /// </summary>
        ViewGroup _containerRight;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The layout is inflated into the base activity's appBodyLayout, so the two containers
            // can only be looked up after this call.
            LayoutInflater.Inflate(Resource.Layout.settings_activity, FindViewById<ViewGroup>(Resource.Id.appBodyLayout));
            _containerLeft = FindViewById<ViewGroup>(Resource.Id.settings_containerFragment);
            _containerRight = FindViewById<ViewGroup>(Resource.Id.settings_containerFragmentRight);

            // Runs only on first creation, because after recreation the fragment manager restores
            // the fragments already shown.
            if (savedInstanceState == null)
            {
                SupportFragmentManager
                    .BeginTransaction()
                    .Replace(_containerLeft.Id, new SettingsMenuFragment())
                    .Commit();

                // The profile opens right away when there is a right pane, or when the activity
                // was launched with showProfile true; a missing intent or extra counts as false.
                if (_containerRight != null || (Intent?.GetBooleanExtra("showProfile", false) ?? false))
                {
                    ShowProfileFragment(!IsTablet());
                }
            }
        }

        /// <summary>
        /// Events are subscribed here, not where the fragments are created, so fragments reattached
        /// after recreation also get their handlers.
        /// </summary>
        public override void OnAttachFragment(Fragment fragment)
        {
            base.OnAttachFragment(fragment);
            if (fragment is SettingsMenuFragment)
            {
                var menu = (SettingsMenuFragment)fragment;
                menu.OnLogInClicked += delegate
                {
                    TrackScreen(TrackingScreen.EINSTELLUNGEN_ANMELDUNG);
                    ShowProfileFragment(!IsTablet());
                };

                menu.OnPushNewsChanged += Settings_OnPushCeckChanged;

                menu.OnImprintClicked += delegate
                {
                    OpenInfo(Slug.Imprint);
                };

                menu.OnPrivacyClicked += delegate
                {
                    OpenInfo(Slug.Privacy);
                };

                menu.OnTermsOfUseClicked += delegate
                {
                    OpenInfo(Slug.Terms);
                };

                menu.OnContactsClicked += Settings_OnContactsClicked;
            }
            else if (fragment is ProfileFragment)
            {
                var pfragment = (ProfileFragment)fragment;
                pfragment.OnBackRequest += Profile_OnBackRequest;
            }
        }

        /// <summary>
        /// Stores the push choice in SettingsService, then starts or stops the NotificationService
        /// to match it.
        /// </summary>
        void Settings_OnPushCeckChanged(bool check)
        {
            var sett = ServiceLocator.GetService<SettingsService>();
            sett.PushEnabled = check;

            var notiServ = ServiceLocator.GetService<NotificationService>();
            if (check)
                notiServ.StartService();
            else
                notiServ.StopService();
        }

        /// <summary>
        /// Contacts need a login; without one, only a short toast appears and no fragment changes.
        /// </summary>
        void Settings_OnContactsClicked()
        {
            if (ServiceLocator.GetService<AuthService>().IsLoggedIn)
            {
                TrackScreen(TrackingScreen.EINSTELLUNGEN_ANSPRECHPARTNER);
                // Same target rule as ShowProfileFragment: the right pane if present, else the
                // container that holds the menu.
                FragmentTransaction transaction = SupportFragmentManager.BeginTransaction()
                                                                .Replace(_containerRight?.Id ?? _containerLeft.Id, new ContactFragment());

                if (!IsTablet())
                    transaction.AddToBackStack(null);

                transaction.Commit();
            }
            else
            {
                Toast.MakeText(this, "Bitte melden Sie sich an, um diese Funktion nutzen zu können.", ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Shows the info page for the given slug in the detail container; the second GetInstance
        /// argument is true only for Slug.Privacy.
        /// </summary>
        void OpenInfo(Slug slugPage)
        {
            FragmentTransaction transaction = SupportFragmentManager.BeginTransaction()
                                                            .Replace(_containerRight?.Id ?? _containerLeft.Id, Source.UI.Settings.Info.InfoFragment.GetInstance(slugPage, slugPage == Slug.Privacy));

            if (!IsTablet())
                transaction.AddToBackStack(null);

            transaction.Commit();
        }

        /// <summary>
        /// With a right pane, the request shows a new ProfileFragment in place. Without one, it
        /// pops the back stack, which returns to the menu when the profile was pushed with
        /// AddToBackStack.
        /// </summary>
        void Profile_OnBackRequest()
        {
            if (_containerRight != null)
                ShowProfileFragment();
            else
                SupportFragmentManager.PopBackStack();
        }

        /// <summary>
        /// Builds the intent that starts this activity; OnCreate reads showProfile back to open the
        /// profile on launch.
        /// </summary>
        public static Intent GetLaunchIntent(Context context, bool showProfile)
        {
            Intent launchIntent = new Intent(context, typeof(SettingsActivity));
            launchIntent.PutExtra("showProfile", showProfile);
            return launchIntent;
        }

        /// <summary>
        /// Replaces the detail container with a new ProfileFragment. Callers pass true to make the
        /// step undoable with Back; the default false is used when refreshing the right pane.
        /// </summary>
        void ShowProfileFragment(bool addToBackStack = false)
        {
            FragmentTransaction transaction = SupportFragmentManager.BeginTransaction()
                                                            .Replace(_containerRight?.Id ?? _containerLeft.Id, new ProfileFragment());

            if (addToBackStack)
                transaction.AddToBackStack(null);

            transaction.Commit();
        }
    }
}
