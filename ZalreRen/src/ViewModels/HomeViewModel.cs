/*
 * Drives the home screen. It copies the signed-in customer into a bindable model, formats the date
 * of any pending appointment, loads dealer promotions, and exposes commands that open booking,
 * assistance, location and external pages. Appointments are kept as serialized strings under two
 * Preferences keys: GetAppointmentInProgress fills them from the remote services, and
 * RestoreAppointment() turns them back into DTOs and view models. Those are handed to
 * AppointmentViewModel and stored on the dealer service. The dealer service's Appointment and
 * DmsAppointment are the shared state that AppointmentDate, HasAppointment,
 * HandleAppointmentHasPassedIfNeeded and AppointmentCommand read.
 */
using Acr.UserDialogs;
using ZalreRen.Builders.Appointments;
using ZalreRen.Components;
using ZalreRen.DependencyServices;
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Logging;
using ZalreRen.Library.Utils;
using ZalreRen.Mappers;
using ZalreRen.Models;
using ZalreRen.Resources;
using ZalreRen.ViewModels.Appointment;
using ZalreRen.Views;
using CommonServiceLocator;
using Polly;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using ILocationService = Essentials.Location.Services.ILocationService;


namespace ZalreRen.ViewModels
{
    /// <summary>
    /// IsConnected, IsLoading, BeginLoad, EndLoad and OnPropertyChanged are inherited rather than
    /// declared here. The IsLoading check followed by BeginLoad is the re-entry guard used by the
    /// commands.
    /// </summary>
    public class HomeViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds the shared appointment state (Appointment, DmsAppointment), the Dealers list and
        /// CurrentDealer, and fetches promos and bookings.
        /// </summary>
        private readonly IDealerService _dealerService;
        private readonly ICustomerService _customerService;
        private readonly IAuthenticationService _authenticationService;
        /// <summary>
        /// Turns the stored appointment strings back into AppointmentResponse objects in both
        /// restore methods.
        /// </summary>
        private readonly Library.Utils.ISerializer _serializer;
        /// <summary>
        /// Removes the locally stored booking or DMS appointment when it is over or when the server
        /// no longer reports it.
        /// </summary>
        private readonly IAppointmentLocalService _appointmentLocalService;
        private readonly ILocationService _locationService;
        private readonly IAlertsService _alertsService;
        /// <summary>
        /// Supplies the base URL and the image endpoint format that are joined to build each
        /// image's Url.
        /// </summary>
        private readonly IPrestigeConfiguration _configuration;
        /// <summary>
        /// Cache written by the AppointmentDate setter and also overwritten by the AppointmentDate
        /// and HasAppointment getters. The setter's equality check therefore compares against
        /// whatever was computed last.
        /// </summary>
        private string _appointmentDate;
        /// <summary>
        /// Starts true and is cleared the first time the alert is shown, so the alert appears at
        /// most once per instance.
        /// </summary>
        private bool _isFirstOpening;
        /// <summary>
        /// Backing field for Position, which raises a change notification on every set.
        /// </summary>
        private int _position;

        /// <summary>
        /// Created with an empty Address in the constructor, so MapCustomerModel can assign the
        /// address fields without creating that object.
        /// </summary>
        public CustomerModel CurrentCustomer { get; set; }

        public DealerModel Dealer { get; set; }

        /// <summary>
        /// Replaced as a whole by LoadPromos rather than changed in place. The auto-property raises
        /// no notification itself, so LoadPromos raises it explicitly.
        /// </summary>
        public ObservableCollection<PromoViewModel> DealerPromos { get; set; }

        public HomePage HomePage { get; set; }

        /// <summary>
        /// Searched by HandleCoronavirusAlert for the alert with a fixed name.
        /// </summary>
        public List<Alert> AlertList { get; set; }

        public HomeViewModel(
            IDealerService dealerService,
            ICustomerService customerService,
            IAuthenticationService authenticationService,
            Library.Utils.ISerializer serializer,
            IAppointmentLocalService appointmentLocalService,
            ILocationService locationService,
            IAlertsService alertsService,
            IPrestigeConfiguration configuration)
        {
            this._dealerService = dealerService;
            this._customerService = customerService;
            this._authenticationService = authenticationService;
            this._serializer = serializer;
            this._appointmentLocalService = appointmentLocalService;
            this._locationService = locationService;
            this._alertsService = alertsService;
            this._configuration = configuration;
            this._isFirstOpening = true;
            // Reads the alerts service's list once, at construction.
            this.AlertList = this._alertsService.Alerts;
            this.CurrentCustomer = new CustomerModel
            {
                Address = new AddressModel()
            };
            this.DealerPromos = new ObservableCollection<PromoViewModel>();
            // Connectivity is sampled once here and is not refreshed by this class.
            this.IsConnected = Plugin.Connectivity.CrossConnectivity.Current.IsConnected;
        }

        /// <summary>
        /// Rebuilds a booking appointment from a stored AppointmentResponse string. It builds the
        /// Appointment DTO plus the vehicle, dealer, selected service cards, promos and reason,
        /// hands them to the AppointmentViewModel from the service locator, and then stores the DTO
        /// on the dealer service. Any exception is logged and swallowed, and the dealer service's
        /// Appointment is left unchanged. This covers a failed deserialize and a null CustomerTo,
        /// DealerTo, VehicleTo, InterventionTO or dealer Address.
        /// </summary>
        public void RestoreAppointment(string appointmentSerialize)
        {
            try
            {
                var app = this._serializer.Deserialize<AppointmentResponse>(appointmentSerialize);
                // The Pincode becomes the Id. The response's AppointmentDate becomes Slot, which
                // the date texts later read as Unix time.
                var appointment = new Library.Dtos.Appointment
                {
                    Id = app.Pincode,
                    PromoIds = app.PromoIds,
                    CustomerId = app.CustomerTo.Id,
                    DealerId = app.DealerTo.Id,
                    Reason = new AppointmentOperation
                    {
                        Code = app.InterventionTO.Code,
                        Description = app.InterventionTO.Name,
                    },
                    Slot = app.AppointmentDate,
                    VehicleId = app.VehicleTo.Id,
                    Code = "?",
                    DeviceId = "?",
                    Messages = new List<string>(),
                    Status = "?",
                    IsResponsible = app.IsResponsible,
                    ComprehensiveInsurance = app.ComprehensiveInsurance
                };

                // The service id lists are assigned only when the response has those lists;
                // otherwise the DTO keeps its own defaults.
                if (app.servicesMobility != null)
                {
                    appointment.MobilityServiceCardIds = app.servicesMobility.Select(A => A.ServiceId).ToList();
                }

                if (app.servicesPrestige != null)
                {
                    appointment.PrestigeServiceCardIds = app.servicesPrestige.Select(A => A.ServiceId).ToList();
                }

                // The response carries a single vehicle name, so it is used for both Name and
                // ModelName.
                var vehicle = new CustomerVehicleModel
                {
                    Id = app.VehicleTo.Id,
                    Name = app.VehicleTo.Name,
                    ModelName = app.VehicleTo.Name
                };

                // Only the DealerTo fields are copied; CustomerManager and Schedule are explicitly
                // left null.
                var dealer = new DealerModel
                {
                    Id = app.DealerTo.Id,
                    Name = app.DealerTo.Name,
                    Address = new AddressModel
                    {
                        Address = app.DealerTo.Address.TheAddress,
                        City = app.DealerTo.Address.City,
                        Country = app.DealerTo.Address.Country,
                        Province = app.DealerTo.Address.Province,
                        ZipCode = app.DealerTo.Address.ZipCode,
                        Latitude = app.DealerTo.Address.Latitude,
                        Longitude = app.DealerTo.Address.Longitude,
                    },
                    Code = app.DealerTo.Code,
                    Kvps = app.DealerTo.Kvps,
                    Phone = app.DealerTo.Phone,
                    DmsRecommended = app.DealerTo.DmsRecommended,
                    CustomerManager = null,
                    Schedule = null
                };

                // The Type value, MOBILITY here and PRESTIGE below, is the only field set
                // differently between the two card lists.
                var mobilityServicesSelected = new ObservableCollection<CardServiceModel>();

                if (app.servicesMobility != null)
                {
                    app.servicesMobility.ForEach(A =>
                    {
                        mobilityServicesSelected.Add(new CardServiceModel
                        {
                            ServiceId = A.ServiceId,
                            IconSrc = A.IconSrc,
                            Name = A.Name,
                            Type = "MOBILITY",
                            Description = A.Description,
                        });
                    });
                }

                var prestigeServicesSelected = new ObservableCollection<CardServiceModel>();

                if (app.servicesPrestige != null)
                {
                    app.servicesPrestige.ForEach(A =>
                    {
                        prestigeServicesSelected.Add(new CardServiceModel
                        {
                            ServiceId = A.ServiceId,
                            IconSrc = A.IconSrc,
                            Name = A.Name,
                            Type = "PRESTIGE",
                            Description = A.Description,
                        });
                    });
                }

                // Each PromoIds entry is an object whose Id, Title and Text are copied, not a bare
                // id.
                var promosSelected = new ObservableCollection<PromoModel>();

                if (app.PromoIds != null)
                {
                    app.PromoIds.ForEach(A =>
                    {
                        promosSelected.Add(new PromoModel
                        {
                            Text = A.Text,
                            Title = A.Title,
                            Id = A.Id
                        });
                    });
                }

                // Carries the same code and name as the DTO's Reason, in the view-model shape.
                var reason = new ReasonModel
                {
                    Code = app.InterventionTO.Code,
                    Reason = app.InterventionTO.Name
                };

                // The base URL and endpoint are concatenated into one format string, and the
                // image's Url fills its placeholder. For example, base "B" with endpoint "E/{0}"
                // and Url "x" yields "BE/x".
                if (app.Images != null)
                {
                    app.Images.ForEach(x =>
                    {
                        appointment.Images.Add(new Library.Dtos.Image()
                        {
                            Name = x.Name,
                            Url = String.Format(_configuration.PrestigeBaseUrl + _configuration.ImageContentEndpoint, x.Url),
                        });
                    });
                }

                // Runs before the dealer service is updated, so if this call throws, Appointment
                // keeps its previous value.
                CommonServiceLocator.ServiceLocator.Current.GetInstance<AppointmentViewModel>()
                  .RestoreAppointment(appointment, vehicle, dealer, mobilityServicesSelected, prestigeServicesSelected, promosSelected, reason);

                // Once set, AppointmentDate, HasAppointment and AppointmentCommand treat a booking
                // as present.
                this._dealerService.Appointment = appointment;
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error restoring appointment.", ex);
            }
        }

        /// <summary>
        /// DMS variant of the restore above. It builds a DmsAppointment that keeps the day moment,
        /// dealer slot and assessor, and merges both service lists into a single ServiceIds list.
        /// The result is stored as the dealer service's DmsAppointment. Errors are logged and
        /// swallowed in the same way.
        /// </summary>
        public void RestoreDmsAppointment(string appointmentSerialize)
        {
            try
            {
                var app = this._serializer.Deserialize<AppointmentResponse>(appointmentSerialize);
                // Collects mobility entries and then prestige entries. ServiceIds keeps that order
                // and any repeated ids.
                var services = new List<Library.Dtos.Service>();

                var mobilityServicesSelected = new ObservableCollection<CardServiceModel>();

                if (app.servicesMobility != null)
                {
                    app.servicesMobility.ForEach(A =>
                    {
                        mobilityServicesSelected.Add(new CardServiceModel
                        {
                            ServiceId = A.ServiceId,
                            IconSrc = A.IconSrc,
                            Name = A.Name,
                            Type = "MOBILITY",
                            Description = A.Description,
                        });
                        services.Add(A);
                    });
                }


                var prestigeServicesSelected = new ObservableCollection<CardServiceModel>();

                if (app.servicesPrestige != null)
                {
                    app.servicesPrestige.ForEach(A =>
                    {
                        prestigeServicesSelected.Add(new CardServiceModel
                        {
                            ServiceId = A.ServiceId,
                            IconSrc = A.IconSrc,
                            Name = A.Name,
                            Type = "PRESTIGE",
                            Description = A.Description,
                        });
                        services.Add(A);
                    });
                }

                var promosSelected = new ObservableCollection<PromoModel>();

                if (app.PromoIds != null)
                {
                    app.PromoIds.ForEach(A =>
                    {
                        promosSelected.Add(new PromoModel
                        {
                            Text = A.Text,
                            Title = A.Title,
                            Id = A.Id
                        });
                    });
                }

                // DayMoment and DealerSlot are kept here because HasAppointment uses them to build
                // the display text when no booking exists.
                var appointment = new DmsAppointment
                {
                    AppointmentDate = app.AppointmentDate,
                    Assessor = app.AssesorTo,
                    CustomerId = app.CustomerTo.Id,
                    DayMoment = app.DayMomentTo,
                    DealerId = app.DealerTo.Id,
                    PinCode = app.Pincode,
                    PromoIds = app.PromoIds,
                    DealerSlot = app.DealerSlot,
                    Intervention = app.InterventionTO,
                    ServiceIds = services.Select(A => A.ServiceId).ToList(),
                    VehicleId = app.VehicleTo.Id,
                    IsResponsible = app.IsResponsible,
                    ComprehensiveInsurance = app.ComprehensiveInsurance,
                };

                var vehicle = new CustomerVehicleModel
                {
                    Id = app.VehicleTo.Id,
                    Name = app.VehicleTo.Name,
                    ModelName = app.VehicleTo.Name
                };

                var dealer = new DealerModel
                {
                    Id = app.DealerTo.Id,
                    Name = app.DealerTo.Name,
                    Address = new AddressModel
                    {
                        Address = app.DealerTo.Address.TheAddress,
                        City = app.DealerTo.Address.City,
                        Country = app.DealerTo.Address.Country,
                        Province = app.DealerTo.Address.Province,
                        ZipCode = app.DealerTo.Address.ZipCode,
                        Latitude = app.DealerTo.Address.Latitude,
                        Longitude = app.DealerTo.Address.Longitude,
                    },
                    Code = app.DealerTo.Code,
                    Kvps = app.DealerTo.Kvps,
                    Phone = app.DealerTo.Phone,
                    DmsRecommended = app.DealerTo.DmsRecommended,
                    CustomerManager = null,
                    Schedule = null
                };

                var reason = new ReasonModel
                {
                    Code = app.InterventionTO.Code,
                    Reason = app.InterventionTO.Name
                };

                // Images use the same base-plus-endpoint format as the booking restore.
                if (app.Images != null)
                {
                    app.Images.ForEach(x =>
                    {
                        appointment.Images.Add(new Library.Dtos.Image()
                        {
                            Name = x.Name,
                            Url = String.Format(_configuration.PrestigeBaseUrl + _configuration.ImageContentEndpoint, x.Url),
                        });
                    });
                }

                // As with the booking restore, the dealer service is updated only after this call
                // succeeds.
                CommonServiceLocator.ServiceLocator.Current.GetInstance<AppointmentViewModel>()
                    .RestoreDmsAppointment(appointment, vehicle, dealer, mobilityServicesSelected, prestigeServicesSelected, promosSelected, reason);

                this._dealerService.DmsAppointment = appointment;
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error building Home View Model.", ex);
            }
        }

        /// <summary>
        /// Raises PropertyChanged even when the new value equals the old one.
        /// </summary>
        public int Position
        {
            get
            {
                return this._position;
            }
            set
            {
                this._position = value;
                OnPropertyChanged(nameof(Position));
            }
        }

        /// <summary>
        /// Computed on each read. It has no setter, so LoadPromos must notify it whenever
        /// DealerPromos is replaced.
        /// </summary>
        public bool DealerPromosHasElements => DealerPromos.Count() > 0;

        /// <summary>
        /// Refreshes the home data. It maps the customer service's current customer, sets the
        /// appointment date text, makes sure the device list is loaded, and then loads promos for
        /// the favourite dealer and vehicle using the first device.
        /// </summary>
        public async Task Load()
        {
            // The whole block is repeated on failure, including customer mapping and device
            // lookup, up to five retries after the first attempt. A toast tells the user each
            // time, and the next attempt comes two seconds later without holding the thread.
            await Policy.Handle<Exception>().RetryAsync(5, async (exception, retryCount) =>
            {
                Log.Error(GetType().Name, "Error Loading Home View Model.", exception);
                UserDialogs.Instance.Toast("Se ha producido un error inesperado. Reintentando operación ...");
                await Task.Delay(2000);
            })
            .ExecuteAsync(async () =>
            {
                // A null Customer makes MapCustomerModel throw, which sends the whole block into a
                // retry.
                var customer = this._customerService.Customer;
                MapCustomerModel(customer);

                var appointment = this._dealerService.Appointment;

                if (appointment != null)
                {
                    // show appointment date if any has been set
                    var spanish = new CultureInfo("es-ES", true);
                    // The Unix slot is converted once for the Spanish short date pattern and again
                    // for the 24-hour time, joined by ", ". A slot at 10:30 ends in ", 10:30".
                    this.AppointmentDate = appointment.Slot.FromUnixTime().ToString(spanish.DateTimeFormat.ShortDatePattern, spanish) + ", " + appointment.Slot.FromUnixTime().ToString("HH:mm");
                }
                else
                {
                    this.AppointmentDate = null;
                }

                // Copies the cached devices. A remote fetch by the account's customer id happens
                // when that copy is null or empty.
                var devices = this._customerService.Devices?.ToList();

                if (devices == null || !devices.Any())
                {
                    // The loading dialog is disposed when the using block ends, including when the
                    // fetch throws.
                    using (UserDialogs.Instance.Loading("Cargando datos del usuario ..."))
                    {
                        devices = await this._customerService.GetDevicesByIdAsync(this._authenticationService.Account.CustomerId);
                    }
                }

                // Promos are loaded only when at least one device exists, and only the first
                // device's id is used.
                if (devices != null && devices.Count != 0)
                {
                    var deviceId = devices[0].Id;
                    var customerVehicleId = this.CurrentCustomer.FavoriteVehicleId;

                    using (UserDialogs.Instance.Loading("Comprobando si hay promociones ..."))
                    {
                        // The dealer and vehicle ids come from the customer just mapped above.
                        await LoadPromos(this.CurrentCustomer.FavoriteDealerId, deviceId, customerVehicleId);
                    }
                }
            });

        }

        /// <summary>
        /// Fetches the promos for a dealer, device and vehicle. A null result leaves DealerPromos
        /// as it was. Otherwise every promo is mapped and the collection is swapped for a new one,
        /// followed by notifications for both bound properties.
        /// </summary>
        public async Task LoadPromos(string dealerId, string deviceId, string vehicleId)
        {
            var promos = await this._dealerService.GetPromosByIdAsync(dealerId, deviceId, vehicleId);

            if (promos == null)
            {
                return;
            }

            var parsedPromos = new List<PromoViewModel>();

            promos.ForEach(x =>
            {
                // The dealer's phone comes from the dealer service's Dealers. If Find returns null
                // for this dealerId, the Phone read throws, and inside Load that triggers a retry.
                parsedPromos.Add(MapDealerPromosModel(x, dealerId));
            });

            // Building a new collection swaps in all the promos at once. This is why the two
            // notifications below are raised explicitly.
            this.DealerPromos = new ObservableCollection<PromoViewModel>(parsedPromos);
            OnPropertyChanged(nameof(this.DealerPromosHasElements));
            OnPropertyChanged(nameof(this.DealerPromos));
        }

        /// <summary>
        /// The getter recomputes the text from the booking appointment on every read and ignores
        /// what the setter stored. When only a DMS appointment exists, it returns null.
        /// </summary>
        public string AppointmentDate
        {
            get
            {
                var appointment = this._dealerService.Appointment;

                if (appointment != null)
                {
                    // show appointment date if any has been set
                    var spanish = new CultureInfo("es-ES", true);
                    this._appointmentDate =
                        appointment.Slot.FromUnixTime().ToString(spanish.DateTimeFormat.ShortDatePattern, spanish)
                        + ", " + appointment.Slot.FromUnixTime().ToString("HH:mm");
                }
                else
                {
                    this._appointmentDate = null;
                }

                return this._appointmentDate;

            }

            set
            {
                // The comparison is against the cached field, which the getters also overwrite.
                // Notifications fire only when the value differs from the last computed text.
                if (this._appointmentDate != value)
                {
                    _appointmentDate = value;
                    // HasAppointment is notified too because its result depends on the same date
                    // text.
                    OnPropertyChanged("AppointmentDate");
                    OnPropertyChanged("HasAppointment");
                }
            }
        }

        /// <summary>
        /// Every read has side effects. It calls RestoreAppointment(), which re-reads Preferences,
        /// re-deserializes and replaces the dealer service's appointments, then rebuilds the date
        /// text into _appointmentDate. A booking is preferred over a DMS appointment, and the
        /// result is true when the text is non-empty.
        /// </summary>
        public Boolean HasAppointment
        {
            get
            {
                RestoreAppointment();

                var appointment = this._dealerService.Appointment;
                var dmsAppointment = this._dealerService.DmsAppointment;

                if (appointment != null)
                {
                    // show appointment date if any has been set
                    var spanish = new CultureInfo("es-ES", true);
                    this._appointmentDate =
                        appointment.Slot.FromUnixTime().ToString(spanish.DateTimeFormat.ShortDatePattern, spanish)
                        + ", " + appointment.Slot.FromUnixTime().ToString("HH:mm");
                }
                else if (dmsAppointment != null)
                {
                    var spanish = new CultureInfo("es-ES", true);
                    // A DMS appointment with a dealer slot shows that slot's start time. Without a
                    // slot, the day moment's name is shown instead, so any non-empty name still
                    // makes the result true.
                    if (dmsAppointment.DealerSlot != null)
                        this._appointmentDate =
                            dmsAppointment.DealerSlot.From.FromUnixTime().ToString(spanish.DateTimeFormat.ShortDatePattern, spanish)
                            + ", " + dmsAppointment.DealerSlot.From.FromUnixTime().ToString("HH:mm");
                    else
                        this._appointmentDate = dmsAppointment.DayMoment.Name;
                }
                else
                {
                    this._appointmentDate = null;
                }

                return !String.IsNullOrEmpty(this._appointmentDate);
            }
        }

        /// <summary>
        /// Clears a stored appointment once its scheduled time plus one day is earlier than the
        /// current UTC time. A slot at 10:00 on one day is removed from 10:00 the next day onward.
        /// A DMS appointment is checked only when no booking exists.
        /// </summary>
        public void HandleAppointmentHasPassedIfNeeded()
        {
            var appointment = this._dealerService.Appointment;
            var dmsAppointment = this._dealerService.DmsAppointment;

            if (appointment != null)
            {
                var scheduledTime = appointment.Slot.FromUnixTime();

                if (scheduledTime.AddDays(1) < DateTime.UtcNow)
                {
                    this._appointmentLocalService.RemoveAppointmentBookingLocalInfo();
                }
            }
            else if (dmsAppointment != null)
            {
                // DMS appointments that have a DayMoment are never cleared here; only those
                // scheduled by AppointmentDate are checked.
                if (dmsAppointment.DayMoment == null)
                {
                    var scheduledTime = dmsAppointment.AppointmentDate.FromUnixTime();

                    if (scheduledTime.AddDays(1) < DateTime.UtcNow)
                    {
                        this._appointmentLocalService.RemoveAppointmentDmsLocalInfo();
                    }
                }
            }
        }

        /// <summary>
        /// Converts a promo DTO into the bound view model. Its Unix start and end dates become
        /// DateTime values, and the dealer's phone is looked up by dealerId.
        /// </summary>
        private PromoViewModel MapDealerPromosModel(Library.Dtos.Promo p, string dealerId)
        {
            var promotion = new PromoViewModel()
            {
                Discount = p.Discount,
                EndDate = p.EndDate.FromUnixTime(),
                DealerId = dealerId,
                Id = p.Id,
                Price = p.Price,
                StartDate = p.StartDate.FromUnixTime(),
                Text = p.Text,
                Title = p.Title,
                Type = p.Type,
                PhoneDealer = this._dealerService.Dealers.Find(a => a.Id == dealerId).Phone,
            };

            // The icon is chosen by promo title, with the generic promo image as the fallback when
            // no title-specific image is found.
            var iconSrcIfFound = ImageStore.GetPromoImage(promotion.Title);

            if (iconSrcIfFound != null)
            {
                promotion.IconSrc = iconSrcIfFound;
            }
            else
            {
                promotion.IconSrc = ImageStore.HappyServicePromo;
            }

            return promotion;
        }

        /// <summary>
        /// Copies the customer field by field into the existing CurrentCustomer instead of
        /// replacing it, so anything bound to that object keeps the same instance. No change
        /// notification is raised here. A null customer or customer Address throws.
        /// </summary>
        public void MapCustomerModel(Customer customer)
        {
            CurrentCustomer.Name = customer.Name;
            CurrentCustomer.Surnames = customer.Surnames;
            CurrentCustomer.Email = customer.Email;
            CurrentCustomer.MobilePhone = customer.MobilePhone;
            CurrentCustomer.Id = customer.Id;
            CurrentCustomer.Rgpd = customer.Rgpd;
            CurrentCustomer.FavoriteDealerId = customer.FavoriteDealerId;
            CurrentCustomer.FavoriteVehicleId = customer.FavoriteVehicleId;
            CurrentCustomer.NumberOfAdultChildren = customer.NumberOfAdultChildren;
            CurrentCustomer.NumberOfBabies = customer.NumberOfBabies;
            CurrentCustomer.NumberOfChildren = customer.NumberOfChildren;
            CurrentCustomer.PhotoSrc = customer.PhotoSrc;
            CurrentCustomer.BirthDate = customer.BirthDate;
            CurrentCustomer.FixedPhone = customer.FixedPhone;
            CurrentCustomer.DocumentId = customer.DocumentId;
            CurrentCustomer.Gender = customer.Gender;

            CurrentCustomer.Address.Address = customer.Address.TheAddress;
            CurrentCustomer.Address.City = customer.Address.City;
            CurrentCustomer.Address.Country = customer.Address.Country;
            CurrentCustomer.Address.Latitude = customer.Address.Latitude;
            CurrentCustomer.Address.Longitude = customer.Address.Longitude;
            CurrentCustomer.Address.Province = customer.Address.Province;
            CurrentCustomer.Address.ZipCode = customer.Address.ZipCode;

        }

        /// <summary>
        /// Shows the alert with a fixed name when it exists and is active, at most once per
        /// instance. Being async void, callers cannot await it. The flag is cleared before the
        /// dialog is awaited, so a second call while the dialog is open does not show it again.
        /// </summary>
        public async void HandleCoronavirusAlert()
        {
            Alert alert = AlertList.Find(a => a.Name.Equals("TextHomeCovid19"));

            if (alert != null)
            {
                if (alert.IsActive)
                {
                    if (this._isFirstOpening)
                    {
                        this._isFirstOpening = false;
                        await Application.Current.MainPage.DisplayAlert(alert.Title, alert.Text, alert.Accept);
                    }
                }
            }
        }

        /// <summary>
        /// Waits two seconds, then pushes a popup telling the user to move to another app. The
        /// popup receives this view model among its arguments.
        /// </summary>
        public async Task RedirectMyValviviaAndMeApp()
        {
            await Task.Delay(2000);

            var alertPopup = new AlertPopupPage(
                false,
                "¡Te esperamos en la app myValvivia&Me!",
                "A partir de ahora la App ZalreRen Service dejará de estar activa para dar paso a la nueva app exclusiva para clientes Valvivia myValvivia&Me. Descárgatela y empieza a disfrutar de muchos más beneficios y ventajas para llevar tu experiencia Valvivia más lejos que nunca.",
                "Instalar",
                null,
                this,
                false);

            // Opens AlertPopupPage
            await PopupNavigation.Instance.PushAsync(alertPopup);
        }

        /// <summary>
        /// Each read creates a new command that opens the matching store page in the external
        /// browser: one page on Android, another on every other platform.
        /// </summary>
        public ICommand MyAlertBlackButtonAction
        {
            get
            {
                return new Command(async () =>
                {
                    if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                    {
                        Browser.OpenAsync("https://play.google.com/store/apps/details?id=YOUR_ANDROID_APP_ID", BrowserLaunchMode.External);
                    }
                    else
                    {
                        Browser.OpenAsync("https://apps.apple.com/es/app/YOUR_APP_NAME/idYOUR_APP_STORE_ID?mt=8", BrowserLaunchMode.External);
                    }
                });
            }
        }

        /// <summary>
        /// Each read creates a new command. It first reloads the stored appointments so the
        /// decision reflects Preferences. With no booking and no DMS appointment it starts a new
        /// AUTO flow; otherwise it opens the SUMMARY flow for the booking, or for the DMS
        /// appointment when there is no booking. The IsLoading check ignores taps while a flow is
        /// starting, and errors are logged without being shown.
        /// </summary>
        public ICommand AppointmentCommand
        {
            get
            {
                return new Command(async () =>
                {
                    RestoreAppointment();

                    if (this._dealerService.Appointment == null && this._dealerService.DmsAppointment == null)
                    {
                        if (IsLoading)
                        {
                            return;
                        }

                        BeginLoad();

                        try
                        {
                            var appointmentContext = new AppointmentContext();
                            await appointmentContext.Start(this._dealerService.CurrentDealer, this._customerService.Customer, this._customerService.Vehicles.Select(x => x.MapCustomerVehicleModel()).ToList(),
                           AppointmentTypeEnum.AUTO);
                        }
                        catch (Exception ex)
                        {
                            Log.Error(GetType().Name, "Error opening Appointment Command.", ex);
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
                            var appointmentContext = new AppointmentContext();
                            // The cast gives both branches of the conditional the common type
                            // AppointmentBase.
                            await appointmentContext.Start(this._dealerService.CurrentDealer, this._customerService.Customer, this._customerService.Vehicles.Select(x => x.MapCustomerVehicleModel()).ToList(),
                            AppointmentTypeEnum.SUMMARY, (this._dealerService.Appointment != null ? (AppointmentBase)this._dealerService.Appointment : this._dealerService.DmsAppointment));
                        }
                        catch (Exception ex)
                        {
                            Log.Error(GetType().Name, "Error opening Appointment Command.", ex);
                        }

                        EndLoad();
                    }


                    EndLoad();
                });
            }
        }

        /// <summary>
        /// Reads both Preferences keys, with an empty string as the default. The DMS appointment is
        /// restored first and then the booking, so both can be restored in one call. An absent or
        /// empty key leaves the matching dealer-service value as it was.
        /// </summary>
        public void RestoreAppointment()
        {
            var dmsApp = Preferences.Get("dmsAppointment", "");
            var bookingApp = Preferences.Get("bookingAppointment", "");

            if (!String.IsNullOrEmpty(dmsApp))
            {
                RestoreDmsAppointment(dmsApp);
            }

            if (!String.IsNullOrEmpty(bookingApp))
            {
                RestoreAppointment(bookingApp);
            }
        }

        /// <summary>
        /// Asks the remote services for the user's DMS appointment and booking by user name, takes
        /// the first of each, and either stores it serialized under its Preferences key or removes
        /// the local copy. The retry callback is synchronous, so each retry pauses the calling
        /// thread for two seconds.
        /// </summary>
        public async Task GetAppointmentInProgress()
        {
            await Policy.Handle<Exception>().RetryAsync(5, (exception, retryCount) =>
            {
                Log.Error(GetType().Name, $"Failed trying to GetAppointmentInProgress from remote API. " + exception.Message, exception);
                UserDialogs.Instance.Toast("Se ha producido un error inesperado. Reintentando operación ...");
                System.Threading.Thread.Sleep(2000);
            })
           .ExecuteAsync(async () =>
           {
               var dealerAppointmentService = CommonServiceLocator.ServiceLocator.Current.GetInstance<IDealerAppointmentService>();
               var serializer = CommonServiceLocator.ServiceLocator.Current.GetInstance<Library.Utils.ISerializer>();
               ApiResponse<List<AppointmentResponse>> dmsAppointmentResponse = await dealerAppointmentService.GetDmsAppointment(this._authenticationService.UserName);
               // A null Result is treated the same as an empty list: no appointment.
               AppointmentResponse dmsAppointment = dmsAppointmentResponse.Result?.FirstOrDefault();

               ApiResponse<List<AppointmentResponse>> appointment = await _dealerService.GetAppointmentAsync(this._authenticationService.UserName);
               AppointmentResponse bookingAppointment = appointment.Result?.FirstOrDefault();

               if (dmsAppointment != null)
               {
                   // This string is what RestoreAppointment() later reads back and deserializes.
                   Preferences.Set("dmsAppointment", serializer.Serialize(dmsAppointment));
               }
               else
               {
                   // Dropping the stored booking (its key and the dealer service's copy) when the
                   // server reports no appointment makes later RestoreAppointment() calls skip it.
                   this._appointmentLocalService.RemoveAppointmentDmsLocalInfo();
               }

               if (bookingAppointment != null)
               {
                   Preferences.Set("bookingAppointment", serializer.Serialize(bookingAppointment));
               }
               else
               {
                   // Same handling for the booking: no remote booking means the stored one is
                   // removed.
                   this._appointmentLocalService.RemoveAppointmentBookingLocalInfo();
               }
           });

        }

        /// <summary>
        /// Each read creates a command that opens the assistance page. The loading guard ignores
        /// repeated taps while the push is in progress.
        /// </summary>
        public ICommand CallAssistanceCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (IsLoading)
                    {
                        return;
                    }

                    BeginLoad();
                    await Application.Current.MainPage.Navigation.PushAsync(new AssistancePage());
                    EndLoad();
                });
            }
        }

        /// <summary>
        /// Opens a fixed web page through the platform launcher, and does nothing if no handler can
        /// open it.
        /// </summary>
        public ICommand CleanAndSafeCommand
        {
            get
            {
                return new Command(async () =>
                {
                    var url = new Uri($"https://www.carbrand.example/es/web/es/tools/navigation/layer/covid/medidas.html?csref=dsp:app-prestige:bc:clean-and-safe:a:app-prestige:app-prestige:fn~destacado:c~clean-safe:mt~o");
                    if (await Launcher.CanOpenAsync(url))
                        await Launcher.OpenAsync(url);
                });
            }
        }

        /// <summary>
        /// Each read creates a command that fetches the current location and opens the location
        /// page with it. The finally block releases the loading guard on every path, including when
        /// the settings prompt is shown.
        /// </summary>
        public ICommand LocalizationCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (IsLoading)
                    {
                        return;
                    }

                    BeginLoad();

                    try
                    {
                        // A reported Error shows a generic error. A thrown exception is treated
                        // as location being unavailable, and the user is offered the device
                        // settings.
                        var response = await this._locationService.TryGetCurrentLocation(0, GeolocationAccuracy.Best, "");

                        if (response.ResponseType == Essentials.Location.Models.LocationResponseType.Error)
                        {
                            Log.Error(GetType().Name, "Error getting location.", response.Exception);

                            await Application.Current.MainPage.DisplayAlert("Error", "Error inesperado obteniendo la localización del dispositivo.", "Aceptar");
                        }
                        else
                        {
                            // The located position is passed straight to the new page.
                            await Application.Current.MainPage.Navigation.PushAsync(new LocalizationPage(response.Location));
                        }
                    }
                    catch (Exception exception)
                    {
                        Log.Error(GetType().Name, "Error on localization command.", exception);

                        bool option = await Application.Current.MainPage.DisplayAlert("Localiza tu Valvivia", "Es necesario tener activada la Geolocalización para acceder a esta funcionalidad. ¿Quieres acceder a las preferencias?", "Sí", "No");

                        if (option)
                        {
                            // The settings manager is resolved from the service locator only when
                            // the user agrees to open settings.
                            ISettingsManager settingsManager = ServiceLocator.Current.GetInstance<ISettingsManager>();
                            settingsManager.OpenSettings();
                        }
                    }
                    finally
                    {
                        EndLoad();
                    }
                });
            }
        }
    }
}
