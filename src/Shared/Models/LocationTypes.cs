using Newtonsoft.Json;

namespace ZalneNex.Shared.Models
{
    /// <summary>
    /// Values of LocationType.Type.
    /// </summary>
    public enum LocationTypes
    {
        BadCenter = 2,
        SanitaerOnline = 3,
        TechnikCenter = 4,
        RFHome = 10,
    }

    public class TimeDistanceData
    {
        /// <summary>
        /// Travel time in seconds.
        /// </summary>
        [JsonProperty("duration")]
        public int Duration { get; set; }

        /// <summary>
        /// Distance in meters.
        /// </summary>
        [JsonProperty("distance")]
        public int Distance { get; set; }
    }
}
