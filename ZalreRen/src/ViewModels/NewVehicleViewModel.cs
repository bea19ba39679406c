/*
 * Backs the screen for registering a new vehicle. Bindable properties hold the owner, model name
 * and id, VIN and plate, and each one raises a change notification only when its value actually
 * changes. Commands either ask before discarding and popping back, open the VIN entry page, or
 * load the vehicle models before opening the model selection page. The accept command checks the
 * fields in a fixed order and posts a CustomerVehicle through the customer service. Only when the
 * response carries an id does it upload the optional photo, show success and pop the page; the
 * upload then copies the new PhotoSrc onto the matching cached vehicle.
 */
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Services;
using ZalreRen.Library.Validators;
using ZalreRen.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace ZalreRen.ViewModels
{
    public class NewVehicleViewModel : BaseViewModel
    {
        /// <summary>
        /// Set from outside this class; while it is null, SavePhotoVehicleAsync returns at once and
        /// no photo is sent.
        /// </summary>
        public Stream PhotoSrcStream { get; set; }
        private readonly ICustomerService _customerService;
        private readonly IVehicleModelsService _vehicleModelsService;
        private string _owner;
        private string _valviviaModel;
        private string _valviviaModelId;
        private string _vinNumber;
        private string _plateNumber;
        public string _filePath { get; set; }
        public string _plate { get; set; }

        public NewVehicleViewModel(ICustomerService customerService, IVehicleModelsService vehicleModelsService)
        {
            _customerService = customerService;
            _vehicleModelsService = vehicleModelsService;
        }


        public string Owner
        {
            get => _owner;
            set
            {
                if (_owner != value)
                {
                    _owner = value;
                    OnPropertyChanged();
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
                    OnPropertyChanged();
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
                    OnPropertyChanged();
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
                    OnPropertyChanged();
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
                    OnPropertyChanged();
                }
            }
        }
        

        /// <summary>
        /// Each command property is expression-bodied, so every read builds a new Command instance.
        /// </summary>
        public ICommand PreviousCommand => new Command(async () =>
        {
            // DisplayAlert with two buttons returns true only for the "Sí" button, so "No" leaves
            // the page and its entered data untouched.
            var accept = await Application.Current.MainPage.DisplayAlert("Atención", "¿Descartas la información introducida del nuevo vehículo?", "Sí", "No");
            if (accept)
                await Application.Current.MainPage.Navigation.PopAsync();

        });

        public ICommand VinCommand => new Command(async () =>
        {
            await Application.Current.MainPage.Navigation.PushAsync(new OnBoardVinPage());
        });

        public ICommand ValviviaModelCommand => new Command(async () =>
        {
            // The selection page is pushed only after this fetch completes; if the fetch throws,
            // no navigation happens.
            await _vehicleModelsService.GetVehicleModelsAsync();
            await Application.Current.MainPage.Navigation.PushAsync(new ModelSelectionPage());
        });


        public ICommand AcceptCommand => new Command(async () =>
        {
            // Only the first failing check shows a message. For example, with every field filled,
            // a 16-character VIN and a bad plate, only the VIN alert appears. PlateNumber is not
            // in this emptiness check and is judged only by PlateValidator.
            if (string.IsNullOrEmpty(Owner) || string.IsNullOrEmpty(ValviviaModel) || string.IsNullOrEmpty(VinNumber))
            {

                await Application.Current.MainPage.DisplayAlert("Atención", "Se deben rellenar todos los campos.", "Aceptar");
            }
            else if (VinNumber.Length != 17)
            {
                // Length counts characters, so a VIN of 16 or 18 characters stops here.
                await Application.Current.MainPage.DisplayAlert("Atención", "El bastidor es incorrecto, debe tener 17 dígitos.", "Aceptar");
            }
            else if (!PlateValidator.IsValidFormat(PlateNumber))
            {
                await Application.Current.MainPage.DisplayAlert("Atención", "La matrícula no debe contener espacios o caracteres no permitidos", "Aceptar");
            }
            else if (!PlateValidator.IsValidLength(PlateNumber))
            {
                await Application.Current.MainPage.DisplayAlert("Atención", "La matrícula es incorrecta, debe tener 7 dígitos.", "Aceptar");
            }
            else
            {
                var customerVehicle = new CustomerVehicle
                {
                    ModelCode = ValviviaModelId,
                    ModelName = ValviviaModel,
                    Plate = PlateNumber,
                    Vin = VinNumber,
                    Name = Owner
                };

                var response = await _customerService.PostCustomerVehicleAsync(customerVehicle);
                // Stored right after the post returns, whether or not the vehicle was created.
                _plate = PlateNumber;

                // Success is judged by a non-null Id rather than by a status flag. A null Result
                // also falls to the error branch through the null-conditional operator.
                if (response.Result?.Id != null)
                {
                    // The upload result is not checked here, so the success alert still shows when
                    // the photo step fails.
                    await SavePhotoVehicleAsync(response.Result.Id);
                    await Application.Current.MainPage.DisplayAlert("Mi Valvivia", "Vehículo añadido correctamente", "Aceptar");
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
                else
                {
                    // If ErrorMessages is null or empty, the alert is shown with a null message.
                    await Application.Current.MainPage.DisplayAlert("Mi Valvivia", response.ErrorMessages?.FirstOrDefault(), "Aceptar");
                }
            }

        });


        public async Task SavePhotoVehicleAsync(string vehicleId)
        {

            if (PhotoSrcStream == null)
                return;

            // Disposing the loading dialog at the end of the using block hides it even when the
            // upload throws.
            using (UserDialogs.Instance.Loading("Guardando imagen ...", null, null, true, MaskType.Black))
            {
                
                using (var ms = new MemoryStream())
                {

                    // CopyTo reads from the stream's current position, so a stream that has
                    // already been read to its end yields an empty byte array.
                    PhotoSrcStream.CopyTo(ms);

                    var photoResult = await _customerService.UpdateVehiclePhoto(vehicleId, ms.ToArray());
                    if (photoResult.IsSuccess )

                    {
                        // If the cached list is null or does not contain this id, the new photo
                        // address is not stored anywhere.
                        var vehicle = _customerService.Vehicles?.FirstOrDefault(x => x.Id == vehicleId);
                        if (vehicle != null)
                            vehicle.PhotoSrc = photoResult.Result.PhotoSrc;
                    }
                }
            }
        }
    }
}
