/*
 * A publication item with icon, title, subtitle, text, type and a numeric publication date.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class Publication
    {
        [JsonProperty(PropertyName = "iconSrc")]
        public string IconSrc { get; set; }

        /// <summary>
        /// Stored as a long with no conversion to DateTime in this class.
        /// </summary>
        [JsonProperty(PropertyName = "publicationDate")]
        public long PublicationDate { get; set; }

        [JsonProperty(PropertyName = "subtitle")]
        public string Subtitle { get; set; }

        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
    }
}
