/*
 * Slug values Imprint, Privacy and Terms, valued 0 to 2 by position.
 */
#region


#endregion

namespace ZalneNex.Shared.Services
{
    public enum Slug
    {
        Imprint,
        Privacy,
        Terms
    }
}
