/*
 * One chat room activity record with its id, timestamp, pending message count, room, user and own
 * id.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class RoomActivity
    {
        /// <summary>
        /// Keys _id, __v and pending_msg_count are mapped by explicit names, since camel-casing
        /// would never produce them.
        /// </summary>
        [JsonProperty(PropertyName = "_id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "timestamp")]
        public long Timestamp { get; set; }

        [JsonProperty(PropertyName = "pending_msg_count")]
        public int PendingMsgCount { get; set; }

        [JsonProperty(PropertyName = "__v")]
        public int V { get; set; }

        [JsonProperty(PropertyName = "room")]
        public Room Room { get; set; }

        [JsonProperty(PropertyName = "user")]
        public ChatUser User { get; set; }

        [JsonProperty(PropertyName = "myId")]
        public string MyId { get; set; }
    }
}
