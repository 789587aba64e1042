/*
 * Runs an appointment inquiry form on Android. It binds the form views and their validation rules,
 * copies field values to and from a parcelable InquiryModel, and lets the user attach files, which
 * pass through a BitmapCachingDownsampler and are limited by total size. On send it hands the
 * model to the presenter. The host must call SetInquiryModel after the view exists and before the
 * user interacts, because the click handlers and ApplyInquiryModelData use both the views and the
 * model. SetLocation may come before or after it. InquiryModel and AttachmentModel write and read
 * their fields through a Parcel in one fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using ZalneNex.Droid.Source.UI.Base.Fragments;
using ZalneNex.Droid.Source.UI.Utils;
using ZalneNex.Droid.Source.Utils;
using ZalneNex.Shared;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;
using ZalneNex.Shared.Utils;

namespace ZalneNex.Droid.Source.UI.Appointment.Inquiry
{
    /// <summary>
    /// Acts as both the fragment and the view contract its presenter talks to; GetPresenterView
    /// hands the presenter this same instance.
    /// </summary>
    public class AppointmentInquiryFragment : BaseFragment<IPresenterContract<IViewContract>, IViewContract>, IViewContract
    {
        /// <summary>
        /// OnActivityResult checks this code to recognise the result of the file chooser started by
        /// the attach button.
        /// </summary>
        public const int SelectFileRequestCode = 1;

        /// <summary>
        /// Raised only from FireInquirySentEvent, once the user confirms the success dialog.
        /// </summary>
        public event EventHandler OnInquirySentEvent;
        /// <summary>
        /// Raised when the optional location container is tapped; choosing the location is left to
        /// the subscriber, which is expected to call SetLocation.
        /// </summary>
        public event EventHandler OnLocationSelectEvent;

        /// <summary>
        /// Holds one set of rules per view; the send handler rebuilds the rule for _emailText on
        /// each tap.
        /// </summary>
        FormValidator _validator = new FormValidator();

        /// <summary>
        /// Null until SetInquiryModel is called; the click handlers, UpdateInquiryModelData and the
        /// attachment code all dereference it.
        /// </summary>
        private InquiryModel _inquiryModel;
        private TextView _header;
        private TextView _locationText;
        private EditText _endCustomerFirstNameText;
        private EditText _endCustomerLastNameText;
        private EditText _endCustomerPhoneText;
        private EditText _endCustomerEmailText;
        private EditText _customerNumberText;
        private EditText _companyText;
        private EditText _emailText;
        private CheckedTextView _mainBathroomCheckBox;
        private CheckedTextView _guestBathroomCheckBox;
        private CheckedTextView _singleComponentsCheckBox;
        private CheckedTextView _otherConsultationCheckBox;
        private EditText _messageText;
        private CheckedTextView _sendCopyCheckBox;
        private ViewGroup _attachmentsContainer;
        private TextView _dateText;
        private View _overlay;
        private RFLocation _location;

        /// <summary>
        /// Writes downsampled copies of picked images into a cache keyed by _downsamplerSession;
        /// OnDestroy clears that cache.
        /// </summary>
        private BitmapCachingDownsampler _bitmapDownsampler;
        /// <summary>
        /// Kept in the saved state so a recreated fragment reuses the same cache session, which
        /// attachment paths may still point into.
        /// </summary>
        private string _downsamplerSession;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Use this to return your custom view for this Fragment
            var view = inflater.Inflate(Resource.Layout.frament_appointment_inquiry, container, false);
            _header = view.FindViewById<TextView>(Resource.Id.header);
            _locationText = view.FindViewById<TextView>(Resource.Id.locationName);

            _endCustomerFirstNameText = view.FindViewById<EditText>(Resource.Id.endCustomerFirstNameText);
            _validator.NotEmpty(_endCustomerFirstNameText);

            _endCustomerLastNameText = view.FindViewById<EditText>(Resource.Id.endCustomerLastNameText);
            _validator.NotEmpty(_endCustomerLastNameText);

            _endCustomerPhoneText = view.FindViewById<EditText>(Resource.Id.endCustomerPhoneText);
            _validator.NotEmpty(_endCustomerPhoneText);

            _endCustomerEmailText = view.FindViewById<EditText>(Resource.Id.endCustomerEmailText);
            // The end customer email gets an Email rule; the name, phone, customer number and
            // company fields only need to be non-empty.
            _validator.Email(_endCustomerEmailText);

            _customerNumberText = view.FindViewById<EditText>(Resource.Id.customerNumberText);
            _validator.NotEmpty(_customerNumberText);

            _companyText = view.FindViewById<EditText>(Resource.Id.companyText);
            _validator.NotEmpty(_companyText);

            _emailText = view.FindViewById<EditText>(Resource.Id.emailText);
            // This first Email rule on the customer's own address is replaced on every send tap,
            // depending on the send-copy box.
            _validator.Email(_emailText);

            _mainBathroomCheckBox = view.FindViewById<CheckedTextView>(Resource.Id.mainBathroomCheckBox);
            _guestBathroomCheckBox = view.FindViewById<CheckedTextView>(Resource.Id.guestBathroomCheckBox);
            _singleComponentsCheckBox = view.FindViewById<CheckedTextView>(Resource.Id.singleComponentsCheckBox);
            _otherConsultationCheckBox = view.FindViewById<CheckedTextView>(Resource.Id.otherConsultationCheckBox);
            _messageText = view.FindViewById<EditText>(Resource.Id.messageText);
            _sendCopyCheckBox = view.FindViewById<CheckedTextView>(Resource.Id.sendCopyCheckBox);
            _attachmentsContainer = view.FindViewById<ViewGroup>(Resource.Id.attachmentsContainer);

            view.FindViewById(Resource.Id.dateContainer).Click += (s, e) => ShowDatePickerPopup();
            _dateText = view.FindViewById<TextView>(Resource.Id.dateText);

            var locationContainer = view.FindViewById(Resource.Id.locationContainer);
            // This layout may have no location container, and header or location text may be
            // missing too, so each is null-checked before use.
            if (locationContainer != null)
            {
                locationContainer.Click += (s, e) => OnLocationSelectEvent?.Invoke(this, EventArgs.Empty);
            }

            // After recreation, only the location id comes back from the bundle, so the location
            // is fetched again from DataService.
            if (savedInstanceState != null)
            {
                var locationId = savedInstanceState.GetInt("locId");
                _location = ServiceLocator.GetService<DataService>().GetLocation(locationId);
            }

            if (_location != null)
            {
                if (_header != null)
                {
                    _header.Text = "TERMINANFRAGE " + _location.City.ToUpper();
                }
                if (_locationText != null)
                {
                    _locationText.Text = _location.City;
                }
            }

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Send flow: adjust the email rule, validate every field, copy the fields into the
            // model, then send, asking for confirmation first when attachments are large.
            view.FindViewById(Resource.Id.sendBtn).Click += (object sender, EventArgs args) =>
            {
                // A copy needs a valid own address, so the rule is re-added; without a copy, every
                // rule on that field is removed so its content cannot block sending.
                if (_sendCopyCheckBox.Checked)
                {
                    _validator.Email(_emailText, false);
                }
                else
                {
                    _validator.RemoveAllValidatorsForView(_emailText);
                }
                
                if (_validator.Validate())
                {
                    UpdateInquiryModelData();
                    // 10485760 is 10 × 1024 × 1024 bytes; above it the user is asked first, "Ja"
                    // sends, and "Nein" only closes the dialog.
                    if (GetAttachmentsTotalSize() > 10485760 /* 10mb */)
                    {
                        var builder = new Android.App.AlertDialog.Builder(Context);
                        builder.SetMessage("Die ausgewählten Anhänge sind über 10 MB groß. Möchten Sie den Upload dennoch durchführen?");
                        builder.SetPositiveButton("Ja", (s, a) => Presenter?.OnInquirySend(_inquiryModel));
                        builder.SetNegativeButton("Nein", (s, a) => ((Android.App.AlertDialog)s).Dispose());
                        builder.Show();
                    }
                    else
                    {
                        Presenter?.OnInquirySend(_inquiryModel);
                    }
                }
            };

            // CheckedTextView does not toggle on its own when clicked, so each handler flips
            // Checked itself and writes the new state into the model at once.
            _mainBathroomCheckBox.Click += (s, e) =>
            {
                _mainBathroomCheckBox.Checked = !_mainBathroomCheckBox.Checked;
                _inquiryModel.MainBathroom = _mainBathroomCheckBox.Checked;
            };
            _guestBathroomCheckBox.Click += (s, e) =>
            {
                _guestBathroomCheckBox.Checked = !_guestBathroomCheckBox.Checked;
                _inquiryModel.GuestBathroom = _guestBathroomCheckBox.Checked;
            };
            _singleComponentsCheckBox.Click += (s, e) =>
            {
                _singleComponentsCheckBox.Checked = !_singleComponentsCheckBox.Checked;
                _inquiryModel.SingleComponents = _singleComponentsCheckBox.Checked;
            };
            _otherConsultationCheckBox.Click += (s, e) =>
            {
                _otherConsultationCheckBox.Checked = !_otherConsultationCheckBox.Checked;
                _inquiryModel.OtherConsultation = _otherConsultationCheckBox.Checked;
            };
            _sendCopyCheckBox.Click += (object sender, EventArgs args) =>
            {
                _sendCopyCheckBox.Checked = !_sendCopyCheckBox.Checked;
                _inquiryModel.SendCopy = _sendCopyCheckBox.Checked;
            };

            // Opens a chooser for any openable content of any MIME type; any exception from
            // starting it is swallowed, so the tap then has no effect.
            view.FindViewById(Resource.Id.attachFileBtn).Click += (object sender, EventArgs args) =>
            {
                var intent = new Intent(Intent.ActionGetContent);
                intent.SetType("*/*");
                intent.AddCategory(Intent.CategoryOpenable);
                try
                {
                    StartActivityForResult(Intent.CreateChooser(intent, "Select file"), SelectFileRequestCode);
                }
                catch (Exception)
                {
                }
            };

            // A fresh session is a GUID in "N" format, 32 hex digits without hyphens.
            _downsamplerSession = savedInstanceState?.GetString("session") ?? Guid.NewGuid().ToString("N");
            _bitmapDownsampler = new BitmapCachingDownsampler(Context, _downsamplerSession);
        }

        /// <summary>
        /// Handles only a successful result from the file chooser. It reads the picked file's name,
        /// MIME type and size, builds an AttachmentModel and adds it if the 20 MB total still
        /// holds.
        /// </summary>
        public override async void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == SelectFileRequestCode && (int)Result.Ok == resultCode)
            {
                try
                {
                    // Process yields a compressed file or null; null keeps the original content
                    // URI and its reported size.
                    var compressedFile = await _bitmapDownsampler.Process(data.Data);
                    // The projection order fixes the column indexes read below: 0 is the name, 1
                    // the MIME type, 2 the size.
                    string[] proj =
                    {
                        OpenableColumns.DisplayName,
                        MediaStore.Images.ImageColumns.MimeType,
                        OpenableColumns.Size
                    };
                    using (var cursor = Context.ContentResolver.Query(data.Data, proj, null, null, null))
                    {
                        // When the query returns no row, nothing is attached and no message is
                        // shown.
                        if (cursor != null && cursor.MoveToFirst())
                        {
                            var newPath = data.Data.ToString();
                            if(compressedFile != null)
                            {
                                // replace the path with a path to the compress file if it's a bitmap
                                newPath = Android.Net.Uri.FromFile(compressedFile).ToString();
                            }
                            var attachment = new AttachmentModel()
                            {
                                Label = cursor.GetString(0),
                                Path = newPath,
                                MimeType = cursor.GetString(1),
                                SizeInBytes = compressedFile != null ? compressedFile.Length() : cursor.GetLong(2)
                            };
                            // The limit is 20 × 1024 × 1024 = 20971520 bytes: with 15 MB attached,
                            // a new 6 MB file makes 21 MB and is refused with a dialog.
                            if(GetAttachmentsTotalSize() + attachment.SizeInBytes > 20 * 1024 * 1024)
                            {
                                DialogHelper.ShowSimpleDialog("Fehler", "Die Größe der Anhänge darf 20 MB nicht überschreiten.", Context);
                            }
                            else
                            {
                                // Adding to the list and to the container in the same order keeps
                                // list index and child index equal, which RemoveAttachment relies
                                // on.
                                _inquiryModel.Attachments.Add(attachment);
                                AddNewAttachmentView(attachment);
                                TrackScreen(TrackingScreen.TERMINANFRAGE_ANHANG_DATEI);
                            }
                        }
                    }
                }
                catch(Exception exception)
                {
                    System.Console.WriteLine(exception.ToString());
                }
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Only the location id is saved; OnCreateView looks the location up again through
            // DataService. Without a location yet, -1 is saved, which finds none.
            outState.PutInt("locId", _location?.UID ?? -1);
            outState.PutString("session", _downsamplerSession);
            // Copies the current field text into the model; the model itself is not written to
            // outState here.
            UpdateInquiryModelData();
            base.OnSaveInstanceState(outState);
        }

        public override void OnDestroy()
        {
            // Temp files are kept across configuration changes, because the restored fragment
            // reuses the session and attachment paths may point into it.
            if (Activity.IsFinishing)
            {
                // Ensure any temp files are cleaned
                _bitmapDownsampler.ClearCache();
            }
            base.OnDestroy();
        }

        protected override Func<Context, IPresenterContract<IViewContract>> GetPresenterFactory()
        {
            // The presenter factory does not use the context it is given.
            return (appContext) => new AppointmentInquiryPresenter();
        }

        protected override IViewContract GetPresenterView()
        {
            return this;
        }

        /// <summary>
        /// Requires a non-null location. The model's LocationId becomes the UID of the first entry
        /// in location.Types whose Type is 2. With no model yet, SetInquiryModel does this later;
        /// with no matching entry, LocationId keeps its value.
        /// </summary>
        public void SetLocation(RFLocation location)
        {
            _location = location;
            if (_inquiryModel != null)
            {
                var locType = location.Types.Where(x => x.Type == 2).FirstOrDefault();
                if(locType != null)
                {
                    _inquiryModel.LocationId = locType.UID;
                }
            }
            if (_header != null)
            {
                _header.Text = "TERMINANFRAGE " + location.City.ToUpper();
            }
            if (_locationText != null)
            {
                _locationText.Text = _location.City;
            }
        }

        /// <summary>
        /// Requires the views to exist, since ApplyInquiryModelData writes into them at once; it
        /// also applies the LocationId rule when a location is already set.
        /// </summary>
        public void SetInquiryModel(InquiryModel model)
        {
            _inquiryModel = model;
            if (_location != null)
            {
                var locType = _location.Types.Where(x => x.Type == 2).FirstOrDefault();
                if (locType != null)
                {
                    _inquiryModel.LocationId = locType.UID;
                }
            }
            ApplyInquiryModelData();
        }

        /// <summary>
        /// Copies views into the model. Attachments, Date and LocationId are left alone; their own
        /// handlers keep them current.
        /// </summary>
        private void UpdateInquiryModelData()
        {
            _inquiryModel.EndCustomerFirstName = _endCustomerFirstNameText.Text;
            _inquiryModel.EndCustomerLastName = _endCustomerLastNameText.Text;
            _inquiryModel.EndCustomerPhone = _endCustomerPhoneText.Text;
            _inquiryModel.EndCustomerEmail = _endCustomerEmailText.Text;
            _inquiryModel.CustomerNumber = _customerNumberText.Text;
            _inquiryModel.Company = _companyText.Text;
            _inquiryModel.Email = _emailText.Text;
            _inquiryModel.MainBathroom = _mainBathroomCheckBox.Checked;
            _inquiryModel.GuestBathroom = _guestBathroomCheckBox.Checked;
            _inquiryModel.SingleComponents = _singleComponentsCheckBox.Checked;
            _inquiryModel.OtherConsultation = _otherConsultationCheckBox.Checked;
            _inquiryModel.Message = _messageText.Text;
            _inquiryModel.SendCopy = _sendCopyCheckBox.Checked;
        }

        /// <summary>
        /// Copies the model into the views and rebuilds every attachment row, so child order
        /// matches the list order again.
        /// </summary>
        private void ApplyInquiryModelData()
        {
            _endCustomerFirstNameText.Text = _inquiryModel.EndCustomerFirstName;
            _endCustomerLastNameText.Text = _inquiryModel.EndCustomerLastName;
            _endCustomerPhoneText.Text = _inquiryModel.EndCustomerPhone;
            _endCustomerEmailText.Text = _inquiryModel.EndCustomerEmail;
            _customerNumberText.Text = _inquiryModel.CustomerNumber;
            _companyText.Text = _inquiryModel.Company;
            _emailText.Text = _inquiryModel.Email;
            _mainBathroomCheckBox.Checked = _inquiryModel.MainBathroom;
            _guestBathroomCheckBox.Checked = _inquiryModel.GuestBathroom;
            _singleComponentsCheckBox.Checked = _inquiryModel.SingleComponents;
            _otherConsultationCheckBox.Checked = _inquiryModel.OtherConsultation;
            _messageText.Text = _inquiryModel.Message;
            _sendCopyCheckBox.Checked = _inquiryModel.SendCopy;

            _attachmentsContainer.RemoveAllViews();
            foreach (var attachment in _inquiryModel.Attachments)
            {
                AddNewAttachmentView(attachment);
            }

            // The thread culture is switched to de-DE just for formatting, so the date shows in
            // day.month.year form with dots, and is restored afterwards for the thread's other
            // formatting.
            var originalCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            _dateText.Text = _inquiryModel.Date.ToShortDateString();
            System.Threading.Thread.CurrentThread.CurrentCulture = originalCulture;
        }

        private void AddNewAttachmentView(AttachmentModel model)
        {
            // Inflated with the container as parent but not attached, so layout params fit the
            // container and AddView below inserts it.
            var newAttachment = LayoutInflater.FromContext(Context).Inflate(Resource.Layout.appointment_attachment_entry, _attachmentsContainer, false);
            
            newAttachment.FindViewById<TextView>(Resource.Id.attachmentLabel).Text = model.Label;
            // Size in MB with up to two decimals: 1572864 bytes / 1024 / 1024 = 1.5, shown as "1.5
            // MB" in the current culture's number format.
            newAttachment.FindViewById<TextView>(Resource.Id.attachmentSize).Text = string.Format("{0:0.##} MB", model.SizeInBytes / 1024f / 1024f);

            // Tapping a row removes the attachment it was built for.
            newAttachment.Click += (s, e) => RemoveAttachment(model);

            _attachmentsContainer.AddView(newAttachment);
        }

        /// <summary>
        /// Finds the model's index in the list and removes the container child at the same index. A
        /// model not in the list is ignored.
        /// </summary>
        private void RemoveAttachment(AttachmentModel model)
        {
            var index = _inquiryModel.Attachments.IndexOf(model);
            if (index < 0)
            {
                return;
            }

            _inquiryModel.Attachments.Remove(model);
            _attachmentsContainer.RemoveViewAt(index);
        }

        private long GetAttachmentsTotalSize()
        {
            // Sum in bytes over all attachments; 0 when none are attached.
            return _inquiryModel.Attachments.Sum(x => x.SizeInBytes);
        }

        private void ShowDatePickerPopup()
        {
            // Saves typed input first, because the picker callback calls ApplyInquiryModelData,
            // which would otherwise overwrite the fields with older model values.
            UpdateInquiryModelData();

            var currentDate = DateTime.Today;
            var dialog = new DatePickerDialog(Context, (s, a) =>
            {
                // DatePicker months run from 0 to 11, hence +1 here and -1 for the initial month
                // below.
                _inquiryModel.Date = new DateTime(a.Year, a.Month + 1, a.DayOfMonth);
                ApplyInquiryModelData();
            }, currentDate.Year, currentDate.Month - 1, currentDate.Day);
            // MinDate is in milliseconds since the Unix epoch; counting from today's date at
            // midnight blocks every earlier day.
            dialog.DatePicker.MinDate = (long)(currentDate - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            dialog.Show();
        }

        /// <summary>
        /// Lets the presenter read attachment content URIs through this fragment's content
        /// resolver.
        /// </summary>
        public ContentResolver GetContentResolver()
        {
            return Context.ContentResolver;
        }

        /// <summary>
        /// Records the tracking screen, then tells the host the inquiry was sent.
        /// </summary>
        public void FireInquirySentEvent()
        {
            TrackScreen(TrackingScreen.TERMINANFRAGE_GESENDET);
            OnInquirySentEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removes the loading overlay if one was added, then shows a dialog whose OK button calls
        /// FireInquirySentEvent.
        /// </summary>
        public void ShowSuccessOverlay()
        {
            if (_overlay != null)
            {
                (_overlay.Parent as ViewGroup)?.RemoveView(_overlay);
            }

            var builder = new Android.App.AlertDialog.Builder(Context);
            builder.SetMessage("Die Anfrage wurde erfolgreich gesendet");
            builder.SetPositiveButton("Ok", (s, a) => FireInquirySentEvent());
            builder.Show();
        }

        public Context GetContext()
        {
            return this.Context;
        }

        /// <summary>
        /// Removes the loading overlay like ShowSuccessOverlay, but only shows an error dialog; no
        /// event is raised.
        /// </summary>
        public void ShowErrorOverlay()
        {
            if (_overlay != null)
            {
                (_overlay.Parent as ViewGroup)?.RemoveView(_overlay);
            }
            DialogHelper.ShowSimpleDialog("Fehler", "Beim senden der Anfrage ist ein Fehler aufgetreten", Context);
        }

        /// <summary>
        /// Returns -1 while no location is set, the same fallback as in OnSaveInstanceState.
        /// </summary>
        public int GetLocationId()
        {
            return _location?.UID ?? -1;
        }

        public void ShowNoInternetError()
        {
            DialogHelper.ShowNoInternet(Context);
        }

        /// <summary>
        /// The overlay is added to the fragment view's parent, with a LayoutTransition so it
        /// animates in; with no parent nothing is shown, and _overlay keeps its old value.
        /// </summary>
        public void ShowLoadingOverlay()
        {
            var parent = (ViewGroup)View?.Parent;
            if (parent != null)
            {
                parent.LayoutTransition = new Android.Animation.LayoutTransition();
                _overlay = LayoutInflater.FromContext(Context).Inflate(Resource.Layout.fragment_appointment_inquiry_loading, parent, false);
                parent.AddView(_overlay);
            }
        }
    }

    /// <summary>
    /// Carries every form value between fragment and presenter and survives parceling.
    /// WriteToParcel and the Parcel constructor must handle the fields in exactly the same order,
    /// with Attachments between OtherConsultation and Message, or each later field is read from the
    /// wrong slot.
    /// </summary>
    public class InquiryModel : Java.Lang.Object, IParcelable
    {
        public string EndCustomerFirstName { get; set; }
        public string EndCustomerLastName { get; set; }
        public string EndCustomerPhone { get; set; }
        public string EndCustomerEmail { get; set; }
        public string CustomerNumber { get; set; }
        public string Company { get; set; }
        public string Email { get; set; }
        public bool MainBathroom { get; set; }
        public bool GuestBathroom { get; set; }
        public bool SingleComponents { get; set; }
        public bool OtherConsultation { get; set; }
        public string Message { get; set; }
        public bool SendCopy { get; set; }
        public int LocationId { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// Starts empty with capacity 1; the Parcel constructor replaces it with a new list.
        /// </summary>
        public List<AttachmentModel> Attachments { get; set; } = new List<AttachmentModel>(1);

        /// <summary>
        /// Exports the static CREATOR field that Android looks up to rebuild instances from a
        /// Parcel; each call returns a new creator.
        /// </summary>
        [Java.Interop.ExportField("CREATOR")]
        public static InquiryModelCreator InititalizeCreator() {
            return new InquiryModelCreator() ;
        }

        public InquiryModel(){ }

        private InquiryModel(Parcel src)
        {
            EndCustomerFirstName = src.ReadString();
            EndCustomerLastName = src.ReadString();
            EndCustomerPhone = src.ReadString();
            EndCustomerEmail = src.ReadString();
            CustomerNumber = src.ReadString();
            Company = src.ReadString();
            Email = src.ReadString();
            // Booleans travel as ints, 1 for true and 0 for false; any other value reads back as
            // false.
            MainBathroom = (src.ReadInt() == 1);
            GuestBathroom = (src.ReadInt() == 1);
            SingleComponents = (src.ReadInt() == 1);
            OtherConsultation = (src.ReadInt() == 1);
            // The attachment list is rebuilt with AttachmentModel.Creator and cast back from Java
            // objects to AttachmentModel.
            Attachments = src.CreateTypedArrayList(AttachmentModel.Creator).Cast<AttachmentModel>().ToList();
            Message = src.ReadString();
            SendCopy = (src.ReadInt() == 1);
            LocationId = src.ReadInt();
            // Date travels as Ticks only, so its DateTimeKind is lost and comes back as
            // Unspecified.
            Date = new DateTime(src.ReadLong());
        }

        /// <summary>
        /// 0 means the parcel holds no file descriptors.
        /// </summary>
        public int DescribeContents()
        {
            return 0;
        }

        public void WriteToParcel(Parcel dest, [Android.Runtime.GeneratedEnum] ParcelableWriteFlags flags)
        {
            dest.WriteString(EndCustomerFirstName);
            dest.WriteString(EndCustomerLastName);
            dest.WriteString(EndCustomerPhone);
            dest.WriteString(EndCustomerEmail);
            dest.WriteString(CustomerNumber);
            dest.WriteString(Company);
            dest.WriteString(Email);
            dest.WriteInt(MainBathroom ? 1 : 0);
            dest.WriteInt(GuestBathroom ? 1 : 0);
            dest.WriteInt(SingleComponents ? 1 : 0);
            dest.WriteInt(OtherConsultation ? 1 : 0);
            dest.WriteTypedList(Attachments);
            dest.WriteString(Message);
            dest.WriteInt(SendCopy ? 1 : 0);
            dest.WriteInt(LocationId);
            dest.WriteLong(Date.Ticks);
        }

        /// <summary>
        /// Android calls this creator to build single instances and typed arrays when it reads
        /// parcels.
        /// </summary>
        public class InquiryModelCreator : Java.Lang.Object, IParcelableCreator
        {
            public Java.Lang.Object CreateFromParcel(Parcel source)
            {
                return new InquiryModel(source);
            }

            public Java.Lang.Object[] NewArray(int size)
            {
                return new InquiryModel[size];
            }
        }
    }

    /// <summary>
    /// Describes one attached file: Path holds either the picked content URI or a file URI to the
    /// downsampled copy, and SizeInBytes is the size that counts toward the limits.
    /// </summary>
    public class AttachmentModel : Java.Lang.Object, IParcelable
    {
        public string Label { get; set; }
        public string Path { get; set; }
        public string MimeType { get; set; }
        public long SizeInBytes { get; set; }
        /// <summary>
        /// Shared instance used by InquiryModel to read typed attachment lists; the exported
        /// CREATOR below is a separate instance.
        /// </summary>
        public static readonly AttachmentModelCreator Creator = new AttachmentModelCreator();

        [Java.Interop.ExportField("CREATOR")]
        public static AttachmentModelCreator InititalizeCreator()
        {
            return new AttachmentModelCreator();
        }

        public AttachmentModel() { }

        /// <summary>
        /// Reads the fields in the same order WriteToParcel writes them.
        /// </summary>
        private AttachmentModel(Parcel src)
        {
            Label = src.ReadString();
            Path = src.ReadString();
            MimeType = src.ReadString();
            SizeInBytes = src.ReadLong();
        }

        public int DescribeContents()
        {
            return 0;
        }

        public void WriteToParcel(Parcel dest, [Android.Runtime.GeneratedEnum] ParcelableWriteFlags flags)
        {
            dest.WriteString(Label);
            dest.WriteString(Path);
            dest.WriteString(MimeType);
            dest.WriteLong(SizeInBytes);
        }

        public class AttachmentModelCreator : Java.Lang.Object, IParcelableCreator
        {
            public Java.Lang.Object CreateFromParcel(Parcel source)
            {
                return new AttachmentModel(source);
            }

            public Java.Lang.Object[] NewArray(int size)
            {
                return new AttachmentModel[size];
            }
        }
    }
}
