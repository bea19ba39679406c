/*
 * A notification with id, title and body; read and sent come as numbers.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class Notification
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "body")]
        public string Body { get; set; }

        /// <summary>
        /// Read is a long, not a bool, so it carries a numeric value rather than a flag.
        /// </summary>
        [JsonProperty(PropertyName = "read")]
        public long Read { get; set; }

        [JsonProperty(PropertyName = "sent")]
        public long Sent { get; set; }
    }
}
