using Newtonsoft.Json;

namespace ZalneNex.Shared.Models
{
    /// <summary>
    /// The signed-in customer as the backend's user info gives it.
    /// </summary>
    public class UserData
    {
        [JsonProperty("customerId")]
        public string CustomerId { get; set; }

        [JsonProperty("company")]
        public string Company { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("clerk")]
        public Clerk Clerk { get; set; }
    }

    /// <summary>
    /// The customer's contact person.
    /// </summary>
    public class Clerk
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("mail")]
        public string Mail { get; set; }
    }
}
