/*
 * Defines both sides of the appointment inquiry screen: the presenter takes a submitted
 * InquiryModel, and the view shows the model, supplies a ContentResolver and displays status
 * overlays.
 */
using Android.Content;
using ZalneNex.Droid.Source.UI.Base.Presenters;

namespace ZalneNex.Droid.Source.UI.Appointment.Inquiry
{
    public interface IPresenterContract<in TView> : IBasePresenter<TView>
    {
        void OnInquirySend(InquiryModel model);
    }

    public interface IViewContract
    {
        void SetInquiryModel(InquiryModel model);
        ContentResolver GetContentResolver();
        void ShowSuccessOverlay();
        void ShowErrorOverlay();
        void ShowNoInternetError();
        void ShowLoadingOverlay();
    }
}
