using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// Members shared by Appointment and DmsAppointment.
    /// </summary>
    public class AppointmentBase
    {
        /// <summary>
        /// Images starts empty, so callers can add to it right after creating an appointment.
        /// </summary>
        public AppointmentBase()
        {
            this.Images = new List<Image>();
        }

        [JsonProperty(PropertyName = "isResponsible")]
        public bool? IsResponsible { get; set; }

        [JsonProperty(PropertyName = "comprehensiveInsurance")]
        public bool? ComprehensiveInsurance { get; set; }

        [JsonProperty(PropertyName = "images")]
        public List<Image> Images { get; set; }
    }
}
