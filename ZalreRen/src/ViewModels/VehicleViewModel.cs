/*
 * Builds the vehicle list for the vehicle page and the video entries tied to those vehicles.
 * LoadCustomerVehicles takes the customer service's cached vehicles or fetches them. It moves the
 * favourite to the front, maps each vehicle into a VehicleDetailViewModel, refreshes VehiclePage's
 * indicators and then awaits LoadValviviaCam. LoadValviviaCam posts one request per plate, signed
 * with a hash of a fixed prefix plus the current Unix time, and flattens the replies into
 * ValviviaCamList. The two commands open a new-vehicle page, or open the video page when that list
 * has entries.
 */
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Utils;
using ZalreRen.Models;
using ZalreRen.Resources;
using ZalreRen.Views;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalreRen.ViewModels
{
    /// <summary>
    /// Lists the customer's vehicles, favourite first, and gathers each vehicle's inspection videos
    /// into ValviviaCamList for the video page.
    /// </summary>
    public class VehicleViewModel : BaseViewModel
    {
        private readonly ICustomerService _customerService;
        private readonly IAuthenticationService _authenticationService;
        private readonly IVehicleModelsService _vehicleModelsService;
        private readonly IValviviaCamService _valviviaCamService;
        private readonly IPrestigeConfiguration _configuration;
        /// <summary>
        /// Assigned from the customer service on each LoadCustomerVehicles call.
        /// MapCustomerVehicleModel reads its FavoriteVehicleId, so mapping depends on that
        /// assignment.
        /// </summary>
        private Customer customer;

        public List<ValviviaCamModel> ValviviaCamList { get; set; }
        public ObservableCollection<VehicleDetailViewModel> CustomerVehicles { get; set; }
        public VehiclePage VehiclePage { get; set; }
        public string _filePath { get; set; }

        public VehicleViewModel(ICustomerService customerService,
                                IAuthenticationService authenticationService,
                                IVehicleModelsService vehicleModelsService,
                                IValviviaCamService valviviaCamService,
                                IPrestigeConfiguration configuration)
        {
            _customerService = customerService;
            _authenticationService = authenticationService;
            _vehicleModelsService = vehicleModelsService;
            _valviviaCamService = valviviaCamService;
            _configuration = configuration;
            CustomerVehicles = new ObservableCollection<VehicleDetailViewModel>();
            ValviviaCamList = new List<ValviviaCamModel>();
            // Read once here; nothing in this class updates it afterwards.
            IsConnected = CrossConnectivity.Current.IsConnected;
        }

        /// <summary>
        /// The cached vehicles are used unless they are null or empty or forceReload is true; then
        /// they are fetched by the signed-in account's CustomerId. VehiclePage must be assigned
        /// before this runs.
        /// </summary>
        public async Task LoadCustomerVehicles(bool forceReload = false)
        {
            BeginLoad();
            // ToList gives a separate list, so the reordering below leaves the service's own order
            // as it was.
            var vehicles = _customerService.Vehicles?.ToList();

            if (vehicles == null || !vehicles.Any() || forceReload)
            {
                vehicles = await _customerService.GetCustomerVehiclesByIdAsync(_authenticationService.Account.CustomerId);
            }
            customer = _customerService.Customer;

            // When the fetch returns null, the list is left as it was and the loading state ends.
            if (vehicles != null)
            {
                CustomerVehicles.Clear();

                // This moves the favourite to index 0 and keeps the others in order. With [A, B,
                // C] and C the favourite, at i = 2 C is removed and reinserted, giving [C, A, B].
                // The count is unchanged, so the loop then ends.
                for (int i = 0; i < vehicles.Count; i++)
                {
                    if (vehicles[i].Id == customer.FavoriteVehicleId)
                    {
                        CustomerVehicle tmp = vehicles[i];
                        vehicles.Remove(tmp);
                        vehicles.Insert(0, tmp);
                    }
                }

                vehicles.ForEach(x => CustomerVehicles.Add(MapCustomerVehicleModel(x)));

                VehiclePage.RefreshIndicators();
                // Awaited inside the null check, so videos are only reloaded when a vehicle list
                // was obtained, and EndLoad waits for every video request.
                await LoadValviviaCam();
            }
            EndLoad();
        }

        public ICommand NewVehicleCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Each read of this property builds a new Command. The detail view model
                    // receives this instance along with the shared services, and the page receives
                    // true as its second argument.
                    await Application.Current.MainPage.Navigation.PushAsync(new VehicleDetailPage(new VehicleDetailViewModel(_customerService, _authenticationService, _vehicleModelsService, this, _configuration), true));
                });
            }
        }

        public ICommand ValviviaCamCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // LoadValviviaCam fills ValviviaCamList; when it has no entries an alert is
                    // shown instead of navigating.
                    if (ValviviaCamList.Count > 0)
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new ValviviaCamPage(new ValviviaCamViewModel(ValviviaCamList)));
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Valvivia CAM", "En estos momentos no hay ningún vídeo de Valvivia CAM disponible.", "Aceptar");
                    }
                });
            }
        }

        /// <summary>
        /// Hashes the text's Encoding.Default bytes and writes each of the 20 digest bytes as two
        /// lowercase hex digits, so the result is 40 characters; a byte of 10 becomes "0a".
        /// </summary>
        public string GetSHA1(string texto)
        {
            var sha = SHA1.Create();
            var textoBytes = Encoding.Default.GetBytes(texto);
            var hashBytes = sha.ComputeHash(textoBytes);
            var hash = new StringBuilder();

            foreach (var caracter in hashBytes)
            {
                hash.AppendFormat("{0:x2}", caracter);
            }
            return hash.ToString();
        }

        public async Task LoadValviviaCam()
        {
            // Cleared first so that repeated loads don't duplicate entries.
            ValviviaCamList.Clear();

            // One timestamp and hash serve every request in this call, and the same timestamp is
            // sent alongside the hash it went into.
            long timestamp = DateTimeUtils.ToUnixTimeSeconds(DateTime.UtcNow);
            string vendor_code = "YOUR_AUDICAM_SECRET" + timestamp.ToString();
            string hash = GetSHA1(vendor_code);

            foreach (var vehicle in CustomerVehicles)
            {
                // Each vehicle has its own try block. A failed request is written to the console,
                // the loop moves on, and videos already collected are kept.
                try
                {
                    var response = await _valviviaCamService.PostValviviaCamAsync(new ValviviaCamInfo()
                    {
                        Vehicle_id = vehicle.Plate,
                        Email = _customerService.Customer.Email,
                        Phone_no = _customerService.Customer.MobilePhone,                        
                        Lid = "mirinix_ws",
                        Vendor = "mirinix", 
                        Vendor_code = hash,
                        Timestamp = timestamp
                    });

                    // A null response or null Data adds nothing for that plate. Each returned item
                    // becomes one entry labelled with the vehicle's plate, name and model.
                    if (response != null && response.Data != null)
                    {
                        foreach (var item in response.Data)
                        {
                            ValviviaCamList.Add(new ValviviaCamModel()
                            {
                                CarPlate = vehicle.Plate,
                                CarName = vehicle.Name,
                                CarModel = vehicle.ModelName,
                                Date_recorded = item.Date_recorded,
                                Dealership = item.Dealership,
                                Video_page = item.Video_page,
                                Embed_video = item.Embed_video
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.Write("Error LoadValviviaCam: {0} - {1}", ex.Message, ex);
                }
            }
        }

        int _position;
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public int Position
        {
            get { return _position; }
            set
            {
                _position = value;
                OnPropertyChanged("Position");
            }
        }

        /// <summary>
        /// The base URL plus the image endpoint act as a format string, with vehicle.PhotoSrc as
        /// argument {0}. When PhotoSrc is null, that URL is replaced by a stock image for the model
        /// name and PhotoCustom becomes false.
        /// </summary>
        private VehicleDetailViewModel MapCustomerVehicleModel(CustomerVehicle vehicle)
        {
            var VehicleDetailViewModel = new VehicleDetailViewModel(_customerService, _authenticationService, _vehicleModelsService, this, _configuration)
            {
                Id = vehicle.Id,
                ModelCode = vehicle.ModelCode,
                ModelName = vehicle.ModelName,
                Name = vehicle.Name,
                Plate = vehicle.Plate,
                Vin = vehicle.Vin,
                PhotoSrc = String.Format(_configuration.PrestigeBaseUrl + _configuration.ImageContentEndpoint, vehicle.PhotoSrc),
                PhotoCustom = true
            };

            if (vehicle.PhotoSrc == null)
            {
                VehicleDetailViewModel.PhotoSrc = ImageStore.GetModelImage(VehicleDetailViewModel.ModelName);
                VehicleDetailViewModel.PhotoCustom = false;
            }

            // Only the vehicle whose Id matches the customer's FavoriteVehicleId is flagged; every
            // other one is set to false.
            if (VehicleDetailViewModel.Id == customer.FavoriteVehicleId)
            {
                VehicleDetailViewModel.IsFavorite = true;
            }
            else
            {
                VehicleDetailViewModel.IsFavorite = false;
            }

            return VehicleDetailViewModel;
        }

    }
}
