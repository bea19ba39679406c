/*
 * Builds the read-only summary screen for an existing appointment. BuildPages checks the runtime
 * type of the stored appointment: a DMS appointment is mapped into a SummaryDmsViewModel, and the
 * aliased Appointment type into a SummaryDalvoRixViewModel. Before mapping, the appointment is
 * also stored on the dealer service. Each mapper copies the date, slot, vehicle, dealer, reason,
 * promos, card services, images, responsibility and insurance choices into the view model. The
 * result becomes MainPage, which GetMainPage returns, so BuildPages must finish before GetMainPage
 * is called.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ZalreRen.Library.Exceptions;
using ZalreRen.Library.Utils;
using ZalreRen.Mappers;
using ZalreRen.Models;
using ZalreRen.ViewModels.Appointment;
using Xamarin.Essentials;
using Xamarin.Forms;
using Appointment = ZalreRen.Library.Dtos.Appointment;

namespace ZalreRen.Builders.Appointments
{
    public class SummaryAppointmentPageBuilder : AppointmentPageBuilderBase
    {
        /// <summary>
        /// Set once by the constructor; its runtime type alone decides which mapping path
        /// BuildPages takes.
        /// </summary>
        private Library.Dtos.AppointmentBase _appointment { get; set; }
        /// <summary>
        /// Nothing is checked here, but both mappers enumerate customerVehicles and read
        /// dealer.Dealer and dealer.Services, so these must not be null.
        /// </summary>
        public SummaryAppointmentPageBuilder(Library.Dtos.CompleteDealer dealer, Library.Dtos.Customer customer, System.Collections.Generic.List<CustomerVehicleModel> customerVehicles, Library.Dtos.AppointmentBase appointment)
        {
            CompleteDealer = dealer;
            Customer = customer;
            CustomerVehicles = customerVehicles;
            _appointment = appointment;
        }

        public override async Task BuildPages()
        {
            // Starts as null so the check below can tell when the appointment matched neither
            // type.
            SummaryViewModel summaryViewModel = null;

            if (_appointment is Library.Dtos.DmsAppointment)
            {
                summaryViewModel = new SummaryDmsViewModel();

                var dmsAppointment = (Library.Dtos.DmsAppointment)_appointment;
                // The dealer service receives the appointment before the mapping call, which may
                // itself call the dealer service to fetch a dealer.
                _dealerService.DmsAppointment = dmsAppointment;

                await MapDmsSummaryViewModel(summaryViewModel, dmsAppointment);
            }
            

            if (_appointment is Appointment)
            {
                summaryViewModel = new SummaryDalvoRixViewModel();

                var appointment = (Appointment)_appointment;
                _dealerService.Appointment = appointment;

                await MapDalvoRixSummaryViewModel(summaryViewModel, appointment);
                
            }

            // This is reached with a null view model only for an AppointmentBase that is neither a
            // DmsAppointment nor an Appointment.
            if (summaryViewModel == null)
            {
                throw new AppointmentException(
                    $"SummaryViewModel is null. There's any valid condition to determine wether the appointment is Dms or DalvoRix");
            }
            
            summaryViewModel.ConfirmAppointment = false;

            // MainPage must be assigned before the preload step, because the override below writes
            // to it.
            this.MainPage = summaryViewModel;
            
            // Only the Appointment path runs the override below, which copies customer, dealer and
            // vehicles; the DMS path explicitly calls the base class implementation instead.
            if (_appointment is Appointment)
            {
                await this.GeneralPreloadInformation();
            }
            else
            {
                await base.GeneralPreloadInformation();
            }
            
            
        }

        /// <summary>
        /// Optional lists that are null leave the matching view model properties untouched rather
        /// than set to empty.
        /// </summary>
        private async Task MapDalvoRixSummaryViewModel(SummaryViewModel summaryViewModel, Appointment appointment)
        {
            // Slot is a Unix time value: FromUnixTime converts it for the date, while the
            // SlotModel keeps the raw value.
            summaryViewModel.DateSelected = appointment.Slot.FromUnixTime();

            summaryViewModel.SlotSelected = new SlotModel { DateAndHour = appointment.Slot };

            // VehicleSelected becomes null when no customer vehicle has the appointment's
            // VehicleId.
            summaryViewModel.VehicleSelected = CustomerVehicles.FirstOrDefault(x => x.Id == appointment.VehicleId);

            summaryViewModel.CustomerVehicles = new System.Collections.ObjectModel.ObservableCollection<CustomerVehicleModel>(CustomerVehicles);

            // A remote lookup happens only when the appointment's dealer differs from the
            // preloaded dealer.
            summaryViewModel.DealerSelected = appointment.DealerId == CompleteDealer.Dealer.Id
                                            ? DealerMapper.MapDealerModel(CompleteDealer.Dealer)
                                            : DealerMapper.MapDealerModel(await _dealerService.GetDealerByIdAsync(appointment.DealerId));

            // Reason is read without a null check, so the appointment must carry one.
            summaryViewModel.ReasonSelected = new ReasonModel { Code = appointment.Reason.Code, Reason = appointment.Reason.Description };

            if (appointment.PromoIds != null)
            {
                summaryViewModel.PromosSelected = new System.Collections.ObjectModel.ObservableCollection<PromoModel>(appointment.PromoIds.Select(x => DealerMapper.MapDealerPromosModel(x)));
            }

            if (appointment.PrestigeServiceCardIds != null)
            {
                // Example: card ids [3] with services {3 PRESTIGE, 3 MOBILITY, 5 PRESTIGE} keep
                // only the first service.
                summaryViewModel.PrestigeServicesSelected =
                    new System.Collections.ObjectModel.ObservableCollection<CardServiceModel>(CompleteDealer.Services
                                                                                                            .Where(x => x.Type == "PRESTIGE" && appointment.PrestigeServiceCardIds.Contains(x.ServiceId))
                                                                                                            .Select(x => DealerMapper.MapDealerCardServicesModel(x))
                                                                                                            .ToList());
            }

            if (appointment.MobilityServiceCardIds != null)
            {
                summaryViewModel.MobilityServicesSelected =
                    new System.Collections.ObjectModel.ObservableCollection<CardServiceModel>(CompleteDealer.Services
                                                                                                            .Where(x => x.Type == "MOBILITY" && appointment.MobilityServiceCardIds.Contains(x.ServiceId))
                                                                                                            .Select(x => DealerMapper.MapDealerCardServicesModel(x))
                                                                                                            .ToList());

            }

            if (appointment.Images != null)
            {
                // Images are appended to the view model's existing collection. Each Url is parsed
                // with new Uri, which throws on a malformed address.
                appointment.Images.ForEach(x => summaryViewModel.Images.Add(new AppointmentImageModel
                                                            {
                                                                ImageSource = ImageSource.FromUri(new Uri(x.Url))
                                                            }));
            }

            // A null IsResponsible leaves both flags false; true sets only
            // IsUserResponsableSelected, and false sets only IsUserNotResponsableSelected.
            summaryViewModel.IsUserNotResponsableSelected = appointment.IsResponsible.HasValue && !appointment.IsResponsible.Value;
            summaryViewModel.IsUserResponsableSelected = appointment.IsResponsible.HasValue && appointment.IsResponsible.Value;

            // A null value leaves both insurance options unset; false selects ThirdParty and true
            // selects AllRisk.
            if (appointment.ComprehensiveInsurance.HasValue)
            {

                if (!appointment.ComprehensiveInsurance.Value)
                {
                    summaryViewModel.ThirdPartyInsurance =
                        new InsuranceModel("ThirdParty", Color.Transparent, true);
                }
                else
                {
                    summaryViewModel.AllRiskInsurance =
                        new InsuranceModel("AllRisk", Color.Transparent, true);
                }
            }
        }

        /// <summary>
        /// Follows the same shape as the DalvoRix mapper, but reads from DMS fields. PromoIds and
        /// ServiceIds are used without null checks, so both must be present.
        /// </summary>
        private async Task MapDmsSummaryViewModel(SummaryViewModel summaryViewModel, Library.Dtos.DmsAppointment appointment)
        {
            summaryViewModel.DateSelected = appointment.AppointmentDate.FromUnixTime();

            // The slot is set only when a dealer slot exists, using its From value.
            if(appointment.DealerSlot != null)
            {
                summaryViewModel.SlotSelected = new SlotModel { DateAndHour = appointment.DealerSlot.From };
            }

            summaryViewModel.VehicleSelected = CustomerVehicles.FirstOrDefault(x => x.Id == appointment.VehicleId);

            summaryViewModel.CustomerVehicles = new System.Collections.ObjectModel.ObservableCollection<CustomerVehicleModel>(CustomerVehicles);

            summaryViewModel.DealerSelected = appointment.DealerId == CompleteDealer.Dealer.Id
                                            ? DealerMapper.MapDealerModel(CompleteDealer.Dealer)
                                            : DealerMapper.MapDealerModel(await _dealerService.GetDealerByIdAsync(appointment.DealerId));

            // The assessor is optional and left unset when absent.
            if(appointment.Assessor != null)
            {
                summaryViewModel.AssessorSelected = new AssessorModel { Code = appointment.Assessor.Code, Name = appointment.Assessor.Name };
            }

            // The reason comes from the intervention's code and name.
            summaryViewModel.ReasonSelected = new ReasonModel { Code = appointment.Intervention.Code, Reason = appointment.Intervention.Name };

            summaryViewModel.PromosSelected = new System.Collections.ObjectModel.ObservableCollection<PromoModel>(appointment.PromoIds.Select(x => DealerMapper.MapDealerPromosModel(x)));

            // A single ServiceIds list feeds both categories, split by Type. Example: ids [3,5]
            // with 3 PRESTIGE and 5 MOBILITY puts 3 here and 5 below.
            summaryViewModel.PrestigeServicesSelected =
                new System.Collections.ObjectModel.ObservableCollection<CardServiceModel>(CompleteDealer.Services
                                                                                                        .Where(x => x.Type == "PRESTIGE" && appointment.ServiceIds.Contains(x.ServiceId))
                                                                                                        .Select(x => DealerMapper.MapDealerCardServicesModel(x))
                                                                                                        .ToList());

            summaryViewModel.MobilityServicesSelected =
                new System.Collections.ObjectModel.ObservableCollection<CardServiceModel>(CompleteDealer.Services
                                                                                                        .Where(x => x.Type == "MOBILITY" && appointment.ServiceIds.Contains(x.ServiceId))
                                                                                                        .Select(x => DealerMapper.MapDealerCardServicesModel(x))
                                                                                                        .ToList());

            if (appointment.Images != null)
            {
                appointment.Images.ForEach(x => summaryViewModel.Images.Add(new AppointmentImageModel
                                                            {
                                                                ImageSource = ImageSource.FromUri(new Uri(x.Url))
                                                            }));
            }

            summaryViewModel.IsUserNotResponsableSelected = appointment.IsResponsible.HasValue && !appointment.IsResponsible.Value;
            summaryViewModel.IsUserResponsableSelected = appointment.IsResponsible.HasValue && appointment.IsResponsible.Value;

            if(appointment.ComprehensiveInsurance.HasValue)
            {

                if (!appointment.ComprehensiveInsurance.Value)
                {
                    summaryViewModel.ThirdPartyInsurance =
                        new InsuranceModel("ThirdParty", Color.Transparent, true);
                }
                else
                {
                    summaryViewModel.AllRiskInsurance =
                        new InsuranceModel("AllRisk", Color.Transparent, true);
                }
            }
        }

        /// <summary>
        /// Returns null until BuildPages has assigned MainPage.
        /// </summary>
        public override AppointmentBaseViewModel GetMainPage()
        {
            return this.MainPage;
        }

        /// <summary>
        /// Works synchronously and returns an already completed task. The vehicles are copied into
        /// a new collection rather than shared with the builder.
        /// </summary>
        protected override Task GeneralPreloadInformation()
        {
            this.MainPage.Customer = this.Customer;
            this.MainPage.CompleteDealer = this.CompleteDealer;
            this.MainPage.CustomerVehicles = new System.Collections.ObjectModel.ObservableCollection<CustomerVehicleModel>(this.CustomerVehicles);

            return Task.FromResult(true);
        }
    }

    public enum AppointmentTypeEnum
    {
        AUTO,
        DMS,
        DALVORIX,
        ACCIDENT,
        SUMMARY
    }
}
