using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// An appointment booked on a dealer's free slots (booking mode).
    /// </summary>
    public class Appointment : AppointmentBase
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }

        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }

        [JsonProperty(PropertyName = "deviceId")]
        public string DeviceId { get; set; }

        [JsonProperty(PropertyName = "customerId")]
        public string CustomerId { get; set; }

        [JsonProperty(PropertyName = "dealerId")]
        public string DealerId { get; set; }

        [JsonProperty(PropertyName = "vehicleId")]
        public string VehicleId { get; set; }

        /// <summary>
        /// Start of the booked slot, Unix time in milliseconds.
        /// </summary>
        [JsonProperty(PropertyName = "slot")]
        public long Slot { get; set; }

        [JsonProperty(PropertyName = "reason")]
        public AppointmentOperation Reason { get; set; }

        [JsonProperty(PropertyName = "promoIds")]
        public List<Promo> PromoIds { get; set; }

        [JsonProperty(PropertyName = "mobilityServiceCardIds")]
        public List<string> MobilityServiceCardIds { get; set; }

        [JsonProperty(PropertyName = "prestigeServiceCardIds")]
        public List<string> PrestigeServiceCardIds { get; set; }

        /// <summary>
        /// A non-empty list in an answer means the booking was refused.
        /// </summary>
        [JsonProperty(PropertyName = "messages")]
        public List<string> Messages { get; set; }
    }
}
