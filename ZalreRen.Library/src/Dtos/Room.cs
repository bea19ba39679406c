/*
 * A room name and dealer flag; TheRoom avoids a member named like its class.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class Room
    {
        [JsonProperty(PropertyName = "room")]
        public string TheRoom { get; set; }

        [JsonProperty(PropertyName = "dealer")]
        public bool Dealer { get; set; }
    }
}
