/*
 * Builds the DMS booking flow. It starts at an advisor selection page and continues through
 * calendar, hours, an optional vehicle choice, reasons, mobility, promo and summary. It keeps the
 * base preload, so the dealer's appointment information is fetched before the chain is linked.
 * That information's DmsAvailable flag picks the calendar and hours page types.
 */
using ZalreRen.Library.Exceptions;
using ZalreRen.Library.Utils;
using ZalreRen.ViewModels.Appointment;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ZalreRen.Library.Dtos;
using ZalreRen.Models;

namespace ZalreRen.Builders.Appointments
{
    public class DmsAppointmentPageBuilder : AppointmentPageBuilderBase
    {
        /// <summary>
        /// The vehicle list is stored as given, not copied.
        /// </summary>
        public DmsAppointmentPageBuilder(CompleteDealer dealer, Customer customer, List<CustomerVehicleModel> customerVehicles)
        {
            CompleteDealer = dealer;
            Customer = customer;
            CustomerVehicles = customerVehicles;
        }

        public override async Task BuildPages()
        {
            MainPage = new AssesorsViewModel()
            {
                ConfirmAppointment = true
            };
            // Must run before the next line: the base preload fills DealerAppointmentInformation,
            // whose DmsAvailable flag is read there.
            await GeneralPreloadInformation();
            
            // Without DMS (partial DMS) the advisor step skips itself, the date comes from the
            // dealer's booking availability and a part of the day replaces the hour.
            CalendarViewModel calendar = DealerAppointmentInformation.DmsAvailable ? new CalendarDmsViewModel() : (CalendarViewModel)new CalendarDalvoRixViewModel();
            // Typed as the common base, so either page type can be linked the same way below.
            AppointmentBaseViewModel dmsHours = DealerAppointmentInformation.DmsAvailable ? new DayHoursDmsViewModel() : (AppointmentBaseViewModel)new DayMomentViewModel();
            VehicleSelectionViewModel vehicleSelection = new VehicleSelectionViewModel();
            ReasonsDmsViewModel reasons = new ReasonsDmsViewModel();
            MobilityPrestigeViewModel mobilityPrestige = new MobilityPrestigeViewModel();
            PromoSelectionViewModel promoSelection = new PromoSelectionViewModel();
            SummaryDmsViewModel summary = new SummaryDmsViewModel();

           
            MainPage.SetSuccessor(calendar);
            calendar.SetPredecessor(MainPage);

            calendar.SetSuccessor(dmsHours);
            dmsHours.SetPredecessor(calendar);

            // Example: one vehicle gives seven pages (advisors, calendar, hours, reasons,
            // mobility, promo, summary). Two or more vehicles insert vehicle selection after
            // hours, for eight pages.
            if (CustomerVehicles.Count > 1)
            {
                dmsHours.SetSuccessor(vehicleSelection);
                vehicleSelection.SetPredecessor(dmsHours);

                vehicleSelection.SetSuccessor(reasons);
                reasons.SetPredecessor(vehicleSelection);
            }
            else
            {
                dmsHours.SetSuccessor(reasons);
                reasons.SetPredecessor(dmsHours);
            }

            reasons.SetSuccessor(mobilityPrestige);
            mobilityPrestige.SetPredecessor(reasons);

            mobilityPrestige.SetSuccessor(promoSelection);
            promoSelection.SetPredecessor(mobilityPrestige);

            promoSelection.SetSuccessor(summary);
            summary.SetPredecessor(promoSelection);
        }

        public override AppointmentBaseViewModel GetMainPage()
        {
            return MainPage;
        }
    }
}
