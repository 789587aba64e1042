/*
 * Plain data for one filter entry: title, checked state and ID.
 */
namespace ZalneNex.Droid.Source.UI.Suppliers.Filter
{
    public class FilterItem
    {
        public string Title { get; set; }
        public bool IsChecked { get; set; }
        public int ID { get; set; }
    }
}
