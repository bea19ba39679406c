/*
 * Shared base for the appointment page builders. Each builder creates a chain of view models whose
 * first page GetMainPage returns. The base holds the dealer, customer and vehicles the chain works
 * on. By default it preloads the dealer's appointment information into the main page under a
 * loading dialog.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Models;
using ZalreRen.ViewModels.Appointment;
using CommonServiceLocator;
using Acr.UserDialogs;

namespace ZalreRen.Builders.Appointments
{
    public abstract class AppointmentPageBuilderBase
    {
        protected readonly IDealerService _dealerService;
        readonly IDealerAppointmentService _dealerAppointmentService;

        /// <summary>
        /// BuildPages must assign this before GeneralPreloadInformation runs, because the preload
        /// writes straight into it.
        /// </summary>
        protected AppointmentBaseViewModel MainPage;
        public abstract Task BuildPages();

        public abstract AppointmentBaseViewModel GetMainPage();

        protected CompleteDealer CompleteDealer { get; set; }
        public virtual DealerAppointmentInformation DealerAppointmentInformation { get; set; }
        protected Customer Customer { get; set; }
        protected List<CustomerVehicleModel> CustomerVehicles { get; set; }

        public AppointmentPageBuilderBase()
        {
            _dealerAppointmentService = ServiceLocator.Current.GetInstance<IDealerAppointmentService>();
            _dealerService = ServiceLocator.Current.GetInstance<IDealerService>();

        }

        protected virtual async Task GeneralPreloadInformation()
        {
            // The loading dialog is disposed when the block exits, including when the service call
            // throws.
            using (var loading = UserDialogs.Instance.Loading("Conectando con tu Servicio Oficial ..."))
            {
                DealerAppointmentInformation =
                    await _dealerAppointmentService.GetDealerAppointmentInformationAsync(CompleteDealer.Dealer.Id);
                MainPage.DealerAppointmentInformation = DealerAppointmentInformation;
                MainPage.Customer = Customer;
                MainPage.CompleteDealer = CompleteDealer;
                // The page gets its own ObservableCollection copy, so adding to it or removing
                // from it leaves the builder's list unchanged.
                MainPage.CustomerVehicles = new ObservableCollection<CustomerVehicleModel>(CustomerVehicles);
            }
        }
    }
}
