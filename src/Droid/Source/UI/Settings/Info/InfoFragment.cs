/*
 * Shows a text page chosen by a Slug value and rendered from HTML, and optionally a switch that
 * turns tracking on or off. GetInstance stores the slug name and the switch flag in the arguments.
 * OnViewCreated reads them back, sets the switch from SettingsService, awaits the page from
 * DataService and then shows either the page or a no-internet dialog before hiding the loader.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using ZalneNex.Droid.Source.UI.Base.Fragments;
using ZalneNex.Shared.Services;
using System;
using Android.Support.V4.App;

namespace ZalneNex.Droid.Source.UI.Settings.Info
{
	public class InfoFragment : BaseFragment<IPresenterContract<IViewContract>, IViewContract>, IViewContract
	{
		private SettingsService _settingsService;
		private Android.Widget.Switch _trackingSwitch;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.fragment_settings_info, container, false);
		}

		public override async void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			var dataService = ServiceLocator.GetService<DataService>();
			_settingsService = ServiceLocator.GetService<SettingsService>();

			var showTrackingSwitch = Arguments?.GetBoolean("trackingSwitch", false) ?? false;
			_trackingSwitch = view.FindViewById<Android.Widget.Switch>(Resource.Id.trackingSwitch);
			_trackingSwitch.Visibility = showTrackingSwitch ? ViewStates.Visible : ViewStates.Gone;
			// The handler is added before Checked is set, so a changed value already updates the
			// text and setting here.
			_trackingSwitch.CheckedChange += (s, e) =>
			{
				UpdateTrackingState();
			};
			_trackingSwitch.Checked = _settingsService.TrackingEnabled;
			// Covers the case where the stored value equals the default, when setting Checked
			// raises no change.
			UpdateTrackingState();

			// The slug argument must hold an enum member name as written by GetInstance, because
			// Enum.Parse fails on anything else.
			Shared.Services.Slug slug = (Shared.Services.Slug)Enum.Parse(typeof(Shared.Services.Slug), Arguments?.GetString("slug"));
			var page = await dataService.GetSlugPage(slug, true);

			var textView = view.FindViewById<Android.Widget.TextView>(Resource.Id.content);
			var loader = view.FindViewById(Resource.Id.loadingOverlay);

			// The fragment can be destroyed while the page loads, so its views are left untouched
			// then.
			if (Destroyed)
			{
				return;
			}
			if (textView != null && page != null && !string.IsNullOrEmpty(page.Content))
			{
				textView.TextFormatted = Android.Text.Html.FromHtml(page.Content);
				textView.Visibility = ViewStates.Visible;
			}
			else
			{
				// A null page or empty content is reported as a missing connection.
				Shared.Utils.DialogHelper.ShowNoInternet(Context);
			}

			loader.Visibility = ViewStates.Gone;
		}

		private void UpdateTrackingState()
		{
			var enabled = _trackingSwitch.Checked;
			_trackingSwitch.Text = enabled ? "Tracking aktiviert" : "Tracking deaktiviert";
			// Every toggle writes the setting at once, with no separate save.
			_settingsService.TrackingEnabled = enabled;
		}


		public static InfoFragment GetInstance(Shared.Services.Slug slug, bool showTrackingSwitch = false)
		{
			var fragment = new InfoFragment();
			Bundle arguments = new Bundle();
			arguments.PutString("slug", slug.ToString());
			arguments.PutBoolean("trackingSwitch", showTrackingSwitch);
			fragment.Arguments = arguments;
			return fragment;
		}

		protected override Func<Android.Content.Context, IPresenterContract<IViewContract>> GetPresenterFactory()
		{
			return appContext => new InfoFragmentPresenter();
		}

		protected override IViewContract GetPresenterView()
		{
			return this;
		}
	}
}
