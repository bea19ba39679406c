/*
 * Links one customer id to one dealer id, written as customerId and dealerId.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class CustomerFavoriteDealer
    {
        [JsonProperty(PropertyName = "customerId")]
        public string CustomerId { get; set; }

        [JsonProperty(PropertyName = "dealerId")]
        public string DealerId { get; set; }
    }
}
