/*
 * Saves and shows where the user's vehicle was parked. The location, address, time and an optional
 * photo are kept between sessions. GetLocationSaved reads the saved coordinates from Preferences
 * and sets _parkingSaved, and SaveCommand uses that flag to decide between clearing a saved spot
 * and saving a new one. SelectCommand runs the camera or gallery flow. Each flow asks for
 * permissions, then sets _path and PhotoTakenSource, and SaveDataAsync later stores that path in
 * Application.Current.Properties. Addresses come from the Google Maps Geocoder, and ParseAddress
 * reduces them to the first usable line.
 */
using ZalreRen.Resources;
using Xamarin.Forms;
using System.Windows.Input;
using Plugin.Media;
using System;
using System.Threading.Tasks;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using Xamarin.Essentials;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using ZalreRen.Models;
using Essentials.Location.Services;
using Essentials.Location.Models;
using ZalreRen.Library.Logging;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace ZalreRen.ViewModels
{
    public class LocalizationViewModel : BaseViewModel
    {
        /// <summary>
        /// Set only by GetLocationSaved, so that method must run before SaveCommand for the command
        /// to pick the right branch.
        /// </summary>
        private bool _parkingSaved;
        private string _path;
        private readonly ILocationService _locationService;
        private Geocoder _geoCoder = new Geocoder();

        public bool ShowCustomImage { get; set; } = true;

        public LocalizationViewModel(ILocationService locationService)
        {
            _locationService = locationService;
        }

        public LocationModel LocationSave { get; set; }
        public string PhotoTakenSource { get => _path; set { _path = value; OnPropertyChanged("PhotoTakenSource"); } }

        /// <summary>
        /// Only the longitude key decides whether a spot is saved. The tuple returns latitude
        /// first, the reverse of the read order above. When nothing is saved, both parts are empty
        /// strings, not "not_set".
        /// </summary>
        public (string latitude, string longitude) GetLocationSaved()
        {
            string vehicleLongitude = Preferences.Get("VehicleLongitude", "not_set");
            string vehicleLatitude = Preferences.Get("VehicleLatitude", "not_set");

            if (vehicleLongitude == "not_set")
            {
                _parkingSaved = false;
                return (string.Empty, string.Empty);
            }

            _parkingSaved = true;
            return (vehicleLatitude, vehicleLongitude);
        }

        /// <summary>
        /// The pin colour is looked up by key in the application resources, so that resource must
        /// be defined there.
        /// </summary>
        public Pin CreatePin(double lat, double lon)
        {
            Position p = new Xamarin.Forms.GoogleMaps.Position(lat, lon);

            var pin = new Xamarin.Forms.GoogleMaps.Pin
            {
                Icon = BitmapDescriptorFactory.DefaultMarker((Color)Application.Current.Resources["ValviviaRedColor"]),
                Type = PinType.Place,
                Label = "Mi Valvivia",
                Position = p,
                ZIndex = 5
            };

            return pin;
        }

        /// <summary>
        /// Geocodes the given coordinates and keeps only the first non-null address, with
        /// ParseAddress's trailing newline.
        /// </summary>
        public async Task<string> GetAddressTextAsync(double lat, double lon)
        {
            IEnumerable<string> possibleAddresses = await _geoCoder.GetAddressesForPositionAsync(new Position(lat, lon));
            return ParseAddress(possibleAddresses);
        }

        /// <summary>
        /// Three attempts at the lowest accuracy; only an error is logged and skipped, other
        /// response types go on to read the location.
        /// </summary>
        private async Task SaveDataAsync()
        {
            // Get Location
            var response = await _locationService.TryGetCurrentLocation(3, GeolocationAccuracy.Lowest);

            if (response.ResponseType == LocationResponseType.Error)
            {
                Log.Error(GetType().Name, "Unable to get location.", response.Exception);
            }
            else
            {
                // Any response type other than Error reaches this branch and reads
                // response.Location directly. The address is geocoded before anything is stored,
                // so all four preference keys are written together.
                var location = response.Location;

                double lat = location.Latitude;
                double lon = location.Longitude;

                IEnumerable<string> possibleAddresses = await _geoCoder.GetAddressesForPositionAsync(new Position(lat, lon));

                string address = ParseAddress(possibleAddresses);

                // The coordinates are stored with double.ToString(), which uses the current
                // culture, so code reading them back should parse with the same culture. The time
                // is local, in the form "2024-01-31 18:05:00".
                Preferences.Set("VehicleLatitude", location.Latitude.ToString());
                Preferences.Set("VehicleLongitude", location.Longitude.ToString());
                Preferences.Set("VehicleDateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                Preferences.Set("VehicleAddress", address);

                // The photo path goes into Application.Current.Properties rather than Preferences.
                // A second key is made by adding the path to "photoVehicleStoped", and it stores
                // that same string as its value.
                if (_path != null)
                {
                    Application.Current.Properties["photoVehicleStoped"] = _path;
                    Application.Current.Properties["photoVehicleStoped" + _path] = "photoVehicleStoped" + _path;
                }
            }
        }

        /// <summary>
        /// Returns the first non-null entry with a newline added, or an empty string when there is
        /// none. For example, ["Calle Mayor 1", "Madrid"] gives "Calle Mayor 1\n".
        /// </summary>
        private string ParseAddress(IEnumerable<string> address)
        {
            var parsedAddress = string.Empty;
            foreach (var possibleAddress in address)
            {
                if (!possibleAddress.Equals(null))
                {
                    parsedAddress = parsedAddress + possibleAddress + "\n";
                    break;
                }
            }

            return parsedAddress;
        }

        /// <summary>
        /// Camera permission is checked first, then storage, and each is requested only if not
        /// already granted. A refusal offers to open the app settings and ends the flow without
        /// taking a photo. After both are granted, the flow stops if the device has no usable
        /// camera. A successful shot sets _path and PhotoTakenSource, and the setter raises the
        /// change notification for the bound image.
        /// </summary>
        async Task OnTapCamera()
        {
            await CrossMedia.Current.Initialize();

            var statusCamera = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            if (statusCamera != PermissionStatus.Granted)
            {
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera);

                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                statusCamera = results[Permission.Camera];

                if (statusCamera != PermissionStatus.Granted)
                {
                    bool respuesta = await Application.Current.MainPage.DisplayAlert("Permisos de la Camera denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?", "Sí", "No");
                    if (respuesta)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return;
                }
            }

            // Storage permission is needed as well, because the photo is saved under the
            // ZalreRenParking directory.
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (status != PermissionStatus.Granted)
            {
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage);

                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                status = results[Permission.Storage];

                if (status != PermissionStatus.Granted)
                {
                    bool respuesta = await Application.Current.MainPage.DisplayAlert("Permisos de Storage denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?", "Sí", "No");
                    //Unable to get permission to storage
                    if (respuesta)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return;
                }
            }


            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await Application.Current.MainPage.DisplayAlert("Camera", "No disponible.", "Ok");
                return;
            }

            // Scales the photo so neither side exceeds 250 pixels and saves it at 50% JPEG
            // quality.
            var mediaOptions = new Plugin.Media.Abstractions.StoreCameraMediaOptions
            {
                Directory = "ZalreRenParking",
                Name = ImageStore.VehicleStopped,
                PhotoSize = PhotoSize.MaxWidthHeight,
                MaxWidthHeight = 250,
                CompressionQuality = 50,
            };

            var photoLocalization = await CrossMedia.Current.TakePhotoAsync(mediaOptions);

            // TakePhotoAsync returns null when the user cancels the camera, and this leaves the
            // earlier photo path in place.
            if (photoLocalization == null)
            {
                return;
            }

            if (photoLocalization != null)
            {
                _path = photoLocalization.Path;
                ShowCustomImage = true;
                _path = photoLocalization.Path;
                PhotoTakenSource = _path;
                photoLocalization.Dispose();
            }
        }

        /// <summary>
        /// The gallery flow asks only for storage permission and resizes the picked photo to
        /// PhotoSize.Medium. Otherwise it follows the camera flow, and a cancelled pick leaves
        /// _path unchanged.
        /// </summary>
        async Task OnTapPhoto()
        {
            await CrossMedia.Current.Initialize();
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (status != PermissionStatus.Granted)
            {
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage);

                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                status = results[Permission.Storage];

                if (status != PermissionStatus.Granted)
                {
                    bool respuesta = await Application.Current.MainPage.DisplayAlert("Permisos de Biblioteca denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?", "Sí", "No");
                    if (respuesta)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return;
                }
            }

            var picture = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
            {
                PhotoSize = PhotoSize.Medium,
                CompressionQuality = 50
            });

            if (picture != null)
            {
                _path = picture.Path;
                ShowCustomImage = true;
                PhotoTakenSource = _path;
                picture.Dispose();
            }
        }
        public ICommand PreviousCommand => new Command(async () =>
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        });

        /// <summary>
        /// With a saved spot, the user confirms before the four Vehicle* preferences and the main
        /// photo key are removed. Answering No returns without leaving the page. Without a saved
        /// spot, SaveDataAsync stores the current one. Both remaining paths then pop this page.
        /// </summary>
        public ICommand SaveCommand => new Command(async () =>
        {
            if (_parkingSaved)
            {
                bool delete = await Application.Current.MainPage.DisplayAlert("Atención", "¿Estas seguro que deseas finalizar la visualización de tu última ubicación guardada?", "Sí", "No");
                if (delete)
                {
                    Preferences.Remove("VehicleLongitude");
                    Preferences.Remove("VehicleLatitude");
                    Preferences.Remove("VehicleDateTime");
                    Preferences.Remove("VehicleAddress");

                    // Only the fixed "photoVehicleStoped" key is removed here.
                    if (Application.Current.Properties.ContainsKey("photoVehicleStoped"))
                    {
                        Application.Current.Properties.Remove("photoVehicleStoped");
                    }
                }
                else return;
            }
            else await SaveDataAsync();

            await Application.Current.MainPage.Navigation.PopAsync();
        });

        /// <summary>
        /// DisplayActionSheet returns the text of the chosen button, so these comparisons must
        /// match the option strings exactly. Choosing "Cancelar" matches neither, so nothing
        /// happens.
        /// </summary>
        public ICommand SelectCommand => new Command(async () =>
        {
            var result = await Application.Current.MainPage.DisplayActionSheet("¿Qué deseas hacer?", "Cancelar", null, "Hacer una foto de mi vehículo", "Escoger de la galería");

            if (result == null) { return; }

            if (result.Equals("Hacer una foto de mi vehículo"))
            {
                await OnTapCamera();
            }
            else if(result.Equals("Escoger de la galería"))
            {
                await OnTapPhoto();
            }
        });
    }
}
