/*
 * Backs the dealer screens: it loads one dealer's details, promotions, card services, news, events
 * and customer manager, plus the full dealer list for map search, into bindable properties and
 * collections. Load is the entry point and calls the loaders in a fixed order, reading first from
 * the dealer service's cached current dealer and falling back to service calls. The Dealer model
 * is filled in place, and the mappers copy its phone into every promo, service and publication
 * item, so LoadDealer has to run before the item loaders. Commands open the phone dialer, maps,
 * chat and the appointment flow only for the customer's favourite dealer; for any other dealer
 * they offer to make it the favourite. Geolocation sets the distance text for the shown dealer and
 * for each dealer in the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreRen.Builders.Appointments;
using ZalreRen.DependencyServices;
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Logging;
using ZalreRen.Mappers;
using ZalreRen.Models;
using ZalreRen.Resources;
using ZalreRen.Views;
using Acr.UserDialogs;
using CommonServiceLocator;
using Essentials.Location.Models;
using Essentials.Location.Services;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZalreRen.Library.Utils;
using System.Linq;

namespace ZalreRen.ViewModels
{
    /// <summary>
    /// View model shared by the dealer detail page, the dealers map and the list pages pushed from
    /// its commands, which are given this same instance.
    /// </summary>
    public class DealerViewModel : BaseViewModel
    {
        /// <summary>
        /// Supplies dealers, the cached current dealer, promos, publications, appointments and the
        /// favourite-dealer update.
        /// </summary>
        private readonly IDealerService _dealerService;
        private readonly ICustomerService _customerService;
        private readonly IAuthenticationService _authenticationService;
        private readonly IPrestigeConfiguration _prestigeConfiguration;
        private readonly ILocationService _locationService;
        private readonly IAlertsService _alertsService;
        /// <summary>
        /// Backing field for DistanceToDealer; set only by LoadDistanceToDealer.
        /// </summary>
        private string _distanceToDealer;
        /// <summary>
        /// Last device position read by LoadCurrentLocation; a value of 0 is read as "no position
        /// yet" by LoadGeolocation.
        /// </summary>
        private double _currentLatitude;
        private double _currentLongitude;
        /// <summary>
        /// Page whose IsLoadPromotion flag controls whether the LoadPromos overloads fetch
        /// anything; it stays null until SetDealerPage is called.
        /// </summary>
        private DealerPage _dealerPage;

        /// <summary>
        /// Lets HandleCoronavirusAlert show its alert only once during the life of this instance.
        /// </summary>
        private bool _isFirstOpening;

        /// <summary>
        /// Bound to the detail page; it is created once and its fields are overwritten by
        /// MapFavoriteDealerModel, so bindings keep pointing at the same object.
        /// </summary>
        public DealerModel Dealer { get; set; }
        /// <summary>
        /// Dealer picked on the map; LoadSelected copies values into this same instance, and
        /// DealerInfoCommand reads it.
        /// </summary>
        public DealerModel DealerSelected { get; set; }

        public Customer Customer { get; set; }

        /// <summary>
        /// Every dealer mapped from the service; the source for searching and for the per-dealer
        /// distances.
        /// </summary>
        public ObservableCollection<DealerModel> Dealers { get; set; }
        /// <summary>
        /// Filtered view of Dealers shown on the map list: a full copy when Search is empty,
        /// otherwise the matches.
        /// </summary>
        public ObservableCollection<DealerModel> DealersSearched { get; set; }
        public CustomerManagerModel CustomerManager { get; set; }

        public ObservableCollection<PromoViewModel> DealerPromos { get; set; }
        public ObservableCollection<CardServiceViewModel> DealerCardServices { get; set; }
        public ObservableCollection<NewsViewModel> DealerNews { get; set; }
        public ObservableCollection<EventsViewModel> DealerEvents { get; set; }

        /// <summary>
        /// Must be called before the promo loaders can fetch and before
        /// AskIfWantsToSetItAsFavoriteAsync, both of which use this page reference.
        /// </summary>
        public void SetDealerPage(DealerPage dealerPage)
        {
            _dealerPage = dealerPage;
        }
        
        /// <summary>
        /// Holds a DealersMapStates value cast to int, which DealerInfoCommand uses to choose
        /// between opening the dealer page and handing the pick back to onboarding.
        /// </summary>
        public int DealersMapState { get; set; }
        /// <summary>
        /// Filled from the alerts service at the end of a successful Load; empty before that, so
        /// HandleCoronavirusAlert finds nothing until a load has finished.
        /// </summary>
        public List<Alert> AlertList { get; set; }

        /// <summary>
        /// Creates every nested model and collection up front so the mappers can assign into
        /// Address and Schedule and the bindings never see null collections.
        /// </summary>
        public DealerViewModel(IDealerService dealerService, ICustomerService customerService, IAuthenticationService authenticationService, IPrestigeConfiguration prestigeConfiguration, ILocationService locationService, IAlertsService alertsService)
        {
            _dealerService = dealerService;
            _customerService = customerService;
            _authenticationService = authenticationService;
            _prestigeConfiguration = prestigeConfiguration;
            _locationService = locationService;
            _alertsService = alertsService;
            _isFirstOpening = true;
            Dealer = new DealerModel
            {
                Address = new AddressModel(),
                Schedule = new DealerScheduleModel()
            };

            DealerSelected = new DealerModel
            {
                Address = new AddressModel(),
                Schedule = new DealerScheduleModel()
            };

            Customer = new Customer();

            CustomerManager = new CustomerManagerModel();

            Dealers = new ObservableCollection<DealerModel>();
            DealersSearched = new ObservableCollection<DealerModel>();
            DealerPromos = new ObservableCollection<PromoViewModel>();
            DealerCardServices = new ObservableCollection<CardServiceViewModel>();
            DealerNews = new ObservableCollection<NewsViewModel>();
            DealerEvents = new ObservableCollection<EventsViewModel>();

            // Connectivity snapshot taken at construction; Load takes it again after a successful
            // load.
            IsConnected = CrossConnectivity.Current.IsConnected;

            AlertList = new List<Alert>();
        }

        public bool InitialLoadNeeded { get; set; }

        /// <summary>
        /// Starts Load on the UI thread without waiting for it; a null id makes Load use the
        /// customer's favourite dealer.
        /// </summary>
        public void InitialLoad(string id = null)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                await Load(id);
            });
        }

        private bool _isSearching;
        /// <summary>
        /// Bound flag that tells the map list whether a filter is active; the Search setter keeps
        /// it in step.
        /// </summary>
        public bool IsSearching
        {
            get => _isSearching;
            set
            {
                _isSearching = value;
                OnPropertyChanged("IsSearching");
            }
        }
        private string _search;
        /// <summary>
        /// Each change refilters right away: an empty or null value restores the full list, any
        /// other value runs DealersSearch. A value equal to the current one does nothing.
        /// </summary>
        public string Search
        {
            get => _search;
            set
            {
                if (_search != value)
                {
                    _search = value;
                    if (string.IsNullOrEmpty(_search))
                    {
                        IsSearching = false;
                        LoadDealersSearched();
                    }
                    else
                    {
                        IsSearching = true;
                        DealersSearch();
                    }
                    OnPropertyChanged("Search");
                }
            }
        }

        /// <summary>
        /// Rebuilds DealersSearched with every dealer whose name, address, city or zip code
        /// contains Search, ignoring case under the invariant culture. For example, "mad" matches a
        /// city "Madrid".
        /// </summary>
        public void DealersSearch()
        {
            DealersSearched.Clear();
            foreach (var dl in Dealers)
            {
                try
                {
                    // The four checks short-circuit, so a later field is only tested when the
                    // earlier ones did not match; IndexOf throws on a null source, and the catch
                    // then skips that dealer.
                    if (CultureInfo.InvariantCulture.CompareInfo.IndexOf(dl.Name, Search, CompareOptions.IgnoreCase) >= 0 ||
                        CultureInfo.InvariantCulture.CompareInfo.IndexOf(dl.Address.Address, Search, CompareOptions.IgnoreCase) >= 0 ||
                        CultureInfo.InvariantCulture.CompareInfo.IndexOf(dl.Address.City, Search, CompareOptions.IgnoreCase) >= 0 ||
                        CultureInfo.InvariantCulture.CompareInfo.IndexOf(dl.Address.ZipCode, Search, CompareOptions.IgnoreCase) >= 0)
                    {
                        DealersSearched.Add(dl);
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Copies the tapped map dealer's fields into the existing DealerSelected instead of
        /// replacing it, so views bound to DealerSelected update.
        /// </summary>
        public void LoadSelected(DealerModel d, DealersMapPage mapPage)
        {
            DealerSelected.Address.Address = d.Address.Address;
            DealerSelected.Address.City = d.Address.City;
            DealerSelected.Address.ZipCode = d.Address.ZipCode;
            DealerSelected.Name = d.Name;
            DealerSelected.DistanceToDealer = d.DistanceToDealer;
            DealerSelected.Id = d.Id;
        }

        /// <summary>
        /// Set to true once the favourite dealer has been changed by this view model; it is only
        /// set here, never read.
        /// </summary>
        public bool MustRefresh { get; set; }

        /// <summary>
        /// Full refresh of the page for dealer id, or for the favourite dealer when id is null. Any
        /// exception is logged and ends the load instead of reaching the caller.
        /// </summary>
        public async Task Load(string id)
        {
            BeginLoad();
            try
            {
                Customer = _customerService.Customer;
                // Publishes the current customer's id and name on App for the rest of the app.
                App.UserId = Customer.Id;
                App.User = Customer.Name;

                if (id == null)
                    id = Customer.FavoriteDealerId;

                // Worked out before LoadDealer overwrites Dealer.Id. It is false on the first load
                // because Dealer.Id starts null, and true only when a previously shown dealer is
                // being replaced by another.
                var different = Dealer.Id != null && Dealer.Id != id;

                // Dealer
                await LoadDealer(id);

                // Promotions carry the phone of the dealer just loaded.
                var devices = _customerService.Devices;
                // Promotions are requested for the first registered device and the favourite
                // vehicle; with no devices the promo list keeps whatever it held.
                if (devices != null && devices.Count > 0)
                {
                    var deviceId = devices[0].Id;
                    var favoriteVehicleId = Customer.FavoriteVehicleId;
                    await LoadPromos(id, deviceId, favoriteVehicleId);
                }

                //Home
                if (Dealer.IsFavorite)
                {
                    // Home shows the favourite dealer, so it gets this same Dealer object; chat
                    // and home reload only when the favourite shown here has changed.
                    var homev = ServiceLocator.Current.GetInstance<HomeViewModel>();
                    homev.Dealer = this.Dealer;
                    if (different)
                    {
                        await ServiceLocator.Current.GetInstance<ChatRoomViewModel>().Load();
                        await homev?.Load();
                    }
                }

                // These loaders read the service's current dealer, which LoadDealer has just
                // looked up or fetched, so they run after it.
                await LoadAllDealers();
                await LoadCustomerManager(id);
                await LoadDealerCardServices(id);
                await LoadDealerPublications(id);
                // Another dealer's page gives the service's current dealer back to the favourite,
                // which home, booking and chat use.
                if (!Dealer.IsFavorite)
                    await _dealerService.GetCompleteDealerAsync(Customer.FavoriteDealerId);
                // Ends the loading state before the location lookup, so waiting for a position is
                // not shown as page loading; finally ends it again on every path.
                EndLoad();
                await LoadGeolocation();

                AlertList = this._alertsService.Alerts;

                IsConnected = CrossConnectivity.Current.IsConnected;
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, $"Error loading Dealer with ID {id}", ex);
            }
            finally
            {
                EndLoad();
            }
        }

        /// <summary>
        /// Fills the distance text for the shown dealer and for each listed dealer. It does nothing
        /// if either the device position or this dealer's coordinates are zero.
        /// </summary>
        public async Task LoadGeolocation()
        {
            try
            {
                await LoadCurrentLocation();

                if (_currentLatitude != 0 && _currentLongitude != 0)
                {
                    if (Dealer.Address.Latitude != 0 && Dealer.Address.Longitude != 0)
                    {
                        LoadDistanceToDealer();
                        LoadDistancesToDealer();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error loading Geolocation", ex);
            }
        }

        /// <summary>
        /// Writes each dealer's DistanceToDealer as the straight-line distance in kilometres
        /// rounded to two decimals, prefixed with "a ". The number uses the current culture, e.g.
        /// 3.456 km becomes 3.46 with the local decimal separator.
        /// </summary>
        public void LoadDistancesToDealer()
        {
            foreach (var dl in Dealers)
            {
                var startLocation = new Location(_currentLatitude, _currentLongitude);
                var endLocation = new Location(dl.Address.Latitude, dl.Address.Longitude);

                // Location.CalculateDistance gives a great-circle distance, not a road distance.
                var distance = Math.Round(Location.CalculateDistance(startLocation, endLocation, DistanceUnits.Kilometers), 2);
                dl.DistanceToDealer = $"a {distance} km";
            }
        }
        
        private bool _isMapInfo;
        /// <summary>
        /// Bound flag for the map's info panel; DismissMapInfoCommand clears it.
        /// </summary>
        public bool IsMapInfo
        {
            get => _isMapInfo;
            set
            {
                _isMapInfo = value;
                OnPropertyChanged("IsMapInfo");
            }
        }

        /// <summary>
        /// Computed from the collections, so bindings only update when the loaders raise
        /// OnPropertyChanged for these names after refilling.
        /// </summary>
        public bool DealerPromosHasElements => DealerPromos.Count > 0;
        public bool DealerCardServicesHasElements => DealerCardServices.Count > 0;
        public bool DealerNewsHasElements => DealerNews.Count > 0;
        public bool DealerEventsHasElements => DealerEvents.Count > 0;

        /// <summary>
        /// Replaces the promo list for an explicit dealer, device and vehicle. It runs only when a
        /// page is attached and its IsLoadPromotion flag is false, and a null reply leaves the
        /// current list untouched.
        /// </summary>
        public async Task LoadPromos(string dealerId, string deviceId, string vehicleId)
        {
            if (_dealerPage != null && !_dealerPage.IsLoadPromotion)
            {
                var promos = await _dealerService.GetPromosByIdAsync(dealerId, deviceId, vehicleId);
                if (promos == null)
                    return;

                DealerPromos.Clear();
                // Each promo is tagged with dealerId and the current Dealer's phone, so Dealer
                // must already hold the dealer in question.
                promos.ForEach(x => DealerPromos.Add(MapDealerPromosModel(x, dealerId)));
                OnPropertyChanged("DealerPromosHasElements");
            }
        }

        /// <summary>
        /// Same as the other overload, but takes its arguments from the current Dealer, the first
        /// device if there is one (otherwise null) and the customer's favourite vehicle.
        /// </summary>
        public async Task LoadPromos()
        {
            if (_dealerPage != null && !_dealerPage.IsLoadPromotion)
            {
                var promos = await _dealerService.GetPromosByIdAsync(Dealer.Id, _customerService.Devices?.FirstOrDefault()?.Id, Customer.FavoriteVehicleId);

                if (promos == null)
                    return;

                DealerPromos.Clear();
                promos.ForEach(x => DealerPromos.Add(MapDealerPromosModel(x, Dealer.Id)));
                OnPropertyChanged("DealerPromosHasElements");
            }
        }

        /// <summary>
        /// Gets the dealer from the service cache when the cached dealer has the same id, otherwise
        /// fetches the complete dealer, then maps it into Dealer. A null id does not match a cached
        /// dealer that has an id, so it is sent to the service.
        /// </summary>
        public async Task LoadDealer(string dealerId)
        {
            Library.Dtos.Dealer dealer;
            if (_dealerService.CurrentDealer.Dealer != null && _dealerService.CurrentDealer.Dealer.Id == dealerId)
            {
                //From Cache
                dealer = _dealerService.CurrentDealer.Dealer;
            }
            else
            {
                var completeDealerRoot = await _dealerService.GetCompleteDealerAsync(dealerId);
                dealer = completeDealerRoot.Dealer;
            }

            // Apply changes to binded Dealer model
            MapFavoriteDealerModel(dealer);

            // Clears the page flag so the next LoadPromos call fetches promotions for the dealer
            // just loaded.
            if (_dealerPage != null)
                _dealerPage.IsLoadPromotion = false;
        }

        /// <summary>
        /// Uses the service's dealer list when it has items and only calls the API when it is null
        /// or empty; a null reply from the API leaves Dealers unchanged.
        /// </summary>
        public async Task LoadAllDealers()
        {            
            var dealers = _dealerService.Dealers;

            if (dealers == null || !dealers.Any())
            {
                dealers = await _dealerService.GetDealersAsync();
                if (dealers == null)
                    return;
            }

            Dealers.Clear();
            dealers.ForEach(x => Dealers.Add(MapDealerModel(x)));
            // Resets the search view to the full list; any filter text typed earlier is not
            // reapplied.
            LoadDealersSearched();
        }

        /// <summary>
        /// Copies every dealer into DealersSearched in the same order, the unfiltered state of the
        /// map list.
        /// </summary>
        public void LoadDealersSearched()
        {
            DealersSearched.Clear();
            foreach (var dl in Dealers)
            {
                DealersSearched.Add(dl);
            }
        }
        /// <summary>
        /// Uses the manager of whichever dealer the service currently caches; only when that is
        /// missing does it fetch the complete dealer for dealerId and read the cache again.
        /// </summary>
        public async Task LoadCustomerManager(string dealerId)
        {
            var customerManager = _dealerService.CurrentDealer?.CustomerManager;

            if (customerManager == null)
            {
                //Not in Cache, goes to API
                await _dealerService.GetCompleteDealerAsync(dealerId);
                customerManager = _dealerService.CurrentDealer?.CustomerManager;
            }

            if (customerManager != null)
            {
                MapCustomerManagerModel(customerManager);
            }
            else
            {
                //No manager in the dealer, sets empty name
                CustomerManager.Name = string.Empty;
            }
        }
        /// <summary>
        /// Prefers the cached dealer's services, otherwise asks the API; the list is rebuilt only
        /// when some list is obtained, and each item is tagged with dealerId.
        /// </summary>
        public async Task LoadDealerCardServices(string dealerId)
        {
            var cardServices = _dealerService.CurrentDealer?.Services;

            if (cardServices == null)
                cardServices = await _dealerService.GetCardServicesByIdAsync(dealerId);

            if (cardServices == null)
                return;

            DealerCardServices.Clear();
            cardServices.ForEach(x => DealerCardServices.Add(MapDealerCardServicesModel(x, dealerId)));
            OnPropertyChanged("DealerCardServicesHasElements");
        }

        /// <summary>
        /// Splits publications into news and events by an exact, case-sensitive match on Type; any
        /// other type is dropped. Both lists are cleared first, so stale items do not survive a
        /// dealer change.
        /// </summary>
        public async Task LoadDealerPublications(string dealerId)
        {
            var publications = _dealerService.CurrentDealer?.Publications;

            if (publications == null)
                publications = await _dealerService.GetPublicationsByIdAsync(dealerId);

            if (publications == null)
                return;

            DealerNews.Clear();
            DealerEvents.Clear();
            foreach (var publication in publications)
            {
                if (publication.Type == "NEWS")
                {
                    DealerNews.Add(MapDealerNewsModel(publication, dealerId));
                    continue;
                }
                else if(publication.Type == "EVENT")
                {
                    DealerEvents.Add(MapDealerEventsModel(publication, dealerId));
                }

            }

            OnPropertyChanged("DealerNewsHasElements");
            OnPropertyChanged("DealerEventsHasElements");
        }

        #region Distance To Dealer
        /// <summary>
        /// Bound distance text for the shown dealer; it raises a change only when the text actually
        /// differs.
        /// </summary>
        public string DistanceToDealer
        {
            get => _distanceToDealer;
            set
            {
                if (_distanceToDealer != value)
                {
                    _distanceToDealer = value;
                    OnPropertyChanged("DistanceToDealer");
                }
            }
        }

        /// <summary>
        /// Stores the device position when the location service reports a real or fallback
        /// position; any other outcome, or an exception, is logged and leaves the stored
        /// coordinates as they were.
        /// </summary>
        public async Task LoadCurrentLocation()
        {
            try
            {
                // Up to 3 attempts at the lowest accuracy; the third argument is passed as a
                // fallback address. The fallback address's position counts as success.
                var response = await _locationService.TryGetCurrentLocation(3, GeolocationAccuracy.Lowest, "Calle Ejemplo 1, 00000 Ciudad Ejemplo");

                if (response.ResponseType == LocationResponseType.Real || response.ResponseType == LocationResponseType.Fallback)
                {
                    _currentLatitude = response.Location.Latitude;
                    _currentLongitude = response.Location.Longitude;
                }
                else
                {
                    Log.Error(GetType().Name, "Error loading current location.", response.Exception);
                }
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error loading current location.", ex);
            }
        }

        /// <summary>
        /// Formats the distance with the es-ES culture, which uses "." for thousands and "," for
        /// decimals: 1234.567 km rounds to 1234.57 and shows as "1.234,57 km".
        /// </summary>
        public void LoadDistanceToDealer()
        {
            var startLocation = new Location(_currentLatitude, _currentLongitude);
            var endLocation = new Location(Dealer.Address.Latitude, Dealer.Address.Longitude);

            var distance = Math.Round(Location.CalculateDistance(startLocation, endLocation, DistanceUnits.Kilometers), 2);
            var culture = CultureInfo.CreateSpecificCulture("es-ES");
            DistanceToDealer = $"{distance.ToString("0,0.00", culture)} km";
        }
        #endregion Distance To Dealer

        #region Coronavirus Alert
        /// <summary>
        /// Shows the alert named TextDealerCovid19 once per instance, only when it exists and is
        /// active. The flag is cleared before the dialog is awaited, so a second call during the
        /// dialog shows nothing.
        /// </summary>
        public async void HandleCoronavirusAlert()
        {
            var alert = AlertList.Find(a => a.Name.Equals("TextDealerCovid19"));

            if (alert != null && alert.IsActive && _isFirstOpening) // Show alert message
            {
                _isFirstOpening = false;
                await App.Current.MainPage.DisplayAlert(alert.Title, alert.Text, alert.Accept);
            }
        }
        #endregion Coronavirus Alert

        #region Mappers
        /// <summary>
        /// Turns a promo into its card view model, converting the Unix start and end times, and
        /// uses the image store's icon for the title or a default icon when there is none.
        /// </summary>
        private PromoViewModel MapDealerPromosModel(Promo p, string dealerId)
        {
            var dp = new PromoViewModel
            {
                Discount = p.Discount,
                EndDate = DateTimeUtils.FromUnixTime(p.EndDate),
                DealerId = dealerId,
                Id = p.Id,
                Price = p.Price,
                StartDate = DateTimeUtils.FromUnixTime(p.StartDate),
                Text = p.Text,
                Title = p.Title,
                Type = p.Type,
                PhoneDealer = Dealer.Phone
            };
            var iconSrc = ImageStore.GetPromoImage(dp.Title);
            if (iconSrc != null)
            {
                dp.IconSrc = iconSrc;
            }
            else
            {
                dp.IconSrc = ImageStore.HappyServicePromo; //default
            }
            return dp;
        }

        /// <summary>
        /// The icon path is appended to the profile media base URL; a price of exactly "0 €" is
        /// swapped for a no-cost label, and any other text is kept as it is.
        /// </summary>
        private CardServiceViewModel MapDealerCardServicesModel(CardService cs, string dealerId)
        {
            var dcs = new CardServiceViewModel
            {
                CardId = cs.CardId,
                DealerId = dealerId,
                Description = cs.Description,
                IconSrc = ImageStore.ProfileMediaBaseUrl + cs.IconSrc,
                Name = cs.Name,
                Price = cs.Price,
                ServiceId = cs.ServiceId,
                Type = cs.Type,
                PhoneDealer = Dealer.Phone
            };
            if (dcs.Price == "0 €")
                dcs.Price = "sin coste";

            return dcs;
        }

        /// <summary>
        /// Builds a news card with the publication date converted from Unix time and the icon under
        /// the media base URL.
        /// </summary>
        private NewsViewModel MapDealerNewsModel(Publication p, string dealerId)
        {
            return new NewsViewModel
            {
                DealerId = dealerId,
                IconSrc = ImageStore.ProfileMediaBaseUrl + p.IconSrc,
                PublicationDate = DateTimeUtils.FromUnixTime(p.PublicationDate),
                Subtitle = p.Subtitle,
                Text = p.Text,
                Title = p.Title,
                Type = p.Type,
                PhoneDealer = Dealer.Phone
            };
        }


        /// <summary>
        /// Builds an event card the same way as a news card; the two differ only in their view
        /// model type.
        /// </summary>
        private EventsViewModel MapDealerEventsModel(Publication p, string dealerId)
        {
            return new EventsViewModel
            {
                DealerId = dealerId,
                IconSrc = ImageStore.ProfileMediaBaseUrl + p.IconSrc,
                PublicationDate = DateTimeUtils.FromUnixTime(p.PublicationDate),
                Subtitle = p.Subtitle,
                Text = p.Text,
                Title = p.Title,
                Type = p.Type,
                PhoneDealer = Dealer.Phone
            };
        }
        #endregion Mappers

        #region Commands
        /// <summary>
        /// Clears the filter through Search, which also resets IsSearching and restores the full
        /// list. This and the other command properties create a new Command on every read.
        /// </summary>
        public ICommand DealersMapSearchCleanCommand => new Command(() => Search = string.Empty);

        /// <summary>
        /// Runs the dealer search again on the text typed so far.
        /// </summary>
        public ICommand DealersMapSearchCommand => new Command(() =>
        {
            // An empty filter is skipped because the list already shows every dealer in that
            // state.
            if (!string.IsNullOrEmpty(Search))
            {
                DealersSearch();
            }
        });

        /// <summary>
        /// In search mode it opens the detail page of the dealer picked on the map; in onboarding
        /// mode it hands the pick to the onboarding view model and goes back. Any other state does
        /// nothing.
        /// </summary>
        public ICommand DealerInfoCommand => new Command(async () =>
        {
            if (DealersMapState == (int)DealersMapStates.SearchDealers)
            {
                await App.Current.MainPage.Navigation.PushAsync(new DealerPage(DealerSelected.Id));
            }
            else if (DealersMapState == (int)DealersMapStates.SetDealerId)
            {
                var regVm =  ServiceLocator.Current.GetInstance<OnBoardViewModel>();
                regVm.DealerSelected = DealerSelected;

                await App.Current.MainPage.Navigation.PopAsync();
            }
        });

        public ICommand DismissMapInfoCommand => new Command(() => IsMapInfo = false);

        /// <summary>
        /// Reloads the chat rooms and opens a chat page for each room whose DealerId matches the
        /// dealer, showing an alert when none matches. Non-favourite dealers get the favourite
        /// prompt instead.
        /// </summary>
        public ICommand ChatCommand => new Command(async () =>
        {
            if (Dealer.IsFavorite)
            {
                var chatRoomViewModel = ServiceLocator.Current.GetInstance<ChatRoomViewModel>();
                await chatRoomViewModel.Load();

                var dealer = Dealer;
                var chatFound = false;
                foreach (var chat in chatRoomViewModel.ChatUsers)
                {
                    if (chat.DealerId == dealer.Id)
                    {
                        chatFound = true;
                        await App.Current.MainPage.Navigation.PushAsync(new ChatPage(chat));
                    }
                }

                if (!chatFound)
                {
                    await Application.Current.MainPage.DisplayAlert("Chat",
                        "Tu Servicio Oficial Valvivia no dispone de canal de Chat.", "Aceptar");
                }
            }
            else
            {
                await AskIfWantsToSetItAsFavoriteAsync();
            }
        });

        /// <summary>
        /// Dials the dealer's phone through a tel: URI; only the favourite dealer can be called.
        /// </summary>
        public ICommand CallCommand => new Command(async () =>
        {
            if (Dealer.IsFavorite)
            {
                Xamarin.Forms.Device.OpenUri(new Uri($"tel:{Dealer.Phone}"));
            }
            else
            {
                await AskIfWantsToSetItAsFavoriteAsync();
            }
        });

        /// <summary>
        /// Opens the configured maps URL with the coordinates as {0} and {1}. The "." separator
        /// keeps 40.4168 from turning into "40,4168" on devices whose culture uses a comma.
        /// </summary>
        public ICommand MapsCommand => new Command(async () =>
        {
            if (Dealer.IsFavorite)
            {
                var latitude = Dealer.Address.Latitude;
                var longitude = Dealer.Address.Longitude;
                var format = new NumberFormatInfo()
                {
                    NumberDecimalSeparator = "."
                };
                var latstr = latitude.ToString(format);
                var lonstr = longitude.ToString(format);
                await Launcher.OpenAsync(new Uri(string.Format(_prestigeConfiguration.GoogleMapsAddressUrl, latstr, lonstr)));
            }
            else
            {
                await AskIfWantsToSetItAsFavoriteAsync();
            }
        });

        /// <summary>
        /// Gets a position while a loading dialog is shown, then opens the dealers map in search
        /// mode with all dealers centred on that position. On an exception the user is offered the
        /// settings screen, since the map needs location.
        /// </summary>
        public ICommand SearchCommand => new Command(async () =>
        {
            BeginLoad();
            try
            {
                LocationResponse response;
                // The using block closes the loading dialog once the lookup and navigation finish,
                // including when they throw.
                using(UserDialogs.Instance.Loading("Cargando Geolocalización ...", null, null, true, MaskType.Black)) {

                    response = await _locationService.TryGetCurrentLocation(3, GeolocationAccuracy.Lowest, "Parque Empresarial Ejemplo, Calle Ejemplo 1, 00000 Ciudad Ejemplo");

                    if (response.ResponseType == LocationResponseType.Real || response.ResponseType == LocationResponseType.Fallback)
                    {
                        await App.Current.MainPage.Navigation.PushAsync(new DealersMapPage(Dealers, (int)DealersMapStates.SearchDealers, response.Location));
                    }
                    else
                    {
                        Log.Error(GetType().Name, "Error loading current location.", response.Exception);
                    }
                }                
            }
            catch (Exception ex)
            {
                if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Concesionario",
                    "Es necesario tener activada la Geolocalización para acceder a esta funcionalidad. ¿Quieres acceder a las preferencias?",
                    "Sí", "No"))
                {
                    ServiceLocator.Current.GetInstance<ISettingsManager>().OpenSettings();
                }
                Log.Error(GetType().Name, "Error on SearchCommand", ex);
            }
            finally
            {
                EndLoad();
            }
        });

        /// <summary>
        /// Asks for confirmation and sets the shown dealer as the customer's favourite; it does
        /// nothing if the dealer already is the favourite.
        /// </summary>
        public ICommand MarkDealerAsFavorite => new Command(async () =>
        {
            if (Dealer.IsFavorite)
                return;


            var accepts = await Application.Current.MainPage.DisplayAlert("Actualizar Servicio Oficial Valvivia","¿Quieres cambiar tu Servicio Oficial Valvivia favorito?", "Sí", "No");
            if (accepts)
            {
                var returned = await _dealerService.PutFavoriteDealer(new CustomerFavoriteDealer { DealerId = Dealer.Id, CustomerId = _authenticationService.Account.CustomerId });
                // A returned result with an id counts as success; otherwise the first error
                // message from the service is shown and the app still goes back to the root page.
                if (returned.Result.Id != null)
                {
                    Dealer.IsFavorite = true;
                    MustRefresh = true;
                    // update Customer:FavoriteDealer
                    Customer = await _customerService.GetCustomerByIdAsync(Customer.Id);
                    await Application.Current.MainPage.DisplayAlert("Servicio Oficial Valvivia actualizado", "Se ha actualizado tu Servicio Oficial Valvivia favorito.", "Aceptar");
                    await App.Current.MainPage.Navigation.PopToRootAsync();
                    return;
                }

                await Application.Current.MainPage.DisplayAlert("Atención", returned.ErrorMessages?.FirstOrDefault(), "Aceptar");
                await App.Current.MainPage.Navigation.PopToRootAsync();
            }
        });

        /// <summary>
        /// Overwrites the fields of the existing Dealer and its Address in place. Only the first
        /// schedule entry is used, and IsFavorite is worked out by comparing with
        /// Customer.FavoriteDealerId, so Customer must be set first.
        /// </summary>
        private void MapFavoriteDealerModel(Library.Dtos.Dealer dealer)
        {
            Dealer.Id = dealer.Id;
            Dealer.Phone = dealer.Phone;
            Dealer.Code = dealer.Code;
            Dealer.Kvps = dealer.Kvps;
            Dealer.Address.Address = dealer.Address.TheAddress;
            Dealer.Address.City = dealer.Address.City;
            Dealer.Address.Province = dealer.Address.Province;
            Dealer.Address.ZipCode = dealer.Address.ZipCode;
            Dealer.Address.Country = dealer.Address.Country;
            Dealer.Address.Latitude = dealer.Address.Latitude;
            Dealer.Address.Longitude = dealer.Address.Longitude;
            Dealer.Name = dealer.Name;
            Dealer.DmsRecommended = dealer.DmsRecommended;
            if (dealer.Schedule != null)
            {
                Dealer.Schedule.Closing = dealer.Schedule[0].Closing;
                Dealer.Schedule.Opening = dealer.Schedule[0].Openning;
                Dealer.Schedule.From = dealer.Schedule[0].From;
                Dealer.Schedule.To = dealer.Schedule[0].To;
            }

            if (dealer.Id == Customer.FavoriteDealerId)
                Dealer.IsFavorite = true;
            else
                Dealer.IsFavorite = false;
       }

       /// <summary>
       /// Creates a new model for the list; unlike MapFavoriteDealerModel it does not set schedule,
       /// DmsRecommended or IsFavorite.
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
                    ZipCode = dealer.Address.ZipCode
                },
                Code = dealer.Code,
                Id = dealer.Id,
                Kvps = dealer.Kvps,
                Name = dealer.Name,
                Phone = dealer.Phone
            };
        }

        /// <summary>
        /// True when the service holds either a regular or a DMS appointment.
        /// </summary>
        public bool HasAppointment()
        {
            return _dealerService.Appointment != null || _dealerService.DmsAppointment != null;
        }

        /// <summary>
        /// Copies name, email, id and photo into the existing CustomerManager so its bindings stay
        /// attached.
        /// </summary>
        private void MapCustomerManagerModel(Library.Dtos.CustomerManager customerManager)
        {
            CustomerManager.Name = customerManager.Name;
            CustomerManager.Email = customerManager.Email;
            CustomerManager.Id = customerManager.Id;
            CustomerManager.SrcPhoto = customerManager.SrcPhoto;
        }
        

        #region Appointment
        /// <summary>
        /// For the favourite dealer it starts the appointment flow: AUTO when no appointment
        /// exists, or SUMMARY with the existing one, preferring the regular appointment over the
        /// DMS one. The IsLoading check keeps a second tap from starting another flow while one is
        /// running.
        /// </summary>
        public ICommand AppointmentCommand => new Command(async () =>
        {
            if (Dealer.IsFavorite)
            {
                if (_dealerService.Appointment == null && _dealerService.DmsAppointment == null)
                {
                    if (IsLoading)
                        return;
                    
                    BeginLoad();
                    //First appointment
                    try
                    {
                        var appointmentContext = new AppointmentContext();
                        // The flow is given the service's current dealer, the customer and the
                        // customer's vehicles, each vehicle mapped to the model the appointment
                        // pages use.
                        await appointmentContext.Start(_dealerService.CurrentDealer,
                            _customerService.Customer, _customerService.Vehicles.Select(x => Mappers.CustomerMapper.MapCustomerVehicleModel(x)).ToList(),
                            AppointmentTypeEnum.AUTO);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(GetType().Name, "Error on AppointmentCommand", ex);
                    }
                    EndLoad();
                }
                else
                {
                    //Returns to NewAppointment page with last Appointment loaded
                    if (IsLoading)
                        return;

                    BeginLoad();

                    try
                    {
                        var appointmentContext = new AppointmentContext();

                        AppointmentBase appointmentBase;
                        if (_dealerService.Appointment == null)
                            appointmentBase = _dealerService.DmsAppointment;
                        else
                            appointmentBase = _dealerService.Appointment;

                        await appointmentContext.Start(_dealerService.CurrentDealer,
                            _customerService.Customer,
                            _customerService.Vehicles.Select(x => Mappers.CustomerMapper.MapCustomerVehicleModel(x)).ToList(),
                            AppointmentTypeEnum.SUMMARY, appointmentBase);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(GetType().Name, "Error on AppointmentCommand", ex);
                    }
                    EndLoad();
                }
            }
            else
            {
                await AskIfWantsToSetItAsFavoriteAsync();
                // This branch never called BeginLoad, so it leaves another load's state alone.
                return;
            }

            EndLoad();
        });
        #endregion Appointment

        /// <summary>
        /// Shown when a command needs the favourite dealer; if the user accepts, it makes the shown
        /// dealer the favourite, reloads the customer, and returns to the root page whether the
        /// update works or not.
        /// </summary>
        private async Task AskIfWantsToSetItAsFavoriteAsync()
        {
            var accepts = await Application.Current.MainPage.DisplayAlert("Servicio Oficial Valvivia",
                "Sólo puedes interactuar con tu Servicio Oficial Valvivia. ¿Quieres marcarlo como favorito?", "Sí", "No");

            if (accepts)
            {
                // Clears the page flag so promotions can be fetched again after the change; this
                // needs SetDealerPage to have been called.
                _dealerPage.IsLoadPromotion = false;
                var returned = await _dealerService.PutFavoriteDealer(new CustomerFavoriteDealer { DealerId = Dealer.Id, CustomerId = _authenticationService.Account.CustomerId });
                if (returned.Result.Id != null)
                {
                    Dealer.IsFavorite = true;
                    MustRefresh = true;
                    Customer = await _customerService.GetCustomerByIdAsync(Customer.Id);
                    await Application.Current.MainPage.DisplayAlert("Servicio Oficial Valvivia", "Se ha actualizado tu Servicio Oficial Valvivia favorito.", "Aceptar");
                    await App.Current.MainPage.Navigation.PopToRootAsync();
                    return;
                }

                await Application.Current.MainPage.DisplayAlert("Atención", returned.ErrorMessages?.FirstOrDefault(), "Aceptar");
                await App.Current.MainPage.Navigation.PopToRootAsync();
            }
        }
        
        /// <summary>
        /// The list pages get this instance, so they show the collections this view model already
        /// loaded.
        /// </summary>
        public ICommand EventsCommand => new Command(async () => await App.Current.MainPage.Navigation.PushAsync(new EventsPage(this)));
        public ICommand NewsCommand => new Command(async () => await App.Current.MainPage.Navigation.PushAsync(new NewsPage(this)));
        public ICommand CardServiceCommand => new Command(async () => await App.Current.MainPage.Navigation.PushAsync(new CardServicePage(this)));
        public ICommand PromotionCommand => new Command(async () => await App.Current.MainPage.Navigation.PushAsync(new PromoPage(this)));

        /// <summary>
        /// Goes back one page on the navigation stack.
        /// </summary>
        public ICommand PreviousCommand => new Command(async () => await App.Current.MainPage.Navigation.PopAsync());
        #endregion Commands
    }
}
