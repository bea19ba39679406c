/*
 * Runs a multi-page flow that books a workshop appointment with a dealer. It first loads dealers,
 * measures their distance from the device and puts the favourite first, then loads the chosen
 * dealer's vehicles, reasons, card services, promotions and free times before sending the booking.
 * Dealer.DmsRecommended and DealerAppointmentInformation.DmsAvailable pick one of three modes:
 * full DMS (assessor and timed slot), partial DMS (a moment of the day) or legacy booking (timed
 * slot, no assessor). Selection setters mark one item and copy it into a *Response property, and
 * commands check those values before pushing the next page.
 */
using ZalreRen.Library;
using ZalreRen.Library.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Essentials.Location.Services;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Internal;
using ZalreRen.Library.Utils;
using ZalreRen.Models;
using ZalreRen.Views;
using ZalreRen.Views.Appointment;
using ZalreRen.Resources;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using ZalreRen.Mappers;
using System.IO;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace ZalreRen.ViewModels.Appointment
{
    /// <summary>
    /// One instance carries the whole flow's state in its fields. Later commands read choices that
    /// earlier pages stored through the setters, so Load has to run before any command that touches
    /// Dealer, DealerAppointmentInformation or the favourite ids.
    /// </summary>
    [Obsolete("Esta clase se está deprecando. Todo el flujo de citas se ha implementado en Builders/Appointments")]
    public class AppointmentViewModel : BaseViewModel
    {
        #region Constructor publico

        /// <summary>
        /// Stores the injected services and creates every collection empty, so bindings see lists
        /// from the start. IAppointmentService is the one service taken from the Xamarin
        /// DependencyService instead of the parameters, and CreateAlarmAsync calls go through it.
        /// </summary>
        public AppointmentViewModel(
            ICustomerService customerService,
            IDealerService dealerService,
            IAuthenticationService authenticationService,
            IDealerAppointmentService dealerAppointmentService,
            IAppointmentLocalService appointmentLocalService,
            ILocationService locationService,
            IAlertsService alertsService
            )
        {
            _customerService = customerService;
            _dealerService = dealerService;
            _authenticationService = authenticationService;
            _dealerAppointmentService = dealerAppointmentService;
            _appointmentLocalService = appointmentLocalService;
            _locationService = locationService;
            _alertsService = alertsService;

            _appointmentService = DependencyService.Get<IAppointmentService>();
            Slots = new ObservableCollection<SlotModel>();
            Reasons = new ObservableCollection<ReasonModel>();
            CustomerVehicles = new ObservableCollection<CustomerVehicleModel>();
            DealerMobilityServices = new ObservableCollection<CardServiceModel>();
            MobilityServicesSelected = new ObservableCollection<CardServiceModel>();
            DealerPrestigeServices = new ObservableCollection<CardServiceModel>();
            PrestigeServicesSelected = new ObservableCollection<CardServiceModel>();
            DealerPromos = new ObservableCollection<PromoModel>();
            PromosSelected = new ObservableCollection<PromoModel>();
            Assessors = new ObservableCollection<AssessorModel>();
            Images = new ObservableCollection<AppointmentImageModel>();
            Insurances = new ObservableCollection<InsuranceModel>();

            // Both insurance options start unselected and transparent. Their names "AllRisk" and
            // "ThirdParty" are the keys that SelectInsurance checks its command parameter against.
            AllRiskInsurance = new InsuranceModel("AllRisk", Color.Transparent, false);
            ThirdPartyInsurance = new InsuranceModel("ThirdParty", Color.Transparent, false);
            Insurances.Add(AllRiskInsurance);
            Insurances.Add(ThirdPartyInsurance);

            Dealers = new List<DealerModel>();
            DealersSearched = new ObservableCollection<DealerModel>();
        }

        #endregion
        #region Propiedades publicas
        /// <summary>
        /// Dealers is the full list, sorted by distance with the favourite first once
        /// LoadDealersInfo has run. DealersSearched is the subset shown while a search text is
        /// typed.
        /// </summary>
        public List<DealerModel> Dealers { get; set; }
        public ObservableCollection<DealerModel> DealersSearched { get; set; }
        /// <summary>
        /// Holds the id returned by CreateAlarmAsync for the calendar reminder. A null, empty or
        /// whitespace value is read as "the reminder was not created".
        /// </summary>
        private string _appointmentId { get; set; }
        public ObservableCollection<AppointmentImageModel> Images { get; set; }
        public DealerModel Dealer { get; set; }
        public DealerAppointmentInformationModel DealerAppointmentInformation { get; set; }
        /// <summary>
        /// Start times shown on the calendar. In full DMS mode this list is projected from
        /// DmsFullAvailabilities, so it keeps one entry per assessor slot and the same time can
        /// appear more than once.
        /// </summary>
        public List<DateTime> Availabilities { get; set; } = new List<DateTime>();
        public List<DmsDealerAvailability> DmsFullAvailabilities { get; set; } = new List<DmsDealerAvailability>();
        public ObservableCollection<ReasonModel> Reasons { get; set; }
        public ReasonModel ReasonResponse { get; set; }
        public ObservableCollection<SlotModel> Slots { get; set; }
        public SlotModel SlotResponse { get; set; }
        public ObservableCollection<CustomerVehicleModel> CustomerVehicles { get; set; }
        public CustomerVehicleModel VehicleResponse { get; set; }
        public ObservableCollection<AssessorModel> Assessors { get; set; }
        public AssessorModel AssessorResponse { get; set; }

        public ObservableCollection<InsuranceModel> Insurances { get; set; }
        public InsuranceModel InsuranceResponse { get; set; }
        public InsuranceModel AllRiskInsurance { get; set; }
        public InsuranceModel ThirdPartyInsurance { get; set; }
        public ObservableCollection<CardServiceModel> DealerMobilityServices { get; set; }
        public ObservableCollection<CardServiceModel> MobilityServicesSelected { get; set; }
        public ObservableCollection<CardServiceModel> DealerPrestigeServices { get; set; }
        public ObservableCollection<CardServiceModel> PrestigeServicesSelected { get; set; }
        public ObservableCollection<PromoModel> DealerPromos { get; set; }
        public ObservableCollection<PromoModel> PromosSelected { get; set; }

        public ObservableCollection<DayMomentModel> DayMoments { get; set; }

        /// <summary>
        /// Set at the end of Load. Both flags stay false for a legacy dealer, and for a DMS dealer
        /// exactly one of them becomes true, depending on DmsAvailable.
        /// </summary>
        public bool IsFullDms { get; set; }
        public bool IsPartialDms { get; set; }

        public bool IsLegacyBooking { get; set; }
        public bool IsPrestigeVisible { get; set; }
        public bool IsMobilityVisible { get; set; }

        public bool ShouldShowDateOnSummary { get; set; }

        /// <summary>
        /// Three states: null means no choice has been made yet, and true or false means
        /// SelectResponsable has run. DealerSelectionCommand counts anything other than true as
        /// "not chosen".
        /// </summary>
        public bool? IsUserResponsableSelected { get; set; } 
        public bool? IsUserNotResponsableSelected { get; set; }

        public bool delete { get; set; }

        #endregion
        #region Propiedades privadas
        /// <summary>
        /// Reason names that mark a ReasonModel with IsEntry. The match is exact and
        /// case-sensitive, against operation descriptions in booking mode and intervention names in
        /// DMS mode.
        /// </summary>
        private List<string> ReasonOthers = new List<string> { "Otras", "Otros" };
        private string _deviceId;
        private string _favVehicleId;
        private string _favDealerId;
        private string _search;
        /// <summary>
        /// Both coordinates stay at 0 until LoadCurrentLocation gets a real fix.
        /// LoadDistancesToDealer measures from whatever values they hold at that moment.
        /// </summary>
        private double _currentLatitude;
        private double _currentLongitude;
        /// <summary>
        /// DealerSelected clears _dealerSelected straight after use, so the dealer most recently
        /// picked stays only in _dealerSelectedReal.
        /// </summary>
        public DealerModel _dealerSelected;
        public DealerModel _dealerSelectedReal;
        private DateTime _dateSelected;
        private bool _isDateSelected;
        private List<AppointmentOperation> _availableOperationsForBookingMode;
        private List<InterventionModel> _availableInterventionsForDmsMode;
        /// <summary>
        /// Per-day assessor slots built by HandleSelectedDateForFullDmsFlow. SlotSelected searches
        /// them by start time to fill _assessorSlotSelected, which BuildRequestForFullDms then
        /// copies into the request.
        /// </summary>
        private List<AssessorSlot> _assessorSlots = new List<AssessorSlot>();
        public ReasonModel _reasonSelected;
        public SlotModel _slotSelected;
        public CustomerVehicleModel _vehicleSelected;
        private AssessorSlot _assessorSlotSelected;
        public AssessorModel _assessorSelected;
        public InsuranceModel _insuranceSelected;
        public CardServiceModel _mobilityServiceSelected;
        public CardServiceModel _prestigeServiceSelected;
        public PromoModel _promoSelected;
        private DayMomentModel _dayMomentSelected;
        /// <summary>
        /// Set by CalendarCommand once an assessor is chosen, and cleared after a full DMS booking
        /// succeeds. NextPageImages uses it to choose between going back to dealer selection and
        /// going to the summary.
        /// </summary>
        public bool FlowInProgress = false;
        private readonly ICustomerService _customerService;
        private readonly IDealerService _dealerService;
        private readonly IAuthenticationService _authenticationService;
        private readonly IDealerAppointmentService _dealerAppointmentService;
        private readonly IAppointmentService _appointmentService;
        private readonly IAppointmentLocalService _appointmentLocalService;
        private readonly ILocationService _locationService;
        private readonly IAlertsService _alertsService;
        private ImageSource _image;
        #endregion
        #region Metodos publicos
        /// <summary>
        /// Rebuilds DealersSearched from Dealers, keeping each dealer whose name contains Search.
        /// The match ignores case and uses the invariant culture. For example, "sur" matches
        /// "Talleres Sur", and the original order of Dealers is kept.
        /// </summary>
        public void DealersSearch()
        {
            DealersSearched.Clear();

            foreach (DealerModel dealer in Dealers)
            {
                if (CultureInfo.InvariantCulture.CompareInfo.IndexOf(dealer.Name, Search, CompareOptions.IgnoreCase) >= 0)
                {
                    DealersSearched.Add(dealer);
                }
            }
        }

        /// <summary>
        /// Clears the search so the lookup runs over every dealer, not a filtered subset. Setting
        /// Search to empty already reloads the list when the old text was not empty, and the
        /// explicit reload covers the case where it was already empty.
        /// </summary>
        public void SetDealer(string dealerId)
        {
            Search = string.Empty;
            LoadDealersSearched();
            foreach (DealerModel dealer in DealersSearched)
            {
                if (dealer.Id == dealerId)
                {
                    // DealerSelected is set before Search. Setting Search to the dealer's name
                    // then narrows DealersSearched to matching names, and the selected dealer's
                    // IsSelected flag stays on because it lives on the model object. An unknown id
                    // leaves the search cleared and nothing selected.
                    DealerSelected = dealer;
                    Search = dealer.Name;
                    return;
                }
            }
        }

        /// <summary>
        /// The order matters. The favourite id must be known before OrderDealerByDistance moves
        /// that dealer to the front, and the location must be read before distances are measured.
        /// LoadDealersSearched runs last so the visible list follows the final order.
        /// </summary>
        public async Task LoadDealersInfo()
        {
            await LoadFavoriteDealer();
            await LoadAllDealers();
            await LoadCurrentLocation();
            await LoadDistancesToDealer();
            OrderDealerByDistance();
            LoadDealersSearched();
        }

        /// <summary>
        /// Replaces the dealer list with freshly mapped models. A null result from the service
        /// leaves the previous list untouched, while an empty result clears it.
        /// </summary>
        public async Task LoadAllDealers()
        {
            List<Library.Dtos.Dealer> dealers = await _dealerService.GetDealersAsync();
            if (dealers == null)
            {
                return;
            }

            Dealers.Clear();
            dealers.ForEach(x =>
            {
                Dealers.Add(MapDealerModel(x));
            });
        }

        /// <summary>
        /// Replaces the collection instance rather than refilling it. OnPropertyChanged is needed
        /// so bound views move to the new instance, and the Clear beforehand empties any view still
        /// attached to the old one.
        /// </summary>
        public void LoadDealersSearched()
        {
            DealersSearched.Clear();
            DealersSearched = new ObservableCollection<DealerModel>(Dealers);
            OnPropertyChanged(nameof(DealersSearched));
        }

        /// <summary>
        /// Checks location permission and asks for it if needed. A refusal or an exception returns
        /// early and leaves the stored coordinates as they were. The call to
        /// CrossMedia.Current.Initialize is inside the same try, so a failure there also skips the
        /// location request.
        /// </summary>
        public async Task LoadCurrentLocation()
        {
            try
            {
                await CrossMedia.Current.Initialize();
                if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationWhenInUse) != PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.LocationWhenInUse);
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.LocationWhenInUse);
                    if (results[Permission.LocationWhenInUse] != PermissionStatus.Granted)
                    {
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error loading current location.", ex);
                return;
            }

            // Only a response of type Real updates the coordinates. Any other response type is
            // logged with its exception, and the last known values, or 0 and 0, remain in place.
            Essentials.Location.Models.LocationResponse response = await _locationService.TryGetCurrentLocation(3, GeolocationAccuracy.Lowest, "");
            if (response.ResponseType == Essentials.Location.Models.LocationResponseType.Real)
            {
                _currentLatitude = response.Location.Latitude;
                _currentLongitude = response.Location.Longitude;
            }
            else
            {
                Log.Error(GetType().Name, "Error loading current location.", response.Exception);
            }
        }

        /// <summary>
        /// Repeats the permission check, then writes a distance into every dealer. When no fix was
        /// ever obtained, distances are measured from latitude 0, longitude 0, which still gives a
        /// consistent ordering input.
        /// </summary>
        public async Task LoadDistancesToDealer()
        {
            try
            {
                await CrossMedia.Current.Initialize();
                if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationWhenInUse) != PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.LocationWhenInUse);
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.LocationWhenInUse);
                    if (results[Permission.LocationWhenInUse] != PermissionStatus.Granted)
                    {
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error calculating distances", ex);
                return;
            }

            foreach (DealerModel dealer in Dealers)
            {
                Xamarin.Essentials.Location currentLocation = new Xamarin.Essentials.Location(_currentLatitude, _currentLongitude);
                Xamarin.Essentials.Location dealerLocation = new Xamarin.Essentials.Location(dealer.Address.Latitude, dealer.Address.Longitude);
                // The distance is in kilometres, rounded to two decimals with Math.Round's default
                // midpoint-to-even rule. For example, 12.3456 becomes 12.35 and 3.125 becomes
                // 3.12.
                dealer.Distance = Math.Round(Xamarin.Essentials.Location.CalculateDistance(currentLocation, dealerLocation, DistanceUnits.Kilometers), 2);
            }
        }

        private void OrderDealerByDistance()
        {
            Dealers = Dealers.OrderBy(x => x.Distance).ToList();
            // The favourite dealer is pulled out of the distance order and put back at index 0, so
            // it always heads the list and starts selected. SingleOrDefault throws if two dealers
            // share the id; with no favourite in the list the distance order stays.
            DealerModel favoriteDealer = Dealers.SingleOrDefault(d => d.Id == _favDealerId);
            if (favoriteDealer != null)
            {
                Dealers.Remove(favoriteDealer);
                favoriteDealer.IsFavorite = true;
                favoriteDealer.IsSelected = true;
                Dealers.Insert(0, favoriteDealer);
            }
        }

        /// <summary>
        /// Prepares all state for one dealer and returns false instead of throwing when any step
        /// fails. Dealer is set first because LoadDealerAppointmentInformation and
        /// LoadAvailableSlots read Dealer.DmsRecommended. FillFavorites runs before
        /// LoadDealerCardServices and HandleLoadPromos because both use _favDealerId.
        /// </summary>
        public async Task<bool> Load(DealerModel dealer)
        {
            try
            {
                InitializeDealer(dealer);
                // Wipes the previous dealer's reasons, slots, assessor, vehicle and flags, so a
                // second Load does not mix choices from two dealers.
                ClearFullPreviousState();
                await LoadDealerAppointmentInformation();
                await LoadCustomerVehicles();
                await FillFavorites();
                await LoadDealerCardServices();
                // Set before LoadAvailableSlots, whose booking-mode branch runs only when this
                // flag is true.
                IsLegacyBooking = !Dealer.DmsRecommended;
                await LoadAvailableSlots();
                await HandleLoadPromos();
                await LoadDealersInfo();
                HandleLoadDayMoments();
                ShouldShowDateOnSummary = !IsPartialDms;

                // DealerAppointmentInformation is read only under DmsRecommended, since
                // LoadDealerAppointmentInformation fills it only for DMS dealers. A legacy dealer
                // loads its reasons from the booking-mode operations instead.
                if (Dealer.DmsRecommended)
                {
                    IsFullDms = Dealer.DmsRecommended && DealerAppointmentInformation.DmsAvailable;
                    // A DMS-recommended dealer without DMS books a part of the day.
                    IsPartialDms = Dealer.DmsRecommended && !DealerAppointmentInformation.DmsAvailable;
                    LoadAvailableOperationsDmsMode();
                }
                else
                {
                    await LoadAvailableOperationsForBookingMode();
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error loading Dealer.", ex);
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the summary state from a saved legacy booking. The slot becomes a SlotModel
        /// holding only its time. The visibility flags are switched on when the saved lists are
        /// non-empty, and they are not switched off otherwise.
        /// </summary>
        public void RestoreAppointment(
            Library.Dtos.Appointment appointment,
            CustomerVehicleModel vehicleResponse,
            DealerModel dealer,
            ObservableCollection<CardServiceModel> mobilityServicesSelected,
            ObservableCollection<CardServiceModel> prestigeServicesSelected,
            ObservableCollection<PromoModel> promosSelected,
            ReasonModel reasonResponse)
        {
            SlotResponse = new SlotModel { DateAndHour = appointment.Slot };
            VehicleResponse = vehicleResponse;
            Dealer = dealer;
            MobilityServicesSelected = mobilityServicesSelected;
            PrestigeServicesSelected = prestigeServicesSelected;
            PromosSelected = promosSelected;
            ReasonResponse = reasonResponse;

            if (MobilityServicesSelected.Count > 0)
            {
                IsMobilityVisible = true;
            }
            if (PrestigeServicesSelected.Count > 0)
            {
                IsPrestigeVisible = true;
            }
        }

        /// <summary>
        /// Restores a saved DMS booking. A partial DMS booking may carry no DealerSlot, in which
        /// case SlotResponse keeps its current value. The assessor from the appointment is used
        /// only when no assessor response is already set.
        /// </summary>
        public void RestoreDmsAppointment(
            DmsAppointment appointment,
            CustomerVehicleModel vehicleResponse,
            DealerModel dealer,
            ObservableCollection<CardServiceModel> mobilityServicesSelected,
            ObservableCollection<CardServiceModel> prestigeServicesSelected,
            ObservableCollection<PromoModel> promosSelected,
            ReasonModel reasonResponse)
        {
            if (appointment.DealerSlot != null)
            {
                SlotResponse = new SlotModel { DateAndHour = appointment.DealerSlot.From };
            }
            VehicleResponse = vehicleResponse;
            Dealer = dealer;
            MobilityServicesSelected = mobilityServicesSelected;
            PrestigeServicesSelected = prestigeServicesSelected;
            PromosSelected = promosSelected;
            ReasonResponse = reasonResponse;

            if (AssessorResponse == null)
            {
                AssessorResponse = new AssessorModel
                {
                    Code = appointment.Assessor.Code,
                    Name = appointment.Assessor.Name
                };
            }
            if (MobilityServicesSelected.Count > 0)
            {
                IsMobilityVisible = true;
            }
            if (PrestigeServicesSelected.Count > 0)
            {
                IsPrestigeVisible = true;
            }
        }
        #endregion

        #region Propiedades publicas

        /// <summary>
        /// Each change of the text refilters straight away. Null or empty text restores the full
        /// list, and any other text runs DealersSearch. Assigning the same text again does nothing,
        /// including raising no change notice.
        /// </summary>
        public string Search
        {
            get => _search;
            set
            {
                if (_search != value)
                {
                    _search = value;

                    if (String.IsNullOrEmpty(_search))
                    {
                        LoadDealersSearched();
                    }
                    else
                    {
                        DealersSearch();
                    }
                    OnPropertyChanged(nameof(Search));
                }
            }
        }

        /// <summary>
        /// Read-only view of the dealer last passed to DealerSelected. It survives the clearing of
        /// _dealerSelected that the setter performs.
        /// </summary>
        public DealerModel DealerSelectedReal
        {
            get => _dealerSelectedReal;
        }
        /// <summary>
        /// Marks the new dealer as selected and unmarks the others in DealersSearched only. Dealers
        /// that are not currently visible keep their IsSelected flag. The backing field is reset to
        /// null afterwards, so picking the same dealer again passes the change check.
        /// </summary>
        public DealerModel DealerSelected
        {
            get => _dealerSelected;
            set
            {
                if (_dealerSelected != value)
                {
                    _dealerSelected = value;
                    _dealerSelectedReal = value;

                    foreach (DealerModel dealer in DealersSearched)
                    {
                        if (dealer != _dealerSelected)
                        {
                            dealer.IsSelected = false;
                        }
                    }
                    _dealerSelected.IsSelected = true;
                    _dealerSelected = default;
                    OnPropertyChanged(nameof(DealerSelected));
                }
            }
        }

        /// <summary>
        /// Formats the time of the chosen slot, or returns an empty string when no slot is chosen.
        /// DateSelected raises a change for this property as well.
        /// </summary>
        public string DateAndHourSelected
        {
            get => SlotResponse == null ? string.Empty : SlotResponse.DateAndHourString;
        }
        /// <summary>
        /// A changed date also sets _isDateSelected, which DayHoursCommand requires before it
        /// builds the hour list. Assigning the same date again leaves both fields as they are.
        /// </summary>
        public DateTime DateSelected
        {
            get => _dateSelected;
            set
            {
                if (_dateSelected != value)
                {
                    _dateSelected = value;
                    _isDateSelected = true;
                    OnPropertyChanged(nameof(DateSelected));
                    OnPropertyChanged(nameof(DateAndHourSelected));
                }
            }
        }
        /// <summary>
        /// Keeps a single reason selected and copies it into ReasonResponse, which the request
        /// builders read. Clearing _reasonSelected afterwards lets the same reason be tapped again
        /// and re-fire the setter.
        /// </summary>
        public ReasonModel ReasonSelected
        {
            get => _reasonSelected;
            set
            {
                if (_reasonSelected != value)
                {
                    _reasonSelected = value;
                    foreach (ReasonModel reason in Reasons)
                    {
                        if (reason != _reasonSelected)
                        {
                            reason.IsSelected = false;
                        }
                    }
                    _reasonSelected.IsSelected = true;
                    ReasonResponse = _reasonSelected;
                    _reasonSelected = null;
                    OnPropertyChanged(nameof(ReasonSelected));
                }
            }
        }
        /// <summary>
        /// Keeps one slot selected and stores it in SlotResponse. In full DMS mode it also finds
        /// the assessor slot whose From equals the chosen DateAndHour. When there is no match,
        /// _assessorSlotSelected becomes null.
        /// </summary>
        public SlotModel SlotSelected
        {
            get => _slotSelected;
            set
            {
                if (_slotSelected != value)
                {
                    _slotSelected = value;
                    foreach (SlotModel slot in Slots)
                    {
                        if (slot != _slotSelected)
                        {
                            slot.IsSelected = false;
                        }
                    }
                    _slotSelected.IsSelected = true;
                    SlotResponse = _slotSelected;
                    _slotSelected = null;
                    if (Dealer.DmsRecommended && DealerAppointmentInformation.DmsAvailable)
                    {
                        _assessorSlotSelected = _assessorSlots.FirstOrDefault(c => c.From == value.DateAndHour);
                    }
                    OnPropertyChanged(nameof(SlotSelected));
                }
            }
        }
        /// <summary>
        /// Toggles a promo in or out of PromosSelected. Promos titled "happy service" or "oferta
        /// happy service" (case-insensitive) cannot be toggled. MapDealerPromosModel marks them
        /// selected when loaded, so they stay in the list.
        /// </summary>
        public PromoModel PromoSelected
        {
            get => _promoSelected;
            set
            {
                if (_promoSelected != value)
                {
                    _promoSelected = value;
                    if (_promoSelected.Title.ToLower() != "happy service" && _promoSelected.Title.ToLower() != "oferta happy service")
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
                    _promoSelected = null;
                    OnPropertyChanged(nameof(PromoSelected));
                }
            }
        }
        /// <summary>
        /// Unlike the other selection setters, this one keeps the backing field. CalendarCommand,
        /// DayHoursCommand and BuildRequestForFullDms read AssessorSelected later in the flow.
        /// </summary>
        public AssessorModel AssessorSelected
        {
            get => _assessorSelected;
            set
            {
                if (_assessorSelected != value)
                {
                    _assessorSelected = value;
                    foreach (AssessorModel assessor in Assessors)
                    {
                        if (assessor != _assessorSelected)
                        {
                            assessor.IsSelected = false;
                        }
                    }
                    _assessorSelected.IsSelected = true;
                    AssessorResponse = _assessorSelected;
                    OnPropertyChanged(nameof(AssessorSelected));
                }
            }
        }

        public InsuranceModel InsuranceSelected
        {
            get => _insuranceSelected;
            set
            {
                if (_insuranceSelected != value)
                {
                    _insuranceSelected = value;
                    foreach (InsuranceModel insurance in Insurances)
                    {
                        if (insurance != _insuranceSelected)
                        {
                            insurance.IsSelected = false;
                        }
                    }
                    _insuranceSelected.IsSelected = true;
                    InsuranceSelected = _insuranceSelected;
                    OnPropertyChanged(nameof(InsuranceSelected));
                }
            }
        }

        /// <summary>
        /// Keeps one moment of the day selected and keeps the field set.
        /// VehicleSelectionFromDayMomentCommand checks it for null, and BuildRequestForPartialDms
        /// copies its Code and Name.
        /// </summary>
        public DayMomentModel DayMomentSelected
        {
            get => _dayMomentSelected;
            set
            {
                if (_dayMomentSelected != value)
                {
                    _dayMomentSelected = value;
                    foreach (DayMomentModel moment in DayMoments)
                    {
                        if (moment != _dayMomentSelected)
                        {
                            moment.IsSelected = false;
                        }
                    }

                    _dayMomentSelected.IsSelected = true;
                    OnPropertyChanged(nameof(DayMomentSelected));
                }
            }
        }

        /// <summary>
        /// Keeps one vehicle selected and copies it into VehicleResponse, which holds the vehicle
        /// id for the booking request and the promo query. The field is then cleared, so the same
        /// vehicle can be tapped again.
        /// </summary>
        public CustomerVehicleModel VehicleSelected
        {
            get => _vehicleSelected;
            set
            {
                if (_vehicleSelected != value)
                {
                    _vehicleSelected = value;
                    foreach (CustomerVehicleModel vehicle in CustomerVehicles)
                    {
                        if (vehicle != _vehicleSelected)
                        {
                            vehicle.IsSelected = false;
                        }
                    }
                    _vehicleSelected.IsSelected = true;
                    VehicleResponse = _vehicleSelected;
                    _vehicleSelected = null;
                    OnPropertyChanged(nameof(VehicleSelected));
                }
            }
        }
        /// <summary>
        /// Each tap flips the card's IsSelected and adds it to or removes it from
        /// MobilityServicesSelected. Tapping a card twice therefore leaves it out of the list. The
        /// field is cleared so repeated taps on one card all reach the setter.
        /// </summary>
        public CardServiceModel MobilityServiceSelected
        {
            get => _mobilityServiceSelected;
            set
            {
                if (_mobilityServiceSelected != value)
                {
                    _mobilityServiceSelected = value;
                    _mobilityServiceSelected.IsSelected = !_mobilityServiceSelected.IsSelected;
                    if (_mobilityServiceSelected.IsSelected)
                    {
                        MobilityServicesSelected.Add(_mobilityServiceSelected);
                    }
                    else
                    {
                        MobilityServicesSelected.Remove(_mobilityServiceSelected);
                    }
                    _mobilityServiceSelected = null;
                    OnPropertyChanged(nameof(MobilityServiceSelected));
                }
            }
        }
        /// <summary>
        /// Same toggle as MobilityServiceSelected, applied to the prestige cards and
        /// PrestigeServicesSelected.
        /// </summary>
        public CardServiceModel PrestigeServiceSelected
        {
            get => _prestigeServiceSelected;
            set
            {
                if (_prestigeServiceSelected != value)
                {
                    _prestigeServiceSelected = value;
                    _prestigeServiceSelected.IsSelected = !_prestigeServiceSelected.IsSelected;
                    if (_prestigeServiceSelected.IsSelected)
                    {
                        PrestigeServicesSelected.Add(_prestigeServiceSelected);
                    }
                    else
                    {
                        PrestigeServicesSelected.Remove(_prestigeServiceSelected);
                    }
                    _prestigeServiceSelected = null;
                    OnPropertyChanged(nameof(PrestigeServiceSelected));
                }
            }
        }


        /// <summary>
        /// Each read of the property builds a new Command. The command asks where the photo should
        /// come from and adds the result to Images.
        /// </summary>
        public ICommand SendPhotoCommand => new Command(async () =>
        {
            await SendPhoto();
        });

        /// <summary>
        /// The most recent photo taken or picked. Each new photo replaces it, while Images keeps
        /// every one of them.
        /// </summary>
        public ImageSource Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
                OnPropertyChanged("Image");
            }
        }
        /// <summary>
        /// Camera permission is checked before storage permission. On a refusal it offers to open
        /// the app settings and stops. A device without a camera, or that cannot take photos, gets
        /// an alert instead of the capture screen.
        /// </summary>
        private async Task OpenCamera()
        {
            await CrossMedia.Current.Initialize();

            if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera) != PermissionStatus.Granted)
            {
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera);
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                if (results[Permission.Camera] != PermissionStatus.Granted)
                {
                    bool didPress = await Application.Current.MainPage.DisplayAlert("Permisos de la Camera denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?", "Sí", "No");
                    if (didPress)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return;
                }
            }

            if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage) != PermissionStatus.Granted)
            {
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage);
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                if (results[Permission.Storage] != PermissionStatus.Granted)
                {
                    bool didPress = await Application.Current.MainPage.DisplayAlert("Permisos de Storage denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?", "Sí", "No");
                    if (didPress)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return;
                }
            }

            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await Application.Current.MainPage.DisplayAlert("Camara", "Camara no disponible.", "Ok");
                return;
            }

            // The photo is saved in the "ZalreRen" directory under the ImageStore name. It is
            // shrunk so that its larger side is at most 250 pixels and compressed at quality 50.
            var file = await CrossMedia.Current.TakePhotoAsync(
                new StoreCameraMediaOptions
                {
                    Directory = "ZalreRen",
                    Name = ImageStore.ValviviaVehicle,
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 250,
                    CompressionQuality = 50
                }
                );

            // A null file means the user cancelled. Otherwise the image source and a stream opened
            // on the file go into Images before the MediaFile is disposed.
            if (file != null)
            {
                Image = ImageSource.FromFile(file.Path);
                Images.Add(new AppointmentImageModel
                {
                    ImageSource = Image,
                    Stream = file.GetStream(),
                });
                file.Dispose();
            }
        }

        /// <summary>
        /// Needs only the storage permission. A picked photo is resized to the plugin's Medium size
        /// at quality 50 and added to Images. A cancelled pick returns null and adds nothing.
        /// </summary>
        private async Task LoadPhotoFromStorage()
        {
            await CrossMedia.Current.Initialize();

            if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage) != PermissionStatus.Granted)
            {
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage);
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                if (results[Permission.Storage] != PermissionStatus.Granted)
                {
                    bool didPress = await Application.Current.MainPage.DisplayAlert("Permisos de Biblioteca denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?", "Sí", "No");
                    if (didPress)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return;
                }
            }

            var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Medium, CompressionQuality = 50 });
            if (file != null)
            {
                // The string path is turned into an ImageSource through Xamarin.Forms' implicit
                // conversion from string.
                Image = file.Path;
                Images.Add(new AppointmentImageModel
                {
                    ImageSource = Image,
                    Stream = file.GetStream(),
                });
            }
        }

        /// <summary>
        /// Compares the chosen label with the button texts. "Cancelar", or a dismissed sheet,
        /// matches neither, so nothing happens.
        /// </summary>
        private async Task SendPhoto()
        {
            string result = await Application.Current.MainPage.DisplayActionSheet("De dónde desea cargar la imagen?", "Cancelar", null, "Cámara", "Galería");
            if (result == "Cámara")
            {
                await OpenCamera();
            }
            else if (result == "Galería")
            {
                await LoadPhotoFromStorage();
            }
        }

        /// <summary>
        /// Guarded by IsLoading so a double tap does not push two pages. Before the calendar step
        /// has set FlowInProgress, it returns to dealer selection; after that step, it goes to the
        /// summary.
        /// </summary>
        public ICommand NextPageImages => new Command(async () =>
        {
            if (IsLoading)
            {
                return;
            }
            BeginLoad();
            if (!FlowInProgress)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new DealerSelectionPage());
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushAsync(new SummaryPage());
            }
            EndLoad();
        });

        /// <summary>
        /// Pops the current page and undoes the choice that page made. Leaving the vehicle page
        /// drops the vehicle selection, and leaving the calendar clears the day moment and date.
        /// </summary>
        public ICommand PreviousCommand => new Command(async () =>
        {
            Page page = await Application.Current.MainPage.Navigation.PopAsync();
            if (page.GetType() == typeof(VehicleSelectionPage))
            {
                resetVehicleSelected();
            }
            if (page.GetType() == typeof(CalendarPage))
            {
                resetDayMomentSelected();
            }
        });


        /// <summary>
        /// Any parameter other than "AllRisk", including null, selects third-party cover. Picking
        /// all-risk clears both responsibility answers, because DealerSelectionCommand asks for
        /// them only with third-party cover.
        /// </summary>
        public ICommand SelectInsurance => new Command(i =>
        {
            if (i as string == "AllRisk")
            {
                AllRiskInsurance.IsSelected = true;
                AllRiskInsurance.Color = (Color)Application.Current.Resources["ValviviaRedColor"];
                ThirdPartyInsurance.IsSelected = false;
                ThirdPartyInsurance.Color = Color.Transparent;
                IsUserResponsableSelected = default;
                IsUserNotResponsableSelected = default;
            }
            else
            {
                ThirdPartyInsurance.IsSelected = true;
                ThirdPartyInsurance.Color = (Color)Application.Current.Resources["ValviviaRedColor"];
                AllRiskInsurance.IsSelected = false;
                AllRiskInsurance.Color = Color.Transparent;
            }
            OnPropertyChanged(nameof(AllRiskInsurance));
            OnPropertyChanged(nameof(ThirdPartyInsurance));
            OnPropertyChanged(nameof(IsUserResponsableSelected));
            OnPropertyChanged(nameof(IsUserNotResponsableSelected));
        });


        /// <summary>
        /// Checks location permission, offers the app settings on a refusal, and opens the dealer
        /// map only with a real location fix. A copy of Dealers is passed, so the map page does not
        /// share the collection instance.
        /// </summary>
        public ICommand OnBoardDealersMapCommand => new Command(async () =>
        {
            try
            {
                await CrossMedia.Current.Initialize();
                if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationWhenInUse) != PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.LocationWhenInUse);
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.LocationWhenInUse);
                    if (results[Permission.LocationWhenInUse] != PermissionStatus.Granted)
                    {
                        bool didPress = await Application.Current.MainPage.DisplayAlert("Permisos de Localización denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?", "Sí", "No");
                        if (didPress)
                        {
                            CrossPermissions.Current.OpenAppSettings();
                        }
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error opening map on board.", ex);
                return;
            }

            Essentials.Location.Models.LocationResponse response = await _locationService.TryGetCurrentLocation(3, GeolocationAccuracy.Lowest, "");
            if (response.ResponseType == Essentials.Location.Models.LocationResponseType.Real)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new DealersMapPage(new ObservableCollection<DealerModel>(Dealers), (int)DealersMapStates.SetDealerId, response.Location));
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Error inesperado obteniendo la localización del dispositivo.", "Aceptar");
                Log.Error(GetType().Name, "Error loading current location.", response.Exception);
            }
        });
        /// <summary>
        /// "User" marks the customer as responsible. Any other parameter marks the customer as not
        /// responsible. Both flags are always written as a pair, so exactly one is true after the
        /// command runs.
        /// </summary>
        public ICommand SelectResponsable => new Command(i =>
        {
            if (i as string == "User")
            {
                IsUserResponsableSelected = true;
                IsUserNotResponsableSelected = false;
               
            }
            else
            {

                IsUserResponsableSelected = false;
                IsUserNotResponsableSelected = true;
            }
            OnPropertyChanged(nameof(IsUserResponsableSelected));
            OnPropertyChanged(nameof(IsUserNotResponsableSelected));
        });

        /// <summary>
        /// Used when leaving the vehicle page. It unmarks the chosen vehicle but keeps
        /// VehicleResponse, which VehicleSelectionCommand clears on the next visit.
        /// </summary>
        private void resetVehicleSelected()
        {
            if (VehicleResponse != null)
            {
                VehicleResponse.IsSelected = false;
                _vehicleSelected = null;
                OnPropertyChanged(nameof(VehicleSelected));
            }
        }

        /// <summary>
        /// Clears the day moment and the date so the calendar opens empty. _isDateSelected is
        /// cleared before DateSelected is reset.
        /// </summary>
        private void resetDayMomentSelected()
        {
            _dayMomentSelected = null;
            OnPropertyChanged(nameof(DayMomentSelected));
            _isDateSelected = false;
            DateSelected = default;
        }

        /// <summary>
        /// Builds the hour list for the chosen date and opens the hours page. With no date chosen
        /// it only shows an alert. ResetSlots runs first, so hours from an earlier date never
        /// remain.
        /// </summary>
        public ICommand DayHoursCommand => new Command(async () =>
        {
            if (IsLoading)
            {
                return;
            }
            if (_isDateSelected)
            {
                try
                {
                    BeginLoad();
                    ResetSlots();

                    // Keeps the times that fall on the same calendar day as the chosen date. For
                    // example, choosing day 14 keeps 09:00 and 11:30 on day 14 and drops every
                    // time on day 15.
                    List<DateTime> assessorAvailabilities = Availabilities
                        .Where(d => d.Year == _dateSelected.Year &&
                                    d.Month == _dateSelected.Month &&
                                    d.Day == _dateSelected.Day)
                        .ToList();

                    if (!assessorAvailabilities.Any())
                    {
                        await Application.Current.MainPage.DisplayAlert("Atención", "No se han encontrado horas disponibles para la fecha indicada.", "Aceptar");
                        return;
                    }
                    // In full DMS mode the day's times are filtered again by the chosen assessor's
                    // code. A day with free times only for other assessors therefore gets the "no
                    // hours" alert.
                    if (Dealer.DmsRecommended && DealerAppointmentInformation.DmsAvailable)
                    {
                        List<DmsDealerAvailability> assessorAvailabilitiesFullDms = DmsFullAvailabilities.Where(a =>
                            a.AssessorCode == AssessorSelected.Code &&
                            a.FromDateTime.Year == _dateSelected.Year &&
                            a.FromDateTime.Month == _dateSelected.Month &&
                            a.FromDateTime.Day == _dateSelected.Day).ToList();
                        if (assessorAvailabilitiesFullDms.Any())
                        {
                            HandleSelectedDateForFullDmsFlow(assessorAvailabilitiesFullDms);
                            await Application.Current.MainPage.Navigation.PushAsync(new DayHoursPage());
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Atención", "No se han encontrado horas disponibles para la fecha indicada.", "Aceptar");
                            return;
                        }
                    }
                    else
                    {
                        HandleSelectedDateForBookingFlow(assessorAvailabilities);
                        await Application.Current.MainPage.Navigation.PushAsync(new DayHoursPage());
                    }
                }
                catch (Exception ex)
                {
                    ZalreRen.Library.Logging.Log.Error(GetType().Name, "Error on Day Hours Command.", ex);
                    await Application.Current.MainPage.DisplayAlert("Atención", "No ha sido posible tramitar la Cita Previa, vuelve a intentarlo.", "Aceptar");
                }
                finally
                {
                    EndLoad();
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Atención", "Debes seleccionar una fecha.", "Aceptar");
            }
        });

        /// <summary>
        /// With mobility or prestige cards to offer, it opens that page. Otherwise it skips
        /// straight to promotions: no promos leads to the summary, and promos lead to the promo
        /// page. VehicleResponse must be set by then, because its id drives the promo query.
        /// </summary>
        public ICommand MobilityPrestigeCommand => new Command(async () =>
        {
            if (IsLoading) { return; }
            BeginLoad();
            if (DealerMobilityServices.Count != 0 || DealerPrestigeServices.Count != 0)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new MobilityPrestigePage());
            }
            else
            {
                await LoadPromos(_favDealerId, _deviceId, VehicleResponse.Id);
                if (DealerPromos.Count == 0)
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new SummaryPage());
                }
                else
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new PromoSelectionPage());
                }
            }
            EndLoad();
        });

        /// <summary>
        /// Reloads promos for the chosen vehicle, which replaces any promos picked before. The
        /// summary opens when the dealer has no promos; otherwise the promo page opens.
        /// </summary>
        public ICommand PromoSelectionCommand => new Command(async () =>
        {
            BeginLoad();
            await LoadPromos(_favDealerId, _deviceId, VehicleResponse.Id);
            if (DealerPromos.Count == 0)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new SummaryPage());
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushAsync(new PromoSelectionPage());
            }
            EndLoad();
        });

        /// <summary>
        /// Requires a chosen vehicle before the reason page opens.
        /// </summary>
        public ICommand ReasonCommand => new Command(async () =>
        {
            if (IsLoading)
            {
                return;
            }
            BeginLoad();
            if (VehicleResponse != null)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new ReasonPage());
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Atención", "Debes seleccionar un vehículo.", "Aceptar");
            }
            EndLoad();
        });

        /// <summary>
        /// Requires an assessor. It marks the flow as in progress and clears any earlier day and
        /// date before the calendar opens.
        /// </summary>
        public ICommand CalendarCommand => new Command(async () =>
        {
            BeginLoad();
            if (AssessorSelected != null)
            {
                FlowInProgress = true;
                resetDayMomentSelected();
                await Application.Current.MainPage.Navigation.PushAsync(new CalendarPage());
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Atención", "Debes seleccionar un asesor.", "Aceptar");
            }
            EndLoad();
        });

        /// <summary>
        /// Checks the insurance answers before the photo page. For example, third-party cover with
        /// neither responsibility answer gives the alert, and so does no insurance at all. All-risk
        /// cover, or third-party cover with an answer, opens the photo page.
        /// </summary>
        public ICommand DealerSelectionCommand => new Command(async () =>
        {
            BeginLoad();
            if ((ThirdPartyInsurance.IsSelected == true && this.IsUserResponsableSelected != true && this.IsUserNotResponsableSelected != true) || (ThirdPartyInsurance.IsSelected == false && AllRiskInsurance.IsSelected == false))
            {
                await Application.Current.MainPage.DisplayAlert("Atención", "Debes seleccionar el tipo de seguro", "Aceptar");
                EndLoad();
                return;
            }

            await Application.Current.MainPage.Navigation.PushAsync(new StatementCarImagePage());


            EndLoad();
        });

        /// <summary>
        /// Clears the text, which restores the full list, then selects only the first dealer. After
        /// OrderDealerByDistance that is the favourite when one was found, and otherwise the
        /// nearest dealer.
        /// </summary>
        public ICommand ClearSearchCommand => new Command(() =>
        {
            Search = string.Empty;

            Dealers.ForEach(x => { x.IsSelected = false; });

            Dealers[0].IsSelected = true;
        });
        /// <summary>
        /// Goes to the summary unless the dealer is a DMS dealer and the selected reason has code
        /// "CARROCERIA". That case goes through insurance type selection first.
        /// </summary>
        public ICommand SummaryCommand => new Command(async () =>
        {
            if (IsLoading)
            {
                return;
            }
            BeginLoad();
            if (Reasons != null && !(Dealer.DmsRecommended && Reasons.Any(x => x.Code == "CARROCERIA" && x.IsSelected)))
            {
                await Application.Current.MainPage.Navigation.PushAsync(new SummaryPage());
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushAsync(new InsuranceTypeSelectionPage());
            }
            EndLoad();
        });

        /// <summary>
        /// Requires a chosen hour. It clears any earlier vehicle choice before showing the vehicle
        /// list.
        /// </summary>
        public ICommand VehicleSelectionCommand => new Command(async () =>
        {
            BeginLoad();
            if (SlotResponse != null)
            {
                VehicleResponse = null;
                _vehicleSelected = null;
                await Application.Current.MainPage.Navigation.PushAsync(new VehicleSelectionPage());
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Atención", "Debes seleccionar una hora.", "Aceptar");
            }
            EndLoad();
        });

        /// <summary>
        /// Partial DMS counterpart of VehicleSelectionCommand. It requires a moment of the day
        /// instead of an hour.
        /// </summary>
        public ICommand VehicleSelectionFromDayMomentCommand => new Command(async () =>
        {
            if (IsLoading)
            {
                return;
            }
            BeginLoad();
            if (DayMomentSelected != null)
            {
                VehicleResponse = null;
                _vehicleSelected = null;
                await Application.Current.MainPage.Navigation.PushAsync(new VehicleSelectionPage());
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Atención", "Debes seleccionar un momento del día.", "Aceptar");
            }
            EndLoad();
        });

        /// <summary>
        /// Sends the booking through the flow that matches the dealer's mode. The conditions are
        /// checked in the same order as in Load, so both agree on which mode applies.
        /// </summary>
        public ICommand ConfirmCommand => new Command(async () =>
        {
            if (IsLoading)
            {
                return;
            }
            BeginLoad();
            if (Dealer.DmsRecommended && DealerAppointmentInformation.DmsAvailable)
            {
                await HandleFullDmsFlow();
            }
            else if (Dealer.DmsRecommended && !DealerAppointmentInformation.DmsAvailable)
            {
                await HandlePartialDmsFlow();
            }
            else
            {
                await HandleBookingFlow();
            }
            EndLoad();
        });

        /// <summary>
        /// With no stored booking and no full DMS flow, it loads the dealer marked in
        /// DealersSearched and routes by mode. DMS with DMS available goes to assessors, DMS
        /// without it goes to moments of the day, and legacy goes to the calendar or an alert when
        /// there are no free times. When a booking exists, it opens the summary only for the
        /// favourite dealer.
        /// </summary>
        public ICommand AppointmentCommand => new Command(async () =>
        {
            //No existen citas pendientes o en proceso de cancelar
            if (_dealerService.Appointment == null && _dealerService.DmsAppointment == null && !IsFullDms)
            {
                if (IsLoading)
                {
                    return;
                }
                BeginLoad();

                try
                {
                    // SingleOrDefault throws when more than one visible dealer is marked. The
                    // catch below logs that. When none is marked, Load receives null and returns
                    // false.
                    DealerModel dealerSelected = DealersSearched.SingleOrDefault(x => x.IsSelected);
                    BeginLoad();
                    
                    bool loaded = await Load(dealerSelected);
                    
                    EndLoad();
                    if (loaded)
                    {
                        if (Dealer.DmsRecommended)
                        {
                            if (DealerAppointmentInformation.DmsAvailable)
                            {
                                await Application.Current.MainPage.Navigation.PushAsync(new AssessorPage());
                            }
                            else
                            {
                                await Application.Current.MainPage.Navigation.PushAsync(new DayMomentPage());
     
                            }
                        }
                        else
                        {
                            if (Availabilities == null || Availabilities.Count() == 0)
                            {
                                await Application.Current.MainPage.DisplayAlert("Cita Previa", "Tu Servicio Oficial Valvivia no dispone de Slots disponibles para solicitar una Cita Previa a través de la Aplicación, inténtalo de nuevo más tarde o contacta directamente con tu concesionario.", "Aceptar");
                            }
                            else
                            {
                                await Application.Current.MainPage.Navigation.PushAsync(new CalendarPage());

                            }
                        }

                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Cita Previa", "En estos momentos no es posible solicitar una Cita Previa a través de la Aplicación, inténtalo de nuevo más tarde o contacta directamente con tu Servicio Oficial Valvivia.", "Aceptar");
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(GetType().Name, "Error on AppointmentCommand", ex);
                }
                EndLoad();
            }
            else
            {
                if (IsLoading)
                {
                    return;
                }
                BeginLoad();
                try
                {
                    if (Dealer.IsFavorite)
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new SummaryPage());
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(GetType().Name, "Error on AppointmentCommand", ex);
                }
                EndLoad();
            }
            EndLoad();
        });



        /// <summary>
        /// Asks for confirmation, then cancels whichever stored booking exists, with the DMS
        /// booking checked first. The root page is shown afterwards whether the user confirmed or
        /// not.
        /// </summary>
        public ICommand CancelCommand => new Command(async () =>
        {
            try
            {

                if (IsLoading)
                {
                    return;
                }
                BeginLoad();
                if (await Application.Current.MainPage.DisplayAlert("Cancelar Cita Previa", "¿Estás seguro que quieres cancelar la Cita Previa con tu Servicio Oficial Valvivia?", "Sí", "No"))
                {
                    if (_dealerService.DmsAppointment != null)
                    {
                        // The DMS booking is deleted by its pin code. On failure the first error
                        // message is shown when one exists, and the local copy is still dropped.
                        ApiResponse<DmsAppointment> result = await _dealerAppointmentService.DeleteDmsAppointment(_dealerService.DmsAppointment.PinCode);
                        if (!result.IsSuccess)
                        {
                            if (result.ErrorMessages != null)
                            {
                                await Application.Current.MainPage.DisplayAlert("Atención", result.ErrorMessages?.FirstOrDefault(), "Aceptar");
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("Atención", "Error inesperado en la aplicación.", "Aceptar");
                            }
                            // On a failed delete the local booking and its saved preference are
                            // still removed before returning to the root page. Because of this
                            // early return, the "cancelled" alert is not shown.
                            _dealerService.DmsAppointment = null;
                            Preferences.Remove("dmsAppointment");
                            await Application.Current.MainPage.DisplayAlert("Atención", "Ha habido un error al cancelar la cita, contacte con el taller.", "Aceptar");
                            await Application.Current.MainPage.Navigation.PopToRootAsync();
                            return;
                        }

                        _dealerService.DmsAppointment = null;
                        Preferences.Remove("dmsAppointment");
                    }
                    else if (_dealerService.Appointment != null)
                    {
                        _ = _customerService.Customer.FavoriteDealerId;

                        // The dealer code comes from the located dealer service's current dealer.
                        // It is turned into the address that the booking cancellation is sent to.
                        string favoriteDealerCode = CommonServiceLocator.ServiceLocator.Current.GetInstance<IDealerService>().CurrentDealer.Dealer.Code;
                        await _dealerService.PostBookingCancelAppointmentAsync(_dealerService.Appointment, Library.Utils.DalvorixAppointmentUtils.getSOAEmail(favoriteDealerCode));
                        _dealerService.Appointment = null;
                        Preferences.Remove("bookingAppointment");
                    }

                    await Application.Current.MainPage.DisplayAlert("Cita Previa cancelada", "Has cancelado la Cita Previa.", "Aceptar");
                }
                await Application.Current.MainPage.Navigation.PopToRootAsync();

            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error on Cancel Command.", ex);
            }
            finally
            {
                EndLoad();
            }
        });
        #endregion

        #region Metodos privados
        private void WipeDmsLocalData()
        {
            _appointmentLocalService.RemoveAppointmentDmsLocalInfo();
        }

        private void WipeBookingLocalData()
        {
            _appointmentLocalService.RemoveAppointmentBookingLocalInfo();
        }

        /// <summary>
        /// Builds the full DMS request from the chosen slot, assessor, assessor slot, vehicle,
        /// reason and promos. _assessorSlotSelected must be set by SlotSelected; otherwise reading
        /// its From throws.
        /// </summary>
        private DmsAppointment BuildRequestForFullDms()
        {
            DmsAppointment request = new DmsAppointment
            {
                AppointmentDate = SlotResponse.DateAndHour,
                Assessor = new Assessor
                {
                    Code = AssessorSelected.Code,
                    Name = AssessorSelected.Name
                },
                DealerSlot = new AssessorSlot
                {
                    From = _assessorSlotSelected.From,
                    AssessorCode = _assessorSlotSelected.AssessorCode,
                    To = _assessorSlotSelected.To,
                },
                DealerId = _favDealerId,
                CustomerId = _authenticationService.Account.CustomerId,
                VehicleId = VehicleResponse.Id,
                Intervention = BuildIntervention(),
                PromoIds = PromosSelected.Select(p => MapPromoModelToPromoDto(p)).ToList(),
                ServiceIds = PrestigeServicesSelected?.Select(s => s.ServiceId).ToList()
            };
            // Mobility service ids are appended after the prestige ids, so the request carries
            // both kinds in one ServiceIds list.
            request.ServiceIds.AddRange(MobilityServicesSelected?.Select(s => s.ServiceId).ToList());

            return request;
        }

        /// <summary>
        /// Converts a promo model back to its DTO form, turning the DateTime start and end back
        /// into Unix time.
        /// </summary>
        private Promo MapPromoModelToPromoDto(PromoModel promoModel)
        {
            return new Promo
            {
                Id = promoModel.Id,
                Discount = promoModel.Discount,
                StartDate = promoModel.StartDate.ToUnixTime(),
                EndDate = promoModel.EndDate.ToUnixTime(),
                Price = promoModel.Price,
                Text = promoModel.Text,
                Title = promoModel.Title,
                Type = promoModel.Type
            };
        }

        /// <summary>
        /// Partial DMS request. It carries the chosen moment of the day instead of a slot and an
        /// assessor, and combines the service ids the same way as the full DMS request.
        /// </summary>
        private DmsAppointment BuildRequestForPartialDms()
        {
            var request = new DmsAppointment
            {
                DealerId = _favDealerId,
                CustomerId = _authenticationService.Account.CustomerId,
                VehicleId = VehicleResponse.Id,
                Intervention = BuildIntervention(),
                PromoIds = PromosSelected.Select(p => MapPromoModelToPromoDto(p)).ToList(),
                DayMoment = new DayMoment
                {
                    Code = DayMomentSelected.Code,
                    Name = DayMomentSelected.Name,
                },
                ServiceIds = PrestigeServicesSelected?.Select(s => s.ServiceId).ToList()
            };

            request.ServiceIds.AddRange(MobilityServicesSelected?.Select(s => s.ServiceId).ToList());

            return request;
        }

        /// <summary>
        /// The name is the reason's text unless the user typed an explanation. For example,
        /// Explanation "noise in brakes" gives "Otros: noise in brakes", while an empty Explanation
        /// keeps Reason as it is.
        /// </summary>
        private Intervention BuildIntervention()
        {
            return new Intervention
            {
                Code = ReasonResponse.Code,
                Name = string.IsNullOrEmpty(ReasonResponse.Explanation) ? ReasonResponse.Reason : "Otros: " + ReasonResponse.Explanation
            };
        }

        /// <summary>
        /// Same naming rule as BuildIntervention, but produces the booking-mode operation type used
        /// by HandleBookingFlow.
        /// </summary>
        private AppointmentOperation BuildOperation()
        {
            return new AppointmentOperation
            {
                Code = ReasonResponse.Code,
                Description = string.IsNullOrEmpty(ReasonResponse.Explanation) ? ReasonResponse.Reason : "Otros: " + ReasonResponse.Explanation
            };
        }

        /// <summary>
        /// Builds and posts the legacy booking, then offers a calendar reminder. Promos, mobility
        /// cards and prestige cards are copied into the request one by one, with empty lists when
        /// nothing was chosen.
        /// </summary>
        private async Task HandleBookingFlow()
        {
            var request = new Library.Dtos.Appointment
            {
                CustomerId = _authenticationService.Account.CustomerId,
                DealerId = _favDealerId,
                DeviceId = _deviceId,
                VehicleId = VehicleResponse.Id,
                Slot = SlotResponse.DateAndHour,
                Reason = BuildOperation(),
                PromoIds = new List<Library.Dtos.Promo>(),
                MobilityServiceCardIds = new List<string>(),
                PrestigeServiceCardIds = new List<string>(),
            };
            foreach (PromoModel promo in PromosSelected)
            {
                request.PromoIds.Add(MapPromoModelToPromoDto(promo));
            }
            foreach (CardServiceModel service in MobilityServicesSelected)
            {
                request.MobilityServiceCardIds.Add(service.ServiceId);
            }
            foreach (CardServiceModel service in PrestigeServicesSelected)
            {
                request.PrestigeServiceCardIds.Add(service.ServiceId);
            }

            try
            {
                _ = _customerService.Customer.FavoriteDealerId;

                string favoriteDealerCode = CommonServiceLocator.ServiceLocator.Current.GetInstance<IDealerService>().CurrentDealer.Dealer.Code;
                var createdAppointment = await _dealerService.PostBookingConfirmAppointmentAsync(request, Library.Utils.DalvorixAppointmentUtils.getSOAEmail(favoriteDealerCode));

                // A non-empty Messages list is treated as a refusal. The first message is shown,
                // the stored booking is cleared and the flow returns to the root page.
                if (createdAppointment.Messages != null && createdAppointment.Messages.Count > 0)
                {
                    await Application.Current.MainPage.DisplayAlert("Atención", createdAppointment.Messages.FirstOrDefault(), "Aceptar");
                    _dealerService.Appointment = null;
                    await Application.Current.MainPage.Navigation.PopToRootAsync();
                    return;
                }

                await Application.Current.MainPage.DisplayAlert("Cita Previa", "Solicitud de cita tramitada.", "Aceptar");

                // The buttons are swapped: "No" is the accept button and "Sí" is the cancel
                // button. DisplayAlert returns false when "Sí" is tapped, and the negation makes
                // that answer create the reminder.
                if (!await Application.Current.MainPage.DisplayAlert("Cita Previa", "¿Deseas añadir un recordatorio de tu cita previa en tu calendario?", "No", "Sí"))
                {
                    // The slot is held in Unix time and converted to local time. The reminder
                    // starts and ends at that same moment.
                    var startTime = DateTimeUtils.FromUnixTime(SlotResponse.DateAndHour).ToLocalTime();

                    try
                    {
                        _appointmentId = await _appointmentService.CreateAlarmAsync("Valvivia - Cita Previa", ReasonResponse.Reason, startTime, startTime, 30);
                        if (string.IsNullOrWhiteSpace(_appointmentId))
                        {
                            await Application.Current.MainPage.DisplayAlert("Atención", "No se ha podido crear el recordatorio ya que no tienes el acceso al Calendario habilitado.", "Ok");
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Recordatorio creado", "Cita previa añadida al calendario", "Ok");
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(GetType().Name, "Error handling Booking Flow.", ex);
                        await Application.Current.MainPage.DisplayAlert("Atención", "No se ha podido crear el recordatorio.", "Ok");
                    }
                }
                // Logs the serialized request as an analytics event, and does so only after a
                // booking that was not refused.
                TraceAnalyticsEventLog(new AnalyticsEventLog { ViewName = GetType().Name, EventName = "Solicitud de cita tramitada.", EventData = JsonConvert.SerializeObject(request) });
                await Application.Current.MainPage.Navigation.PopToRootAsync();

            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error hanfling booking flow.", ex);
                await Application.Current.MainPage.DisplayAlert("Atención", "Ha habido un error en la tramitación de la Cita Previa.", "Ok");
            }
        }

        /// <summary>
        /// Creates the full DMS booking and stores the returned appointment in the dealer service.
        /// FlowInProgress is cleared on success. Both success and failure return to the root page.
        /// </summary>
        private async Task HandleFullDmsFlow()
        {
            try
            {
                var request = BuildRequestForFullDms();

                request = await _dealerAppointmentService.CreateDmsAppointment(request);
                _dealerService.DmsAppointment = request;

                FlowInProgress = false;
                await Application.Current.MainPage.DisplayAlert("Cita Previa", "Solicitud de cita tramitada.", "Aceptar");
                if (!await Application.Current.MainPage.DisplayAlert("Cita Previa", "¿Deseas añadir un recordatorio de tu cita previa en tu calendario?", "No", "Sí"))
                {
                    var startTime = DateTimeUtils.FromUnixTime(SlotResponse.DateAndHour).ToLocalTime();

                    try
                    {
                        _appointmentId = await _appointmentService.CreateAlarmAsync("Valvivia - Cita Previa", ReasonResponse.Reason, startTime, startTime, 30);
                        if (string.IsNullOrWhiteSpace(_appointmentId))
                        {
                            await Application.Current.MainPage.DisplayAlert("Atención", "No se ha podido crear el recordatorio ya que no tienes el acceso al Calendario habilitado.", "Ok");
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Recordatorio creado", "Cita previa añadida al calendario", "Ok");
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(GetType().Name, "Error handling full DMS flow.", ex);
                        await Application.Current.MainPage.DisplayAlert("Atención", "No se ha podido crear el recordatorio.", "Ok");
                    }
                }
                await Application.Current.MainPage.Navigation.PopToRootAsync();
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error handling Full Dms Flow.", ex);
                await Application.Current.MainPage.DisplayAlert("Atención", "Ha habido un error en la tramitación de la Cita Previa.", "Ok");
                await Application.Current.MainPage.Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// Same steps as the full DMS flow but with the partial request. FlowInProgress is left as
        /// it is.
        /// </summary>
        private async Task HandlePartialDmsFlow()
        {
            try
            {
                var request = BuildRequestForPartialDms();
                request = await _dealerAppointmentService.CreateDmsAppointment(request);
                _dealerService.DmsAppointment = request;

                await Application.Current.MainPage.DisplayAlert("Cita Previa", "Solicitud de cita tramitada.", "Aceptar");

                if (!await Application.Current.MainPage.DisplayAlert("Cita Previa", "¿Deseas añadir un recordatorio de tu cita previa en tu calendario?", "No", "Sí"))
                {
                    // Partial DMS bookings never set SlotResponse; their reminder takes the date.
                    var startTime = SlotResponse != null ? DateTimeUtils.FromUnixTime(SlotResponse.DateAndHour).ToLocalTime() : DateSelected;

                    try
                    {
                        _appointmentId = await _appointmentService.CreateAlarmAsync("Valvivia - Cita Previa", ReasonResponse.Reason, startTime, startTime, 30);
                        if (string.IsNullOrWhiteSpace(_appointmentId))
                        {
                            await Application.Current.MainPage.DisplayAlert("Atención", "No se ha podido crear el recordatorio ya que no tienes el acceso al Calendario habilitado.", "Ok");
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Recordatorio creado", "Cita previa añadida al calendario", "Ok");
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(GetType().Name, "Error Handling Partial DMS flow.", ex);
                        await Application.Current.MainPage.DisplayAlert("Atención", "No se ha podido crear el recordatorio.", "Ok");
                    }
                }
                await Application.Current.MainPage.Navigation.PopToRootAsync();
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error handling partial DMS flow.", ex);
                await Application.Current.MainPage.DisplayAlert("Atención", "Ha habido un error en la tramitación de la Cita Previa.", "Ok");
                await Application.Current.MainPage.Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// The dealer id comes from the customer's favourite dealer, not from Dealer. Both ends of
        /// the range are sent as Unix time.
        /// </summary>
        private AvailabilityRequest BuildAvailabilityRequest(DateTime from, DateTime to)
        {
            return new AvailabilityRequest
            {
                DealerId = _customerService.Customer.FavoriteDealerId,
                StartDate = DateTimeUtils.ToUnixTime(from),
                EndDate = DateTimeUtils.ToUnixTime(to)
            };
        }

        /// <summary>
        /// Copies a dealer DTO into a model. Distance, IsFavorite and IsSelected start at their
        /// defaults and are set later by LoadDistancesToDealer and OrderDealerByDistance.
        /// </summary>
        private DealerModel MapDealerModel(Library.Dtos.Dealer dealer)
        {
            return new DealerModel
            {
                Address = new AddressModel
                {
                    Address = dealer.Address.TheAddress,
                    City = dealer.Address.City,
                    Country = dealer.Address.Country,
                    Latitude = dealer.Address.Latitude,
                    Longitude = dealer.Address.Longitude,
                    Province = dealer.Address.Province,
                    ZipCode = dealer.Address.ZipCode,
                },
                Code = dealer.Code,
                Id = dealer.Id,
                Kvps = dealer.Kvps,
                Name = dealer.Name,
                Phone = dealer.Phone,
                DmsRecommended = dealer.DmsRecommended,
            };
        }

        /// <summary>
        /// The icon path is appended to ImageStore.ProfileMediaBaseUrl to form a full image
        /// address.
        /// </summary>
        private CardServiceModel MapDealerCardServicesModel(CardService cs)
        {
            return new CardServiceModel
            {
                CardId = cs.CardId,
                Description = cs.Description,
                IconSrc = ImageStore.ProfileMediaBaseUrl + cs.IconSrc,
                Name = cs.Name,
                Price = cs.Price,
                ServiceId = cs.ServiceId,
                Type = cs.Type,
            };
        }

        /// <summary>
        /// Converts Unix dates to DateTime and uses one shared icon. "Happy service" promos start
        /// selected, which is how LoadPromos adds them to PromosSelected.
        /// </summary>
        private PromoModel MapDealerPromosModel(Promo p)
        {
            return new PromoModel
            {
                Discount = p.Discount,
                EndDate = DateTimeUtils.FromUnixTime(p.EndDate),
                Id = p.Id,
                Price = p.Price,
                StartDate = DateTimeUtils.FromUnixTime(p.StartDate),
                Text = p.Text,
                Title = p.Title,
                Type = p.Type,
                IconSrc = "dealer_promo_happyservice",
                IsSelected = p.Title.ToLower() == "happy service" || p.Title.ToLower() == "oferta happy service",
            };
        }

        /// <summary>
        /// Every vehicle starts unselected, including the favourite one.
        /// </summary>
        private CustomerVehicleModel MapCustomerVehicleModel(CustomerVehicle vehicle)
        {
            return new CustomerVehicleModel
            {
                Id = vehicle.Id,
                ModelCode = vehicle.ModelCode,
                ModelName = vehicle.ModelName,
                Name = vehicle.Name,
                Plate = vehicle.Plate,
                Vin = vehicle.Vin,
                PhotoSrc = vehicle.PhotoSrc,
                IsFavorite = vehicle.IsFavorite,
                IsSelected = false,
            };
        }

        /// <summary>
        /// Copies the assessors from DealerAppointmentInformation into the bound collection, so the
        /// page sees the current dealer's list.
        /// </summary>
        private void FillAssessors()
        {
            Assessors.Clear();
            foreach (AssessorModel assessor in DealerAppointmentInformation.Assessors)
            {
                Assessors.Add(assessor);
            }
        }

        /// <summary>
        /// Resets every choice and mode flag from an earlier dealer. Reasons and DayMoments get new
        /// instances rather than being cleared.
        /// </summary>
        private void ClearFullPreviousState()
        {
            Reasons = new ObservableCollection<ReasonModel>();
            ResetSlots();
            _reasonSelected = null;
            ReasonResponse = null;
            _assessorSlots = new List<AssessorSlot>();
            _availableInterventionsForDmsMode = new List<InterventionModel>();
            AssessorResponse = null;
            _isDateSelected = false;
            _assessorSelected = null;
            // The field was nulled on the line before, so the setter's change check fails and it
            // returns without touching IsSelected.
            AssessorSelected = null;
            _promoSelected = null;
            _vehicleSelected = null;
            _slotSelected = null;
            _mobilityServiceSelected = null;
            _prestigeServiceSelected = null;
            _reasonSelected = null;
            VehicleResponse = null;
            _dayMomentSelected = null;
            DayMoments = new ObservableCollection<DayMomentModel>();
            IsFullDms = false;
            IsPartialDms = false;
            IsLegacyBooking = false;
            ShouldShowDateOnSummary = false;
            IsMobilityVisible = false;
            IsPrestigeVisible = false;
        }

        /// <summary>
        /// Reloads the customer and takes both favourite ids. The vehicle id feeds the first promo
        /// query, and the dealer id is used for services, promos and requests.
        /// </summary>
        private async Task FillFavorites()
        {
            Library.Dtos.Customer customer = await _customerService.GetCustomerByIdAsync(_authenticationService.Account.CustomerId);
            _favVehicleId = customer.FavoriteVehicleId;
            _favDealerId = customer.FavoriteDealerId;
        }

        /// <summary>
        /// Uses the first registered device for promo queries. With no devices, promos are not
        /// loaded and _deviceId keeps its earlier value.
        /// </summary>
        private async Task HandleLoadPromos()
        {
            var devices = await _customerService.GetDevicesByIdAsync(_authenticationService.Account.CustomerId);

            if (devices != null && devices.Count != 0)
            {
                _deviceId = devices[0].Id;
                await LoadPromos(_favDealerId, _deviceId, _favVehicleId);
            }
        }

        /// <summary>
        /// Only partial DMS dealers offer moments of the day. For other dealers the collection
        /// stays as the empty one set by ClearFullPreviousState.
        /// </summary>
        private void HandleLoadDayMoments()
        {
            if (Dealer.DmsRecommended && !DealerAppointmentInformation.DmsAvailable)
            {
                DayMoments = new ObservableCollection<DayMomentModel>(DealerAppointmentInformation.DayMoments);
            }
        }

        /// <summary>
        /// Full DMS mode asks the DMS for availabilities starting at the beginning of tomorrow.
        /// Legacy mode asks for times starting now. In partial DMS mode neither branch runs, so
        /// Availabilities keeps its previous value.
        /// </summary>
        private async Task LoadAvailableSlots()
        {
            var today = DateTime.Now;
            if (Dealer.DmsRecommended && DealerAppointmentInformation.DmsAvailable)
            {
                DmsFullAvailabilities = await _dealerAppointmentService.GetDealerBetweenDatesAvailabilitiesDmsAsync(
                    BuildAvailabilityRequest(
                        DateTimeUtils.GetBeginOfTheDay(today.AddDays(1)),
                        DateTimeUtils.GetEndOfTheMonth(today.AddMonths(5).Month, today.AddMonths(5).Year)
                    )
                );
                Availabilities = DmsFullAvailabilities.Select(c => c.FromDateTime).ToList();
            }
            else if (IsLegacyBooking)
            {
                Availabilities = await _dealerAppointmentService.GetDealerAvailabilitiesBookingModeAsync(
                    BuildAvailabilityRequest(
                        today,
                        DateTimeUtils.GetEndOfTheMonth(today.AddMonths(5).Month, today.AddMonths(5).Year)
                    )
                );
            }
        }

        /// <summary>
        /// Turns the dealer's booking-mode operations into selectable reasons, appending them to
        /// the Reasons list that ClearFullPreviousState emptied.
        /// </summary>
        private async Task LoadAvailableOperationsForBookingMode()
        {
            _availableOperationsForBookingMode = await _dealerService.GetOperationsAvailableAsync();

            foreach (AppointmentOperation operation in _availableOperationsForBookingMode)
            {
                Reasons.Add(new ReasonModel
                {
                    Code = operation.Code,
                    Reason = operation.Description,
                    IsEntry = ReasonOthers.Contains(operation.Description),
                });
            }
        }

        /// <summary>
        /// Turns the dealer's DMS interventions into reasons. "Chapa y pintura" is shown as
        /// "Carroceria", and every other name is kept as it is.
        /// </summary>
        private void LoadAvailableOperationsDmsMode()
        {
            _availableInterventionsForDmsMode = DealerAppointmentInformation.Interventions;

            foreach (InterventionModel intervention in _availableInterventionsForDmsMode)
            {
                Reasons.Add(new ReasonModel
                {
                    Code = intervention.Code,
                    Reason = (intervention.Name == "Chapa y pintura" ? "Carroceria" : intervention.Name),
                    IsEntry = ReasonOthers.Contains(intervention.Name),
                });
            }
        }

        /// <summary>
        /// Fetches and maps the appointment information, then refreshes the assessors, only for DMS
        /// dealers. For a legacy dealer, DealerAppointmentInformation keeps whatever it held
        /// before.
        /// </summary>
        public async Task LoadDealerAppointmentInformation()
        {
            if (Dealer.DmsRecommended)
            {
                DealerAppointmentInformation response = await _dealerAppointmentService.GetDealerAppointmentInformationAsync(Dealer.Id);
                DealerAppointmentInformation = DealerMapper.MapDealerAppointmentInformationDto(response);
                FillAssessors();
            }
        }

        private void InitializeDealer(DealerModel dealer)
        {
            Dealer = dealer;
        }

        /// <summary>
        /// Fetches the favourite dealer's full data when the current dealer differs, then splits
        /// its cards by Type. Only "MOBILITY" and "PRESTIGE" cards are kept, and a null list leaves
        /// the earlier cards in place.
        /// </summary>
        private async Task LoadDealerCardServices()
        {
            if (_dealerService.CurrentDealer.Dealer.Id != _favDealerId)
            {
                await _dealerService.GetCompleteDealerAsync(_favDealerId);
            }
            List<CardService> dealercardServices = _dealerService.CurrentDealer.Services;

            if (dealercardServices == null)
            {
                return;
            }

            DealerMobilityServices.Clear();
            MobilityServicesSelected.Clear();
            // Both backing fields are already null here, so the setters' change check stops them
            // before they reach the null object.
            MobilityServiceSelected = null;
            DealerPrestigeServices.Clear();
            PrestigeServicesSelected.Clear();
            PrestigeServiceSelected = null;
            dealercardServices.ForEach(x =>
            {
                if (x.Type == "MOBILITY")
                {
                    DealerMobilityServices.Add(MapDealerCardServicesModel(x));
                    IsMobilityVisible = true;
                }
                else if (x.Type == "PRESTIGE")
                {
                    DealerPrestigeServices.Add(MapDealerCardServicesModel(x));
                    IsPrestigeVisible = true;
                }
            });
            OnPropertyChanged(nameof(IsMobilityVisible));
            OnPropertyChanged(nameof(IsPrestigeVisible));
        }

        /// <summary>
        /// Replaces the promo lists with the dealer's promos for the given device and vehicle. A
        /// null result keeps the earlier promos and choices. Promos that MapDealerPromosModel marks
        /// as selected are added to PromosSelected straight away.
        /// </summary>
        private async Task LoadPromos(string dealerId, string deviceId, string vehicleId)
        {
            List<Promo> dealerPromos = await _dealerService.GetPromosByIdAsync(dealerId, deviceId, vehicleId);

            if (dealerPromos == null)
            {
                return;
            }

            DealerPromos.Clear();
            _promoSelected = null;
            PromosSelected.Clear();
            dealerPromos.ForEach(x =>
            {
                DealerPromos.Add(MapDealerPromosModel(x));
            });

            foreach (PromoModel promoModel in DealerPromos)
            {
                if (promoModel.IsSelected)
                {
                    PromosSelected.Add(promoModel);
                }
            }
        }

        /// <summary>
        /// Refreshes the customer's vehicles and drops any earlier vehicle choice. A null result
        /// keeps both the list and the choice.
        /// </summary>
        private async Task LoadCustomerVehicles()
        {
            List<CustomerVehicle> customerVehicles = await _customerService.GetCustomerVehiclesByIdAsync(_authenticationService.Account.CustomerId);
            if (customerVehicles == null)
            {
                return;
            }

            CustomerVehicles.Clear();
            customerVehicles.ForEach(x =>
            {
                CustomerVehicles.Add(MapCustomerVehicleModel(x));
            });

            _vehicleSelected = null;
            VehicleResponse = null;
        }

        /// <summary>
        /// Reads only the favourite dealer id. A null customer leaves _favDealerId as it was.
        /// </summary>
        private async Task LoadFavoriteDealer()
        {
            Library.Dtos.Customer customer = await _customerService.GetCustomerByIdAsync(_authenticationService.Account.CustomerId);

            if (customer == null)
            {
                return;
            }

            _favDealerId = customer.FavoriteDealerId;
        }

        /// <summary>
        /// Empties both slot lists and the chosen slot. _assessorSlots is cleared in place, so an
        /// earlier reference to that list also sees it empty.
        /// </summary>
        private void ResetSlots()
        {
            _assessorSlots.Clear();
            Slots.Clear();
            _slotSelected = null;
            SlotResponse = null;
        }

        /// <summary>
        /// Builds one slot per distinct start time, in time order. The matching assessor slot is
        /// recorded beside each one, so SlotSelected can later find it by start time.
        /// </summary>
        private void HandleSelectedDateForFullDmsFlow(List<DmsDealerAvailability> assessorAvailabilities)
        {
            _assessorSlots = new List<AssessorSlot>();
            // GroupBy keeps the first availability for each FromDate. For example, two entries
            // both starting at 10:00 become one slot, and that first entry's AssessorCode and end
            // time are kept.
            IOrderedEnumerable<DmsDealerAvailability> availabilitiesCrossAssessorsWorkshopStart = assessorAvailabilities.GroupBy(c => c.FromDate).Select(g => g.FirstOrDefault())?.OrderBy(c => c.FromDate);
            foreach (DmsDealerAvailability availability in availabilitiesCrossAssessorsWorkshopStart)
            {
                _assessorSlots.Add(new AssessorSlot { AssessorCode = availability.AssessorCode, From = availability.FromDate, To = availability.ToDate });
                Slots.Add(new DmsSlotModel
                {
                    DateAndHour = availability.FromDate,
                });
            }
        }

        /// <summary>
        /// Sorts the day's times from earliest to latest and converts each to Unix time for a
        /// SlotModel.
        /// </summary>
        private void HandleSelectedDateForBookingFlow(List<DateTime> selectedDateFromAvailabilities)
        {
            foreach (DateTime availability in selectedDateFromAvailabilities.OrderBy(c => c))
            {
                Slots.Add(new SlotModel
                {
                    DateAndHour = DateTimeUtils.ToUnixTime(availability)
                });
            }
        }
        #endregion
    }
}
