/*
 * Clears locally kept appointment state in two separate sets, one for booking appointments and one
 * for DMS appointments. Each method first nulls the matching in-memory appointment on the dealer
 * service, then deletes that set's keys from Xamarin.Essentials Preferences, so neither copy is
 * left to be read back later.
 */
using ZalreRen.Library.Contracts;
using Xamarin.Essentials;

namespace ZalreRen.Library.Services
{
    public class AppointmentLocalService : IAppointmentLocalService
    {
        private readonly IDealerService _dealerService;

        public AppointmentLocalService(IDealerService dealerService)
        {
            _dealerService = dealerService;
        }

        public void RemoveAppointmentBookingLocalInfo()
        {
            // Removes seven keys; any key left out of this list stays in Preferences after the
            // reset.
            _dealerService.Appointment = null;
            Preferences.Remove("bookingAppointment");
            Preferences.Remove("AppointmentVehicleResponse");
            Preferences.Remove("AppointmentDealer");
            Preferences.Remove("AppointmentMobilityServicesSelected");
            Preferences.Remove("AppointmentPrestigeServicesSelected");
            Preferences.Remove("AppointmentPromosSelected");
            Preferences.Remove("AppointmentReasonResponse");
        }

        public void RemoveAppointmentDmsLocalInfo()
        {
            // The DMS set removes eight keys, one more than booking: the day-moment selection has
            // no booking counterpart.
            _dealerService.DmsAppointment = null;
            Preferences.Remove("dmsAppointment");
            Preferences.Remove("DmsAppointmentVehicleResponse");
            Preferences.Remove("DmsAppointmentDealer");
            Preferences.Remove("DmsAppointmentMobilityServicesSelected");
            Preferences.Remove("DmsAppointmentPrestigeServicesSelected");
            Preferences.Remove("DmsAppointmentPromosSelected");
            Preferences.Remove("DmsAppointmentReasonResponse");
            Preferences.Remove("DmsAppointmentDayMomentSelected");

        }
    }
}
