/*
 * Three answer lists of strings; a key absent from the JSON leaves its list null, not empty.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZalreRen.Library.Dtos
{
    public class Poll
    {
        [JsonProperty(PropertyName = "waitingTime")]
        public List<string> WaitingTime { get; set; }

        [JsonProperty(PropertyName = "preferedChannel")]
        public List<string> PreferedChannel { get; set; }

        [JsonProperty(PropertyName = "favoriteDrink")]
        public List<string> FavoriteDrink { get; set; }
    }
}
