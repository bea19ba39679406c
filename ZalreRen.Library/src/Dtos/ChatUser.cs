/*
 * A chat user by id and name, carried as ChatSwitchRoom.User in the SwitchRoom event.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class ChatUser
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }
}
