using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// Asks the camera service for the videos of one vehicle.
    /// </summary>
    public class ValviviaCamInfo
    {
        /// <summary>
        /// The vehicle's plate.
        /// </summary>
        [JsonProperty(PropertyName = "vehicle_id")]
        public string Vehicle_id { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "phone_no")]
        public string Phone_no { get; set; }

        [JsonProperty(PropertyName = "lid")]
        public string Lid { get; set; }

        [JsonProperty(PropertyName = "vendor")]
        public string Vendor { get; set; }

        [JsonProperty(PropertyName = "vendor_code")]
        public string Vendor_code { get; set; }

        /// <summary>
        /// Unix time in seconds.
        /// </summary>
        [JsonProperty(PropertyName = "timestamp")]
        public long Timestamp { get; set; }
    }
}
