/*
 * Bundles what a dealer offers for booking: DMS availability, assessors, interventions and day
 * moments.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZalreRen.Library.Dtos
{
    public class DealerAppointmentInformation
    {
        [JsonProperty(PropertyName = "dmsAvailable")]
        public bool DmsAvailable { get; set; }

        /// <summary>
        /// The property is spelled Assesors but reads and writes the JSON key assessors.
        /// </summary>
        [JsonProperty(PropertyName = "assessors")]
        public List<Assessor> Assesors { get; set; }

        [JsonProperty(PropertyName = "interventions")]
        public List<Intervention> Interventions { get; set; }

        [JsonProperty("dayMoments")]
        public List<DayMoment> DayMoments { get; set; }
    }
}
