/*
 * Carries a dealer's bookable slots, available operations, promos and time zone, each under its
 * own JSON key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZalreRen.Library.Dtos
{
    public class DealerBook
    {
        [JsonProperty(PropertyName = "availableSlots")]
        public List<BookPage> AvailableSlots { get; set; }

        [JsonProperty(PropertyName = "operationsAvailable")]
        public List<AppointmentOperation> OperationsAvailable { get; set; }

        [JsonProperty(PropertyName = "promos")]
        public List<Promo> Promos { get; set; }
        
        /// <summary>
        /// The time zone arrives as a string and is not parsed here.
        /// </summary>
        [JsonProperty(PropertyName = "timeZone")]
        public string TimeZone { get; set; }
    }
}
