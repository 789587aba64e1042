/*
 * Shapes of the supplier call: an empty SupplierRequest goes out as the params, and a
 * SupplierResponse lists suppliers. Each supplier has hotlines that hold email addresses, phone
 * numbers and service times.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalneNex.Shared.Models
{
    public class Supplier
    {
        [JsonProperty("uid")]
        public int UID { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("category")]
        public string Category { get; set; }

        [JsonProperty("notes")]
        public string Notes { get; set; }

        /// <summary>
        /// Stays null when the JSON has no hotlines key, because Newtonsoft then never calls the
        /// setter.
        /// </summary>
        [JsonProperty("hotlines")]
        public List<SupplierHotline> Hotlines { get; set; }
    }

    public class SupplierHotline
    {
        [JsonProperty("uid")]
        public int UID { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("emails")]
        public List<string> Emails { get; set; }

        /// <summary>
        /// Plain strings as the backend sends them; no format is checked here.
        /// </summary>
        [JsonProperty("phone_numbers")]
        public List<string> PhoneNumbers { get; set; }

        /// <summary>
        /// Keyed by the lowercase English day name, like the opening times of a location.
        /// </summary>
        [JsonProperty("service_times")]
        public Dictionary<string, OpeningTime> ServiceTimes { get; set; }
    }

    /// <summary>
    /// Has no fields, so it serializes to an empty JSON object.
    /// </summary>
    public class SupplierRequest
    {
    }

    public class SupplierResponse
    {
        [JsonProperty("meta")]
        public MetaObject Meta { get; set; }

        [JsonProperty("data")]
        public List<Supplier> Suppliers { get; set; }
    }
}
