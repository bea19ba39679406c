/*
 * Per-dealer settings: two chat switches, a pair of fence distances, a prestige flag and the
 * dealer id.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class DealerSettings
    {
        [JsonProperty(PropertyName = "chatWithCustomers")]
        public bool ChatWithCustomers { get; set; }

        [JsonProperty(PropertyName = "chatWithDealers")]
        public bool ChatWithDealers { get; set; }

        /// <summary>
        /// Plain ints; a key absent from the JSON leaves its value at 0, and the class does not
        /// relate the two distances.
        /// </summary>
        [JsonProperty(PropertyName = "fenceMaxDistance")]
        public int FenceMaxDistance { get; set; }

        [JsonProperty(PropertyName = "fenceMinDistance")]
        public int FenceMinDistance { get; set; }

        [JsonProperty(PropertyName = "prestige")]
        public bool Prestige { get; set; }

        [JsonProperty(PropertyName = "dealerId")]
        public string DealerId { get; set; }
    }
}
