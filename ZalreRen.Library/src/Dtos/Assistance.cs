using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// A road-assistance request for a customer's vehicle at the place of the mishap.
    /// </summary>
    public class Assistance
    {
        [JsonProperty(PropertyName = "customerId")]
        public string CustomerId { get; set; }

        [JsonProperty(PropertyName = "vehicleId")]
        public string VehicleId { get; set; }

        [JsonProperty(PropertyName = "mishap")]
        public Mihsaps Mishap { get; set; }

        [JsonProperty(PropertyName = "mishapLatitude")]
        public float MishapLatitude { get; set; }

        [JsonProperty(PropertyName = "mishapLongitude")]
        public float MishapLongitude { get; set; }
    }
}
