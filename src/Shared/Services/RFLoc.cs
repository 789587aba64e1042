/*
 * Holds a latitude and longitude pair, set once through the constructor.
 */
namespace ZalneNex.Shared.Services
{
    public class RFLoc
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public RFLoc(double lat, double lon) 
        {
            Latitude = lat;
            Longitude = lon;
        }
    }
}
