/*
 * Extends an existing appointment flow with the car body steps. It takes the dealer, customer,
 * vehicles and appointment information from a predecessor page and links a new chain after it.
 * BuildPages creates the main page and copies that data into it without any service call. It then
 * picks a DMS or DalvoRix summary and links the main, promo, insurance type, car image and summary
 * pages in both directions, with the predecessor placed before main.
 */
using ZalreRen.Library.Exceptions;
using ZalreRen.ViewModels.Appointment;
using System.Linq;
using System.Threading.Tasks;
using ZalreRen.Library.Dtos;
using ZalreRen.Models;

namespace ZalreRen.Builders.Appointments
{
    public class CarBodyAppointmentPageBuilder : AppointmentPageBuilderBase
    {
        readonly AppointmentBaseViewModel _predecessor;

        public CarBodyAppointmentPageBuilder(AppointmentBaseViewModel predecessor) :
            base()
        {
            // A null predecessor is rejected at construction, because every later step reads from
            // it.
            _predecessor = predecessor ?? throw new AppointmentException("Predecessor AppointmentBaseViewModel cannot be null");
            CompleteDealer = _predecessor.CompleteDealer;
            Customer = _predecessor.Customer;
            // ToList makes a new list, so the builder's vehicles are separate from the
            // predecessor's collection.
            CustomerVehicles = _predecessor.CustomerVehicles.ToList<CustomerVehicleModel>();
            DealerAppointmentInformation = _predecessor.DealerAppointmentInformation;
        }

        public override async Task BuildPages()
        {
            MainPage = new MobilityPrestigeViewModel()
            {
                ConfirmAppointment = true
            };

            await GeneralPreloadInformation();

            PromoSelectionViewModel promoSelectionViewModel = new PromoSelectionViewModel();
            InsuranceTypeSelectionViewModel insuranceTypeSelection = new InsuranceTypeSelectionViewModel();
            CarImageSelectionViewModel carImageSelection = new CarImageSelectionViewModel();
            SummaryViewModel summaryViewModel = null;
            // The DalvoRix summary is used when the dealer is not DMS-recommended. The DMS
            // summary is used only when the dealer is DMS-recommended and the predecessor is a
            // full or partial DMS appointment. Any other case throws, after MainPage has already
            // been filled.
            if (!CompleteDealer.Dealer.DmsRecommended)
            {
                summaryViewModel = new SummaryDalvoRixViewModel();
            }
            else if (_predecessor.IsFullDmsAppointment || _predecessor.IsPartialDmsAppointment)
            {
                summaryViewModel = new SummaryDmsViewModel();
            }

            if (summaryViewModel == null)
            {
                throw new AppointmentException("SummaryViewModel is null. There's any valid condition to determine wether the appointment is Dms or DalvoRix");
            }

            // With this order the flow runs main, promo, insurance type, car image and summary:
            // five pages after the predecessor.
            MainPage.SetSuccessor(promoSelectionViewModel);
            // This is the only link back to the earlier chain; the predecessor's own successor is
            // not changed here.
            MainPage.SetPredecessor(_predecessor);

            promoSelectionViewModel.SetPredecessor(MainPage);

            promoSelectionViewModel.SetSuccessor(insuranceTypeSelection);
            insuranceTypeSelection.SetPredecessor(promoSelectionViewModel);

            insuranceTypeSelection.SetSuccessor(carImageSelection);
            carImageSelection.SetPredecessor(insuranceTypeSelection);

            carImageSelection.SetSuccessor(summaryViewModel);
            summaryViewModel.SetPredecessor(carImageSelection);
        }

        public override AppointmentBaseViewModel GetMainPage()
        {
            return MainPage;
        }

        /// <summary>
        /// Reuses the information copied from the predecessor instead of fetching it again, so no
        /// loading dialog is shown. The returned task is already complete.
        /// </summary>
        protected override Task GeneralPreloadInformation()
        {
            MainPage.DealerAppointmentInformation = DealerAppointmentInformation;
            MainPage.Customer = Customer;
            MainPage.CompleteDealer = CompleteDealer;
            MainPage.CustomerVehicles = new System.Collections.ObjectModel.ObservableCollection<ZalreRen.Models.CustomerVehicleModel>(CustomerVehicles);
            return Task.FromResult(true);
        }
    }
}
