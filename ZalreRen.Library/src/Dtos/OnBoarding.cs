/*
 * Groups an account id with a Customer and a CustomerVehicle under keys accountId, customer and
 * vehicle.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class OnBoarding
    {
        [JsonProperty(PropertyName = "accountId")]
        public string AccountId { get; set; }

        [JsonProperty(PropertyName = "customer")]
        public Customer Customer { get; set; }

        [JsonProperty(PropertyName = "vehicle")]
        public CustomerVehicle Vehicle { get; set; }
    }
}
