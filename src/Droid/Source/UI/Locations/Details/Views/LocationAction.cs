/*
 * Actions offered for a location, with implicit values 0 to 3 in declaration order.
 */
namespace ZalneNex.Droid.Source.UI.Locations.Details.Views
{
    public enum LocationAction
    {
        CallPhone,
        SendMail,
        CalculateRoute,
        SendAppointment
    }
}
