/*
 * Chooses and launches the appointment booking flow for a dealer and a customer. Start turns away
 * a customer with no vehicles. For each appointment type it then runs a gate check (a dealer
 * without active slots, or an appointment already in progress), creates the matching page builder,
 * awaits BuildPages and opens the builder's first page. The DMS and DalvoRix paths also log an
 * analytics event between building and opening. Services come from the global ServiceLocator, so
 * the container must be set up before an instance is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Exceptions;
using ZalreRen.Models;
using CommonServiceLocator;
using Xamarin.Forms;

namespace ZalreRen.Builders.Appointments
{
    public class AppointmentContext
    {
        private readonly IDealerAppointmentService _dealerAppointmentService;
        private readonly IAlertsService _alertsService;

        public AppointmentContext()
        {
            // Both services are resolved once, at construction. The dealer appointment service is
            // used only by the SUMMARY case, and the alerts service only by
            // CheckForDealerDisabled.
            _dealerAppointmentService = ServiceLocator.Current.GetInstance<IDealerAppointmentService>();
            _alertsService = ServiceLocator.Current.GetInstance<IAlertsService>();
        }

        /// <summary>
        /// Returns false when the flow is refused after an alert and true once the first page has
        /// been opened. A type with no case throws AppointmentException. The appointment argument
        /// is read only by the SUMMARY case.
        /// </summary>
        public async Task<bool> Start(CompleteDealer completeDealer, Customer customer,
            List<CustomerVehicleModel> customerVehicles, AppointmentTypeEnum appointmentType, AppointmentBase appointment = null)
        {
            // A null or empty list stops every type, SUMMARY included, before any builder is
            // created.
            if (customerVehicles == null || !customerVehicles.Any())
            {
                await Application.Current.MainPage.DisplayAlert("Atención",
                    "Para poder realizar la cita has de tener registrado al menos un vehículo.", "Aceptar");
                return false;
            }

            switch (appointmentType)
            {
                // AUTO lets the dealer's DmsRecommended flag choose between the DMS and
                // DalvoRix flows.
                case AppointmentTypeEnum.AUTO:
                    if (await CheckForDealerDisabled(completeDealer))
                        return false;

                    if (!completeDealer.Dealer.DmsRecommended)
                    {
                        await BuildDalvoRix(completeDealer, customer, customerVehicles);
                    }
                    else
                    {
                        await BuildDms(completeDealer, customer, customerVehicles);
                    }

                    return true;
                case AppointmentTypeEnum.DMS:
                    if (await CheckForDealerDisabled(completeDealer))
                        return false;

                    await BuildDms(completeDealer, customer, customerVehicles);
                    return true;
                case AppointmentTypeEnum.DALVORIX:
                    if (await CheckForDealerDisabled(completeDealer))
                        return false;

                    await BuildDalvoRix(completeDealer, customer, customerVehicles);
                    return true;

                // Accident bookings skip the dealer slot check. They refuse to start while the
                // dealer service still holds a regular or a DMS appointment.
                case AppointmentTypeEnum.ACCIDENT:
                    if (await CheckForAppointmentInProgress())
                    {
                        return false;
                    }
                    var accidentAppointmentBuilder =
                        new AccidentCarBodyAppointmentPageBuilder(completeDealer, customer, customerVehicles);
                    await accidentAppointmentBuilder.BuildPages();
                    await accidentAppointmentBuilder.GetMainPage().OpenCurrentPage();
                    return true;
                case AppointmentTypeEnum.SUMMARY:
                    var summaryAppointmentBuilder = new SummaryAppointmentPageBuilder(completeDealer, customer,
                        customerVehicles, appointment);
                    // The dealer's appointment information is fetched here only for a
                    // DMS-recommended dealer; otherwise it is not assigned. No gate check runs for
                    // summaries.
                    if (completeDealer.Dealer.DmsRecommended)
                       summaryAppointmentBuilder.DealerAppointmentInformation = await _dealerAppointmentService.GetDealerAppointmentInformationAsync(completeDealer.Dealer.Id);
                    await summaryAppointmentBuilder.BuildPages();
                    await summaryAppointmentBuilder.GetMainPage().OpenCurrentPage();
                    return true;
                default:
                    throw new AppointmentException(string.Format("Appointment Page Builder not implemented: {0}",
                        appointmentType));
            }
        }

        /// <summary>
        /// Returns true, after alerting the user, when IDealerService holds either kind of
        /// appointment. The service is resolved on each call rather than cached.
        /// </summary>
        private async Task<bool> CheckForAppointmentInProgress()
        {
            var dealerService = ServiceLocator.Current.GetInstance<IDealerService>();
            if (dealerService.Appointment != null || dealerService.DmsAppointment != null)
            {
                await Application.Current.MainPage.DisplayAlert("Atención",
                    "Ya tienes una cita tramitada.", "Aceptar");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when the dealer has no active slots and the named alert exists and is
        /// active. With inactive slots but no such active alert, the flow carries on.
        /// </summary>
        private async Task<bool> CheckForDealerDisabled(CompleteDealer completeDealer)
        {
            if (completeDealer.Dealer.ActiveSlots)
                return false;

            // Find returns null when no alert matches, and the next check handles that case.
            // string.Equals compares the names ordinally and case-sensitively.
            var alert = _alertsService.Alerts.Find(a => a.Name.Equals("TextAppointmentCovid19"));
            if (alert != null && alert.IsActive)
            {
                await Application.Current.MainPage.DisplayAlert(alert.Title, alert.Text, alert.Accept);
                return true;
            }
            return false;
        }

        /// <summary>
        /// BuildPages runs the base preload, which fetches the dealer's appointment information
        /// under a loading dialog, before the first page can be opened.
        /// </summary>
        private static async Task BuildDms(CompleteDealer completeDealer, Customer customer, List<CustomerVehicleModel> customerVehicles)
        {
            var dmsAppointmentBuilder =
                new DmsAppointmentPageBuilder(completeDealer, customer, customerVehicles);
            await dmsAppointmentBuilder.BuildPages();
            // This is awaited, so the page opens only after every analytics sink has logged the
            // event. Only the DMS and DalvoRix flows log it.
            await Task.Run(()=> { RegisterAppointmentStartedEvent(customer.Id); });
            await dmsAppointmentBuilder.GetMainPage().OpenCurrentPage();
        }

        /// <summary>
        /// The DalvoRix builder's preload makes no dealer appointment information call, so this
        /// path shows no loading dialog before the event is logged.
        /// </summary>
        private static async Task BuildDalvoRix(CompleteDealer completeDealer, Customer customer, List<CustomerVehicleModel> customerVehicles)
        {
            var dalvoRixAppointmentBuilder =
                new DalvoRixAppointmentPageBuilder(completeDealer, customer, customerVehicles);
            await dalvoRixAppointmentBuilder.BuildPages();
            await Task.Run(()=> { RegisterAppointmentStartedEvent(customer.Id); });
            await dalvoRixAppointmentBuilder.GetMainPage().OpenCurrentPage();
        }

        /// <summary>
        /// Sends the same event to every IAnalytics registered in the locator; with none
        /// registered, nothing is logged. The callers run it on a pool thread through Task.Run.
        /// </summary>
        private static void RegisterAppointmentStartedEvent(string customerId)
        {
            var analyticsServices = ServiceLocator.Current.GetAllInstances<IAnalytics>();
            foreach (var analyticsService in analyticsServices)
            {
                analyticsService.LogEvent("Notification", "CITA_PREVIA_INCOMPLETA", customerId);
            }
        }
    }
}
