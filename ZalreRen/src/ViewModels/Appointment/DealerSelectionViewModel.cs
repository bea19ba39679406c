/*
 * Drives the dealer-choice step of appointment booking. On load it fetches the dealers, reads the
 * device position, measures each dealer's distance in kilometres, sorts by that distance with the
 * customer's favourite moved to the front, and copies the result into the searchable list. Typing
 * in Search filters that copy by name, and clearing it restores the whole list. The dealer list,
 * the filtered list and the stored coordinates are shared across these steps, so LoadDealersInfo's
 * order matters: distances need the coordinates and sorting needs the distances. A separate
 * command opens a map of all dealers at the device's position.
 */
using ZalreRen.Models;
using ZalreRen.Views.Appointment;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Logging;
using ZalreRen.Mappers;
using Plugin.Media;
using Plugin.Permissions;
using Xamarin.Forms;
using Essentials.Location.Services;
using ZalreRen.Views;
using Xamarin.Essentials;
using Permission = Plugin.Permissions.Abstractions.Permission;

namespace ZalreRen.ViewModels.Appointment
{
    public class DealerSelectionViewModel : AppointmentBaseViewModel
    {
        /// <summary>
        /// Passed to the location service as its third argument on both location lookups.
        /// </summary>
        private const string DefaultLocationAddress = "1 Example Street, 00000 Example City";

        private readonly IDealerService _dealerService;
        private readonly ILocationService _locationService;
        private string _search;
        /// <summary>
        /// Set by LoadCurrentLocation; both coordinates keep their default of zero until a position
        /// is obtained, and LoadDistancesToDealer measures from them.
        /// </summary>
        private double _currentLatitude;
        private double _currentLongitude;

        public DealerSelectionViewModel()
        {
            _dealerService = CommonServiceLocator.ServiceLocator.Current.GetInstance<IDealerService>();
            _locationService = CommonServiceLocator.ServiceLocator.Current.GetInstance<ILocationService>();
            CurrentPage = new DealerSelectionPage(this);
        }

        public string Search
        {
            get => _search;
            set
            {
                // The guard stops reassigning the same text from refiltering; an empty value
                // rebuilds the full list, and any other value filters the current one.
                if (_search != value)
                {
                    _search = value;
                    if (string.IsNullOrEmpty(_search))
                        LoadDealersSearched();
                    else
                        DealersSearch();
                    OnPropertyChanged(nameof(Search));
                }
            }
        }

        /// <summary>
        /// Dealers, distances and the search list are ready before the base load runs.
        /// </summary>
        protected override async Task Load()
        {
            await LoadDealersInfo();
            await base.Load();
        }

        public override ICommand NextCommand
        {
            get
            {
                // IsLoading turns away repeat taps while a step is in progress, and the finally
                // block ends the loading state even if NextPage throws.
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

        /// <summary>
        /// Selects the dealer whose Id matches, then sets Search to its name, which filters the
        /// list down to names containing it; for example, choosing a dealer named Centro leaves
        /// only dealers whose names contain centro in any case. An unknown id leaves the selection
        /// as it was and shows the full list.
        /// </summary>
        public void SetDealer(string dealerId)
        {
            Search = string.Empty;
            // Needed because the Search setter does nothing when Search is already empty, so this
            // call rebuilds the list in either case.
            LoadDealersSearched();
            foreach (var c in DealersSearched)
            {
                if (c.Id == dealerId)
                {
                    DealerSelected = c;
                    Search = c.Name;
                    break;
                }
            }
        }

        /// <summary>
        /// Checks location permission, offering the app settings if it is refused, then opens the
        /// map with a copy of all dealers in its SetDealerId state.
        /// </summary>
        public ICommand OnBoardDealersMapCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        await CrossMedia.Current.Initialize();
                        var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationWhenInUse);
                        if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                        {
                            await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.LocationWhenInUse);
                            var result = await CrossPermissions.Current.RequestPermissionsAsync(Permission.LocationWhenInUse);
                            if (result[Permission.LocationWhenInUse] != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                            {
                                // Answering Sí opens the settings; either answer ends the command
                                // without opening the map.
                                if(await Application.Current.MainPage.DisplayAlert("Permisos de Localización denegados.","¿Deseas acceder a la Configuración para permitir el acceso?","Sí","No"))
                                {
                                    CrossPermissions.Current.OpenAppSettings();
                                }
                                return;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure while initialising or asking for permission is logged, and the
                        // map is not opened.
                        Log.Error(GetType().Name, "Error opening map on board.", e, false);
                        return;
                    }

                    var response = await _locationService.TryGetCurrentLocation(3, GeolocationAccuracy.Lowest, DefaultLocationAddress);
                    // The fallback address's position is accepted alongside a real one, so the map
                    // still opens with whatever location the service returned in that case.
                    if (response.ResponseType == Essentials.Location.Models.LocationResponseType.Real ||
                        response.ResponseType == Essentials.Location.Models.LocationResponseType.Fallback)
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(
                            new DealersMapPage(new ObservableCollection<DealerModel>(Dealers), (int)DealersMapStates.SetDealerId, response.Location));
                    }
                    else
                    {
                        // Any other response type is shown to the user as an error, and its
                        // exception is logged.
                        await Application.Current.MainPage.DisplayAlert("Error", "Error inesperado obteniendo la localización del dispositivo.",
                            "Aceptar");
                        Log.Error(GetType().Name, "Error loading current location.", response.Exception, false);
                    }
                });
            }
        }

        /// <summary>
        /// Empties the search, which restores the full list, and marks only the first dealer as
        /// selected; after loading, that is the favourite when the customer has one. The list must
        /// hold at least one dealer.
        /// </summary>
        public ICommand ClearSearchCommand
        {
            get
            {
                return new Command(() =>
                {
                    Search = string.Empty;
                    Dealers.ForEach(x => x.IsSelected = false);
                    Dealers[0].IsSelected = true;
                });
            }
        }

        private async Task LoadDealersInfo()
        {
            // Each step depends on the one before it: distances use the coordinates, ordering uses
            // the distances, and the search list copies the ordered dealers.
            await LoadAllDealers();
            await LoadCurrentLocation();
            await LoadDistancesToDealer();
            OrderDealerByDistance();
            LoadDealersSearched();
        }

        private async Task LoadAllDealers()
        {
            List<Library.Dtos.Dealer> allDealers = await _dealerService.GetDealersAsync();
            // A null result keeps whatever dealers were loaded before.
            if (allDealers == null)
                return;
            Dealers.Clear();
            allDealers.ForEach(x => Dealers.Add(DealerMapper.MapDealerModel(x)));
        }

        /// <summary>
        /// Replaces DealersSearched with a fresh copy of Dealers and announces the new instance so
        /// that bindings pick it up.
        /// </summary>
        private void LoadDealersSearched()
        {
            DealersSearched.Clear();
            DealersSearched = new ObservableCollection<DealerModel>(Dealers);
            OnPropertyChanged(nameof(DealersSearched));
        }

        private void DealersSearch()
        {
            DealersSearched.Clear();
            foreach (var x in Dealers)
            {
                // Culture-invariant, case-insensitive substring match; for example, a search of
                // ntr matches Centro.
                if (CultureInfo.InvariantCulture.CompareInfo.IndexOf(x.Name, Search, CompareOptions.IgnoreCase) >= 0)
                    DealersSearched.Add(x);
            }
        }

        /// <summary>
        /// Stores the device coordinates when permission is granted and the service returns a real
        /// or fallback position; on refusal or error, the previous coordinates remain.
        /// </summary>
        private async Task LoadCurrentLocation()
        {
            try
            {
                await CrossMedia.Current.Initialize();
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationWhenInUse);
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.LocationWhenInUse);
                    var result = await CrossPermissions.Current.RequestPermissionsAsync(Permission.LocationWhenInUse);
                    if (result[Permission.LocationWhenInUse] != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(GetType().Name, "Error loading current location.", e, false);
                return;
            }

            Essentials.Location.Models.LocationResponse response = await _locationService.TryGetCurrentLocation(3, GeolocationAccuracy.Lowest, DefaultLocationAddress);
            if (response.ResponseType == Essentials.Location.Models.LocationResponseType.Real ||
                response.ResponseType == Essentials.Location.Models.LocationResponseType.Fallback)
            {
                _currentLatitude = response.Location.Latitude;
                _currentLongitude = response.Location.Longitude;
            }
            else
            {
                Log.Error(GetType().Name, "Error loading current location.", response.Exception, false);
            }
        }

        /// <summary>
        /// Asks for permission again and, on refusal, returns before any distance is set.
        /// </summary>
        private async Task LoadDistancesToDealer()
        {
            try
            {
                await CrossMedia.Current.Initialize();
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationWhenInUse);
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.LocationWhenInUse);
                    var result = await CrossPermissions.Current.RequestPermissionsAsync(Permission.LocationWhenInUse);
                    if (result[Permission.LocationWhenInUse] != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(GetType().Name, "Error calculating distances", e, false);
                return;
            }

            foreach (DealerModel x in Dealers)
            {
                // The device position, built from the stored coordinates.
                var currentLocation = new Location(_currentLatitude, _currentLongitude);
                var office = new Location(x.Address.Latitude, x.Address.Longitude);
                // Distance over the earth's surface in kilometres, rounded to two places; for
                // example, 12.3456 becomes 12.35.
                x.Distance = Math.Round(Location.CalculateDistance(currentLocation, office, DistanceUnits.Kilometers), 2);
            }
        }

        /// <summary>
        /// Sorts nearest first, then moves the customer's favourite dealer to index 0 and flags it
        /// as favourite and selected; for example, distances 5, 2 and 9 with the favourite at 9
        /// become 9, 2, 5. SingleOrDefault throws if two dealers share the favourite id, and no
        /// match leaves the plain order.
        /// </summary>
        private void OrderDealerByDistance()
        {
            Dealers = Dealers.OrderBy(x => x.Distance).ToList();
            DealerModel selectedDealer =
                Dealers.SingleOrDefault(d => d.Id == Customer.FavoriteDealerId);
            if (selectedDealer == null)
                return;
            Dealers.Remove(selectedDealer);

            selectedDealer.IsFavorite = true;
            selectedDealer.IsSelected = true;

            Dealers.Insert(0, selectedDealer);
        }
    }
}
