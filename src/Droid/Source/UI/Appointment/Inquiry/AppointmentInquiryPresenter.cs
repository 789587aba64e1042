/*
 * Runs the appointment inquiry form on Android by keeping one InquiryModel, prefilled from
 * SettingsService, and handing it to whichever view is attached. The model is saved to and
 * restored from a Bundle when the screen is recreated. When the view submits, OnInquirySend first
 * checks connectivity and blocks overlapping sends. It then builds an AppointmentRequest from the
 * submitted model, Base64-encodes each attachment off the UI thread through the view's
 * ContentResolver, and passes the request to LocationService. The view learns of loading, success
 * or error through overlays, and every call to it allows for a detached view.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Webkit;
using ZalneNex.Droid.Source.UI.Base.Presenters;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;
using ZalneNex.Shared.Utils;

#endregion

namespace ZalneNex.Droid.Source.UI.Appointment.Inquiry
{
    public class AppointmentInquiryPresenter : IPresenterContract<IViewContract>
    {
        /// <summary>
        /// Set before the first await and cleared once the send ends, so a second tap while a
        /// request is in flight returns without effect.
        /// </summary>
        private bool sendingInProgress;
        /// <summary>
        /// Form state that outlives view detach and recreation; it is replaced on restore and after
        /// a successful send.
        /// </summary>
        private InquiryModel _inquiryModel = new InquiryModel();

        public AppointmentInquiryPresenter()
        {
            var settingsService = ServiceLocator.GetService<SettingsService>();

            _inquiryModel.CustomerNumber = settingsService.UserNumber;
            _inquiryModel.Company = settingsService.UserCompany;
            _inquiryModel.Email = settingsService.UserMail;
            _inquiryModel.Date = DateTime.Today;
        }


        /// <summary>
        /// Null while no view is attached; uses go through ?. or a local copy because awaits can
        /// outlast the attachment.
        /// </summary>
        private IViewContract _view;

        public void OnDestroyed()
        {
        }

        public void OnRestoreState(Bundle savedState)
        {
            // The key is the field name, the same one OnSaveState writes; if the Bundle lacks it,
            // the prefilled model stays.
            if (savedState.ContainsKey(nameof(_inquiryModel)))
            {
                _inquiryModel = savedState.GetParcelable(nameof(_inquiryModel)) as InquiryModel;
                // If no view is attached yet, OnViewAttached pushes the restored model later.
                _view?.SetInquiryModel(_inquiryModel);
            }
        }

        public void OnSaveState(Bundle outState)
        {
            outState.PutParcelable(nameof(_inquiryModel), _inquiryModel);
        }

        public void OnViewAttached(IViewContract view, bool newInstance)
        {
            _view = view;
            // The current model is pushed on every attach, so a recreated view shows the saved or
            // restored input.
            view.SetInquiryModel(_inquiryModel);
        }

        public void OnViewDetached()
        {
            _view = null;
        }


        public async void OnInquirySend(InquiryModel model)
        {
            // The connectivity check comes before the guard, so an offline tap shows its error
            // even while a send is running.
            if (!NetworkHelper.Connected())
            {
                _view?.ShowNoInternetError();
                return;
            }

            if (sendingInProgress)
                return;
            // Code up to the first await runs synchronously, so this check and set cannot
            // interleave with another tap handled on the UI thread.
            sendingInProgress = true;

            _view?.ShowLoadingOverlay();
            try
            {
                var request = new AppointmentRequest();
                request.Artisan = new RFArtisan(model.Company, model.Email, model.CustomerNumber);
                request.Client = new RFClient(model.EndCustomerFirstName, model.EndCustomerLastName,
                    model.EndCustomerPhone, model.EndCustomerEmail);
                request.Interests = GetInterestsString(model);
                request.Comment = model.Message;
                request.LocationId = model.LocationId;
                request.Attachments = new List<RFAttachment>();
                request.SendCopy = model.SendCopy;
                // Quoted separators stay literal whatever the culture, and zzz appends the local
                // UTC offset such as +01:00; a date taken from DateTime.Today gives the time part
                // 00:00:00.
                request.PreferredDate = model.Date.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'sszzz");

                var mimeMap = MimeTypeMap.Singleton;

                // Attachments are encoded one at a time, each awaited before the next, and an
                // attachment whose encoding returns an empty string is still added.
                foreach (var attachment in model.Attachments)
                {
                    var base64 = await EncodeAttachmentToBase64(attachment);
                    request.Attachments.Add(new RFAttachment(attachment.MimeType, base64));
                }

                var success = await ServiceLocator
                    .GetService<LocationService>()
                    .SendAppointmentRequest(request);

                if (success)
                {
                    _view?.ShowSuccessOverlay();
                    // Only a successful send resets the form, to the values the constructor
                    // prefills; on failure the entered data stays for a retry.
                    var settingsService = ServiceLocator.GetService<SettingsService>();
                    _inquiryModel = new InquiryModel { CustomerNumber = settingsService.UserNumber, Company = settingsService.UserCompany,
                        Email = settingsService.UserMail, Date = DateTime.Today }; // clear for future mail sendings
                    _view?.SetInquiryModel(_inquiryModel);
                }
                else
                {
                    _view?.ShowErrorOverlay();
                }
            }
            catch (Exception e)
            {
                // Any exception while building or sending ends in the same error overlay as a
                // false result, and execution goes on to reset the guard.
                _view?.ShowErrorOverlay();
            }

            // Reached after success, failure and caught exceptions alike, which allows the next
            // send.
            sendingInProgress = false;
        }

        private string GetInterestsString(InquiryModel model)
        {
            var intrs = new List<string>();
            if (model.MainBathroom) intrs.Add("Hauptbad");
            if (model.GuestBathroom) intrs.Add("Gäste-WC");
            if (model.SingleComponents) intrs.Add("Einzelne Komponente");
            if (model.OtherConsultation) intrs.Add("Andere Beratung");
            // Joins the set flags in fixed order: MainBathroom and OtherConsultation set gives
            // "Hauptbad, Andere Beratung", and no flags gives an empty string.
            return string.Join(", ", intrs.ToArray());
        }

        private async Task<string> EncodeAttachmentToBase64(AttachmentModel attachment)
        {
            // Task.Run moves the stream read and encoding off the UI thread; the outer await hands
            // back the resulting string.
            return await Task.Run(async () =>
            {
                try
                {
                    // Read once: OnViewDetached may clear _view on the UI thread meanwhile.
                    var view = _view;
                    // Without a view there is no ContentResolver, so this attachment encodes to an
                    // empty string.
                    if (view == null)
                        return "";

                    byte[] bytes;
                    // attachment.Path is parsed as a URI and opened through the view's
                    // ContentResolver; the using block closes the stream after the read.
                    using (var reader = new Java.IO.BufferedInputStream(view.GetContentResolver()
                        .OpenInputStream(Android.Net.Uri.Parse(attachment.Path))))
                    {
                        // The buffer size comes from the stored SizeInBytes, which limits this to
                        // files under 2 GB. A read may return fewer bytes (a provider's pipe), so
                        // reading goes on until the buffer is full or the stream ends.
                        bytes = new byte[attachment.SizeInBytes];
                        int read, total = 0;
                        while (total < bytes.Length && (read = await reader.ReadAsync(bytes, total, bytes.Length - total)) > 0)
                            total += read;
                    }

                    // Default flags wrap the Base64 text with line breaks every 76 characters.
                    var base64 = Android.Util.Base64.EncodeToString(bytes, Android.Util.Base64Flags.Default);
                    return base64;
                }
                catch (Java.Lang.Exception e)
                {
                    // Only Java exceptions are caught here; any other exception reaches the catch
                    // in OnInquirySend.
                    e.PrintStackTrace();
                    return "";
                }
            });
        }
    }
}
