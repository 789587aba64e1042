/*
 * Loads the current user's contact person from AuthService after the view is created and fills in
 * their name, phone and mail. If the user or contact person is null, the fields stay empty.
 * Tapping the phone opens the dialer with that number, and tapping the mail opens a chooser for
 * sending a mail. The store address is then made visible and the loading overlay hidden.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Net;
using ZalneNex.Shared.Services;

namespace ZalneNex.Droid.Source.UI.Settings.Contact
{
	public class ContactFragment : Fragment
	{
		private AuthService auth;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			auth = ServiceLocator.GetService<AuthService>();
			return inflater.Inflate(Resource.Layout.fragment_settings_contact, container, false);
		}

		public override async void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			// The view fields are filled only after this await returns, and the loading overlay
			// stays visible until then.
			var user = await auth.GetCurrentUserInfo();
			var nameText = view.FindViewById<TextView>(Resource.Id.clerk_name);
			var phoneText = view.FindViewById<TextView>(Resource.Id.clerk_phone);
			var mailText = view.FindViewById<TextView>(Resource.Id.clerk_mail);

			nameText.Text = user?.Clerk?.Name;
			phoneText.Text = user?.Clerk?.Phone;
			mailText.Text = user?.Clerk?.Mail;

			phoneText.Click += (s, e) =>
			{
				try
				{
					// ActionDial only prefills the dialer and does not place the call; any
					// exception from starting it is swallowed.
					Android.Net.Uri number = Android.Net.Uri.Parse("tel:" + phoneText.Text);
					Intent callIntent = new Intent(Intent.ActionDial, number);
					StartActivity(callIntent);
				}
				catch (Exception) { }
			};

			mailText.Click += (s, e) =>
			{
				var emailIntent = new Intent(Intent.ActionSend);
				// ExtraEmail takes an array of recipients, here the single shown address.
				emailIntent.PutExtra(Intent.ExtraEmail, new String[] { mailText.Text });
				emailIntent.SetType("message/rfc822");
				StartActivity(Intent.CreateChooser(emailIntent, "Email senden..."));
			};

			var store = view.FindViewById(Resource.Id.store_address);
			store.Visibility = ViewStates.Visible;

			var loader = view.FindViewById(Resource.Id.loadingOverlay);
			loader.Visibility = Android.Views.ViewStates.Gone;
		}
	}
}
