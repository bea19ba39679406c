using System.Collections.Generic;

namespace ZalreRen.Models
{
    /// <summary>
    /// What a dealer offers for appointments: its advisors, whether its workshop system (DMS)
    /// takes bookings, its interventions and its parts of the day. Plain data; DayMoments may be
    /// null.
    /// </summary>
    public class DealerAppointmentInformationModel
    {
        public List<AssessorModel> Assessors { get; set; }

        public bool DmsAvailable { get; set; }

        public List<InterventionModel> Interventions { get; set; }

        public List<DayMomentModel> DayMoments { get; set; }
    }
}
