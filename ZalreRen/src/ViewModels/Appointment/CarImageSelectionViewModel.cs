/*
 * Lets the customer attach a photo of the car to the appointment, either taken with the camera or
 * picked from the gallery, and then continue. SendPhotoCommand asks for the source. Each path
 * checks the runtime permissions and requests them if needed. On success it sets Image for display
 * and adds an AppointmentImageModel with the picture's stream to the shared Images collection.
 * NextCommand advances without looking at Images, so the photo is optional.
 */
namespace ZalreRen.ViewModels.Appointment
{
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;
    using Plugin.Media;
    using ZalreRen.Resources;
    using Plugin.Media.Abstractions;
    using ZalreRen.Models;
    using Plugin.Permissions;
    using Plugin.Permissions.Abstractions;
    using ZalreRen.Views;

    public class CarImageSelectionViewModel : AppointmentBaseViewModel
    {
        /// <summary>
        /// Backing field for Image, set from the last photo taken or picked.
        /// </summary>
        private ImageSource _image;

        public CarImageSelectionViewModel() {
            CurrentPage = new StatementCarImagePage(this);
        }

        public override ICommand NextCommand => new Command(async () =>
        {
            // Ignores taps while a previous run is still loading; there is no check that a photo
            // was added.
            if (IsLoading)
            {
                return;
            }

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

        public ImageSource Image
        {
            get => _image;
            set
            {
                _image = value;
                OnPropertyChanged();
            }
        }

        public ICommand SendPhotoCommand => new Command(async () =>
        {
            await SendPhoto();
        });

        private async Task SendPhoto()
        {
            // The returned text is compared with the button labels, so Cancel or dismissing the
            // sheet matches neither branch and does nothing.
            var action = await Application.Current.MainPage.DisplayActionSheet("De dónde desea cargar la imagen?", "Cancelar", null, "Cámara", "Galería");
            if (action == "Cámara")
            {
                await OpenCamera();
            }
            else if (action == "Galería")
            {
                await LoadPhotoFromStorage();
            }
        }

        private async Task OpenCamera()
        {
            // Initialize is awaited before any CrossMedia capability check or capture call.
            await CrossMedia.Current.Initialize();

            var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            // Camera permission is checked first. If a request still leaves it denied, the user
            // may open the app settings, and the method stops without taking a photo.
            if (cameraStatus != PermissionStatus.Granted)
            {
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera);
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                cameraStatus = results[Permission.Camera];
                if (cameraStatus != PermissionStatus.Granted)
                {
                    if (await Application.Current.MainPage.DisplayAlert("Permisos de la Camera denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?",
                        "Sí", "No"))
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return;
                }
            }

            // Storage permission is checked the same way before capture, and a denial also ends
            // the method.
            var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (storageStatus != PermissionStatus.Granted)
            {
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage);
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                storageStatus = results[Permission.Storage];
                if (storageStatus != PermissionStatus.Granted)
                {
                    if (await Application.Current.MainPage.DisplayAlert("Permisos de Storage denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?",
                        "Sí", "No"))
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return;
                }
            }

            // Even with both permissions granted, capture needs a camera that supports taking
            // photos.
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await Application.Current.MainPage.DisplayAlert("Camara", "Camara no disponible.", "Ok");
                return;
            }

            // The photo is limited to 250 pixels in width and height and compressed at quality 50.
            var mediaFile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                Directory = "ZalreRen",
                Name = ImageStore.ValviviaVehicle,
                PhotoSize = PhotoSize.MaxWidthHeight,
                MaxWidthHeight = 250,
                CompressionQuality = 50
            });
            // TakePhotoAsync returns null when the user cancels, and in that case nothing is
            // added.
            if (mediaFile != null)
            {
                Image = ImageSource.FromFile(mediaFile.Path);
                Images.Add(new AppointmentImageModel
                {
                    ImageSource = Image,
                    Stream = mediaFile.GetStream()
                });
                mediaFile.Dispose();
            }
        }

        private async Task LoadPhotoFromStorage()
        {
            await CrossMedia.Current.Initialize();

            // Only storage permission is needed to pick from the gallery.
            var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (storageStatus != PermissionStatus.Granted)
            {
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage);
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                storageStatus = results[Permission.Storage];
                if (storageStatus != PermissionStatus.Granted)
                {
                    if (await Application.Current.MainPage.DisplayAlert("Permisos de Biblioteca denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?",
                        "Sí", "No"))
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return;
                }
            }
            // Gallery images are resized with the plugin's Medium size setting and compressed at
            // quality 50.
            var mediaFile = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
            {
                PhotoSize = PhotoSize.Medium,
                CompressionQuality = 50
            });

            if (mediaFile != null)
            {
                // The path string converts implicitly to an ImageSource.
                Image = mediaFile.Path;
                Images.Add(new AppointmentImageModel
                {
                    ImageSource = Image,
                    Stream = mediaFile.GetStream()
                });
            }
        }
    }
}
