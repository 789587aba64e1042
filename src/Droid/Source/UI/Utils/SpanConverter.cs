/*
 * Generic contract mapping one Android span type to another, both constrained to CharacterStyle.
 */
using Android.Text.Style;

namespace ZalneNex.Droid.Source.UI.Utils
{
    public interface SpanConverter<TSrc, TDest>
        where TSrc : CharacterStyle
        where TDest : CharacterStyle
    {
        TDest convert(TSrc span);
    }
}
