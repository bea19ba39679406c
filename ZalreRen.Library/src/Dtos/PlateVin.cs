/*
 * Pairs a plate with a VIN and a found flag, which reads false when the key is absent.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class PlateVin
    {
        [JsonProperty(PropertyName = "plate")]
        public string Plate { get; set; }

        [JsonProperty(PropertyName = "vin")]
        public string Vin { get; set; }

        [JsonProperty(PropertyName = "found")]
        public bool Found { get; set; }
    }
}
