/*
 * Links one customer id to one vehicle id, written as customerId and vehicleId.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class CustomerFavoriteVehicle
    {
        [JsonProperty(PropertyName = "customerId")]
        public string CustomerId { get; set; }

        [JsonProperty(PropertyName = "vehicleId")]
        public string VehicleId { get; set; }
    }
}
