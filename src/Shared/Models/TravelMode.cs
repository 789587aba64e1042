/*
 * Travel modes as an enum; the lowercase member names give lowercase text from ToString.
 */
namespace ZalneNex.Shared.Models
{
    public enum TravelMode
    {
        driving,
        walking,
        bicycling,
        transit
    }
}
