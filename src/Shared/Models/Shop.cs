using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalneNex.Shared.Models
{
    /// <summary>
    /// Asks for a shop link that opens the given page (e.g. "basket") filled with the articles.
    /// </summary>
    public class ShopRequest
    {
        [JsonProperty("page")]
        public string Page { get; set; }

        [JsonProperty("device_type")]
        public string DeviceType { get; set; }

        [JsonProperty("articles")]
        public List<ShopArticle> Articles { get; set; }
    }

    public class ShopArticle
    {
        [JsonProperty("article_number")]
        public long ArticleNumber { get; set; }

        [JsonProperty("amount")]
        public int Amount { get; set; }
    }
}
