/*
 * An appointment extending AppointmentBase with customer, dealer, vehicle, assessor, slot,
 * intervention, promos, services, pin code, date and day moment.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZalreRen.Library.Dtos
{
    public class DmsAppointment : AppointmentBase
    {
        /// <summary>
        /// Starts both lists empty instead of null, so code can add to them at once and serializing
        /// sends empty arrays; Newtonsoft fills these existing lists when reading.
        /// </summary>
        public DmsAppointment()
        {
            this.ServiceIds = new List<string>();
            this.PromoIds = new List<Promo>();
        }
        [JsonProperty("assessor")]
        public Assessor Assessor { get; set; }

        [JsonProperty("customerId")]
        public string CustomerId { get; set; }

        [JsonProperty("dealerId")]
        public string DealerId { get; set; }

        [JsonProperty("dealerSlot")]
        public AssessorSlot DealerSlot { get; set; }

        [JsonProperty("intervention")]
        public Intervention Intervention { get; set; }

        /// <summary>
        /// Despite the name, each entry is a whole Promo object, not an id string.
        /// </summary>
        [JsonProperty("promoIds")]
        public List<Promo> PromoIds { get; set; }

        [JsonProperty("serviceIds")]
        public List<string> ServiceIds { get; set; }

        [JsonProperty("pinCode")]
        public string PinCode { get; set; }

        [JsonProperty("vehicleId")]
        public string VehicleId { get; set; }

        [JsonProperty("appointmentDate")]
        public long AppointmentDate { get; set; }

        [JsonProperty("dayMoment")]
        public DayMoment DayMoment { get; set; }
    }
}
