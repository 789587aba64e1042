/*
 * Shapes of the promotion call: an empty PromotionRequest goes out as the params, and a
 * PromotionResponse lists promotions, each with a title, an image and a link.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalneNex.Shared.Models
{
    public class Promotion
    {
        [JsonProperty("uid")]
        public int UID { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }

        [JsonProperty("link")]
        public string Link { get; set; }
    }

    /// <summary>
    /// Has no fields, so it serializes to an empty JSON object.
    /// </summary>
    public class PromotionRequest
    {
    }

    public class PromotionResponse
    {
        [JsonProperty("meta")]
        public MetaObject Meta { get; set; }

        [JsonProperty("data")]
        public List<Promotion> Promotions { get; set; }
    }
}
