using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// A chat message as the socket events "ChatMessage" and "RoomHistory" carry it. Type 101 is
    /// a picture whose address is MediaPath; Timestamp is Unix milliseconds.
    /// </summary>
    public class ChatMessage
    {
        [JsonProperty(PropertyName = "room")]
        public string Room { get; set; }

        [JsonProperty(PropertyName = "user_id")]
        public string UserId { get; set; }

        [JsonProperty(PropertyName = "user_name")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "type")]
        public int Type { get; set; }

        [JsonProperty(PropertyName = "msg")]
        public string Msg { get; set; }

        [JsonProperty(PropertyName = "timestamp")]
        public long Timestamp { get; set; }

        [JsonProperty(PropertyName = "media_path")]
        public string MediaPath { get; set; }
    }
}
