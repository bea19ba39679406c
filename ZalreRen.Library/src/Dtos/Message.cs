/*
 * One chat message of text, user and date, all strings; the date is not parsed here.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class Message
    {
        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }

        [JsonProperty(PropertyName = "user")]
        public string User { get; set; }

        [JsonProperty(PropertyName = "date")]
        public string Date { get; set; }
    }
}
