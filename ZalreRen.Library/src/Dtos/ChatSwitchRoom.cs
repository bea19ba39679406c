using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// Payload of the socket event "SwitchRoom": the user leaves CurrentRoom and joins NextRoom.
    /// </summary>
    public class ChatSwitchRoom
    {
        [JsonProperty(PropertyName = "user")]
        public ChatUser User { get; set; }

        [JsonProperty(PropertyName = "currentRoom")]
        public ChatRoom CurrentRoom { get; set; }

        [JsonProperty(PropertyName = "nextRoom")]
        public ChatRoom NextRoom { get; set; }
    }
}
