/*
 * Serves one vehicle form in two modes fixed at construction: adding through NewVehicleViewModel
 * or editing through CustomerVehicleViewModel. The constructor makes the matching view model the
 * BindingContext and binds the page's taps to that model's commands by name. OnTapPhoto later
 * reads the stored mode to decide where a picked photo goes. Only the view model of the chosen
 * mode is ever used, so the other argument may be null.
 */
using System;
using ZalreRen.Resources;
using ZalreRen.ViewModels;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace ZalreRen.Views
{
    /// <summary>
    /// Adds a vehicle (NewVehicleViewModel) or edits one (CustomerVehicleViewModel). Both view
    /// models offer the same fields and accept command; the rest is wired per mode.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewVehiclePage : ContentPageBase
    {
        private readonly bool _editMode;
        private readonly NewVehicleViewModel _newVehicleViewModel;
        private readonly CustomerVehicleViewModel _customerVehicleViewModel;

        public NewVehiclePage(bool editMode, NewVehicleViewModel newVehicleViewModel, CustomerVehicleViewModel customerVehicleViewModel) : base("")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);

            _editMode = editMode;
            _newVehicleViewModel = newVehicleViewModel;
            _customerVehicleViewModel = customerVehicleViewModel;

            if (editMode)
            {
                BindingContext = customerVehicleViewModel;
                NavigationHeader.NavigationText = Literals.EditMyValvivia;
                DeleteImage.IsVisible = true;
                // The command names resolve against the BindingContext set just above, so these
                // taps run the edit view model's commands.
                DeleteTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(CustomerVehicleViewModel.DeleteVehicleCommand));
                VinTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(CustomerVehicleViewModel.OnBoardVinCommand));
            }
            else
            {
                BindingContext = newVehicleViewModel;
                // Only the new vehicle form offers the model list; the field is then filled from
                // there and not typed.
                EntryModel.IsReadOnly = true;
                ModelTapArea.IsVisible = true;
                ModelTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(NewVehicleViewModel.ValviviaModelCommand));
                VinTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(NewVehicleViewModel.VinCommand));
            }
        }

        /// <summary>
        /// Picks a photo from the gallery. A new vehicle uploads it after it is created; an edited
        /// vehicle keeps its path on the device under its plate.
        /// </summary>
        async void OnTapPhoto(object sender, EventArgs args)
        {
            // The media plugin must be initialized before PickPhotoAsync is called.
            await CrossMedia.Current.Initialize();

            // Storage access is requested only when it is not yet granted; a refusal ends the tap
            // without opening the gallery.
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (status != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                status = results[Permission.Storage];
                if (status != PermissionStatus.Granted)
                {
                    // DisplayAlert returns true for the accept button, "Sí", which then opens the
                    // app's settings page.
                    if (await Application.Current.MainPage.DisplayAlert("Permisos de Biblioteca denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?", "Sí", "No"))
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    // The method returns after either answer; a permission granted in the settings
                    // is used only on a later tap.
                    return;
                }
            }

            var selectedFile = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
            {
                PhotoSize = PhotoSize.Medium,
                CompressionQuality = 50
            });

            // Null means the gallery was left without a choice, and nothing on the page or in the
            // view models changes.
            if (selectedFile == null)
            {
                return;
            }

            vehicleImage.Source = selectedFile.Path;
            if (_editMode)
            {
                _customerVehicleViewModel._filePath = selectedFile.Path;
                // The plate is copied from the form at the moment of picking, so a plate typed
                // afterwards is not the one the path is kept under.
                _customerVehicleViewModel._plate = _customerVehicleViewModel.PlateNumber;
            }
            else
            {
                // The new vehicle receives the picture's content as a stream rather than its path.
                _newVehicleViewModel.PhotoSrcStream = selectedFile.GetStream();
            }

            selectedFile.Dispose();
        }
    }
}
