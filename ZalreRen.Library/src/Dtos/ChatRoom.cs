using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class ChatRoom
    {
        /// <summary>
        /// Room name, e.g. "room_&lt;customerId&gt;_&lt;dealerId&gt;".
        /// </summary>
        [JsonProperty(PropertyName = "room")]
        public string Room { get; set; }
    }
}
