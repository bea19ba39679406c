/*
 * Fills the mobility and prestige service lists for the chosen dealer and lets the flow skip this
 * step when there is nothing to offer. The services come from the cached favourite dealer unless
 * another dealer was picked earlier; in that case they are fetched for that dealer, and the
 * favourite is reloaded afterwards. Each service is sorted into one of two lists by its Type, and
 * a visibility flag is raised for each list that receives at least one entry.
 */
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Logging;
using ZalreRen.Mappers;
using ZalreRen.Models;
using ZalreRen.Views.Appointment;
using System;
using CommonServiceLocator;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreRen.Library.Dtos;

namespace ZalreRen.ViewModels.Appointment
{
    public class MobilityPrestigeViewModel : AppointmentBaseViewModel
    {
        private readonly IDealerService _dealerService;

        public MobilityPrestigeViewModel()
        {
            _dealerService = ServiceLocator.Current.GetInstance<IDealerService>();
            CurrentPage = new MobilityPrestigePage(this);
        }

        protected override async Task<bool> SkipPage()
        {
            // Skips the page if loading fails or both lists come back empty, so the customer never
            // sees an empty page.
            return !await LoadDealerCardServices() || (DealerMobilityServices.Count == 0 && DealerPrestigeServices.Count == 0);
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

        private async Task<bool> LoadDealerCardServices()
        {
            // Starts from the favourite dealer's services, which are used as they are when no
            // dealer was picked or the picked dealer is the favourite.
            var completeServices = CompleteDealer.Services;

            if (DealerSelected != null && DealerSelected.Id != Customer.FavoriteDealerId)
            {
                await _dealerService.GetCompleteDealerAsync(DealerSelected.Id);
                // Read here because the next call replaces CurrentDealer.
                completeServices = _dealerService.CurrentDealer.Services;
                // The service's current dealer goes back to the favourite, which home, the dealer
                // tab and the next booking use.
                await _dealerService.GetCompleteDealerAsync(Customer.FavoriteDealerId);
            }

            // A null service list makes SkipPage skip the step.
            if (completeServices == null)
                return false;

            // Earlier lists, selections and flags are cleared so that a revisit after changing
            // dealer shows only the new dealer's services.
            DealerMobilityServices.Clear();
            MobilityServicesSelected.Clear();
            MobilityServiceSelected = null;
            DealerPrestigeServices.Clear();
            PrestigeServicesSelected.Clear();
            PrestigeServiceSelected = null;
            IsMobilityVisible = false;
            IsPrestigeVisible = false;
            completeServices.ForEach(x =>
            {
                // Types are matched exactly; a service of any other type is left out of both
                // lists.
                if (x.Type == "MOBILITY")
                {
                    DealerMobilityServices.Add(DealerMapper.MapDealerCardServicesModel(x));
                    IsMobilityVisible = true;
                }
                else if (x.Type == "PRESTIGE")
                {
                    DealerPrestigeServices.Add(DealerMapper.MapDealerCardServicesModel(x));
                    IsPrestigeVisible = true;
                }
            });
            OnPropertyChanged(nameof(IsMobilityVisible));
            OnPropertyChanged(nameof(IsPrestigeVisible));

            return true;
        }
    }
}
