/*
 * Drives the roadside assistance flow for the customer's favourite vehicle. LoadVehicles fills the
 * vehicle fields and then asks the server for the assigned assistance, whose status sets
 * AssistanceOpened. StartAssistanceCommand either reopens the map for a pending assistance or,
 * after confirmation, takes the device location, lets the user pick a reason and posts a request
 * through CallServiceAssistance. The "Pendiente", "Cancelado" and "IdAsistencia…" keys are kept in
 * Application.Current.Properties and saved after changes, and FinishAssistanceCommand cancels on
 * the server and flips them. The map helpers re-read the assignment and place pins from the shared
 * CurrentAssistance* properties and the coordinates GetLocation stores.
 */
using ZalreRen.Builders.Appointments;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Logging;
using ZalreRen.Mappers;
using ZalreRen.Models;
using ZalreRen.Resources;
using ZalreRen.Views;
using CommonServiceLocator;
using Essentials.Location.Models;
using Essentials.Location.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Xamarin.Forms.GoogleMaps;

namespace ZalreRen.ViewModels
{
    public class AssistanceViewModel: BaseViewModel
    {
        private readonly ICustomerService _customerService;
        private readonly IAuthenticationService _authenticationService;
        private readonly IVehicleModelsService _vehicleModelsService;
        private readonly IAssistanceService _assistanceService;
        private readonly ILocationService _locationService;
        private readonly IDealerService _dealerService;


        /// <summary>
        /// Taken from _customerService at construction and again in LoadVehicles; its Id and
        /// FavoriteVehicleId key each assigned-assistance, post and cancel call, so a null Customer
        /// makes those calls throw.
        /// </summary>
        public Customer Customer { get; set; }
        /// <summary>
        /// Set by LoadVehicles from the vehicle whose Id equals Customer.FavoriteVehicleId and left
        /// unchanged if none matches; they fill the start confirmation text, and vehicleModelName
        /// also labels the user pin.
        /// </summary>
        public string vehicleName { get; set; }
        public string vehicleModelName { get; set; }
        public string vehiclePlate { get; set; }
        /// <summary>
        /// Written only by GetLocation after a successful fix and otherwise left at their last
        /// value, 0 before the first fix; Assistance reads them for the request and
        /// CreateUserLocationPin for the pin.
        /// </summary>
        public double currentLatitud { get; set; }
        public double currentLongitud { get; set; }
        public Assistance CurrentAssistance { get; set; }
        /// <summary>
        /// Latest assignment read from the server; its Status and AssistanceAssignedId drive the
        /// stored flags, the map page and the cancel request.
        /// </summary>
        public AssignedAssistance CurrentAssignedAssistance { get; set; }
        /// <summary>
        /// Raw location reply for the assignment and its mapped model; the model is what the map
        /// page and MoveToCurrentPositionAsync read.
        /// </summary>
        public AssignedAssistance CurrentAssistanceLocation { get; set; }
        public AssignedAssistanceModel CurrentAssistanceLocationModel { get; set; }
        public ICommand OpenSendPhotoCommand { get; }
        
        public static string CurrentStatus { get; set; }

        public AssistanceViewModel(
            ICustomerService customerService, 
            IAuthenticationService authenticationService, 
            IVehicleModelsService vehicleModelsService,
            IAssistanceService assistanceService,
            ILocationService locationService,
            IDealerService dealerService)
        {
            
            _customerService = customerService;
            _authenticationService = authenticationService;
            _vehicleModelsService = vehicleModelsService;
            _assistanceService = assistanceService;
            _locationService = locationService;
            _dealerService = dealerService;

            Customer = _customerService.Customer;
            // Empty placeholders keep these properties non-null before any server reply;
            // MoveToCurrentPositionAsync dereferences the model and uses ?. only on its
            // AssistanceLocation.
            CurrentAssistance = new Assistance();
            CurrentAssignedAssistance = new AssignedAssistance();
            CurrentAssistanceLocation = new AssignedAssistance();
            CurrentAssistanceLocationModel = new AssignedAssistanceModel();
            AssistanceOpened= false;

            OpenSendPhotoCommand = new Command(async () => await OpenSendPhoto());
        }

        async Task OpenSendPhoto()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new StatementCarImagePage());
        }
        /// <summary>
        /// Refreshes Customer, picks the favourite vehicle out of the account's vehicles, then
        /// checks the assistance status; IsLoading is true for the whole run and reset in finally
        /// even when loading fails.
        /// </summary>
        public async Task LoadVehicles()
        {
            IsLoading = true;
            try
            {
                Customer = _customerService.Customer;
                // The vehicles are looked up by the signed-in account's CustomerId, while the
                // match below uses Customer.FavoriteVehicleId.
                List<CustomerVehicle> customerVehicles = await _customerService.GetCustomerVehiclesByIdAsync(_authenticationService.Account.CustomerId);

                // The loop does not stop at the first match, so if two vehicles shared the
                // favourite Id the last one would fill the fields.
                for (int count = 0; count < customerVehicles.Count; count++)
                {
                    if (Customer != null && Customer.FavoriteVehicleId.Equals(customerVehicles[count].Id))
                    {
                        Console.WriteLine(customerVehicles[count].Id);
                        vehicleModelName = customerVehicles[count].ModelName;
                        vehicleName = customerVehicles[count].Name;
                        vehiclePlate = customerVehicles[count].Plate;
                    }
                }
                // Runs only after the vehicle fields are set; its bool result is not used here,
                // and its own catch means status errors never reach the catch below.
                await ComprobaAssistance();

            }
            catch (Exception e)
            {
                // A failed vehicle load is only logged; the vehicle fields keep their earlier
                // values and ComprobaAssistance is skipped.
                Log.Error(GetType().Name, "Error loading vehicles", e, false);
            }
            finally
            {
                IsLoading = false;
            }
        }

   
        /// <summary>
        /// Logs the analytics event first and then asks the platform to open the tel: URI; a
        /// failure to open it is logged, not shown.
        /// </summary>
        public ICommand CallCommand
        {
            get { return new Command(() =>
            {
                try
                {
                    TraceAnalyticsEventLog(new AnalyticsEventLog { ViewName = GetType().Name, EventName = "ASSISTANCE_BY_CALL" });

                    Device.OpenUri(new Uri("tel:900000000"));
                }
                catch (Exception ex)
                {
                    Log.Error(GetType().Name, "Error on Call command", ex, false);
                }
            }); }
        }

        /// <summary>
        /// Pops to the root page rather than one page, leaving every pushed assistance page at
        /// once.
        /// </summary>
        public ICommand PreviousCommand
        {
            get
            {
                return new Command(async () => await Application.Current.MainPage.Navigation.PopToRootAsync());
            }
        }



        public bool AssistanceOpened { get; set; }

        /// <summary>
        /// Sets AssistanceOpened from the server status: true only for "Pendiente". It also clears
        /// the opposite status key so that "Pendiente" and "Cancelado" are not both kept. Returns
        /// false when the status could not be read.
        /// </summary>
        public async Task<bool> ComprobaAssistance()
        {
            try
            {
                // A null Customer or status makes this block throw, and the catch returns false
                // with AssistanceOpened unchanged.
                CurrentAssignedAssistance = await _assistanceService.GetAssignedAssistanceAsync(Customer.Id, Customer.FavoriteVehicleId);
                // The status is stored under a key equal to its own text, so the properties act as
                // a set of flags: status "Pendiente" writes Properties["Pendiente"] = "Pendiente".
                Application.Current.Properties[CurrentAssignedAssistance.Status] = CurrentAssignedAssistance.Status;

                // Equals is an exact, case-sensitive match; any other status, such as "Cancelado"
                // or "pendiente", takes the else branch and leaves AssistanceOpened false.
                if (CurrentAssignedAssistance.Status.Equals("Pendiente"))
                {
                    if (Application.Current.Properties.ContainsKey("Cancelado"))
                    {
                        Application.Current.Properties.Remove("Cancelado");
                    }
                    // The key joins the text "IdAsistencia" with the assigned id, e.g. id 42 gives
                    // key "IdAsistencia42", whose value is the id itself.
                    Application.Current.Properties["IdAsistencia" + CurrentAssignedAssistance.AssistanceAssignedId] = CurrentAssignedAssistance.AssistanceAssignedId;
                    AssistanceOpened = true;
                }
                else
                {
                    if (Application.Current.Properties.ContainsKey("Pendiente"))
                    {
                        Application.Current.Properties.Remove("Pendiente");
                    }
                    AssistanceOpened = false;
                }
                // Changes to Properties live in memory until this save; a failure before it leaves
                // them changed but not saved.
                await Application.Current.SavePropertiesAsync();
                return true;
            }
            catch(Exception e)
            {
                Console.Write(e);
                return false;
            }
        }

        /// <summary>
        /// With an open assistance it shows the status, re-saves the flags and opens the map;
        /// otherwise it asks for confirmation and starts a new request. AssistanceOpened is only as
        /// current as the last ComprobaAssistance run.
        /// </summary>
        public ICommand StartAssistanceCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (AssistanceOpened)
                    {
                        await Application.Current.MainPage.DisplayAlert("Asistencia", "En estado: " + CurrentAssignedAssistance.Status, "Aceptar");
                        Application.Current.Properties["IdAsistencia" + CurrentAssignedAssistance.AssistanceAssignedId] = CurrentAssignedAssistance.AssistanceAssignedId;
                        Application.Current.Properties[CurrentAssignedAssistance.Status] = CurrentAssignedAssistance.Status;
                        await Application.Current.SavePropertiesAsync();

                        // A location that can't be read is told, and the map is not opened.
                        try
                        {
                            // The location is fetched fresh for the assigned id;
                            // MapAssignedAssistance throws if the reply has no location, which
                            // lands in the catch below.
                            CurrentAssistanceLocation = await _assistanceService.GetAssistanceLocationAsync(CurrentAssignedAssistance.AssistanceAssignedId);
                            CurrentAssistanceLocationModel = MapAssignedAssistance(CurrentAssistanceLocation);


                            await Application.Current.MainPage.Navigation.PushAsync(new AssistanceMapPage(CurrentAssistanceLocationModel.AssistanceAssignedId, CurrentAssignedAssistance.Status, CurrentAssistanceLocationModel.EstimatedTime, _assistanceService) );
                        }
                        catch (Exception ex)
                        {
                            Log.Error(GetType().Name, "Error opening the assistance in progress.", ex, false);
                            await Application.Current.MainPage.DisplayAlert("Asistencia", "No ha sido posible la localización de la asistencia ", "Aceptar");
                        }
                    }
                    else
                    {
                        if (await Application.Current.MainPage.DisplayAlert("Asistencia", "Vamos a iniciar el seguimiento del servicio de asistencia:" + Environment.NewLine + vehicleName + " - " + vehiclePlate + " - " + vehicleModelName, "Sí", "No"))
                        {
                            // A null option list ends the command silently after the confirmation;
                            // answering "No" above ends it with nothing changed.
                            List<Mihsaps> mihsapsOptions = await _assistanceService.GetMihsaps();
                            if (mihsapsOptions != null)
                            {
                                // The bool result is not checked; on failure the request carries
                                // the last stored coordinates, 0 and 0 if no fix was ever made.
                                await GetLocation();
                                // The sheet returns the text of the tapped button: "Cancelar" for
                                // cancel, or one of the first three option descriptions. The
                                // switch compares that text to fixed labels, so a description that
                                // differs from them, or a dismissed sheet's null, matches no case
                                // and nothing is sent.
                                var resultado = await Application.Current.MainPage.DisplayActionSheet("Motivo de la asistencia", "Cancelar", null, mihsapsOptions[0].Description , mihsapsOptions[1].Description, mihsapsOptions[2].Description);
                                switch (resultado)
                                {
                                    case "Cancelar":
                                        await Application.Current.MainPage.DisplayAlert("Asistencia cancelada", "La solicitud de asistencia ha sido cancelada.", "Aceptar");
                                        await Application.Current.MainPage.Navigation.PopAsync();

                                        break;
                                    case "Accidente":
                                        // The code sent is taken by position: "Accidente" pairs
                                        // with option 0's Code, "Avería" with option 1's and
                                        // "Otros/as" with option 2's, whichever description was
                                        // shown there.
                                        CurrentAssistance = Assistance(resultado, mihsapsOptions[0].Code);
                                        await CallServiceAssistance(CurrentAssistance, "StartAssistanceCommand - Accidente");
                                        break;
                                    case "Avería":
                                        CurrentAssistance = Assistance(resultado, mihsapsOptions[1].Code);
                                        await CallServiceAssistance(CurrentAssistance, "StartAssistanceCommand - Avería");
                                        break;
                                    case "Otros/as":
                                        CurrentAssistance = Assistance(resultado, mihsapsOptions[2].Code);
                                        await CallServiceAssistance(CurrentAssistance, "StartAssistanceCommand - Otros/as");
                                        break;
                                }
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Posts the request, then re-reads the assignment to decide the outcome: "Pendiente" opens
        /// the map, "Cancelado" shows a failure alert, any other status shows nothing. The
        /// parameter shadows the property of the same name, so the argument is what is posted.
        /// </summary>
        public async Task CallServiceAssistance(Assistance CurrentAssistance,string eventName)
        {
            try
            {
            // BeginLoad is paired with the EndLoad in finally, which runs on every path; the
            // earlier EndLoad calls close the indicator before an alert is shown.
            BeginLoad();
                var response = await _assistanceService.PostAssistanceAsync(CurrentAssistance);
                // Any message in the reply means the server refused the request; only the first is
                // shown, followed by the call hint.
                if (response != null && response.Messages != null && response.Messages.Count > 0)
                {
                    EndLoad();
                    await Application.Current.MainPage.DisplayAlert("Asistencia no iniciada",
                          $"{response.Messages.FirstOrDefault()}. Puedes iniciarla con una llamada.",
                          "Aceptar");
                }
                else
                {
                    // The analytics logging runs on a thread-pool thread and is awaited, so the
                    // status read below waits for it.
                    await Task.Run(() => {
                        RegisterAssistanceEvent(Customer.Id);
                    });

                    TraceAnalyticsEventLog(new AnalyticsEventLog
                    {
                        ViewName = GetType().Name,
                        EventName = eventName,
                    });
                    // The status is read again after posting; this reply, not the post response,
                    // decides what the user sees.
                    CurrentAssignedAssistance = await _assistanceService.GetAssignedAssistanceAsync(Customer.Id, Customer.FavoriteVehicleId);
                    if (CurrentAssignedAssistance.Status.Equals("Pendiente"))
                    {
                        if (Application.Current.Properties.ContainsKey("Cancelado"))
                        {
                            Application.Current.Properties.Remove("Cancelado");
                        }
                        // Same flag handling as ComprobaAssistance: "Cancelado" removed,
                        // "Pendiente" stored and saved before the location request, so the flag
                        // persists even if the map cannot open.
                        Application.Current.Properties[CurrentAssignedAssistance.Status] = CurrentAssignedAssistance.Status;
                        await Application.Current.SavePropertiesAsync();
                        CurrentAssistanceLocation = await _assistanceService.GetAssistanceLocationAsync(CurrentAssignedAssistance.AssistanceAssignedId);
                        CurrentAssistanceLocationModel = MapAssignedAssistance(CurrentAssistanceLocation);
                        await Application.Current.MainPage.Navigation.PushAsync(new AssistanceMapPage(CurrentAssistanceLocationModel.AssistanceAssignedId, CurrentAssignedAssistance.Status, CurrentAssistanceLocationModel.EstimatedTime, _assistanceService));

                    }
                    else
                    {
                        if (CurrentAssignedAssistance.Status.Equals("Cancelado"))
                        {
                            Application.Current.Properties[CurrentAssignedAssistance.Status] = CurrentAssignedAssistance.Status;
                            if (Application.Current.Properties.ContainsKey("Pendiente"))
                            {
                                Application.Current.Properties.Remove("Pendiente");
                            }
                            await Application.Current.SavePropertiesAsync();
                            await Application.Current.MainPage.DisplayAlert("Asistencia no iniciada",
                              "No ha sido posible iniciar la asistencia. Puedes iniciarla con una llamada",
                              "Aceptar");

                        }
                    }
                    EndLoad();
                }
              
            }
            catch(Exception ex)
            {
                // Any failure, including one in the location or map step after a successful post,
                // shows the not-started alert; flags saved before the failure stay saved.
                EndLoad();
                await Application.Current.MainPage.DisplayAlert("Asistencia no iniciada",
                              "No ha sido posible iniciar la asistencia. Puedes iniciarla con una llamada",
                              "Aceptar");

                Log.Error(GetType().Name, "Error calling service assistance", ex, false);
            }
            finally
            {
                EndLoad();
            }
        }


        /// <summary>
        /// Asks for confirmation, refreshes the assignment, cancels it on the server, then flips
        /// the stored flags from "Pendiente" to "Cancelado" before returning to the root page.
        /// </summary>
        public ICommand FinishAssistanceCommand
        {
            get
            {
                return new Command(async () =>
                {
                    var results = await Application.Current.MainPage.DisplayActionSheet("¿Deseas finalizar el seguimiento de la asistencia?", "Cancel", null, "Aceptar");

                    // The check for "Aceptar" alone decides this; a dismissed sheet returns null.
                    if (results == "Aceptar")
                    {
                        //Comprobamos que tenemos informados bien los campos de CurrentAssignedAssistance
                        if (!await ComprobaAssistance())
                        {
                            await Application.Current.MainPage.DisplayAlert(Literals.Error, Literals.Unexpected, Literals.Accept);
                            return;
                        }
                        // The cancel request uses the assigned id just refreshed by
                        // ComprobaAssistance, with the customer and favourite vehicle ids.
                        await _assistanceService.CancelAssistance(new AssistanceCancellationRequestTO() {
                            CustomerId = Customer.Id,
                            ServiceId = CurrentAssignedAssistance.AssistanceAssignedId,
                            VehicleId = Customer.FavoriteVehicleId
                        });
                        
                        //Eliminamos del storage la asistencia abierta
                        if (Application.Current.Properties.ContainsKey("Pendiente"))
                        {
                            Application.Current.Properties.Remove("Pendiente");
                        }
                        // The "IdAsistencia" key is written again, not removed, so it stays after
                        // the cancellation.
                        Application.Current.Properties["IdAsistencia" + CurrentAssignedAssistance.AssistanceAssignedId] = CurrentAssignedAssistance.AssistanceAssignedId;
                        Application.Current.Properties["Cancelado"] = "Cancelado";
                        await Application.Current.SavePropertiesAsync();
                        await Application.Current.MainPage.DisplayAlert("Asistencia", "Servicio de seguimiento de asistencia finalizado", "Aceptar");
                        TraceAnalyticsEventLog(new AnalyticsEventLog { ViewName = GetType().Name, EventName = "FinishAssistanceCommand", EventData = "Servicio de seguimiento de asistencia finalizado" });
                        await Application.Current.MainPage.Navigation.PopToRootAsync();

                    }
                });
            }
        }

        public ICommand StartAppointmentByAccidentCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // A pending appointment of either kind is refused by the context with its
                    // message. The loading dialog is disposed when the using block ends, so it
                    // closes even if Start throws.
                    using (Acr.UserDialogs.UserDialogs.Instance.Loading("Cargando datos ...", null, null, true))
                    {
                        var appointmentContext = new AppointmentContext();
                        // Vehicles come from the service's cached Vehicles list, not from the
                        // server call in LoadVehicles, and are mapped to the models the
                        // appointment flow takes.
                        var customerVehicles = _customerService.Vehicles.Select(x => CustomerMapper.MapCustomerVehicleModel(x)).ToList();
                        await appointmentContext.Start(_dealerService.CurrentDealer, _customerService.Customer, customerVehicles, AppointmentTypeEnum.ACCIDENT);
                    }
                });
            }
        }

        /// <summary>
        /// Builds the request from Customer and the last stored coordinates, so GetLocation must
        /// run first. The casts to float keep about seven significant digits, e.g. latitude
        /// 40.4167754 becomes about 40.416775.
        /// </summary>
        private Assistance Assistance(string DescAsistencia, string CodeAsistencia)
        {
            return new Assistance()
            {
                CustomerId = Customer.Id,
                MishapLatitude = (float)currentLatitud,
                MishapLongitude = (float)currentLongitud,
                Mishap = new Mihsaps()
                {
                    Code = CodeAsistencia,
                    Description = DescAsistencia,
                },
                VehicleId = Customer.FavoriteVehicleId,
            };
        }

        /// <summary>
        /// Copies the reply field by field into the view model; AssistenceLocation must be non-null
        /// or this throws, and each caller in this class runs it inside a try.
        /// </summary>
        public AssignedAssistanceModel MapAssignedAssistance(AssignedAssistance assignedAssistance)
        {
            return new AssignedAssistanceModel()
            {
                AssistanceAssignedId = assignedAssistance.AssistanceAssignedId,
                EstimatedTime = assignedAssistance.EstimatedTime,
                Status = assignedAssistance.Status,
                StatusDescription = assignedAssistance.StatusDescription,
                AssistanceLocation = new AddressModel()
                {
                    Address = assignedAssistance.AssistenceLocation.TheAddress,
                    City = assignedAssistance.AssistenceLocation.City,
                    Country = assignedAssistance.AssistenceLocation.Country,
                    Latitude = assignedAssistance.AssistenceLocation.Latitude,
                    Longitude = assignedAssistance.AssistenceLocation.Longitude,
                    Province = assignedAssistance.AssistenceLocation.Province,
                    ZipCode = assignedAssistance.AssistenceLocation.ZipCode
                }
            };
        }

        /// <summary>
        /// With userPosition true and a fresh fix it centres a 2-mile region on the user;
        /// otherwise, including when userPosition is true but the fix fails, it centres on the
        /// assistance.
        /// </summary>
        public async Task MoveToCurrentPositionAsync(Map map, bool userPosition = false)
        {
            map.MyLocationEnabled = true;


            var ubication = await GetLocation();
            if (userPosition && ubication)
            {
                //Movemos al usuario
                map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(currentLatitud, currentLongitud), Distance.FromMiles(2)), true);
            }
            else
            {
                //Movemos a la asistencia
                if ((CurrentAssistanceLocationModel.AssistanceLocation?.Longitude == null || CurrentAssistanceLocationModel.AssistanceLocation?.Longitude == 0) || 
                    (CurrentAssistanceLocationModel.AssistanceLocation?.Latitude == null || CurrentAssistanceLocationModel.AssistanceLocation?.Latitude == 0))
                    return;

                // Reached only when both coordinates are non-null and non-zero, so latitude 0 with
                // longitude 3.7 leaves the map where it is; CreateAssistancePin skips only when
                // both are zero.
                map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(CurrentAssistanceLocationModel.AssistanceLocation.Latitude, CurrentAssistanceLocationModel.AssistanceLocation.Longitude), Distance.FromMiles(2)), true);
            }


        }

        /// <summary>
        /// Queues the work on the main thread and returns before it finishes; it re-reads the
        /// assignment and its location each time, so repeated calls refresh the pin.
        /// </summary>
        public void CreateAssistancePin(Map map)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try {
                    CurrentAssignedAssistance = await _assistanceService.GetAssignedAssistanceAsync(Customer.Id, Customer.FavoriteVehicleId);
                    CurrentAssistanceLocation = await _assistanceService.GetAssistanceLocationAsync(CurrentAssignedAssistance.AssistanceAssignedId);
                    CurrentAssistanceLocationModel = MapAssignedAssistance(CurrentAssistanceLocation);
                    double longi = CurrentAssistanceLocationModel.AssistanceLocation.Longitude;
                    double lat = CurrentAssistanceLocationModel.AssistanceLocation.Latitude;
                    // Only the pair 0, 0 is skipped; for example latitude 0 with longitude 3.7
                    // still gets a pin.
                    if (longi == 0 && lat == 0)
                        return;

                    Pin pin = new Pin
                    {
                        Icon = BitmapDescriptorFactory.FromBundle("grua_uno_copia_red"),
                        Type = PinType.Place,
                        Label = "Asistencia",
                        Address = "En camino",
                        Position = new Position(lat, longi)
                    };
                    Console.WriteLine(longi);
                    Console.WriteLine(lat);
                    // The first pin labelled "Asistencia", if any, is removed before the new one
                    // is added, so repeated calls replace the pin instead of stacking them.
                    map.Pins.Remove(map.Pins.FirstOrDefault(x => x.Label == "Asistencia"));
                    map.Pins.Add(pin);
                }catch(Exception e)
                {
                    Log.Error(GetType().Name, "Unable to create assistance google map pin.", e, false);
                }
            });
        }



        /// <summary>
        /// Places a pin at the current fix, labelled with the favourite vehicle's model or "Estás
        /// aquí" when that is empty, and selects it; no fix means no pin change.
        /// </summary>
        public void CreateUserLocationPin(Map map)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (!await GetLocation()) return;

                    // Android loads the image as a bundle resource; other platforms render a 30 by
                    // 30 Image view into the icon.
                    Pin pin = new Pin
                    {
                        Icon = Device.RuntimePlatform == Device.Android ? BitmapDescriptorFactory.FromBundle("CarPins.png") : BitmapDescriptorFactory.FromView(new Xamarin.Forms.Image { Source = "CarPins.png", WidthRequest = 30, HeightRequest = 30 }),
                        Type = PinType.Place,
                        Label = String.IsNullOrEmpty(vehicleModelName) ? "Estás aquí" : vehicleModelName,
                        Position = new Position(currentLatitud, currentLongitud)
                    };
                    // The pin to replace is found by the new label, so if vehicleModelName changes
                    // between calls the old pin keeps its label and stays.
                    map.Pins.Remove(map.Pins.FirstOrDefault(x => x.Label == pin.Label));
                    map.Pins.Add(pin);
                    map.SelectedPin = pin;
                }
                catch (Exception e)
                {
                    Log.Error(GetType().Name, "Unable to create user google map pin.", e, false);
                }
            });
        }


        /// <summary>
        /// Sends the event to every IAnalytics instance registered with the service locator; with
        /// none registered nothing is logged.
        /// </summary>
        private void RegisterAssistanceEvent(string customerId)
        {
            foreach (IAnalytics serviceAnalytics in ServiceLocator.Current.GetAllInstances<IAnalytics>())
            {
                serviceAnalytics.LogEvent("Notification", "INICIO_ASISTENCIA_RECIENTE", customerId);
            }
        }
        /// <summary>
        /// Asks the location service for a fix and stores it in currentLatitud and currentLongitud;
        /// on an Error response it logs and returns false with the coordinates unchanged, and any
        /// other response type is read as a valid location.
        /// </summary>
        private async Task<bool> GetLocation()
        {
            LocationResponse location = await _locationService.TryGetCurrentLocation(3, Xamarin.Essentials.GeolocationAccuracy.Lowest, "Calle Ejemplo 1, 00000 Ciudad Ejemplo");

            if (location.ResponseType == LocationResponseType.Error)
            {
                Log.Error(GetType().Name, "Unable to get location.", location.Exception, false);
                return false;
            }
            else
            {
                currentLatitud = location.Location.Latitude;
                currentLongitud = location.Location.Longitude;
                return true;
            }
        }
    }
}
