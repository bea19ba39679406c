/*
 * Edits, deletes or marks as favorite one customer vehicle, exposing its form fields as bindable
 * properties that raise change notifications. Each command sends the vehicle's inherited Id, and
 * the current account's customer id where needed, to the customer service, shows an alert and then
 * navigates. The _filePath and _plate values are set from outside; after a successful update they
 * decide whether a photo path is stored in the application's persisted properties.
 */
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Models;
using ZalreRen.Resources;
using ZalreRen.Views;
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalreRen.ViewModels
{
    /// <summary>
    /// Id and OnPropertyChanged come from the base model, so the commands act on whatever vehicle
    /// the base instance holds.
    /// </summary>
    public class CustomerVehicleViewModel : CustomerVehicleModel
    {
        private readonly ICustomerService _customerService;
        private readonly IAuthenticationService _authenticationService;
        /// <summary>
        /// This service is only handed on, with the customer service, to the NewVehicleViewModel
        /// built in DetailCarPage.
        /// </summary>
        private readonly IVehicleModelsService _vehicleModelsService;
        /// <summary>
        /// A non-null path, once the server accepts an update, triggers SavePhotoVehicle.
        /// </summary>
        public string _filePath { get; set; }
        /// <summary>
        /// Keys the stored photo path; while it is null no photo is saved.
        /// </summary>
        public string _plate { get; set; }
        private string _owner;
        private string _valviviaModel;
        private string _valviviaModelId;
        private string _vinNumber;
        private string _plateNumber;

        public CustomerVehicleViewModel(ICustomerService customerService, IAuthenticationService authenticationService, IVehicleModelsService vehicleModelsService)
        {
            _customerService = customerService;
            _authenticationService = authenticationService;
            _vehicleModelsService = vehicleModelsService;
        }

        /// <summary>
        /// Each setter raises a notification only when the value really changes, so assigning the
        /// same value again leaves bound views untouched.
        /// </summary>
        public string Owner
        {
            get => _owner;
            set
            {
                if (_owner != value)
                {
                    _owner = value;
                    OnPropertyChanged(nameof(Owner));
                }
            }
        }

        public string ValviviaModel
        {
            get => _valviviaModel;
            set
            {
                if (_valviviaModel != value)
                {
                    _valviviaModel = value;
                    OnPropertyChanged(nameof(ValviviaModel));
                }
            }
        }

        public string ValviviaModelId
        {
            get => _valviviaModelId;
            set
            {
                if (_valviviaModelId != value)
                {
                    _valviviaModelId = value;
                    OnPropertyChanged(nameof(ValviviaModelId));
                }
            }
        }

        public string VinNumber
        {
            get => _vinNumber;
            set
            {
                if (_vinNumber != value)
                {
                    _vinNumber = value;
                    OnPropertyChanged(nameof(VinNumber));
                }
            }
        }

        public string PlateNumber
        {
            get => _plateNumber;
            set
            {
                if (_plateNumber != value)
                {
                    _plateNumber = value;
                    OnPropertyChanged(nameof(PlateNumber));
                }
            }
        }

        /// <summary>
        /// Every read of a command property builds a new Command. The customer is reloaded whether
        /// or not the change succeeded, and success is judged only by a non-null Id in the
        /// response's Result.
        /// </summary>
        public ICommand MarkVehicleAsFavorite => new Command(async () =>
        {
            var response = await _customerService.PutFavoriteVehicle(new CustomerFavoriteVehicle { VehicleId = Id, CustomerId = _authenticationService.Account.CustomerId });
            await _customerService.GetCustomerAsync();
            if (response.Result.Id != null)
                await Application.Current.MainPage.DisplayAlert("Mi Valvivia", "Se ha cambiado el vehículo favorito.", "Aceptar");
            else
                await Application.Current.MainPage.DisplayAlert("Atención", response.ErrorMessages?.FirstOrDefault(), "Aceptar");
        });

        public ICommand DetailCarPage => new Command(async () =>
        {
            // The new page receives a fresh NewVehicleViewModel built from the same services, plus
            // this instance.
            await (Application.Current.MainPage).Navigation.PushAsync(new NewVehiclePage(true, new NewVehicleViewModel(_customerService, _vehicleModelsService), this));
        });

        public ICommand PreviousCommand => new Command(async () =>
        {
            await (Application.Current.MainPage).Navigation.PopAsync();
        });

        public ICommand OnBoardVinCommand => new Command(async () =>
        {
            await (Application.Current.MainPage).Navigation.PushAsync(new OnBoardVinPage());
        });

        public ICommand AcceptCommand => new Command(async () =>
        {
            // A refused update shows the server's message and keeps the page with the edits.
            var updated = await _customerService.PutCustomerVehicleAsync(new CustomerVehicle
            {
                Id = Id,
                Plate = PlateNumber,
                Vin = VinNumber,
                Name = Owner,
                ModelCode = ValviviaModelId,
                ModelName = ValviviaModel,
            });
            // With a null response or null Messages the count is null and the comparison is false,
            // so the update is treated as accepted.
            if (updated?.Messages?.Count > 0)
            {
                await Application.Current.MainPage.DisplayAlert("Mi Valvivia", updated.Messages.FirstOrDefault(), "Aceptar");
                return;
            }
            if (_filePath != null)
            {
                // Runs without being awaited, so the success alert and the pop can start before
                // the properties are written.
                SavePhotoVehicle();
            }

            await Application.Current.MainPage.DisplayAlert("Mi Valvivia", "Vehículo modificado correctamente", "Aceptar");
            await (Application.Current.MainPage).Navigation.PopAsync();
        });


        public ICommand DeleteVehicleCommand => new Command(async () =>
        {
            // A false result shows the generic error and keeps the page open; only a successful
            // delete refreshes the customer and goes back.
            if (!await _customerService.DeleteCustomerVehicle(_authenticationService.Account.CustomerId, Id))
            {
                await Application.Current.MainPage.DisplayAlert(Literals.Error, Literals.Unexpected, Literals.Accept);
                return;
            }
            await _customerService.GetCustomerAsync();
            await Application.Current.MainPage.DisplayAlert("Mi Valvivia", "Se ha eliminado el vehículo.", "Aceptar");
            await (Application.Current.MainPage).Navigation.PopAsync();
        });



        /// <summary>
        /// Writes two entries, then persists them. For plate "1234ABC" they are
        /// "photoVehicle1234ABC" holding the file path and "1234ABC" holding the plate itself.
        /// Saving again with the same plate overwrites the earlier path.
        /// </summary>
        public async void SavePhotoVehicle()
        {
            if (_plate != null)
            {

                Application.Current.Properties["photoVehicle" + _plate] = _filePath;
                Application.Current.Properties[_plate] = _plate;

                await Application.Current.SavePropertiesAsync();
            }
        }
    }
}
