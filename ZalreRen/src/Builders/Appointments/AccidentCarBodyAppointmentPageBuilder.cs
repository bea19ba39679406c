/*
 * Builds the page sequence for a body-shop accident appointment. BuildPages creates the
 * dealer-selection head page with the body-shop reason already chosen, and loads the customer,
 * dealer and vehicles into it. It then links the other view models into a doubly linked chain
 * through SetSuccessor and SetPredecessor, so each page knows both of its neighbours. The dealer's
 * DmsRecommended flag picks the concrete calendar, day-hours and summary types, and decides
 * whether an assessors page comes first. GetMainPage hands out the head of the chain.
 */
using ZalreRen.Library.Dtos;
using ZalreRen.Models;
using ZalreRen.ViewModels.Appointment;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalreRen.Builders.Appointments
{
    public class AccidentCarBodyAppointmentPageBuilder : AppointmentPageBuilderBase
    {
        public AccidentCarBodyAppointmentPageBuilder(CompleteDealer dealer, Customer customer, List<CustomerVehicleModel> customerVehicles)
        {
            CompleteDealer = dealer;
            Customer = customer;
            CustomerVehicles = customerVehicles;
        }

        public override async Task BuildPages()
        {
            // The head page must exist before GeneralPreloadInformation runs, because that method
            // writes into MainPage. The body-shop reason arrives already selected, and
            // ConfirmAppointment is set to true.
            base.MainPage = new DealerSelectionViewModel() { ReasonSelected = new ReasonModel() { Reason = "Carrocería", Code = "Carrocería", IsSelected = true }, ConfirmAppointment = true };

            // Every page object is created up front. The assessors page is created in both
            // branches but is linked into the chain only when the dealer is DMS-recommended.
            AssesorsViewModel assessorsViewModel = new AssesorsViewModel();
            VehicleSelectionViewModel vehicleSelectionViewModel = new VehicleSelectionViewModel();
            MobilityPrestigeViewModel prestigeServicesViewModel = new MobilityPrestigeViewModel();
            PromoSelectionViewModel promoSelectionViewModel = new PromoSelectionViewModel();
            InsuranceTypeSelectionViewModel insuranceTypeSelectionViewModel = new InsuranceTypeSelectionViewModel();
            CarImageSelectionViewModel carImageSelectionViewModel = new CarImageSelectionViewModel();
            CalendarViewModel calendarViewModel;
            DayHoursViewModel dayHoursViewModel;
            SummaryViewModel summaryViewModel;

            // Without a DMS recommendation the chain is: main, calendar, day hours, optional
            // vehicle selection, prestige services, promo, insurance type, car image, summary. It
            // uses the DalvoRix calendar, day-hours and summary types.
            if (!CompleteDealer.Dealer.DmsRecommended)
            {
                calendarViewModel = new CalendarDalvoRixViewModel();
                dayHoursViewModel = new DayHoursDalvoRixViewModel();
                summaryViewModel = new SummaryDalvoRixViewModel();

                await GeneralPreloadInformation();

                base.MainPage.SetSuccessor(calendarViewModel);
                calendarViewModel.SetPredecessor(base.MainPage);
                calendarViewModel.SetSuccessor(dayHoursViewModel);
                dayHoursViewModel.SetPredecessor(calendarViewModel);

                // Vehicle selection is linked only for two or more vehicles. With zero or one
                // vehicle, day hours leads straight to prestige services. For example, three
                // vehicles give nine pages here and one vehicle gives eight.
                if (CustomerVehicles.Count > 1)
                {
                    dayHoursViewModel.SetSuccessor(vehicleSelectionViewModel);
                    vehicleSelectionViewModel.SetPredecessor(dayHoursViewModel);
                    vehicleSelectionViewModel.SetSuccessor(prestigeServicesViewModel);
                    prestigeServicesViewModel.SetPredecessor(vehicleSelectionViewModel);
                }
                else
                {
                    dayHoursViewModel.SetSuccessor(prestigeServicesViewModel);
                    prestigeServicesViewModel.SetPredecessor(dayHoursViewModel);
                }
                prestigeServicesViewModel.SetSuccessor(promoSelectionViewModel);
                promoSelectionViewModel.SetPredecessor(prestigeServicesViewModel);
                promoSelectionViewModel.SetSuccessor(insuranceTypeSelectionViewModel);
                insuranceTypeSelectionViewModel.SetPredecessor(promoSelectionViewModel);
                insuranceTypeSelectionViewModel.SetSuccessor(carImageSelectionViewModel);
                carImageSelectionViewModel.SetPredecessor(insuranceTypeSelectionViewModel);
                carImageSelectionViewModel.SetSuccessor(summaryViewModel);
                summaryViewModel.SetPredecessor(carImageSelectionViewModel);
            }
            else
            {
                // The DMS-recommended path uses the Dms page types and puts the assessors page
                // between the main page and the calendar. This chain is one page longer than the
                // other branch, so three vehicles give ten pages.
                calendarViewModel = new CalendarDmsViewModel();
                dayHoursViewModel = new DayHoursDmsViewModel();
                summaryViewModel = new SummaryDmsViewModel();
                await base.GeneralPreloadInformation();

                base.MainPage.SetSuccessor(assessorsViewModel);
                assessorsViewModel.SetPredecessor(base.MainPage);
                assessorsViewModel.SetSuccessor(calendarViewModel);
                calendarViewModel.SetPredecessor(assessorsViewModel);
                calendarViewModel.SetSuccessor(dayHoursViewModel);
                dayHoursViewModel.SetPredecessor(calendarViewModel);

                if (CustomerVehicles.Count > 1)
                {
                    dayHoursViewModel.SetSuccessor(vehicleSelectionViewModel);
                    vehicleSelectionViewModel.SetPredecessor(dayHoursViewModel);
                    vehicleSelectionViewModel.SetSuccessor(prestigeServicesViewModel);
                    prestigeServicesViewModel.SetPredecessor(vehicleSelectionViewModel);
                }
                else
                {
                    dayHoursViewModel.SetSuccessor(prestigeServicesViewModel);
                    prestigeServicesViewModel.SetPredecessor(dayHoursViewModel);
                }

                prestigeServicesViewModel.SetSuccessor(promoSelectionViewModel);
                promoSelectionViewModel.SetPredecessor(prestigeServicesViewModel);
                promoSelectionViewModel.SetSuccessor(insuranceTypeSelectionViewModel);
                insuranceTypeSelectionViewModel.SetPredecessor(promoSelectionViewModel);
                insuranceTypeSelectionViewModel.SetSuccessor(carImageSelectionViewModel);
                carImageSelectionViewModel.SetPredecessor(insuranceTypeSelectionViewModel);
                carImageSelectionViewModel.SetSuccessor(summaryViewModel);
                summaryViewModel.SetPredecessor(carImageSelectionViewModel);

            }

        }

        /// <summary>
        /// Returns the head of the chain. Call it after BuildPages, where the head page is created.
        /// </summary>
        public override AppointmentBaseViewModel GetMainPage()
        {
            return base.MainPage;
        }

        /// <summary>
        /// Copies the builder's inputs onto the head page and wraps the vehicle list in a new
        /// ObservableCollection, so later changes to the original list do not appear there. The
        /// work is synchronous and returns an already completed task.
        /// </summary>
        protected override Task GeneralPreloadInformation()
        {
            base.MainPage.Customer = Customer;
            base.MainPage.CompleteDealer = CompleteDealer;
            base.MainPage.CustomerVehicles = new System.Collections.ObjectModel.ObservableCollection<CustomerVehicleModel>(CustomerVehicles);

            return Task.FromResult(true);
        }
    }
}
