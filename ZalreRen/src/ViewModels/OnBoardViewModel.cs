/*
 * Runs an onboarding flow that first collects personal data, then plate, VIN and model, then a
 * favourite dealer, and finally registers the customer. Load fetches the dealers, reads the device
 * position, computes and sorts each dealer's distance, and fills DealersSearched, which the Search
 * property then filters in place or rebuilds. Choosing a dealer marks it in the list and keeps it
 * in DealerSelectedReal. OnBoardFinishCommand reads that dealer with DealerState to either post
 * the full registration or only change the favourite dealer. Commands check the bound fields
 * before each navigation step, and OnPlateChanged fills and locks the VIN from a lookup by plate.
 */
using ZalreRen.DependencyServices;
using ZalreRen.DI;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Logging;
using ZalreRen.Library.Validators;
using ZalreRen.Models;
using ZalreRen.Resources;
using ZalreRen.Views;
using CommonServiceLocator;
using Essentials.Location.Models;
using Essentials.Location.Services;
using Newtonsoft.Json;
using Plugin.Media;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalreRen.ViewModels
{
    public class OnBoardViewModel : BaseViewModel
    {
        private readonly IVehicleModelsService _vehicleModelsService;
        private readonly IDealerService _dealerService;
        private readonly ICustomerService _customerService;
        private readonly IAuthenticationService _authenticationService;
        private readonly ILocationService _locationService;

        /// <summary>
        /// Backing fields for the values the onboarding pages bind to; they are only read together
        /// when OnBoardFinishCommand builds the request.
        /// </summary>
        private string _firstName;
        private string _lastName;
        private string _mobile;
        private string _prefixMobile;
        private string _owner;
        private string _modelCode;
        private string _modelName;
        private string _vinNumber;
        private string _plate;
        private string _search;
        /// <summary>
        /// Origin for dealer distances; both stay 0 until LoadCurrentLocation gets a real fix, and
        /// keep their last values when a later fix fails.
        /// </summary>
        private double _currentLatitude;
        private double _currentLongitude;

        /// <summary>
        /// Full dealer list in fetch order until OrderDealerByDistance replaces it with a new,
        /// sorted list.
        /// </summary>
        public List<DealerModel> Dealers { get; set; }

        /// <summary>
        /// List the user sees; LoadDealersSearched swaps in a new instance copied from Dealers,
        /// while DealersSearch refills the current instance in place.
        /// </summary>
        public ObservableCollection<DealerModel> DealersSearched { get; set; }

        /// <summary>
        /// Backing field for DealerSelected; it is set back to null right after each assignment, so
        /// it reads null between selections.
        /// </summary>
        public DealerModel _dealerSelected;
        /// <summary>
        /// Last dealer the user chose; it survives the reset of _dealerSelected and is what
        /// OnBoardFinishCommand submits.
        /// </summary>
        public DealerModel _dealerSelectedReal;

        /// <summary>
        /// Set to true and false in the constructor, so the VIN entry starts locked and hidden
        /// until OnPlateChanged sees a valid plate.
        /// </summary>
        private bool _isVinBlocked;
        private bool _isVinVisible;

        /// <summary>
        /// Chooses the finish action: 0 posts the full registration, 1 only updates the favourite
        /// dealer, and any other value makes OnBoardFinishCommand do nothing after its dealer
        /// check.
        /// </summary>
        public int DealerState { get; set; }

        public OnBoardViewModel(IVehicleModelsService vehicleModelsService, IDealerService dealerService, ICustomerService customerService, IAuthenticationService authenticationService, ILocationService locationService)
        {
            _vehicleModelsService = vehicleModelsService;
            _dealerService = dealerService;
            _customerService = customerService;
            _authenticationService = authenticationService;
            _locationService = locationService;
            _isVinBlocked = true;
            _isVinVisible = false;

            Dealers = new List<DealerModel>();
            DealersSearched = new ObservableCollection<DealerModel>();
        }

        /// <summary>
        /// Order matters: distances need both the dealer list and the coordinates, and sorting must
        /// happen before LoadDealersSearched copies Dealers so the visible list starts nearest
        /// first.
        /// </summary>
        public async Task Load()
        {
            await LoadAllDealers();
            await LoadCurrentLocation();
            await LoadDistancesToDealer();
            OrderDealerByDistance();
            LoadDealersSearched();
        }

        public async Task LoadAllDealers()
        {
            var dealersDtos = await _dealerService.GetDealersAsync();
            // A null result leaves whatever Dealers already holds, while an empty list clears it.
            if (dealersDtos == null)
            {
                return;
            }

            // Cleared before refilling so repeated loads do not duplicate entries.
            Dealers.Clear();
            dealersDtos.ForEach(x => Dealers.Add(MapDealerModel(x)));
        }

        public void LoadDealersSearched()
        {
            // Clearing the old instance empties any view still bound to it; the new instance then
            // needs the explicit PropertyChanged below so bindings switch to it.
            DealersSearched.Clear();
            DealersSearched = new ObservableCollection<DealerModel>(Dealers);

            OnPropertyChanged(nameof(DealersSearched));
        }

        /// <summary>
        /// Resets the filter, finds the dealer with the given Id among all dealers, selects it, and
        /// then puts its name in Search, which narrows the list to dealers matching that name. If
        /// no Id matches, nothing is selected and the list stays unfiltered.
        /// </summary>
        public void SetDealer(string dealerId)
        {
            // If Search was already empty its setter does nothing, which is why the list is
            // reloaded explicitly on the next line.
            Search = string.Empty;

            LoadDealersSearched();
            foreach (DealerModel dealer in DealersSearched)
            {
                if (dealer.Id == dealerId)
                {
                    DealerSelected = dealer;
                    Search = dealer.Name;
                    break;
                }
            }
        }

        /// <summary>
        /// Asks for location-when-in-use permission if needed and stores the coordinates of a real
        /// fix. On denial, on an exception in the permission steps, or on a response that is not
        /// Real, the stored coordinates keep their previous values.
        /// </summary>
        public async Task LoadCurrentLocation()
        {
            LocationResponse currentLocation;
            try
            {
                await CrossMedia.Current.Initialize();
                var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.LocationWhenInUse);
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    // The rationale result is not used; the permission request below is made
                    // either way.
                    await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.LocationWhenInUse);

                    var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new Plugin.Permissions.Abstractions.Permission[] { Plugin.Permissions.Abstractions.Permission.LocationWhenInUse });
                    if (results[Plugin.Permissions.Abstractions.Permission.LocationWhenInUse] != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the permission steps is logged and ends the method before a
                // location is requested.
                Log.Error(GetType().Name, "Error loading current location.", ex);
                return;
            }

            // Reached only with permission granted; a response other than Real is logged with its
            // exception and the coordinates are left unchanged.
            currentLocation = await _locationService.TryGetCurrentLocation(3, GeolocationAccuracy.Lowest, string.Empty);

            if (currentLocation.ResponseType == LocationResponseType.Real)
            {
                _currentLatitude = currentLocation.Location.Latitude;
                _currentLongitude = currentLocation.Location.Longitude;
            }
            else
            {
                Log.Error(GetType().Name, "Error loading current location.", currentLocation.Exception);
            }
        }

        /// <summary>
        /// Repeats the permission check, then sets each dealer's Distance in kilometres from the
        /// stored coordinates, rounded to 2 decimals, so 12.3456 becomes 12.35. When permission is
        /// refused or the check throws, distances keep their previous values, which is 0 for
        /// freshly mapped dealers.
        /// </summary>
        public async Task LoadDistancesToDealer()
        {
            try
            {
                await CrossMedia.Current.Initialize();
                var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.LocationWhenInUse);
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.LocationWhenInUse);

                    var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new Plugin.Permissions.Abstractions.Permission[] { Plugin.Permissions.Abstractions.Permission.LocationWhenInUse });
                    if (results[Plugin.Permissions.Abstractions.Permission.LocationWhenInUse] != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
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

            foreach (var dealer in Dealers)
            {
                // The origin comes from the fields set by LoadCurrentLocation; if no fix was ever
                // obtained it is 0,0.
                Location src = new Location(_currentLatitude, _currentLongitude);
                Location dest = new Location(dealer.Address.Latitude, dealer.Address.Longitude);
                dealer.Distance = Math.Round(Location.CalculateDistance(src, dest, DistanceUnits.Kilometers), 2);
            }
        }

        private void OrderDealerByDistance()
        {
            // OrderBy is stable, so dealers at equal distance keep their fetch order; the result
            // is a new list, and any DealersSearched copied before this call keeps the old order.
            Dealers = Dealers.OrderBy(x => x.Distance).ToList();
        }

        /// <summary>
        /// Null or empty text restores the full list, and any other text filters DealersSearched in
        /// place through DealersSearch. Assigning the current value again changes nothing and
        /// raises no event.
        /// </summary>
        public string Search
        {
            get
            {
                return _search;
            }
            set
            {
                if (_search != value)
                {
                    _search = value;

                    if (string.IsNullOrEmpty(_search))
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
        /// Read-only view of the last choice, which stays set after DealerSelected reads back null.
        /// </summary>
        public DealerModel DealerSelectedReal
        {
            get
            {
                return _dealerSelectedReal;
            }
        }

        /// <summary>
        /// Each assignment stores the dealer in _dealerSelectedReal, sets IsSelected on it and
        /// clears it on the other dealers in DealersSearched (dealers filtered out keep their
        /// flag), then resets the getter's value to null. Because the getter returns null again,
        /// picking the same dealer twice runs the setter both times, and the raised change makes
        /// bound selections read back null.
        /// </summary>
        public DealerModel DealerSelected
        {
            get
            {
                return _dealerSelected;
            }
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
                    _dealerSelected = null;

                    OnPropertyChanged(nameof(DealerSelected));
                }
            }
        }

        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                if (_firstName != value)
                {
                    _firstName = value;
                    OnPropertyChanged(nameof(FirstName));
                }
            }
        }

        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                if (_lastName != value)
                {
                    _lastName = value;
                    OnPropertyChanged(nameof(LastName));
                }
            }
        }

        public string Mobile
        {
            get
            {
                return _mobile;
            }
            set
            {
                if (_mobile != value)
                {
                    _mobile = value;
                    OnPropertyChanged(nameof(Mobile));
                }
            }
        }

        public string PrefixMobile
        {
            get
            {
                return _prefixMobile;
            }
            set
            {
                if (_prefixMobile != value)
                {
                    _prefixMobile = value;
                    OnPropertyChanged(nameof(PrefixMobile));
                }
            }
        }

        public string Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                if (_owner != value)
                {
                    _owner = value;
                    OnPropertyChanged(nameof(Owner));
                }
            }
        }

        public string Plate
        {
            get
            {
                return _plate;
            }
            set
            {
                if (_plate != value)
                {
                    // Stored upper-cased, so 1234abc is kept as 1234ABC; the comparison above uses
                    // the raw input, so a lowercase form of the stored plate still reassigns and
                    // raises the change.
                    _plate = value?.ToUpper();
                    OnPropertyChanged(nameof(Plate));
                }
            }
        }

        public string ModelName
        {
            get
            {
                return _modelName;
            }
            set
            {
                if (_modelName != value)
                {
                    _modelName = value;
                    OnPropertyChanged(nameof(ModelName));
                }
            }
        }

        public string ModelCode
        {
            get
            {
                return _modelCode;
            }
            set
            {
                if (_modelCode != value)
                {
                    _modelCode = value;
                    OnPropertyChanged(nameof(ModelCode));
                }
            }
        }

        public string VinNumber
        {
            get
            {
                return _vinNumber;
            }
            set
            {
                if (_vinNumber != value)
                {
                    _vinNumber = value;
                    OnPropertyChanged(nameof(VinNumber));
                }
            }
        }

        /// <summary>
        /// True locks the VIN entry; OnPlateChanged sets it when the VIN came from the plate lookup
        /// or when the plate is invalid.
        /// </summary>
        public bool IsVinBlocked
        {
            get
            {
                return _isVinBlocked;
            }
            set
            {
                if (_isVinBlocked != value)
                {
                    _isVinBlocked = value;
                    OnPropertyChanged(nameof(IsVinBlocked));
                }
            }
        }

        public bool IsVinVisible
        {
            get
            {
                return _isVinVisible;
            }
            set
            {
                if (_isVinVisible != value)
                {
                    _isVinVisible = value;
                    OnPropertyChanged(nameof(IsVinVisible));
                }
            }
        }

        /// <summary>
        /// Keeps the current DealersSearched instance and refills it, in Dealers order, with each
        /// dealer whose name, address, city or zip code contains Search. Matching ignores case and
        /// uses the invariant culture, so Search mad matches a dealer whose city is Madrid.
        /// </summary>
        public void DealersSearch()
        {
            DealersSearched.Clear();
            foreach (DealerModel dealer in Dealers)
            {
                if (CultureInfo.InvariantCulture.CompareInfo.IndexOf(dealer.Name, Search, CompareOptions.IgnoreCase) >= 0 ||
                   CultureInfo.InvariantCulture.CompareInfo.IndexOf(dealer.Address.Address, Search, CompareOptions.IgnoreCase) >= 0 ||
                   CultureInfo.InvariantCulture.CompareInfo.IndexOf(dealer.Address.City, Search, CompareOptions.IgnoreCase) >= 0 ||
                   CultureInfo.InvariantCulture.CompareInfo.IndexOf(dealer.Address.ZipCode, Search, CompareOptions.IgnoreCase) >= 0)
                {
                    DealersSearched.Add(dealer);
                }
            }
        }

        /// <summary>
        /// Copies a dealer DTO into the view model and renames TheAddress to Address; Distance and
        /// IsSelected keep their defaults for later steps to set.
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
        /// Each read of the property builds a new Command. Checks run in order and the first
        /// failure shows its alert: all three fields present, both names at least 2 characters,
        /// then a mobile of exactly 9 ASCII digits. So 612345678 passes, while 612 345 678 or
        /// +34612345678 fail.
        /// </summary>
        public ICommand OnBoardVehicleCommand
        {
            get => new Command(
                async () =>
                {
                    if (string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName) || string.IsNullOrEmpty(Mobile))
                    {
                        await Application.Current.MainPage.DisplayAlert("Atención", "Se deben rellenar todos los campos.", "Aceptar");
                    }
                    else if (FirstName.Length < 2 || LastName.Length < 2)
                    {
                        await Application.Current.MainPage.DisplayAlert("Atención", "Debes introducir un Nombre y Apellido que tengan como mínimo 2 caracteres.", "Aceptar");
                    }
                    else if (Mobile.Length != 9 || !IsDigitsOnly(Mobile))
                    {
                        await Application.Current.MainPage.DisplayAlert("Atención", "Debes introducir un número de teléfono válido de 9 cifras.", "Aceptar");
                    }
                    else
                    {
                        // Plate and VIN are cleared before the vehicle page opens, so it starts
                        // without values from an earlier pass.
                        Plate = string.Empty;
                        VinNumber = string.Empty;
                        await Application.Current.MainPage.Navigation.PushAsync(new OnBoardVehiclePage());
                    }
                });
        }

        /// <summary>
        /// Accepts only ASCII 0 to 9; an empty string returns true, which the caller has already
        /// ruled out with its length check.
        /// </summary>
        private bool IsDigitsOnly(string str)
        {
            foreach (var c in str)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Uses the same permission flow as LoadCurrentLocation, but on refusal it offers to open
        /// the app settings and then stops. Otherwise it requests a fresh location and opens the
        /// map page with it and the SetDealerId state.
        /// </summary>
        public ICommand OnBoardDealersMapCommand
        {
            get => new Command(
                async () =>
                {
                    try
                    {
                        await CrossMedia.Current.Initialize();
                        var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.LocationWhenInUse);
                        if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                        {
                            await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.LocationWhenInUse);

                            var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new Plugin.Permissions.Abstractions.Permission[] { Plugin.Permissions.Abstractions.Permission.LocationWhenInUse });
                            if (results[Plugin.Permissions.Abstractions.Permission.LocationWhenInUse] != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                            {
                                if (await Application.Current.MainPage.DisplayAlert("Permisos de Localización denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?", "Sí", "No"))
                                {
                                    Plugin.Permissions.CrossPermissions.Current.OpenAppSettings();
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

                    // The location is read again here rather than reusing the stored coordinates;
                    // a response that is not Real shows an alert and logs the exception.
                    LocationResponse response = await _locationService.TryGetCurrentLocation(3, GeolocationAccuracy.Lowest, string.Empty);

                    if (response.ResponseType == LocationResponseType.Real)
                    {
                        // Passes a copy of the dealer list, so changes the map page makes to the
                        // collection do not reach Dealers; the dealer objects themselves are
                        // shared.
                        await Application.Current.MainPage.Navigation.PushAsync(new DealersMapPage(new ObservableCollection<DealerModel>(Dealers), (int)DealersMapStates.SetDealerId, response.Location));
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Error", "Error inesperado obteniendo la localización del dispositivo.", "Aceptar");
                        Log.Error(GetType().Name, "Error loading current location.", response.Exception);
                    }
                });
        }

        /// <summary>
        /// Checks the vehicle step in order and stops at the first failure: all four fields
        /// present, a driver name of at least 2 characters, plate format and then plate length by
        /// PlateValidator, and a VIN of exactly 17 characters. ModelCode is not checked.
        /// </summary>
        public ICommand OnBoardDealerCommand
        {
            get => new Command(
                async () =>
                {
                    if (string.IsNullOrEmpty(Owner) || string.IsNullOrEmpty(ModelName) || string.IsNullOrEmpty(VinNumber) || string.IsNullOrEmpty(Plate))
                    {
                        await Application.Current.MainPage.DisplayAlert("Atención", "Se deben rellenar todos los campos.", "Aceptar");
                    }
                    else if (Owner.Length < 2)
                    {
                        await Application.Current.MainPage.DisplayAlert("Atención", "Debes introducir un nombre de Conductor que tenga como mínimo 2 caracteres.", "Aceptar");
                    }
                    else if (!PlateValidator.IsValidFormat(Plate))
                    {
                        await Application.Current.MainPage.DisplayAlert("Atención", "La matrícula no debe contener espacios o caracteres no permitidos", "Aceptar");
                    }
                    else if (!PlateValidator.IsValidLength(Plate))
                    {
                        await Application.Current.MainPage.DisplayAlert("Atención", "La matrícula es incorrecta, debe tener 7 dígitos.", "Aceptar");
                    }
                    else if (VinNumber.Length != 17)
                    {
                        await Application.Current.MainPage.DisplayAlert("Atención", "El bastidor es incorrecto, debe tener 17 dígitos.", "Aceptar");
                    }
                    else
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new OnBoardDealerPage(0));
                    }
                });
        }

        public ICommand OnBoardPreviousCommand
        {
            get => new Command(
                async () =>
                {
                    await Application.Current.MainPage.Navigation.PopAsync();
                });
        }

        public ICommand OnBoardVinCommand
        {
            get => new Command(
                async () =>
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new OnBoardVinPage());
                });
        }

        /// <summary>
        /// Runs the lookup only when the plate passes both PlateValidator checks: the VIN entry is
        /// shown, cleared and unlocked, then a found result fills and locks it. A null result, a
        /// not-found result or any exception leaves it empty and editable. An invalid plate hides,
        /// clears and locks the VIN entry.
        /// </summary>
        public ICommand OnPlateChanged
        {
            get => new Command(
                async () =>
                {
                    if (PlateValidator.IsValidFormat(Plate) && PlateValidator.IsValidLength(Plate))
                    {
                        IsVinVisible = true;
                        VinNumber = string.Empty;
                        IsVinBlocked = false;

                        try
                        {
                            PlateVin plateVin = await _customerService.GetVinByPlateAsync(Plate);
                            if (plateVin != null && plateVin.Found)
                            {
                                VinNumber = plateVin.Vin;
                                IsVinBlocked = true;
                            }
                            else
                            {
                                VinNumber = string.Empty;
                                IsVinBlocked = false;
                            }
                        }
                        catch (Exception)
                        {
                            VinNumber = string.Empty;
                            IsVinBlocked = false;
                        }
                    }
                    else
                    {
                        IsVinVisible = false;
                        VinNumber = string.Empty;
                        IsVinBlocked = true;
                    }
                });
        }

        /// <summary>
        /// The result of GetVehicleModelsAsync is not used here; the page is pushed only after the
        /// call finishes, and an exception from it stops the navigation.
        /// </summary>
        public ICommand ValviviaModelCommand
        {
            get => new Command(
                async () =>
                {
                    await _vehicleModelsService.GetVehicleModelsAsync();
                    await Application.Current.MainPage.Navigation.PushAsync(new ModelSelectionPage());
                });
        }

        /// <summary>
        /// Pops the current page, as OnBoardPreviousCommand does.
        /// </summary>
        public ICommand AcceptCommand
        {
            get => new Command(
                async () =>
                {
                    await Application.Current.MainPage.Navigation.PopAsync();
                });
        }

        /// <summary>
        /// Goes through the Search setter, which reloads the full dealer list if the text was not
        /// already empty.
        /// </summary>
        public ICommand ClearSearchCommand
        {
            get => new Command(
                () =>
                {
                    Search = string.Empty;
                });
        }

        /// <summary>
        /// Writes both values to SecureStorage under the keys UserName and Password.
        /// </summary>
        public void SaveCredentials(string userName, string password)
        {
            SecureStorage.SetAsync("UserName", userName);
            SecureStorage.SetAsync("Password", password);
        }

        /// <summary>
        /// Requires a chosen dealer. With DealerState 0 it builds the onboarding from the collected
        /// fields and the account and posts it, saves the stored credentials, refreshes the
        /// customer, logs analytics and replaces the main page. With DealerState 1 it only sets the
        /// favourite dealer before the same refresh and page change.
        /// </summary>
        public ICommand OnBoardFinishCommand
        {
            get => new Command(
                async () =>
                {
                    try
                    {
                        if (DealerSelectedReal == null)
                        {
                            await Application.Current.MainPage.DisplayAlert("Atención", "Debes seleccionar un Servicio Oficial Valvivia.", "Aceptar");
                        }
                        else if (DealerState == 0)
                        {
                            OnBoarding onboarding = new OnBoarding()
                            {
                                AccountId = _authenticationService.Account.Id,
                                Customer = new Customer
                                {
                                    Name = FirstName,
                                    Surnames = LastName,
                                    MobilePhone = Mobile,
                                    FavoriteDealerId = DealerSelectedReal.Id,
                                    PrefixMobilePhone = PrefixMobile
                                },
                                Vehicle = new CustomerVehicle
                                {
                                    ModelCode = ModelCode,
                                    Vin = VinNumber,
                                    ModelName = ModelName,
                                    Name = Owner,
                                    Plate = Plate
                                }
                            };
                            // Credentials are saved only after the post returns, so a failed post
                            // leaves storage unchanged and lands in the catch below.
                            await _customerService.PostRegistrationOnBoardingAsync(onboarding);

                            string userName = _authenticationService.UserName;
                            string password = _authenticationService.Password;

                            SaveCredentials(userName, password);

                            // Customer data is fetched again and service data reinitialized before
                            // the page switch.
                            await _customerService.GetCustomerAsync();
                            AutofacBootstrap.InitializeServicesData();

                            // The analytics event carries the whole onboarding object serialized
                            // to JSON, including the customer's names and phone.
                            TraceAnalyticsEventLog(new AnalyticsEventLog { ViewName = GetType().Name, EventName = nameof(OnBoardFinishCommand), EventData = JsonConvert.SerializeObject(onboarding) });

                            // Replacing MainPage discards the onboarding navigation stack instead
                            // of popping back through it.
                            Application.Current.MainPage = new NavigationPage(new TabMenuPage());
                        }
                        else if (DealerState == 1)
                        {
                            // Uses the account's existing customer id; no customer or vehicle data
                            // is sent in this branch.
                            await _dealerService.PutFavoriteDealer(new CustomerFavoriteDealer { DealerId = DealerSelectedReal.Id, CustomerId = _authenticationService.Account.CustomerId });

                            await _customerService.GetCustomerAsync();
                            AutofacBootstrap.InitializeServicesData();

                            Application.Current.MainPage = new NavigationPage(new TabMenuPage());
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed registration or dealer change is shown; the user stays on this step.
                        Log.Error(GetType().Name, "Error finishing the onboarding.", ex);
                        await Application.Current.MainPage.DisplayAlert(Literals.Error, Literals.Unexpected, Literals.Accept);
                    }
                });
        }
    }
}
