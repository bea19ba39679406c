/*
 * Loads the promotions offered for the customer's device, dealer and vehicle, and skips this step
 * when none can be loaded. LoadPromos stores the device id, replaces the promo list and preselects
 * the promos already flagged as selected.
 */
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Logging;
using ZalreRen.Mappers;
using ZalreRen.Models;
using ZalreRen.Views.Appointment;
using Xamarin.Forms;

namespace ZalreRen.ViewModels.Appointment
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using ZalreRen.Library.Dtos;

    public class PromoSelectionViewModel : AppointmentBaseViewModel
    {
        private readonly ICustomerService _customerService;
        private readonly IDealerService _dealerService;

        public PromoSelectionViewModel()
        {
            _dealerService = CommonServiceLocator.ServiceLocator.Current.GetInstance<IDealerService>();
            _customerService = CommonServiceLocator.ServiceLocator.Current.GetInstance<ICustomerService>();

            CurrentPage = new PromoSelectionPage(this);
        }

        protected override async Task<bool> SkipPage()
        {
            // The page is skipped whenever LoadPromos returns false: when there are no devices,
            // when the promo list is null, or when the request fails.
            if (!await LoadPromos())
                return await Task.FromResult(true);
            return await Task.FromResult(false);
        }

        public override ICommand NextCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (IsLoading)
                        return;

                    BeginLoad();
                    try
                    {
                        await NextPage();
                    }
                    finally
                    {
                        EndLoad();
                    }
                });
            }
        }

        private async Task<bool> LoadPromos()
        {
            List<Device> listDevices = await _customerService.GetDevicesByIdAsync(Customer.Id);
            if (listDevices == null || listDevices.Count == 0)
                return false;
            // Only the first device returned is used; its id is stored in DeviceId and sent with
            // the promo request.
            DeviceId = listDevices[0].Id;

            try
            {
                // A dealer or vehicle picked earlier takes precedence; otherwise the customer's
                // favourites are used.
                List<Promo> allPromos = await _dealerService.GetPromosByIdAsync(
                    DealerSelected != null ? DealerSelected.Id : Customer.FavoriteDealerId, 
                    DeviceId,
                    VehicleSelected != null ? VehicleSelected.Id : Customer.FavoriteVehicleId);
                if (allPromos == null)
                    return false;

                PromoSelected = null;
                DealerPromos.Clear();
                PromosSelected.Clear();
                allPromos.ForEach(x => DealerPromos.Add(DealerMapper.MapDealerPromosModel(x)));
                // Promos that the mapper marks as selected start in PromosSelected, so they appear
                // preselected.
                foreach (PromoModel promoModel in DealerPromos)
                {
                    if(promoModel.IsSelected)
                        PromosSelected.Add(promoModel);
                }
                return true;
            }
            catch (Exception e)
            {
                // Only failures from the promo request and mapping are caught here; they are
                // logged, and the step is skipped.
                Log.Error(GetType().Name, "Error on GetPromosByIdAsync()", e, true);
            }

            return false;
        }
    }
}
