/*
 * Builds the DalvoRix booking flow as a doubly linked chain of view models that starts at a
 * calendar page. The pages are calendar, day hours, an optional vehicle choice, reasons, mobility,
 * promo and summary, and BuildPages links each pair with SetSuccessor and SetPredecessor. Its
 * preload only copies the customer, dealer and vehicles into the main page.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Models;
using ZalreRen.ViewModels.Appointment;
using CommonServiceLocator;

namespace ZalreRen.Builders.Appointments
{
    public class DalvoRixAppointmentPageBuilder : AppointmentPageBuilderBase
    {
        /// <summary>
        /// The vehicle list is stored as given, not copied, so BuildPages counts the caller's list.
        /// </summary>
        public DalvoRixAppointmentPageBuilder(CompleteDealer dealer, Customer customer,
            List<CustomerVehicleModel> customerVehicles)
        {
            CompleteDealer = dealer;
            Customer = customer;
            CustomerVehicles = customerVehicles;
        }

        public override async Task BuildPages()
        {
            MainPage = new CalendarDalvoRixViewModel()
            {
                ConfirmAppointment = true
            };
            // Called after MainPage is assigned, because the override writes into it.
            await GeneralPreloadInformation();

            DayHoursDalvoRixViewModel dayHoursDalvoRixViewModel = new DayHoursDalvoRixViewModel();
            // Created on every build, but linked into the chain only when there is more than one
            // vehicle.
            VehicleSelectionViewModel vehicleSelectionViewModel = new VehicleSelectionViewModel();
            ReasonsDalvoRixViewModel reasonsViewModel = new ReasonsDalvoRixViewModel();
            MobilityPrestigeViewModel mobilityPrestigeViewModel = new MobilityPrestigeViewModel();
            PromoSelectionViewModel promoSelectionViewModel = new PromoSelectionViewModel();
            SummaryDalvoRixViewModel summaryDalvoRixViewModel = new SummaryDalvoRixViewModel();


            MainPage.SetSuccessor(dayHoursDalvoRixViewModel);
            dayHoursDalvoRixViewModel.SetPredecessor(MainPage);
            // Example: with one vehicle the chain has six pages (calendar, day hours, reasons,
            // mobility, promo, summary). With two or more vehicles, vehicle selection sits between
            // day hours and reasons, for seven pages.
            if (CustomerVehicles.Count > 1)
            {
                dayHoursDalvoRixViewModel.SetSuccessor(vehicleSelectionViewModel);
                vehicleSelectionViewModel.SetPredecessor(dayHoursDalvoRixViewModel);
                vehicleSelectionViewModel.SetSuccessor(reasonsViewModel);
                reasonsViewModel.SetPredecessor(vehicleSelectionViewModel);
            }
            else
            {
                dayHoursDalvoRixViewModel.SetSuccessor(reasonsViewModel);
                reasonsViewModel.SetPredecessor(dayHoursDalvoRixViewModel);
            }

            reasonsViewModel.SetSuccessor(mobilityPrestigeViewModel);
            mobilityPrestigeViewModel.SetPredecessor(reasonsViewModel);

            mobilityPrestigeViewModel.SetSuccessor(promoSelectionViewModel);
            promoSelectionViewModel.SetPredecessor(mobilityPrestigeViewModel);

            promoSelectionViewModel.SetSuccessor(summaryDalvoRixViewModel);
            summaryDalvoRixViewModel.SetPredecessor(promoSelectionViewModel);
        }

        public override AppointmentBaseViewModel GetMainPage()
        {
            return MainPage;
        }

        /// <summary>
        /// Unlike the base version, this makes no service call, shows no loading dialog and does
        /// not assign the page's DealerAppointmentInformation. The returned task is already
        /// complete.
        /// </summary>
        protected override Task GeneralPreloadInformation()
        {
            MainPage.Customer = Customer;
            MainPage.CompleteDealer = CompleteDealer;
            MainPage.CustomerVehicles = new ObservableCollection<CustomerVehicleModel>(CustomerVehicles);
            return Task.FromResult(true);
        }
    }
}
