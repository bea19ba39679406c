/*
 * Backs the vehicle detail screen for both adding and editing a vehicle, using the vehicle fields
 * inherited from CustomerVehicleModel. AcceptCommand validates those fields, uploads any pending
 * photo through SavePhotoVehicleAsync, and then creates or updates the vehicle through the
 * customer service. Entering a plate triggers a VIN lookup that either fills and locks the VIN
 * field or clears and unlocks it. After a change succeeds, the shared VehicleViewModel list and
 * the HomeViewModel from the service locator are reloaded.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using ZalreRen.Helpers;
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Logging;
using ZalreRen.Library.Validators;
using ZalreRen.Models;
using ZalreRen.Views;
using CommonServiceLocator;
using Xamarin.Forms;
using ZalreRen.Resources;
using Logger = ZalreRen.Library.Logging.Log;

namespace ZalreRen.ViewModels
{
  /// <summary>  
  /// VehicleDetail view model.  
  /// </summary>  
  public class VehicleDetailViewModel : CustomerVehicleModel
  {
    private readonly ICustomerService _customerService;
    private readonly IAuthenticationService _authenticationService;
    private readonly IVehicleModelsService _vehicleModelsService;
    private readonly IPrestigeConfiguration _configuration;

    /// <summary>  
    /// Instantiate a new <see cref="VehicleDetailViewModel "/> instance.  
    /// </summary> 
    public VehicleDetailViewModel(ICustomerService customerService, 
      IAuthenticationService authenticationService, 
      IVehicleModelsService vehicleModelsService, 
      VehicleViewModel vehicleViewModel,
      IPrestigeConfiguration configuration )
    { 
      _customerService = customerService;
      _authenticationService = authenticationService;
      _vehicleModelsService = vehicleModelsService;
      _configuration = configuration;

      // The VIN field starts locked; in this class it is unlocked only when a plate lookup finds
      // no VIN.
      _isVinBlocked = true;
      VehicleViewModel = vehicleViewModel;
    }
  
    /// <summary>
    /// Shared list view model, reloaded after every add, edit, delete, discard or favorite change.
    /// </summary>
    public VehicleViewModel VehicleViewModel { get; set; }
    public bool IsNewVehicleMode { get; set; }
    public bool HasCustomPhoto { get; set; }

    
    private bool _isVinVisible;
    public bool IsVinVisible 
    {
      get => _isVinVisible; 
      set
      {
        // Both VIN properties raise PropertyChanged only when the value actually changes.
        if (_isVinVisible != value)
        {
          _isVinVisible = value;
          OnPropertyChanged(nameof(IsVinVisible));
        }
      }
    }

    private bool _isVinBlocked;
    public bool IsVinBlocked
    {
      get => _isVinBlocked;

      set
      {
        if (_isVinBlocked != value)
        {
          _isVinBlocked = value;
          OnPropertyChanged(nameof(IsVinBlocked));
        }
      }
    }

    /// <summary>
    /// The checks run in order and only the first failure is shown: all four fields filled, a VIN
    /// of exactly 17 characters, then plate format, then plate length.
    /// </summary>
    public ICommand AcceptCommand => new Command(async () =>
    { 
      if (string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(ModelCode) || string.IsNullOrEmpty(Plate) || string.IsNullOrEmpty(Vin))
      {
        await Application.Current.MainPage.DisplayAlert("Atención", "Se deben rellenar todos los campos.", "Aceptar");
      }
      else if (Vin.Length != 17)
      {
        await Application.Current.MainPage.DisplayAlert("Atención", "El bastidor es incorrecto, debe tener 17 dígitos.", "Aceptar");
      }
      else if (!PlateValidator.IsValidFormat(Plate))
      {
        await Application.Current.MainPage.DisplayAlert("Atención", "La matrícula no debe contener espacios o caracteres no permitidos", "Aceptar");
      }
      else if (!PlateValidator.IsValidLength(Plate))
      {
        await Application.Current.MainPage.DisplayAlert("Atención", "La matrícula es incorrecta, debe tener 7 dígitos.", "Aceptar");
      }
      else if (IsNewVehicleMode)
      {
        // The plate is upper-cased before sending, so 1234abc is stored as 1234ABC.
        var response = await _customerService.PostCustomerVehicleAsync(new CustomerVehicle
        {
          ModelCode = ModelCode,
          ModelName = ModelName,
          Plate = Plate.ToUpper(),
          Vin = Vin ?? string.Empty,
          Name = Name
        });

        // The photo is uploaded only after the server returns an id, because the upload is keyed
        // by vehicle id. The customer is then reloaded before the vehicle list and the home
        // screen.
        if (response.Result.Id != null)
        {
          await SavePhotoVehicleAsync(response.Result.Id);
          await Application.Current.MainPage.DisplayAlert("Mi Valvivia", "Vehículo añadido correctamente", "Aceptar");

          await App.Current.MainPage.Navigation.PopAsync();

          await _customerService.GetCompleteCustomerAsync(_authenticationService.Account.CustomerId);
          await VehicleViewModel.LoadCustomerVehicles(true);
          await ServiceLocator.Current.GetInstance<HomeViewModel>().Load();
        }
      }
      else
      {
        try
        {
          // The photo is saved before the update is built, so a successful upload has already
          // replaced PhotoSrc.
          await SavePhotoVehicleAsync(Id);

          var detail = new CustomerVehicle
          {
            Id = Id,
            Plate = Plate.ToUpper(),
            Vin = Vin,
            Name = Name,
            ModelCode = ModelCode,
            ModelName = ModelName,
            PhotoSrc = PhotoSrc != null && !string.IsNullOrEmpty(PhotoSrc) && Uri.IsWellFormedUriString(PhotoSrc, UriKind.Absolute) ?
            new Uri(PhotoSrc).Query.Replace("?uri=", string.Empty)
            : PhotoSrc
          };

          var updateVehicle = await _customerService.PutCustomerVehicleAsync(detail);

          // A non-empty Messages list replaces the success text with its first message; the page
          // is popped in both cases.
          if (updateVehicle != null && updateVehicle.Messages != null && updateVehicle.Messages.Count > 0)
          {
            await Application.Current.MainPage.DisplayAlert("Mi Valvivia", updateVehicle.Messages.FirstOrDefault(), "Aceptar");
            await App.Current.MainPage.Navigation.PopAsync();
          }
          else
          {
            await Application.Current.MainPage.DisplayAlert("Mi Valvivia", "Vehículo modificado correctamente", "Aceptar");
            await App.Current.MainPage.Navigation.PopAsync();
          }

          await VehicleViewModel.LoadCustomerVehicles(true);
          await ServiceLocator.Current.GetInstance<HomeViewModel>().Load();
        }
        catch (Exception ex)
        {
          // An exception anywhere in the edit path is logged and shown as a generic error.
          Logger.Error(GetType().Name, nameof(AcceptCommand) + " - Error saving detail", ex);
          Console.WriteLine(ex);
          await Application.Current.MainPage.DisplayAlert(Literals.Error, Literals.Unexpected, Literals.Accept);
        }
      }
    });

    /// <summary>
    /// Returns false without calling the service when no new photo stream is pending. Otherwise it
    /// copies the stream from its current position into a byte array and uploads it while a loading
    /// dialog is shown, which closes when the using block ends.
    /// </summary>
    public async Task<bool> SavePhotoVehicleAsync(string vehicleId)
    {
      if (PhotoSrcStream == null)//avoid sending information when it isn´t necessary
        return false;

      using (UserDialogs.Instance.Loading("Guardando imagen ...", maskType: MaskType.Clear))
      using (var ms = new MemoryStream())
      {
        PhotoSrcStream.CopyTo(ms);
        var response = await _customerService.UpdateVehiclePhoto(vehicleId, ms.ToArray());

        if (response.IsSuccess)
        {
          // The concatenated base URL and endpoint act as the format string, and the returned
          // photo value fills its placeholder. The cached vehicle with the same id is updated as
          // well.
          PhotoSrc = string.Format(_configuration.PrestigeBaseUrl + _configuration.ImageContentEndpoint, response.Result.PhotoSrc);
          var vehicle = _customerService.Vehicles?.FirstOrDefault(x => x.Id == vehicleId);
          if (vehicle != null)
            vehicle.PhotoSrc = PhotoSrc;
          // Clearing the stream marks the photo as saved, so the next accept does not upload it
          // again. On failure the stream is kept and false is returned.
          PhotoSrcStream = null;

          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// The photo is removed first and that result is not checked; only a failed vehicle delete
    /// shows an error and keeps the page open.
    /// </summary>
    public ICommand DeleteVehicleCommand => new Command(async () => 
    {
      if (await Application.Current.MainPage.DisplayAlert("Atención", "¿Estas seguro que quieres eliminar este vehículo?", "Sí", "No"))
      {
        await _customerService.RemoveVehiclePhoto(Id);
        if (!await _customerService.DeleteCustomerVehicle(_authenticationService.Account.CustomerId, Id))
        {
          await Application.Current.MainPage.DisplayAlert(Literals.Error, Literals.Unexpected, Literals.Accept);
          return;
        }
        await Application.Current.MainPage.DisplayAlert("Mi Valvivia", "Se ha eliminado el vehículo.", "Aceptar");
        await App.Current.MainPage.Navigation.PopAsync();
        await VehicleViewModel.LoadCustomerVehicles(true);
        await ServiceLocator.Current.GetInstance<HomeViewModel>().Load();
      }
    });

    public ICommand PreviousCommand => new Command(async () =>
    {
      if (await Application.Current.MainPage.DisplayAlert("Atención", "¿Descartas la información introducida?", "Sí", "No"))
      {
        await App.Current.MainPage.Navigation.PopAsync();
        await VehicleViewModel.LoadCustomerVehicles(true);
      }
    });

    public ICommand VinCommand => new Command(async () =>
    {
      await App.Current.MainPage.Navigation.PushAsync(new OnBoardVinPage());
    });

    /// <summary>
    /// A plate that passes both validators shows the VIN field and looks the VIN up. A found VIN is
    /// filled in and locked; otherwise the field is cleared and unlocked for manual entry. An
    /// invalid plate hides, clears and locks the field.
    /// </summary>
    public ICommand OnPlateChanged => new Command(async () =>
    {
      var toastConfig = new ToastConfig(string.Empty);
      toastConfig.Position = ToastPosition.Bottom;
      toastConfig.MessageTextColor = System.Drawing.Color.White;

      if (PlateValidator.IsValidFormat(Plate) && PlateValidator.IsValidLength(Plate))
      {
        IsVinVisible = true;
        using (UserDialogs.Instance.Loading("Buscando el bastidor de la matricula...", maskType: MaskType.Clear))
        {
          var plateVin = await _customerService.GetVinByPlateAsync(Plate);
          
          if (plateVin != null && plateVin.Found)
          {
            Vin = plateVin.Vin;
            IsVinBlocked = true;
            toastConfig.Message = "Bastidor encontrado.";
            toastConfig.BackgroundColor = System.Drawing.Color.Green;
            UserDialogs.Instance.Toast(toastConfig);
          }
          else
          {
            toastConfig.Message = "Bastidor no encontrado. Introdúcelo manualmente.";
            // The resource holds a Xamarin.Forms Color, so it is unboxed to that type before being
            // converted to System.Drawing.Color.
            toastConfig.BackgroundColor = (System.Drawing.Color)(Color)Application.Current.Resources["ValviviaRedColor"];
            UserDialogs.Instance.Toast(toastConfig);
            Vin = string.Empty;
            IsVinBlocked = false;
          }
        }
      }
      else
      {
        IsVinVisible = false;
        Vin = string.Empty;
        IsVinBlocked = true;
      }
    });

    public ICommand ValviviaModelCommand => new Command(async () =>
    {
      // The model list is fetched and awaited before ModelSelectionPage is pushed.
      await _vehicleModelsService.GetVehicleModelsAsync();
      await App.Current.MainPage.Navigation.PushAsync(new ModelSelectionPage());
    });

    public ICommand MarkVehicleAsFavorite => new Command(async () =>
    {
      var response = await _customerService.PutFavoriteVehicle(new CustomerFavoriteVehicle
      {
        VehicleId = Id,
        CustomerId = _authenticationService.Account.CustomerId
      });

      // On success the favorite id is also set on the cached customer without refetching it. On
      // failure the first server error message is shown. The home screen is reloaded in both
      // cases.
      if (response.Result.Id != null)
      {
        _customerService.Customer.FavoriteVehicleId = Id;
        await Application.Current.MainPage.DisplayAlert("Mi Valvivia", "Se ha cambiado el vehículo favorito.", "Aceptar");
        await VehicleViewModel.LoadCustomerVehicles(true);
        await ServiceLocator.Current.GetInstance<HomeViewModel>().Load();
      }
      else
      {
        await Application.Current.MainPage.DisplayAlert("Atención", response.ErrorMessages?.FirstOrDefault(), "Aceptar");
        await ServiceLocator.Current.GetInstance<HomeViewModel>().Load();
      }
    });

    public ICommand DetailCarPage => new Command(async () =>
    {
      if (PlateValidator.IsValidFormat(Plate) && PlateValidator.IsValidLength(Plate))
      {
        // The backing field is set directly, so no PropertyChanged is raised. The pushed page
        // receives this same instance together with the new-vehicle flag.
        _isVinVisible = true;
      }
      else
      {
        _isVinVisible = false;
      }

      await App.Current.MainPage.Navigation.PushAsync(new VehicleDetailPage(this, IsNewVehicleMode));
    });
  }
}
