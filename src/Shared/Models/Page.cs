/*
 * Shapes of the page lookup: PageRequest names one slug as the params, and PageResponse carries
 * the single matching Page.
 */
using Newtonsoft.Json;

namespace ZalneNex.Shared.Models
{
    /// <summary>
    /// A legal page (imprint, privacy, terms) with HTML content.
    /// </summary>
    public class Page
    {
        [JsonProperty("slug")]
        public string Slug { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }
    }

    public class PageRequest
    {
        [JsonProperty("slug")]
        public string Slug { get; set; }

        public PageRequest(string slug)
        {
            this.Slug = slug;
        }
    }

    public class PageResponse
    {
        /// <summary>
        /// A single page object, not a list as in the other responses' data.
        /// </summary>
        [JsonProperty("data")]
        public Page PageData { get; set; }
    }
}
