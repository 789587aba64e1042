namespace ZalneNex.Droid.Source.UI.Commission.Select
{
    /// <summary>
    /// One commission entry of the selection list; no member is read yet.
    /// </summary>
    public class CommissionListItemModel
    {
    }
}
