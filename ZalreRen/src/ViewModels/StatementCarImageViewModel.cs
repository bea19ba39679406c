/*
 * Lets the user attach a vehicle photo from the camera or the gallery and exposes it as a bindable
 * image. SendPhotoCommand asks for the source with an action sheet and then runs the camera flow
 * or the gallery flow. Each flow first initializes the media plugin, then checks and requests the
 * permissions it needs, and stops early if any of them is denied. A capture or pick that succeeds
 * ends by setting Image, which raises PropertyChanged so the bound view refreshes.
 */
#pragma warning disable CS1591

using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreRen.Helpers;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

using ZalreRen.Resources;
using Xamarin.Forms;
using Logger = ZalreRen.Library.Logging.Log;
using ZalreRen.Views;

namespace ZalreRen.ViewModels
{
  public class StatementCarImageViewModel : BaseViewModel
  {
    private ImageSource _image;

    public ICommand SendPhotoCommand { get; }
    /// <summary>
    /// The setter raises PropertyChanged on every assignment, even when the same source is set
    /// again.
    /// </summary>
    public ImageSource Image
    {
      get => _image;
      set
      {
        _image = value;
        OnPropertyChanged(nameof(Image));
      }
    }

    public StatementCarImageViewModel()
    {
      SendPhotoCommand = new Command(async () => await SendPhoto());
    }

    /// <summary>
    /// Pops the current page off the main navigation stack; a new Command instance is created each
    /// time the property is read.
    /// </summary>
    public ICommand PreviousCommand => new Command(async () =>
    {
      await Application.Current.MainPage.Navigation.PopAsync();
    });

    /// <summary>
    /// Camera permission is checked before storage permission. If either is still refused after the
    /// request, the user is offered the app settings and the method returns without taking a photo.
    /// </summary>
    async Task OpenCamera()
    {
      await CrossMedia.Current.Initialize();
      if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera) != PermissionStatus.Granted)
      {
        await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera);
        var status = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
        if (status[Permission.Camera] != PermissionStatus.Granted)
        {
          if (await Application.Current.MainPage.DisplayAlert("Permisos de la Camera denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?", "Sí", "No"))
          {
            CrossPermissions.Current.OpenAppSettings();
          }
          return;
        }
      }

      if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage) != PermissionStatus.Granted)
      {
        await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage);
        var status = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
        if (status[Permission.Storage] != PermissionStatus.Granted)
        {
          if (await Application.Current.MainPage.DisplayAlert("Permisos de Storage denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?", "Sí", "No"))
          {
            CrossPermissions.Current.OpenAppSettings();
          }
          return;
        }
      }

      // Even with permissions granted, the capture is skipped with an alert when the device
      // reports no camera or no photo support.
      if (!(CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported))
      {
        await Application.Current.MainPage.DisplayAlert("Camara", "Camara no disponible.", "Ok");
        return;
      }

      // With PhotoSize.MaxWidthHeight the photo is scaled so its longer side is at most 250
      // pixels, so 1000x500 becomes 250x125. It is saved at compression quality 50.
      var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
      {
        Directory = "ZalreRen",
        Name = ImageStore.ValviviaVehicle,
        PhotoSize = PhotoSize.MaxWidthHeight,
        MaxWidthHeight = 250,
        CompressionQuality = 50,
      });

      // A null file means no photo was returned, for example because the user cancelled.
      if (file == null) return;

      Image = ImageSource.FromFile(file.Path);
      file.Dispose();
    }

    async Task LoadPhotoFromStorage()
    {
      await CrossMedia.Current.Initialize();
      if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage) != PermissionStatus.Granted)
      {
        await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage);
        var status = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
        if (status[Permission.Storage] != PermissionStatus.Granted)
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
        PhotoSize = PhotoSize.Medium,
        CompressionQuality = 50
      });

      if (file == null) return;
      // The string path converts implicitly to an ImageSource.
      Image = file.Path;
      file.Dispose();
    }

    private async Task SendPhoto()
    {
      // DisplayActionSheet returns the text of the tapped button. Cancelar or dismissing the sheet
      // therefore matches neither branch, and nothing happens.
      var stateProcess = await Application.Current.MainPage.DisplayActionSheet("De dónde desea cargar la imagen?",
        "Cancelar", null, "Cámara", "Galería");

      if (stateProcess == "Cámara")
        await OpenCamera();
      else if (stateProcess == "Galería")
        await LoadPhotoFromStorage();
    }
  } 
}
