/*
 * Holds a postal address with its coordinates as the backend sends it. Each property maps to the
 * camelCase JSON name given in its attribute.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class Address
    {
        /// <summary>
        /// Named TheAddress because a member cannot share its class's name.
        /// </summary>
        [JsonProperty(PropertyName = "address")]
        public string TheAddress { get; set; }

        [JsonProperty(PropertyName = "city")]
        public string City { get; set; }

        [JsonProperty(PropertyName = "province")]
        public string Province { get; set; }

        [JsonProperty(PropertyName = "zipCode")]
        public string ZipCode { get; set; }

        [JsonProperty(PropertyName = "country")]
        public string Country { get; set; }

        /// <summary>
        /// Latitude and Longitude are plain doubles, so a missing value reads as 0 rather than
        /// null.
        /// </summary>
        [JsonProperty(PropertyName = "latitude")]
        public double Latitude { get; set; }

        [JsonProperty(PropertyName = "longitude")]
        public double Longitude { get; set; }
    }
}
