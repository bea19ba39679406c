/*
 * Mirrors the backend's appointment JSON: scalar fields, one object for each related party, and
 * lists of promos, services and images. The JsonProperty names do the binding, so the C# names can
 * differ from the JSON, as the lowercase service lists do.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// An appointment in progress as the backend returns it, with its dealer, vehicle and
    /// customer nested.
    /// </summary>
    public class AppointmentResponse
    {
        /// <summary>
        /// Nested objects and lists stay null when the JSON leaves them out, so readers must check
        /// them before use.
        /// </summary>
        [JsonProperty(PropertyName = "pincode")]
        public string Pincode { get; set; }

        /// <summary>
        /// Unix time in milliseconds.
        /// </summary>
        [JsonProperty(PropertyName = "appointmentDate")]
        public long AppointmentDate { get; set; }

        [JsonProperty(PropertyName = "customerTo")]
        public Customer CustomerTo { get; set; }

        [JsonProperty(PropertyName = "dealerTo")]
        public Dealer DealerTo { get; set; }

        [JsonProperty(PropertyName = "vehicleTo")]
        public CustomerVehicle VehicleTo { get; set; }

        [JsonProperty(PropertyName = "interventionTO")]
        public Intervention InterventionTO { get; set; }

        [JsonProperty(PropertyName = "assesorTo")]
        public Assessor AssesorTo { get; set; }

        [JsonProperty(PropertyName = "dayMomentTo")]
        public DayMoment DayMomentTo { get; set; }

        [JsonProperty(PropertyName = "dealerSlot")]
        public AssessorSlot DealerSlot { get; set; }

        /// <summary>
        /// PromoIds holds whole Promo objects despite its name.
        /// </summary>
        [JsonProperty(PropertyName = "promoIds")]
        public List<Promo> PromoIds { get; set; }

        [JsonProperty(PropertyName = "servicesMobility")]
        public List<Service> servicesMobility { get; set; }

        [JsonProperty(PropertyName = "servicesPrestige")]
        public List<Service> servicesPrestige { get; set; }

        [JsonProperty(PropertyName = "images")]
        public List<Image> Images { get; set; }

        /// <summary>
        /// Nullable, so a missing or null value stays distinguishable from an explicit false.
        /// </summary>
        [JsonProperty(PropertyName = "isResponsible")]
        public bool? IsResponsible { get; set; }

        [JsonProperty(PropertyName = "comprehensiveInsurance")]
        public bool? ComprehensiveInsurance { get; set; }
    }
}
