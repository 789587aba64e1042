/*
 * Settings menu that does not act on taps itself. It raises events for login, imprint, privacy and
 * contact, and reports push switch changes with the new state, leaving the host to respond. The
 * login button text follows AuthService through OnLoginStatusChanged, which is subscribed in
 * OnViewCreated and released in OnDestroy. The version name and code are shown, and a long press
 * on them opens a dialog with the notification token.
 */
using System;
using Android.Views;
using Android.OS;
using Android.Content;
using Android.Support.V4.App;
using Android.Widget;
using ZalneNex.Droid.Source.UI.Settings.Profile;
using ZalneNex.Droid.Source.UI.Settings.Info;

using ZalneNex.Shared.Services;
using ZalneNex.Droid.Source.UI.Base.Fragments;
using ZalneNex.Droid.Source.UI.Base.Views;
using ZalneNex.Shared.Common;
using ZalneNex.Shared.Utils;
using Android.Graphics;

namespace ZalneNex.Droid.Source.UI.Settings.Menu
{
	public class SettingsMenuFragment : BaseFragment<IPresenterContract<IViewContract>, IViewContract>, IViewContract
	{
		public delegate void ClickEventHandler();
		public delegate void ChangeEventHandler(bool check);

		public event ClickEventHandler OnLogInClicked;
		public event ClickEventHandler OnImprintClicked;
		public event ClickEventHandler OnPrivacyClicked;
		public event ClickEventHandler OnContactsClicked;
		public event ClickEventHandler OnTermsOfUseClicked;
		/// <summary>
		/// Carries the switch's new checked state; this fragment only reads the push setting and
		/// does not write it.
		/// </summary>
		public event ChangeEventHandler OnPushNewsChanged;

		private CustomFontTextView _loginBtnText;

		private AuthService _auth;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.fragment_settings_menu, container, false);
			return view;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			_loginBtnText = view.FindViewById<CustomFontTextView>(Resource.Id.login_text);

			_auth = ServiceLocator.GetService<AuthService>();
			// A recreated view comes here again; the handler stays added once until OnDestroy.
			_auth.OnLoginStatusChanged -= Auth_OnLoginStatusChanged;
			_auth.OnLoginStatusChanged += Auth_OnLoginStatusChanged;
			// Sets the text for the current state right away instead of waiting for the next
			// change.
			Auth_OnLoginStatusChanged(_auth.IsLoggedIn);

			var loginBtn = view.FindViewById(Resource.Id.login);
			// With no subscriber, a tap does nothing.
			loginBtn.Click += (a, b) => OnLogInClicked?.Invoke();

			var imprintBtn = view.FindViewById(Resource.Id.imprint);
			imprintBtn.Click += (a, b) => OnImprintClicked?.Invoke();

			var privacyBtn = view.FindViewById(Resource.Id.privacy);
			privacyBtn.Click += (a, b) => OnPrivacyClicked?.Invoke();

			var contactBtn = view.FindViewById(Resource.Id.contact);
			contactBtn.Click += (a, b) => OnContactsClicked?.Invoke();

			var termsOfUseBtn = view.FindViewById(Resource.Id.terms_of_use);
			termsOfUseBtn.Visibility = ViewStates.Gone;

			var pushNewsSwitch = view.FindViewById<SingleTextSwitchListItem>(Resource.Id.push_switch);
			// Set before the handler is added, so this first assignment does not raise
			// OnPushNewsChanged.
			pushNewsSwitch.Checked = ServiceLocator.GetService<SettingsService>().PushEnabled;
			pushNewsSwitch.CheckedChange += (a, b) => OnPushNewsChanged?.Invoke(pushNewsSwitch.Checked);

			try
			{
				var pInfo = Context.PackageManager.GetPackageInfo(Context.PackageName, 0);
				// Uses the fragment's View property, which is the root returned by OnCreateView.
				var versionText = View.FindViewById<TextView>(Resource.Id.appInfo);
				versionText.Text = string.Format("Version name: {0}\nVersion code {1}", pInfo.VersionName, pInfo.VersionCode);

				versionText.LongClickable = true;
				versionText.LongClick += delegate (object sender, View.LongClickEventArgs args)
				{
					var notificationService = ServiceLocator.GetService<NotificationService>();
					// The token is read when the dialog opens, not when the view is built.
					DialogHelper.ShowSimpleDialog("App Info", string.Format("\nFirebase Token:\n\n{0}", notificationService.Token), Context);
				};
			}
			catch (Exception) { }

		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			// Matches the subscription in OnViewCreated, so a destroyed fragment gets no further
			// status changes.
			_auth.OnLoginStatusChanged -= Auth_OnLoginStatusChanged;
		}

		protected override Func<Context, IPresenterContract<IViewContract>> GetPresenterFactory()
		{
			return appContext => new SettingsMenuPresenter();
		}

		protected override IViewContract GetPresenterView()
		{
			return this;
		}

		private void Auth_OnLoginStatusChanged(bool isLoggedIn)
		{
			// isLoggedIn true offers logout and false offers login, following AuthService.
			_loginBtnText.Text = isLoggedIn ? "Jetzt abmelden" : "Jetzt anmelden";
		}
	}
}
