/*
 * Shapes of the news call: NewsRequest goes out as the params, NewsResponse comes back with the
 * items in its data, and each NewsObject is wrapped in a News when NewsService hands it out.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalneNex.Shared.Models
{
    /// <summary>
    /// One news item as NewsService hands it out.
    /// </summary>
    public class News
    {
        /// <summary>
        /// The presenters read items only through this property, and NewsFeedItemModel.From copies
        /// its fields.
        /// </summary>
        public NewsObject NewsObject { get; set; }
    }

    public class NewsObject
    {
        [JsonProperty("uid")]
        public int UID { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// The feed presenter sorts items newest first by this value.
        /// </summary>
        [JsonProperty("date")]
        public DateTime Date { get; set; }

        [JsonProperty("teaser")]
        public string Teaser { get; set; }

        /// <summary>
        /// HTML.
        /// </summary>
        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }
    }

    public class NewsRequest
    {
        /// <summary>
        /// A null value is still sent, as a JSON null, because Newtonsoft includes nulls by
        /// default.
        /// </summary>
        [JsonProperty("since")]
        public DateTime? Since { get; set; }

        public NewsRequest(DateTime? since)
        {
            this.Since = since;
        }
    }

    public class NewsResponse
    {
        [JsonProperty("meta")]
        public MetaObject Meta { get; set; }

        [JsonProperty("data")]
        public List<NewsObject> News { get; set; }
    }
}
