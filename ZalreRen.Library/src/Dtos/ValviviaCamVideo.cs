using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// One video of ValviviaCam.Data.
    /// </summary>
    public class ValviviaCamVideo
    {
        [JsonProperty(PropertyName = "date_recorded")]
        public string Date_recorded { get; set; }

        [JsonProperty(PropertyName = "dealership")]
        public string Dealership { get; set; }

        /// <summary>
        /// Absolute URL of the page that plays the video.
        /// </summary>
        [JsonProperty(PropertyName = "video_page")]
        public string Video_page { get; set; }

        [JsonProperty(PropertyName = "embed_video")]
        public string Embed_video { get; set; }
    }
}
