using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalneNex.Shared.Models
{
    public class Video
    {
        [JsonProperty("uid")]
        public int UID { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("brand")]
        public string Brand { get; set; }

        /// <summary>
        /// Already formatted for display, e.g. "3:25".
        /// </summary>
        [JsonProperty("duration")]
        public string Duration { get; set; }

        [JsonProperty("images")]
        public Dictionary<string, string> Images { get; set; }

        [JsonProperty("videos")]
        public Dictionary<string, string> Videos { get; set; }

        /// <summary>
        /// The image link of the given variant (e.g. "preview"), or null when there is none.
        /// </summary>
        public string GetImageUrl(string variant)
        {
            return Images != null && Images.TryGetValue(variant, out var url) ? url : null;
        }

        /// <summary>
        /// The video link of the given quality (e.g. "medium"), or null when there is none.
        /// </summary>
        public string GetVideoUrl(string quality)
        {
            return Videos != null && Videos.TryGetValue(quality, out var url) ? url : null;
        }
    }

    public class VideoRequest
    {
    }

    public class VideoResponse
    {
        [JsonProperty("meta")]
        public MetaObject Meta { get; set; }

        [JsonProperty("data")]
        public List<Video> Videos { get; set; }
    }
}
