/*
 * Image size variants as an enum; Default comes last, with implicit value 3.
 */
namespace ZalneNex.Shared.Models
{
    public enum ImageSize
    {
        Detail,
        Thumbnail,
        Widescreen,
        Default
    }
}
