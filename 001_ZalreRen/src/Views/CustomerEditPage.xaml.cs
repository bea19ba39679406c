using System;
using System.Threading.Tasks;

using ZalreRen.Resources;
using ZalreRen.ViewModels;

using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZalreRen.Library.Logging;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace ZalreRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerEditPage : ContentPageBase
    {
        private string _path;
        /// <summary>
        /// The empty string is passed to the base page constructor. The visible title is later set
        /// from the gender picker.
        /// </summary>
        public CustomerEditPage() : base("")
        {
            InitializeComponent();
            // On iOS the content is kept inside the safe area, away from the notch and home
            // indicator.
            On<iOS>().SetUseSafeArea(true);
        }

        private CustomerViewModel ViewModel => (CustomerViewModel)BindingContext;

        void OnPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            int selectedIndex = picker.SelectedIndex;

            if (selectedIndex != -1)
            {
                // Setting the page Title to the chosen entry also shows the selection in the page
                // header.
                Title = picker.Items[selectedIndex];
                // _genderSave must be set before GenderSimbol is read below. Its getter calls
                // Equals on _genderSave and would throw while it is still null.
                this._genderSave = Title;

                _genderSave = picker.Items[selectedIndex];
                // Only "H" and "M" are stored on the customer. Any other picker entry gives an
                // empty symbol and clears Gender to null, so "Sin especificar" is never saved as a
                // value.
                if (this.GenderSimbol.Equals("H") || this.GenderSimbol.Equals("M"))
                {
                    ViewModel.CurrentCustomer.Gender = this.GenderSimbol;
                }
                else
                {
                    ViewModel.CurrentCustomer.Gender = null;
                }

            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                if (ViewModel.CurrentCustomer.PhotoSrc != null)
                {
                    // The photo URL is the base URL, then the media endpoint, then the stored
                    // relative path, joined with no separator. Any slashes must already be part of
                    // the configured values.
                    imageProfile.Source = ViewModel.PrestigeConfiguration.PrestigeBaseUrl + ViewModel.PrestigeConfiguration.MediaAppImageEndpoint + ViewModel.CurrentCustomer.PhotoSrc;
                }
                else
                {
                    imageProfile.IsVisible = true;
                    // The source names a bundled image resource, used when the customer has no
                    // stored photo.
                    imageProfile.Source = "default_profile";
                }

                // Gender codes map to picker text through GenderText, for example "M" gives
                // "Mujer". The item is selected only when that text is one of the picker's
                // entries, so an unknown code shows as the title without selecting anything.
                if (ViewModel.CurrentCustomer.Gender != null)
                {
                    _gender = ViewModel.CurrentCustomer.Gender;
                    genderPicker.Title = GenderText;

                    if (genderPicker.Items.Contains(GenderText))
                    {
                        genderPicker.SelectedItem = genderPicker.Title;
                    }
                }

                if (ViewModel.CurrentCustomer.Gender == null)
                {
                    _gender = "Sin especificar";
                    genderPicker.Title = GenderText;
                }
            }
            catch (Exception ex)
            {
                //Log
                Log.Error(GetType().Name, "Error on Appearing Customer Edit.", ex, false);
                Console.WriteLine(ex);
            }
        }
        public async Task OnTapPhoto()
        {

            // The media plugin must be initialized before any pick or capture call. It is awaited
            // on every tap, because the page never initializes it anywhere else.
            await CrossMedia.Current.Initialize();

            // Picking from the gallery needs storage permission only. If the user refuses, they
            // are offered the app settings and the method returns with nothing picked.
            if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage) != PermissionStatus.Granted)
            {
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage);
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);

                if (results[Permission.Storage] != PermissionStatus.Granted)
                {
                    if (await Application.Current.MainPage.DisplayAlert("Permisos de Biblioteca denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?", "Sí", "No"))
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return;
                }
            }
            var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
            {
                PhotoSize = PhotoSize.Custom,
                CompressionQuality = 50
            });

            // A null file means the user cancelled the picker, so the current photo and view model
            // stay unchanged.
            if (file == null)
            {
                return;
            }
            if (file != null)
            {
                _path = file.Path;
                cameraFrameProfile.IsVisible = true;
                cameraFrameProfile.IsEnabled = true;
                photoTakenProfile.IsVisible = true;
                photoTakenProfile.IsEnabled = true;
                photoFrameProfile.IsEnabled = true;
                photoFrameProfile.IsVisible = true;
                // The bytes are read before the file is disposed below. ViewModel.ProfileImage
                // holds its own array, so the photo can still be uploaded after the media file is
                // released.
                byte[] imgData = System.IO.File.ReadAllBytes(file.Path);

                ViewModel.ProfileImage = imgData;
                photoTakenProfile.Source = _path;
                file.Dispose();

            }

            // Runs after the file has been disposed. The stream factory is called later, when the
            // image loads, so it asks the disposed media file for a new stream.
            imageProfile.Source = ImageSource.FromStream(() =>
            {
                return file.GetStream();
            });
        }

        /// <summary>
        /// Take a photo
        /// </summary>
        public async Task OnTapCamera()
        {

            await CrossMedia.Current.Initialize();

            // The camera needs camera permission first and then storage permission, because the
            // photo is saved to a directory. Each refusal ends the method before anything is
            // captured.
            if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera) != PermissionStatus.Granted)
            {
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera);
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);

                if (results[Permission.Camera] != PermissionStatus.Granted)
                {
                    if (await Application.Current.MainPage.DisplayAlert("Permisos de la Camera denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?",
                                                                              "Sí", "No"))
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
                    if (await Application.Current.MainPage.DisplayAlert("Permisos de Storage denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?",
                                                                              "Sí", "No"))
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return;
                }
            }
            // The permissions can be granted and a capture still be impossible, for example on a
            // device with no camera. That case gets an alert instead.
            if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
            {
                // The photo is saved with a fixed directory and file name, so each new capture
                // replaces the earlier profile photo file. Its longest side is limited to 250
                // pixels.
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "VALVIVIA",
                    Name = ImageStore.ValviviaProfile,
                    PhotoSize = PhotoSize.Small,
                    MaxWidthHeight = 250,
                    CompressionQuality = 50

                });

                if (file == null)
                {
                    return;
                }
                if (file != null)
                {
                    _path = file.Path;
                    cameraFrameProfile.IsVisible = true;
                    cameraFrameProfile.IsEnabled = true;
                    photoTakenProfile.IsVisible = true;
                    photoTakenProfile.IsEnabled = true;
                    photoFrameProfile.IsEnabled = true;
                    photoFrameProfile.IsVisible = true;
                    byte[] imgData = System.IO.File.ReadAllBytes(file.Path);
                    _path = file.Path;
                    ViewModel.ProfileImage = imgData;
                    photoTakenProfile.Source = _path;
                    file.Dispose();

                }


                imageProfile.Source = ImageSource.FromStream(() =>
                {
                    return file.GetStream();
                });
            }
            else
            {
                await DisplayAlert("No Camera", "No disponible.", "OK");
            }
        }

        private async void OnSelectRequest(object sender, EventArgs args)
        {
            var result = await Application.Current.MainPage.DisplayActionSheet(
                        "¿Qué deseas hacer?",
                        "Cancelar",
                        null,
                        new string[] { "Hacer una foto", "Escoger de la galería" });

            // The comparison uses the literal button texts, so these must match the action sheet
            // entries exactly. Cancel, or a dismissed sheet, matches neither branch and does
            // nothing.
            if (result.Equals("Hacer una foto"))
            {
                await OnTapCamera();
            }
            else if (result.Equals("Escoger de la galería"))
            {
                await OnTapPhoto();
            }

        }
        private string _gender { get; set; }

        public string GenderText
        {
            get
            {

                // _gender must not be null here. OnAppearing always assigns it, either the stored
                // code or "Sin especificar", before GenderText is read, and that text falls
                // through to the last branch.
                if (_gender.Equals("M"))
                {
                    return "Mujer";
                }
                else if (_gender.Equals("H"))
                {
                    return "Hombre";
                }
                else
                {
                    return "Sin especificar";
                }

            }
            set
            {
                _gender = value;
                OnPropertyChanged(nameof(GenderText));
            }


        }

        private string _genderSave { get; set; }
        public string GenderSimbol
        {
            get
            {

                if (_genderSave.Equals("Mujer"))
                {
                    return "M";
                }
                else if (_genderSave.Equals("Hombre"))
                {
                    return "H";
                }
                else
                {
                    return "";
                }

            }
            set
            {
                // This setter writes _gender, not _genderSave, so assigning GenderSimbol changes
                // GenderText's source and leaves the getter's result as it was.
                _gender = value;
                OnPropertyChanged(nameof(GenderSimbol));
            }
        }
    }
}
