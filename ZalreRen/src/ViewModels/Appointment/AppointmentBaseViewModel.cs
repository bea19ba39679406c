/*
 * Base for the view models of a multi-step appointment flow, linked into a chain through successor
 * references. OpenCurrentPage either skips a step by forwarding straight to the next one, or loads
 * data, pushes the step's page and runs its appearing hook. NextPage hands the shared appointment
 * state to the successor through SetSuccessorData and opens it, or pops to the root page when no
 * successor exists. Single-choice selection properties make the chosen item the only flagged one
 * in its list, while services and promos toggle in and out of their selected collections. The DMS
 * properties classify the appointment from the dealer and availability flags.
 */
using ZalreRen.Library.Dtos;
using ZalreRen.Models;
using ZalreRen.Views.Appointment;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZalreRen.ViewModels.Appointment
{
    /// <summary>
    /// Subclasses supply NextCommand and may override SkipPage, Load, PageAppearing,
    /// PreviousCommand and DateSelected. The shared state lives in public properties so that
    /// SetSuccessorData can copy it from one step to the next.
    /// </summary>
    public abstract class AppointmentBaseViewModel : BaseViewModel
    {
        /// <summary>
        /// NextPage reads successor, and a null successor ends the flow. SetSuccessor and
        /// SetPredecessor only store the references, so the chain must be wired before the first
        /// OpenCurrentPage.
        /// </summary>
        protected AppointmentBaseViewModel successor;
        protected AppointmentBaseViewModel predecessor;

        public DealerAppointmentInformation DealerAppointmentInformation { get; set; }
        public CompleteDealer CompleteDealer { get; set; }
        public Customer Customer { get; set; }

        /// <summary>
        /// AssessorSlotSelected matches these against SlotSelected by start time. SetSuccessorData
        /// copies them item by item into the successor.
        /// </summary>
        public List<AssessorSlot> AssessorSlots = new List<AssessorSlot>();
        public void SetSuccessor(AppointmentBaseViewModel successor) { this.successor = successor; }
        public void SetPredecessor(AppointmentBaseViewModel predecessor) { this.predecessor = predecessor;}

        public async Task OpenCurrentPage()
        {
            // A skipped step neither loads nor pushes a page. Control passes at once to NextPage,
            // which copies this step's state onward, so a run of skippable steps is passed through
            // recursively.
            bool canSkip = await SkipPage();
            if (canSkip)
            {
                await NextPage();
                return;
            }

            // Load runs before the push so the page binds to filled collections, and PageAppearing
            // runs only after the push completes. CurrentPage must already be set, because
            // NextPage assigns it only for the calendar step.
            await Load();
            await Application.Current.MainPage.Navigation.PushAsync(CurrentPage);
            await PageAppearing();
        }

        public async Task ExitWorkFlow()
        {
            // Pops every page the chain has pushed, back to the navigation root.
            await Application.Current.MainPage.Navigation.PopToRootAsync();
        }

        /// <summary>
        /// The default hooks never skip and do nothing on load or appear. Because they return
        /// completed tasks, the awaits in OpenCurrentPage continue without delay.
        /// </summary>
        protected virtual Task<bool> SkipPage()
        {
            return Task.FromResult(false);
        }

        protected virtual Task Load()
        {
            return Task.FromResult(true);
        }

        protected virtual Task PageAppearing()
        {
            return Task.FromResult(true);
        }


        /// <summary>
        /// These are the lists of choices and chosen items that the pages show, and the
        /// single-choice setters below walk them to clear IsSelected. SetSuccessorData copies only
        /// Slots, CustomerVehicles, Reasons, Images and the three ...Selected collections, so each
        /// step must fill the others itself.
        /// </summary>
        public ObservableCollection<CardServiceModel> DealerMobilityServices { get; set; } = new ObservableCollection<CardServiceModel>();
        public ObservableCollection<CardServiceModel> MobilityServicesSelected { get; set; } = new ObservableCollection<CardServiceModel>();
        public ObservableCollection<ReasonModel> Reasons { get; set; } = new ObservableCollection<ReasonModel>();
        public ObservableCollection<CustomerVehicleModel> CustomerVehicles { get; set; } = new ObservableCollection<CustomerVehicleModel>();
        public ObservableCollection<SlotModel> Slots { get; set; } = new ObservableCollection<SlotModel>();
        public ObservableCollection<AssessorModel> Assessors { get; set; } = new ObservableCollection<AssessorModel>();
        public ObservableCollection<CardServiceModel> DealerPrestigeServices { get; set; } = new ObservableCollection<CardServiceModel>();
        public ObservableCollection<CardServiceModel> PrestigeServicesSelected { get; set; } = new ObservableCollection<CardServiceModel>();
        public ObservableCollection<PromoModel> DealerPromos { get; set; } = new ObservableCollection<PromoModel>();
        public ObservableCollection<PromoModel> PromosSelected { get; set; } = new ObservableCollection<PromoModel>();
        public ObservableCollection<DealerModel> DealersSearched { get; set; } = new ObservableCollection<DealerModel>();
        public ObservableCollection<AppointmentImageModel> Images { get; set; } = new ObservableCollection<AppointmentImageModel>();
        public ObservableCollection<DayMomentModel> DayMoments { get; set; } = new ObservableCollection<DayMomentModel>();
        public ObservableCollection<InsuranceModel> Insurances { get; set; } = new ObservableCollection<InsuranceModel>();

        public List<DealerModel> Dealers { get; set; } = new List<DealerModel>();
        public string DeviceId { get; set; }
        public bool IsPrestigeVisible { get; set; }
        public bool IsMobilityVisible { get; set; }
        /// <summary>
        /// Default insurance options, unselected and transparent. They are passed to the successor
        /// by reference, so every step shares and changes the same two instances.
        /// </summary>
        public InsuranceModel AllRiskInsurance { get; set; } = new InsuranceModel("AllRisk", Color.Transparent, false);
        public InsuranceModel ThirdPartyInsurance { get; set; } = new InsuranceModel("ThirdParty", Color.Transparent, false);
        public bool? IsUserResponsableSelected { get; set; }
        public bool? IsUserNotResponsableSelected { get; set; }
        public bool ConfirmAppointment { get; set; }

        #region selected

        private AssessorModel _assessorSelected;
        /// <summary>
        /// Single-choice setter: it clears IsSelected on every other assessor in Assessors and then
        /// marks the new one. Setting null clears them all. An item that is not in Assessors keeps
        /// its flag.
        /// </summary>
        public AssessorModel AssessorSelected
        {
            get
            {
                return _assessorSelected;
            }
            set
            {
                _assessorSelected = value;
                if (Assessors != null)
                {
                    foreach (var assessor in Assessors)
                    {
                        if (assessor != _assessorSelected)
                        {
                            assessor.IsSelected = false;
                        }
                    }
                }
                if (_assessorSelected != null)
                {
                    _assessorSelected.IsSelected = true;
                }
                OnPropertyChanged("AssessorSelected");
            }
        }

        private CustomerVehicleModel _vehicleSelected;
        public CustomerVehicleModel VehicleSelected
        {
            get
            {
                // Falls back lazily to the vehicle whose Id equals the customer's favourite. The
                // match is cached but is not flagged IsSelected. With no match the value stays
                // null and the list is searched again on every read. Customer must be set whenever
                // CustomerVehicles holds items.
                if (_vehicleSelected == null)
                    _vehicleSelected = CustomerVehicles.FirstOrDefault(x => x.Id == Customer.FavoriteVehicleId);
                return _vehicleSelected;
            }
            set
            {
                _vehicleSelected = value;
                if (CustomerVehicles != null)
                {
                    foreach (var customerVehicle in CustomerVehicles)
                    {
                        if (customerVehicle != _vehicleSelected)
                        {
                            customerVehicle.IsSelected = false;
                        }
                    }
                }
                if (_vehicleSelected != null)
                {
                    _vehicleSelected.IsSelected = true;
                }
                OnPropertyChanged("VehicleSelected");
            }
        }

        private ReasonModel _reasonSelected;
        /// <summary>
        /// Uses the same single-choice pattern as AssessorSelected, over Reasons.
        /// </summary>
        public ReasonModel ReasonSelected
        {
            get
            {
                return _reasonSelected;
            }
            set
            {
                _reasonSelected = value;
                if (Reasons != null)
                {
                    foreach (var reason in Reasons)
                    {
                        if (reason != _reasonSelected)
                        {
                            reason.IsSelected = false;
                        }
                    }
                }
                if (_reasonSelected != null)
                {
                    _reasonSelected.IsSelected = true;
                }
                OnPropertyChanged("ReasonSelected");
            }
        }

        private CardServiceModel _mobilityServiceSelected;
        public CardServiceModel MobilityServiceSelected
        {
            get
            {
                return _mobilityServiceSelected;
            }
            set
            {
                // Multi-choice toggle: each assignment flips IsSelected and then adds or removes
                // the item to match. For example, card A starts unselected; setting it once makes
                // IsSelected true and adds A, and setting it again makes it false and removes A.
                // Because the setter is not idempotent, SetSuccessorData copies
                // MobilityServicesSelected rather than this property.
                _mobilityServiceSelected = value;
                if (_mobilityServiceSelected != null)
                {
                    _mobilityServiceSelected.IsSelected = !_mobilityServiceSelected.IsSelected;
                    if (_mobilityServiceSelected.IsSelected)
                    {
                        MobilityServicesSelected.Add(_mobilityServiceSelected);
                    }
                    else
                    {
                        MobilityServicesSelected.Remove(_mobilityServiceSelected);
                    }
                }
                OnPropertyChanged("MobilityServiceSelected");
            }
        }

        private CardServiceModel _prestigeServiceSelected;
        /// <summary>
        /// Works the same way as MobilityServiceSelected, over PrestigeServicesSelected.
        /// </summary>
        public CardServiceModel PrestigeServiceSelected
        {
            get
            {
                return _prestigeServiceSelected;
            }
            set
            {
                _prestigeServiceSelected = value;

                if (_prestigeServiceSelected != null)
                {
                    _prestigeServiceSelected.IsSelected = !_prestigeServiceSelected.IsSelected;
                    if (_prestigeServiceSelected.IsSelected)
                    {
                        PrestigeServicesSelected.Add(_prestigeServiceSelected);
                    }
                    else
                    {
                        PrestigeServicesSelected.Remove(_prestigeServiceSelected);
                    }
                }
                OnPropertyChanged("PrestigeServiceSelected");
            }
        }

        private PromoModel _promoSelected;
        public PromoModel PromoSelected
        {
            get
            {
                return _promoSelected;
            }
            set
            {
                _promoSelected = value;
                // Promos titled "happy service" or "oferta happy service", compared in lower case,
                // are stored as the last pick but are never toggled or added to PromosSelected.
                // Any other promo toggles the way the service cards do.
                if (_promoSelected != null && _promoSelected.Title.ToLower() != "happy service" && _promoSelected.Title.ToLower() != "oferta happy service")
                {
                    _promoSelected.IsSelected = !_promoSelected.IsSelected;
                    if (_promoSelected.IsSelected)
                    {
                        PromosSelected.Add(_promoSelected);
                    }
                    else
                    {
                        PromosSelected.Remove(_promoSelected);
                    }
                }
                OnPropertyChanged("PromoSelected");
            }
        }

        private DealerModel _dealerSelected;
        /// <summary>
        /// Single choice over DealersSearched, not Dealers, so items in Dealers are never cleared
        /// here.
        /// </summary>
        public DealerModel DealerSelected
        {
            get
            {
                return _dealerSelected;
            }
            set
            {
                _dealerSelected = value;
                if (DealersSearched != null)
                {
                    foreach (var dealer in DealersSearched)
                    {
                        if (dealer != _dealerSelected)
                        {
                            dealer.IsSelected = false;
                        }
                    }
                }
                if (_dealerSelected != null)
                {
                    _dealerSelected.IsSelected = true;
                }
                OnPropertyChanged("DealerSelected");
            }
        }

        private DayMomentModel _dayMomentSelected;
        /// <summary>
        /// Single choice over DayMoments.
        /// </summary>
        public DayMomentModel DayMomentSelected
        {
            get
            {
                return _dayMomentSelected;
            }
            set
            {
                _dayMomentSelected = value;
                if (DayMoments != null)
                {
                    foreach (var dayMoment in DayMoments)
                    {
                        if (dayMoment != _dayMomentSelected)
                        {
                            dayMoment.IsSelected = false;
                        }
                    }
                }
                if (_dayMomentSelected != null)
                {
                    _dayMomentSelected.IsSelected = true;
                }
                OnPropertyChanged("DayMomentSelected");
            }
        }

        private SlotModel _slotSelected;
        public SlotModel SlotSelected
        {
            get
            {
                return _slotSelected;
            }
            set
            {
                _slotSelected = value;
                if (Slots != null)
                {
                    foreach (var slot in Slots)
                    {
                        if (slot != _slotSelected)
                        {
                            slot.IsSelected = false;
                        }
                    }
                }
                if (_slotSelected != null)
                {
                    _slotSelected.IsSelected = true;
                }
                // DateAndHourSelected is derived from the slot, so its change is raised here as
                // well.
                OnPropertyChanged("SlotSelected");
                OnPropertyChanged("DateAndHourSelected");
            }
        }

        /// <summary>
        /// Returns the assessor slot whose From equals the chosen slot's DateAndHour. It returns
        /// null when no slot is chosen or none matches. It raises no change notification of its
        /// own.
        /// </summary>
        public AssessorSlot AssessorSlotSelected
        {
            get
            {
                if (SlotSelected != null)
                {
                    return AssessorSlots.FirstOrDefault(c => c.From == SlotSelected.DateAndHour);
                }
                return null;
            }
        }

        /// <summary>
        /// Returns an empty string when no slot is chosen, otherwise the slot's own formatted text.
        /// DateSelected is not read here, even though its setter raises this property.
        /// </summary>
        public string DateAndHourSelected
        {
            get
            {
                if (Slots == null || SlotSelected == null)
                {
                    return string.Empty;
                }
                else
                {
                    return SlotSelected.DateAndHourString;
                }
            }
        }

        private DateTime _dateSelected;
        /// <summary>
        /// Virtual so that a step can react to date changes. SetSuccessorData assigns it on the
        /// successor, which runs any override.
        /// </summary>
        public virtual DateTime DateSelected
        {
            get
            {
                return _dateSelected;
            }
            set
            {
                _dateSelected = value;
                OnPropertyChanged("DateSelected");
                OnPropertyChanged("DateAndHourSelected");
            }
        }

        /// <summary>
        /// Together with the two properties below, this puts every dealer into exactly one case:
        /// recommended and available is full, recommended but unavailable is partial, and not
        /// recommended is DalvoRix. CompleteDealer, and for the first two also
        /// DealerAppointmentInformation, must be set before reading.
        /// </summary>
        public bool IsFullDmsAppointment
        {
            get
            {
                return CompleteDealer.Dealer.DmsRecommended && DealerAppointmentInformation.DmsAvailable;
            }
        }
        /// <summary>
        /// The dealer is DMS-recommended, but DMS is not available, so a part of the day is booked.
        /// </summary>
        public bool IsPartialDmsAppointment
        {
            get
            {
                return CompleteDealer.Dealer.DmsRecommended && !DealerAppointmentInformation.DmsAvailable;
            }
        }
        /// <summary>
        /// Depends only on the dealer not being DMS-recommended.
        /// </summary>
        public bool IsDalvoRixAppointment
        {
            get
            {
                return !CompleteDealer.Dealer.DmsRecommended;
            }
        }

        #endregion selected

        /// <summary>
        /// Builds a new Command on every read, and that command pops only the top page. The
        /// predecessor is not consulted, and the earlier step's view model keeps its own state.
        /// </summary>
        public virtual ICommand PreviousCommand
        {
            get
            {
                return new Command(
                    async () =>
                    {
                        await Application.Current.MainPage.Navigation.PopAsync();
                    });
            }
        }

        /// <summary>
        /// Each concrete step defines its own forward action.
        /// </summary>
        public abstract ICommand NextCommand { get; }        

        /// <summary>
        /// A null successor ends the flow. SetSuccessorData returns false only in that case, and the
        /// navigation stack is then popped to root.
        /// </summary>
        protected async Task NextPage()
        {
            var isViewModelSet = SetSuccessorData(successor);

            if (isViewModelSet)
            {
                // Only a successor whose type is exactly CalendarDmsViewModel gets a fresh
                // CalendarPage bound to it, replacing any page it held. A subclass of it fails
                // this type equality, and every other successor must already carry a CurrentPage.
                if (successor.GetType() == new CalendarDmsViewModel().GetType())
                {
                    successor.CurrentPage = new CalendarPage((CalendarDmsViewModel)successor);
                }

                // The successor may itself skip and forward again, so a single Next can advance
                // several steps.
                await successor.OpenCurrentPage();
            }
            else
            {
                await ExitWorkFlow();
            }
        }

        /// <summary>
        /// Copies the shared appointment state into the given view model and returns true. Returns
        /// false when the target is null.
        /// </summary>
        protected bool SetSuccessorData(AppointmentBaseViewModel appointmentBaseViewModel)
        {
            if (appointmentBaseViewModel == null)
                return false;
            // These are assigned as references, so the customer, dealer and information objects
            // are shared by all steps.
            appointmentBaseViewModel.Customer = Customer;
            appointmentBaseViewModel.CompleteDealer = CompleteDealer;
            appointmentBaseViewModel.DealerAppointmentInformation = DealerAppointmentInformation;
            // The selection setters run on the successor while its lists still hold earlier items,
            // so they clear stale IsSelected flags there before the lists below are replaced.
            // Reading VehicleSelected here may also pick the favourite vehicle through its getter.
            appointmentBaseViewModel.AssessorSelected = AssessorSelected;
            appointmentBaseViewModel.VehicleSelected = VehicleSelected;
            appointmentBaseViewModel.ThirdPartyInsurance = ThirdPartyInsurance;
            appointmentBaseViewModel.AllRiskInsurance = AllRiskInsurance;
            appointmentBaseViewModel.IsUserNotResponsableSelected = IsUserNotResponsableSelected;
            appointmentBaseViewModel.IsUserResponsableSelected = IsUserResponsableSelected;
            appointmentBaseViewModel.DateSelected = DateSelected;
            appointmentBaseViewModel.DealerSelected = DealerSelected;
            appointmentBaseViewModel.SlotSelected = SlotSelected;
            appointmentBaseViewModel.DayMomentSelected = DayMomentSelected;
            appointmentBaseViewModel.ReasonSelected = ReasonSelected;
            appointmentBaseViewModel.DeviceId = DeviceId;
            appointmentBaseViewModel.ConfirmAppointment = ConfirmAppointment;

            // Each list is emptied and then refilled item by item. The successor therefore keeps
            // its own collection objects and their bindings, but holds the same item instances, so
            // an IsSelected change on an item shows in both steps.
            appointmentBaseViewModel.Slots?.Clear();
            appointmentBaseViewModel.CustomerVehicles?.Clear();
            appointmentBaseViewModel.AssessorSlots?.Clear();
            appointmentBaseViewModel.Reasons?.Clear();
            appointmentBaseViewModel.MobilityServicesSelected?.Clear();
            appointmentBaseViewModel.PromosSelected?.Clear();
            appointmentBaseViewModel.PrestigeServicesSelected?.Clear();

            Slots.ForEach(x =>
            {
                appointmentBaseViewModel.Slots.Add(x);
            });

            CustomerVehicles.ForEach(x =>
            {
                appointmentBaseViewModel.CustomerVehicles.Add(x);
            });

            AssessorSlots.ForEach(x =>
            {
                appointmentBaseViewModel.AssessorSlots.Add(x);
            });

            Reasons.ForEach(x =>
            {
                appointmentBaseViewModel.Reasons.Add(x);
            });

            MobilityServicesSelected.ForEach(x =>
            {
                appointmentBaseViewModel.MobilityServicesSelected.Add(x);
            });

            PrestigeServicesSelected.ForEach(x =>
            {
                appointmentBaseViewModel.PrestigeServicesSelected.Add(x);
            });

            PromosSelected.ForEach(x =>
            {
                appointmentBaseViewModel.PromosSelected.Add(x);
            });

            // Images are replaced only when this step has some, so an empty list here leaves the
            // successor's images untouched.
            if (Images.Any())
            {
                appointmentBaseViewModel.Images?.Clear();

                Images.ForEach(x =>
                {
                    appointmentBaseViewModel.Images.Add(x);
                });
            }

            return true;
        }

        /// <summary>
        /// The page that OpenCurrentPage pushes. For the calendar step, NextPage sets it.
        /// </summary>
        public Page CurrentPage { get; set; }
    }
}
