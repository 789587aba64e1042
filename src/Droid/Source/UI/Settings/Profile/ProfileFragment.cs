/*
 * Login and profile form backed by AuthService and SettingsService. When logged out, username and
 * password are editable. Email, customer number and company are always read-only and stay hidden
 * until they hold a value. Login validates the form, checks the network, awaits AuthService.Login
 * and, on success, saves the entered and fetched profile data, reloads the fields and raises
 * OnBackRequest. Logout clears the login state and tokens and also raises OnBackRequest. The login
 * state is read only when the view is created, so the form changes mode when it is rebuilt.
 */
using System;
using Android.Views;
using Android.OS;
using Android.Content;
using Android.Widget;
using System.Threading.Tasks;

using ZalneNex.Shared.Services;
using ZalneNex.Shared.Common;
using ZalneNex.Shared.Utils;

using ZalneNex.Droid.Source.UI.Base.Fragments;
using ZalneNex.Droid.Source.UI.Utils;
using static ZalneNex.Droid.Source.UI.Utils.KeyboardUtils;
using Android.Net;

namespace ZalneNex.Droid.Source.UI.Settings.Profile
{
	public class ProfileFragment : BaseFragment<IPresenterContract<IViewContract>, IViewContract>, IViewContract
	{
		public delegate void EventHandler();

		public event EventHandler OnBackRequest;
		public event EventHandler OnFinished;

		private EditText username;
		private EditText email;
		private EditText number;
		private EditText company;
		private EditText password;

		private AuthService auth;
		private SettingsService settings;

		private Button loginBtn;
		private Button logoutBtn;
		private View forgotPassword;
		private FormValidator _formValidator;
		/// <summary>
		/// True while a login is in progress, so repeated taps during the await are ignored.
		/// </summary>
		private bool loginRunning = false;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.fragment_settings_profile, container, false);
			auth = ServiceLocator.GetService<AuthService>();
			settings = ServiceLocator.GetService<SettingsService>();

			username = view.FindViewById<EditText>(Resource.Id.username);
			email = view.FindViewById<EditText>(Resource.Id.email);
			number = view.FindViewById<EditText>(Resource.Id.number);
			company = view.FindViewById<EditText>(Resource.Id.company);
			password = view.FindViewById<EditText>(Resource.Id.password);
			// These fields only display stored profile data and cannot be edited.
			DisableEditText(number);
			DisableEditText(company);
			DisableEditText(email);
			(email.Parent as View).Visibility = ViewStates.Gone;
			(number.Parent as View).Visibility = ViewStates.Gone;
			(company.Parent as View).Visibility = ViewStates.Gone;

			forgotPassword = view.FindViewById(Resource.Id.forgot_password);
			forgotPassword.Click += (s, e) =>
			{
				var uri = Android.Net.Uri.Parse(Constants.ForgotPasswordUrl);
				var intent = new Intent(Intent.ActionView, uri);
				StartActivity(intent);
			};

			_formValidator = new FormValidator();
			_formValidator.NotEmpty(username);
			_formValidator.Email(email, true);
			_formValidator.CustomerNumber(number, true);
			_formValidator.NotEmpty(password);

			logoutBtn = view.FindViewById<Button>(Resource.Id.logout);
			// The logout handler is attached only when logged in; otherwise the button is hidden.
			if (auth.IsLoggedIn)
			{
				logoutBtn.Click += LogoutBtn_Click;
			}
			else
			{
				logoutBtn.Visibility = ViewStates.Gone;
			}

			loginBtn = view.FindViewById<Button>(Resource.Id.login);
			loginBtn.Click += LoginBtn_Click;
			// When logged in the form turns read-only, with the login and forgot-password controls
			// hidden.
			if (auth.IsLoggedIn)
			{
				loginBtn.Visibility = ViewStates.Gone;
				forgotPassword.Visibility = ViewStates.Gone;
				DisableEditText(username);
				DisableEditText(password);
			}

			return view;
		}

		private void LogoutBtn_Click(object sender, EventArgs e)
		{
			// Only the login flag and tokens are cleared; username, password and profile fields
			// stay in SettingsService.
			auth.Logout();
			var settings = ServiceLocator.GetService<SettingsService>();
			settings.IsLoggedIn = false;
			settings.Tokens = null;
			OnBackRequest?.Invoke();
		}

		private async void LoginBtn_Click(object sender, EventArgs e)
		{
			// Nothing happens when a field is invalid or a login is already running.
			if (!_formValidator.Validate() || loginRunning) return;
			loginRunning = true;

			HideKeyboard(Context, username);

			if (!NetworkHelper.Connected())
			{
				// Reset so the user can try again once connected.
				loginRunning = false;
				DialogHelper.ShowNoInternet(Context);
				return;
			}
			await auth.Login(username.Text, password.Text);
			// The fragment may be destroyed during the login, so its views are not touched then.
			if (Destroyed)
			{
				return;
			}
			Console.WriteLine("User logged in: " + auth.IsLoggedIn);

			if (auth.IsLoggedIn)
			{
				// Saving comes first, so LoadSettings can show profile data fetched from the user
				// info and reveal those rows.
				await SaveSettings();
				LoadSettings();
				OnBackRequest?.Invoke();
				TrackScreen(TrackingScreen.EINSTELLUNGEN_ANMELDUNG_ERFOLGT);
			}
			else
			{
				DialogHelper.ShowSimpleDialog("Fehler", "Ihre Zugangsdaten sind nicht korrekt. Bitte versuchen Sie es erneut", Context);
			}
			// Reached after both a successful and a failed login, so the button works again.
			loginRunning = false;
		}

		private void DisableEditText(EditText text)
		{
			text.Clickable = false;
			text.Enabled = false;
		}

		private void LoadSettings()
		{
			username.Text = settings.Username;
			email.Text = settings.UserMail;
			number.Text = settings.UserNumber;
			company.Text = settings.UserCompany;
			password.Text = settings.Password;
			(email.Parent as View).Visibility = string.IsNullOrEmpty(email.Text) ? ViewStates.Gone : ViewStates.Visible;
			(company.Parent as View).Visibility = string.IsNullOrEmpty(company.Text) ? ViewStates.Gone : ViewStates.Visible;
			(number.Parent as View).Visibility = string.IsNullOrEmpty(number.Text) ? ViewStates.Gone : ViewStates.Visible;
		}

		private async Task SaveSettings()
		{
			try
			{
				// Entered values are stored first, including the hidden, usually empty fields.
				settings.Username = username.Text;
				settings.UserMail = email.Text;
				settings.UserNumber = number.Text;
				settings.UserCompany = company.Text;
				settings.Password = password.Text;

				var userInfo = await auth.GetCurrentUserInfo();
				// When the stored number is still empty, the number, company and mail are taken
				// from the user info instead; any failure here is swallowed, so login goes on with
				// what was saved.
				if (userInfo != null && string.IsNullOrEmpty(settings.UserNumber))
				{
					settings.UserNumber = userInfo.CustomerId;
					settings.UserCompany = userInfo.Company;
					settings.UserMail = userInfo.Email;
				}
			}
			catch (Exception)
			{
			}
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			// Fills the fields from SettingsService each time the view is built.
			LoadSettings();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
		}

		protected override Func<Context, IPresenterContract<IViewContract>> GetPresenterFactory()
		{
			return appContext => new ProfilePresenter();
		}

		protected override IViewContract GetPresenterView()
		{
			return this;
		}
	}
}
