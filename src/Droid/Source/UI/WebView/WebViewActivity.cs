/*
 * Shows a web page inside the app in one of two ways, chosen by the launch intent. With a
 * non-empty commissionId extra, it asks ScanningService for a shop URL and handles an empty result
 * and the literal false before loading. Otherwise it loads the url extra directly. Both paths
 * enable JavaScript and use WebViewClientAuthentication, which shows a progress bar while a page
 * loads and cancels the load on an SSL error. Back first walks the web view's history.
 */
using System;
using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Content;
using ZalneNex.Droid.Source.UI.Base.Activities;
using ZalneNex.Shared.Services;
using ZalneNex.Shared.Utils;
using Android.Widget;
using ZalneNex.Droid.Source.UI.Settings;
using Android.Content.PM;

namespace ZalneNex.Droid.Source.UI.WebView
{
    [Activity(Label = "WebView", ScreenOrientation = ScreenOrientation.Portrait)]
	public class WebViewActivity : BaseActivity
	{
		Android.Webkit.WebView webview;
        bool tablet = false;

        protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

            var inflatedView = LayoutInflater.Inflate(Resource.Layout.WebView, FindViewById<ViewGroup>(Resource.Id.content_frame));

            webview = inflatedView.FindViewById<Android.Webkit.WebView>(Resource.Id.webView);

            // The header extra becomes the activity title; a missing extra gives a null title.
            var header = Intent.GetStringExtra("header");

            Title = header;

            var url = Intent.GetStringExtra("commissionId");

            if (!string.IsNullOrEmpty(url))
            {
                // The tablet flag is read only on the shop path, where it is passed to GetShopUrl.
                this.tablet = Intent.GetBooleanExtra("tablet", false);
                CreateShopLinkAndNavigate(url, inflatedView);
            }
            else
			{
				// GetLaunchIntent defaults commissionId to an empty string, so callers that give
				// none land here.
				var shopUrl = Intent.GetStringExtra("url");

				webview.Settings.JavaScriptEnabled = true;
				webview.SetWebViewClient(new WebViewClientAuthentication(inflatedView.FindViewById(Resource.Id.progressBar)));
				webview.LoadUrl(shopUrl);
			}
		}


		/// <summary>
		/// This is async void: the page starts loading only after GetShopUrl completes, and the two
		/// error results show a dialog instead of loading anything.
		/// </summary>
		async void CreateShopLinkAndNavigate(string commissionId, View view)
		{
            var scanningService = ServiceLocator.GetService<ScanningService>();
            var url = await scanningService.GetShopUrl(commissionId, tablet);
            
            if (string.IsNullOrEmpty(url))
            {
                DialogHelper.ShowSimpleDialog("Fehler", "Im Moment besteht keine Internetverbindung. Bitte tätigen Sie Ihre Bestellung zu einem späteren Zeitpunkt.", this);
                return;
            }

            // Compared in lower case, so false in any letter case counts. The dialog's handler
            // opens SettingsActivity, passing true.
            if (url.ToLower() == "false")
            {
                DialogHelper.ShowSimpleDialog("Hinweis", "Bitte melden Sie sich an, um diese Funktion nutzen zu können", this, (senderAlert, args) =>
                {
                    StartActivity(SettingsActivity.GetLaunchIntent(this, true));
                }, "OK");
                return;
            }

            webview.Settings.JavaScriptEnabled = true;
            webview.SetWebViewClient(new WebViewClientAuthentication(view.FindViewById(Resource.Id.progressBar)));
            webview.LoadUrl(url);
		}

        public override void OnBackPressed()
		{
			// Back steps through the web view's history before it leaves the activity.
			if (webview.CanGoBack())
			{
				webview.GoBack();
			}
			else
			{
				base.OnBackPressed();
			}
		}

		/// <summary>
		/// commissionId decides which branch OnCreate takes; url is used only when commissionId is
		/// empty.
		/// </summary>
		public static Intent GetLaunchIntent(Context context, string url, string header,string commissionId = "", bool tablet = false)
		{
			var intent = new Intent(context, typeof(WebViewActivity));
			intent.PutExtra("url", url);
			intent.PutExtra("header", header);
			intent.PutExtra("commissionId", commissionId);
			intent.PutExtra("tablet", tablet);
			return intent;
		}

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home finishes the activity directly, without going through the web history.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();

                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

    }

	public class WebViewClientAuthentication : WebViewClient
	{
		private View _progressBar;

		public WebViewClientAuthentication(View progressBar)
		{
			_progressBar = progressBar;
		}

		/// <summary>
		/// Cancelling the handler stops the load on a certificate error, so the page is not shown.
		/// </summary>
		public override void OnReceivedSslError(Android.Webkit.WebView view, SslErrorHandler handler, Android.Net.Http.SslError error)
		{
			handler.Cancel();
		}

		public override void OnPageFinished(Android.Webkit.WebView view, string url)
		{
			base.OnPageFinished(view, url);
			// Both page callbacks set this view's visibility, so the progress bar given to the
			// constructor must not be null.
			_progressBar.Visibility = ViewStates.Gone;
		}

		public override void OnPageStarted(Android.Webkit.WebView view, string url, Android.Graphics.Bitmap favicon)
		{
			base.OnPageStarted(view, url, favicon);
			_progressBar.Visibility = ViewStates.Visible;
		}

	}

}
