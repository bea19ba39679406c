/*
 * Lets the page create or edit the record held by a VehicleDetailViewModel and attach a photo to
 * it. The constructor makes that view model the binding context and sets header text and control
 * visibility according to new or edit mode. OnSelectRequest asks the user for a source and hands
 * off to OnTapCamera or OnTapPhoto. Each of those first secures the runtime permissions it needs,
 * then obtains a media file and writes its path, stream and a custom-photo flag into the view
 * model. ModelInformationReady writes a chosen model's name and code into the same view model.
 */
using System;
using ZalreRen.Resources;
using ZalreRen.ViewModels;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleDetailPage : ContentPageBase
    {
        public VehicleDetailPage(VehicleDetailViewModel vehicleDetailViewModel, bool isNewVehicleMode)
            : base("")
        {
            // Must run first: it creates the named elements (NavigationHeader, cameraIcon, frames,
            // DeleteImage) that the rest of the constructor touches, which would otherwise be
            // null.
            this.InitializeComponent();

            // On iOS, keeps the page content inside the safe area so it is not drawn under the
            // status bar or screen cutouts.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            // The cast on the next line reads the flag back through BindingContext, so the context
            // has to be assigned before it.
            BindingContext = vehicleDetailViewModel;

            ((VehicleDetailViewModel)BindingContext).IsNewVehicleMode = isNewVehicleMode;

            if (isNewVehicleMode)
            {
                // New mode has no photo yet, so the camera icon and grey frames act as a
                // placeholder, and there is nothing to delete.
                NavigationHeader.NavigationText = "Nuevo Valvivia";

                cameraIcon.IsVisible = true;

                cameraFrameVehicle.BackgroundColor = Color.Gray;
                cameraFrameVehicleCustom.BackgroundColor = Color.Gray;

                DeleteImage.IsVisible = false;
            }
            else
            {
                NavigationHeader.NavigationText = "Editar mi Valvivia";

                cameraIcon.IsVisible = false;
                // In edit mode, the delete control appears only when the view model is not marked
                // as favorite.
                DeleteImage.IsVisible = !vehicleDetailViewModel.IsFavorite;
            }
        }

        /// <summary>
        /// The second argument is stored as ModelCode and the first as ModelName, so callers must
        /// pass the name before the id.
        /// </summary>
        public void ModelInformationReady(string modelName, string modelId)
        {
            ((VehicleDetailViewModel)BindingContext).ModelCode = modelId;
            ((VehicleDetailViewModel)BindingContext).ModelName = modelName;
        }

        public async System.Threading.Tasks.Task OnTapPhoto()
        {
            // Initialize must complete before any other CrossMedia call.
            await CrossMedia.Current.Initialize();

            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (status != PermissionStatus.Granted)
            {
                // The returned value is not used; the request below always follows.
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage);

                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                // RequestPermissionsAsync returns a map keyed by permission, so the storage entry
                // is read back to learn the new status.
                status = results[Permission.Storage];
                if (status != PermissionStatus.Granted)
                {
                    // Whether or not the user opens the settings, the method returns without
                    // picking, so a fresh tap is needed once access is granted.
                    var resultPermissions = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Permisos de Biblioteca denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?", "Sí", "No");
                    if (resultPermissions)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return;
                }
            }

            // Medium size and quality 50 shrink the picked image before it reaches the view model.
            var selectedFile = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
            {
                PhotoSize = PhotoSize.Medium,
                CompressionQuality = 50
            });

            // A null file means the user left the picker without choosing, and the view model
            // stays unchanged.
            if (selectedFile != null)
            {
                ((VehicleDetailViewModel)BindingContext).PhotoSrc = selectedFile.Path;
                ((VehicleDetailViewModel)BindingContext).HasCustomPhoto = true;

                ((VehicleDetailViewModel)BindingContext).PhotoSrcStream = selectedFile.GetStream();

                // A photo is now present, so the placeholder icon is hidden.
                cameraIcon.IsVisible = false;

                selectedFile.Dispose();
            }
        }

        public async System.Threading.Tasks.Task OnTapCamera()
        {
            await CrossMedia.Current.Initialize();

            // Taking a picture needs camera and then storage permission, and a refusal of either
            // stops the method at that point.
            var statusCamera = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            if (statusCamera != PermissionStatus.Granted)
            {
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera);

                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                statusCamera = results[Permission.Camera];
                if (statusCamera != PermissionStatus.Granted)
                {
                    var resultPermissions = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Permisos de la Camera denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?", "Sí", "No");
                    if (resultPermissions)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return;
                }
            }

            var statusStorage = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (statusStorage != PermissionStatus.Granted)
            {
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage);

                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                statusStorage = results[Permission.Storage];
                if (statusStorage != PermissionStatus.Granted)
                {
                    var resultPermissions = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Permisos de Storage denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?", "Sí", "No");
                    if (resultPermissions)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return;
                }
            }

            // Hardware support is checked only after both permissions are granted, and a missing
            // camera ends with a notice.
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await DisplayAlert("Camera", "Camera no disponible.", "Ok");
                return;
            }

            // The photo is saved under the ZalreRen directory with the ImageStore name, and its
            // longer side is limited to 250 pixels.
            var mediaFile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                Directory = "ZalreRen",
                Name = ImageStore.ValviviaVehicle,
                PhotoSize = PhotoSize.MaxWidthHeight,
                MaxWidthHeight = 250,
                CompressionQuality = 50
            });

            if (mediaFile != null)
            {
                ((VehicleDetailViewModel)BindingContext).PhotoSrc = mediaFile.Path;
                ((VehicleDetailViewModel)BindingContext).HasCustomPhoto = true;

                ((VehicleDetailViewModel)BindingContext).PhotoSrcStream = mediaFile.GetStream();

                cameraIcon.IsVisible = false;

                mediaFile.Dispose();
            }
        }

        async void OnSelectRequest(object sender, EventArgs args)
        {
            // The chosen button's text comes back and is matched against the same literals below,
            // so changing a label means changing both places; Cancel or dismissal matches neither
            // and does nothing.
            string action = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("¿Qué deseas hacer?", "Cancelar", null, new string[] { "Hacer una foto", "Escoger de la galería" });
            if (action == "Hacer una foto")
            {
                await OnTapCamera();
            }
            else if (action == "Escoger de la galería")
            {
                await OnTapPhoto();
            }
        }
    }
}
