/*
 * Summary-step view models that book an appointment through one of two backends and then move on.
 * SummaryDalvoRixViewModel posts an Appointment DTO to IDealerService's booking confirm call.
 * SummaryDmsViewModel posts a DmsAppointment built either fully (slot and assessor) or partially
 * (date and day moment) to IDealerAppointmentService. Both build the request from the selections
 * held by AppointmentBaseViewModel, upload any images, offer a calendar reminder, then run the
 * base NextCommand, which rewrites the "dmsAppointment" and "bookingAppointment" Preferences keys
 * from the server and offers a dealer chat. The abstract base also cancels whichever booking the
 * dealer service holds, the DMS one first.
 */
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Logging;
using ZalreRen.Library.Utils;
using ZalreRen.Mappers;
using ZalreRen.Models;
using ZalreRen.Views.Appointment;
using Acr.UserDialogs;
using CommonServiceLocator;
using CarouselView.FormsPlugin.Abstractions;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification.Abstractions;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalreRen.ViewModels.Appointment
{
    /// <summary>
    /// Booking flow: images are uploaded against the Id of dealerService.Appointment rather than
    /// against the returned response.
    /// </summary>
    public class SummaryDalvoRixViewModel : SummaryViewModel
    {
        public SummaryDalvoRixViewModel()
        {
            // Load casts CurrentPage back to SummaryPage, so CurrentPage must stay a SummaryPage
            // built with this view model.
            CurrentPage = new SummaryPage(this);
        }

        /// <summary>
        /// The summary grid is built from the current selections before the base Load runs.
        /// </summary>
        protected override Task Load()
        {
            ((SummaryPage)CurrentPage).BuildGrid(this);
            return base.Load();
        }

        /// <summary>
        /// The base command is run after the booking, so the stored appointments are refreshed from
        /// the server and the chat prompt is offered only once the booking attempt has finished.
        /// The base command is fire-and-forget, so NextPage can start while the refresh and chat
        /// prompt are still running. A booking that failed goes no further.
        /// </summary>
        public override ICommand NextCommand
        {
            get
            {
                // Each read of NextCommand creates a new Command instance.
                return new Command(async () =>
                {
                    // BeginLoad is paired with the EndLoad in the finally block, which also runs
                    // after the early return for a failed booking.
                    BeginLoad();

                    try
                    {
                        // The loading dialog is disposed when this block ends, so it is closed
                        // before the reminder, chat and page change that follow.
                        using (UserDialogs.Instance.Loading("Creando Cita ..."))
                        {
                            // A booking that threw has shown its error and gone back to the
                            // root page.
                            if (!await CreateDalvoRixAppointment())
                                return;
                        }

                        // Reached also when the booking returned messages, which
                        // CreateDalvoRixAppointment has shown.
                        base.NextCommand.Execute(null);
                        // NextPage is awaited here, while the base command's refresh and chat
                        // prompt may still be running.
                        await NextPage();
                    }
                    finally
                    {
                        EndLoad();
                    }
                });
            }
        }

        /// <summary>
        /// Booking errors are handled here: a response carrying messages shows the first message
        /// and clears the stored appointment, and any exception shows an alert, pops to the root
        /// page and returns false.
        /// </summary>
        private async Task<bool> CreateDalvoRixAppointment()
        {
            //CRear el request con los datos del CU y de la web
            Library.Dtos.Appointment appointmentRequest = BuildAppointmentRequest();

            try
            {
                //Llamar al endpoint de Valvivia.com (service appointment/booking/confirm)
                _ = ServiceLocator.Current.GetInstance<ICustomerService>().Customer.FavoriteDealerId;
                IDealerService dealerService = ServiceLocator.Current.GetInstance<IDealerService>();
                // CurrentDealer.Dealer.Code selects the email passed with the booking, whatever
                // dealer the request names; a null anywhere in this chain throws into the catch
                // below.
                var code = dealerService.CurrentDealer.Dealer.Code;

                Library.Dtos.Appointment appointmentResponse = await dealerService.PostBookingConfirmAppointmentAsync(appointmentRequest, DalvorixAppointmentUtils.getSOAEmail(code));
                // A null or empty Messages list counts as a successful booking.
                if (appointmentResponse.Messages!=null && appointmentResponse.Messages.Count > 0)
                {
                    await Application.Current.MainPage.DisplayAlert("Atención", appointmentResponse.Messages.FirstOrDefault(), "Aceptar");
                    dealerService.Appointment = null;
                    return true;

                }
                else
                {
                    //Llamar a valvivia.com para la subida de imagenes
                    Library.Dtos.Appointment appoint = dealerService.Appointment;
                    // Images are optional; with none, the booking goes straight to the
                    // confirmation alert.
                    if (Images != null && Images.Any())
                    {
                        using (UserDialogs.Instance.Loading("Guardando imágenes ..."))
                        {
                            // Each stream is read whole from its start, however many reads that takes.
                            foreach (AppointmentImageModel image in Images)
                            {

                                image.Stream.Position = 0;
                                byte[] imageBytes = new BinaryReader(image.Stream).ReadBytes((int)image.Stream.Length);
                                // An exception from any single upload reaches the catch below, so
                                // the method reports the booking as failed and returns false.
                                await _dealerAppointmentService.UploadDmsAppointmentImage(imageBytes, appoint.Id);
                            }
                        }
                    }

                    // The confirmation is shown only after every image upload has finished.
                    await Application.Current.MainPage.DisplayAlert("Cita Previa", "Solicitud de cita tramitada.", "Aceptar");
                    // AddAppointmentToCalendar handles its own errors, so a failed reminder does
                    // not change this method's result.
                    await AddAppointmentToCalendar();

                    // The analytics event carries the whole request serialized as JSON.
                    TraceAnalyticsEventLog(new AnalyticsEventLog() { ViewName = GetType().Name, 
                        EventName = "Solicitud de cita tramitada.", EventData = JsonConvert.SerializeObject(appointmentRequest) });
                   
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error handling booking flow.", ex);

                await Application.Current.MainPage.DisplayAlert("Atención", "Ha habido un error en la tramitación de la Cita Previa.", "Ok");
                // After popping to the root page, the false result stops NextCommand before the
                // base command and NextPage.
                await Application.Current.MainPage.Navigation.PopToRootAsync();
                return false;
            }
        }

        private async Task AddAppointmentToCalendar()
        {
            // The accept button is "No" and the cancel button is "Sí", so DisplayAlert returns
            // false when the user chooses "Sí", hence the negated test below.
            bool noEligeRecordatorio = await Application.Current.MainPage.DisplayAlert("Cita Previa", "¿Deseas añadir un recordatorio de tu cita previa en tu calendario?", "No", "Sí");

            if (!noEligeRecordatorio)
            {
                // DateAndHour is Unix time, converted here to local time; the reminder starts and
                // ends at this same instant.
                DateTime date = SlotSelected.DateAndHour.FromUnixTime().ToLocalTime();
                try
                {
                    var tryResult = await _appointmentService.CreateAlarmAsync("Valvivia - Cita Previa", ReasonSelected.Reason, date, date);

                    // An empty or whitespace result from CreateAlarmAsync is taken to mean
                    // calendar access is not enabled.
                    if (string.IsNullOrWhiteSpace(tryResult))
                    {
                        await Application.Current.MainPage.DisplayAlert("Atención", "No se ha podido crear el recordatorio ya que no tienes el acceso al Calendario habilitado.", "Ok");
                        return;
                    }
                    await Application.Current.MainPage.DisplayAlert("Recordatorio creado", "Cita previa añadida al calendario", "Ok");
                }
                catch (Exception ex)
                {
                    // Reminder errors are logged and shown but not rethrown.
                    Log.Error(GetType().Name, "Error handling Booking Flow.", ex);
                    await Application.Current.MainPage.DisplayAlert("Atención", "No se ha podido crear el recordatorio.", "Ok");
                }
            }
        }

        /// <summary>
        /// This method is called before the try in CreateDalvoRixAppointment, so an exception here,
        /// such as a null VehicleSelected or SlotSelected, is not handled by that method's catch.
        /// If no dealer is selected, the customer's favourite dealer is used.
        /// </summary>
        private Library.Dtos.Appointment BuildAppointmentRequest()
        {
            var request = new Library.Dtos.Appointment
            {
                CustomerId = Customer.Id,
                DealerId = DealerSelected != null ? DealerSelected.Id : Customer.FavoriteDealerId,
                DeviceId = DeviceId,
                VehicleId = VehicleSelected.Id,
                Slot = SlotSelected.DateAndHour,
                Reason = BuildReason(),
                PromoIds = new System.Collections.Generic.List<Library.Dtos.Promo>(),
                MobilityServiceCardIds = new System.Collections.Generic.List<string>(),
                PrestigeServiceCardIds = new System.Collections.Generic.List<string>(),
                IsResponsible = IsUserResponsableSelected,
                ComprehensiveInsurance = AllRiskInsurance != null && AllRiskInsurance.IsSelected
            };

            // The three lists start empty and are filled here: promos are mapped to DTOs, while
            // services contribute only their ServiceId.
            foreach (PromoModel promo in PromosSelected)
            {
                request.PromoIds.Add(PromoMapper.MapPromoModelToPromoDto(promo));
            }
            foreach (CardServiceModel cardService in MobilityServicesSelected)
            {
                request.MobilityServiceCardIds.Add(cardService.ServiceId);
            }
            foreach (CardServiceModel cardService in PrestigeServicesSelected)
            {
                request.PrestigeServiceCardIds.Add(cardService.ServiceId);
            }

            return request;
        }

        /// <summary>
        /// For example, an Explanation of "ruido" gives "Otros: ruido". A null or empty Explanation
        /// gives the Reason text instead.
        /// </summary>
        private AppointmentOperation BuildReason()
        {
            return new AppointmentOperation()
            {
                Code = ReasonSelected.Code,
                Description = string.IsNullOrEmpty(ReasonSelected.Explanation) ? ReasonSelected.Reason : "Otros: " + ReasonSelected.Explanation
            };
        }
    }

    /// <summary>
    /// DMS flow: IsFullDmsAppointment chooses between the full request (slot, assessor and assessor
    /// slot) and the partial one (date and day moment).
    /// </summary>
    public class SummaryDmsViewModel : SummaryViewModel
    {
        public SummaryDmsViewModel()
        {
            CurrentPage = new SummaryPage(this);
        }

        /// <summary>
        /// This has the same order as the booking flow: the grid is built, then the base Load runs.
        /// </summary>
        protected override Task Load()
        {
            ((SummaryPage)CurrentPage).BuildGrid(this);
            return base.Load();
        }

        public override ICommand NextCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // EndLoad in the finally block balances this call on every path, including a
                    // failed booking.
                    BeginLoad();

                    try
                    {
                        using (UserDialogs.Instance.Loading("Creando Cita ..."))
                        {
                            // A booking that failed has shown its error and gone back to the
                            // root page.
                            if (!await CreateDmsAppointment(IsFullDmsAppointment))
                                return;
                        }

                        // As in the booking flow, the refresh and chat prompt start without being
                        // awaited.
                        base.NextCommand.Execute(null);
                        await NextPage();
                    }
                    finally
                    {
                        EndLoad();
                    }
                });
            }
        }

        /// <summary>
        /// The response replaces the request object, and its PinCode is later used both for image
        /// uploads and for cancelling the booking. Returns false when the booking failed.
        /// </summary>
        private async Task<bool> CreateDmsAppointment(bool isFullDmsAppointment)
        {
            // Unlike the booking flow, building the request is inside the try, so a missing
            // selection also ends in the error alert and a pop to root.
            try
            {
                // The variable first holds the request and is then replaced by the server's
                // response.
                DmsAppointment appointmentResponse = !isFullDmsAppointment ? BuildRequestForPartialDms() : BuildRequestForFullDms();
                appointmentResponse = await _dealerAppointmentService.CreateDmsAppointment(appointmentResponse);
                // The response is stored so that CancelAppointment can find the booking and its
                // PinCode.
                _dealerService.DmsAppointment = appointmentResponse; 

                if (Images != null && Images.Any())
                {
                    using (UserDialogs.Instance.Loading("Guardando imágenes ..."))
                    {
                        foreach (AppointmentImageModel image in Images)
                        {

                            image.Stream.Position = 0;
                            byte[] imageBytes = new BinaryReader(image.Stream).ReadBytes((int)image.Stream.Length);
                            // Images are keyed by the response's PinCode, not by an Id.
                            await _dealerAppointmentService.UploadDmsAppointmentImage(imageBytes, appointmentResponse.PinCode);
                        }
                    }
                }

                await Application.Current.MainPage.DisplayAlert("Cita Previa", "Solicitud de cita tramitada.", "Aceptar");
                await AddAppointmentToCalendar();
                // True is returned only after the uploads, the confirmation and the reminder
                // prompt have all completed.
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error General Creating Appointment using Dms Flow.", ex);
                await Application.Current.MainPage.DisplayAlert("Atención", "Ha habido un error en la tramitación de la Cita Previa.", "Ok");
                await Application.Current.MainPage.Navigation.PopToRootAsync();
                return false;
            }
        }
        /// <summary>
        /// This matches the booking flow's reminder apart from the date fallback below and the log
        /// message.
        /// </summary>
        private async Task AddAppointmentToCalendar()
        {
            // The "No" button is the accept button here too, so a false result means the user
            // wants the reminder.
            bool noEligeRecordatorio = await Application.Current.MainPage.DisplayAlert("Cita Previa", "¿Deseas añadir un recordatorio de tu cita previa en tu calendario?", "No", "Sí");

            if (!noEligeRecordatorio)
            {
                // A partial DMS appointment has no slot, only its date.
                DateTime date = SlotSelected != null ? SlotSelected.DateAndHour.FromUnixTime().ToLocalTime() : DateSelected;
                try
                {
                    var tryResult = await _appointmentService.CreateAlarmAsync("Valvivia - Cita Previa", ReasonSelected.Reason, date, date);

                    if (string.IsNullOrWhiteSpace(tryResult))
                    {
                        await Application.Current.MainPage.DisplayAlert("Atención", "No se ha podido crear el recordatorio ya que no tienes el acceso al Calendario habilitado.", "Ok");
                        return;
                    }
                    await Application.Current.MainPage.DisplayAlert("Recordatorio creado", "Cita previa añadida al calendario", "Ok");
                }
                catch (Exception ex)
                {
                    Log.Error(GetType().Name, "Error on CreateAlarmAsync using Dms Flow.", ex);
                    await Application.Current.MainPage.DisplayAlert("Atención", "No se ha podido crear el recordatorio.", "Ok");
                }
            }
        }

        /// <summary>
        /// ServiceIds lists the prestige ids first, then the mobility ids. For example, prestige
        /// [A] and mobility [B] give [A, B]. The assessor and the assessor slot are copied into new
        /// objects.
        /// </summary>
        private DmsAppointment BuildRequestForFullDms()
        {
            var request = new DmsAppointment
            {
                AppointmentDate = SlotSelected.DateAndHour,
                Assessor = new Assessor() { Code = AssessorSelected.Code, Name = AssessorSelected.Name },
                DealerSlot = new AssessorSlot() { From = AssessorSlotSelected.From, AssessorCode = AssessorSlotSelected.AssessorCode, To = AssessorSlotSelected.To },
                DealerId = DealerSelected != null ? DealerSelected.Id : Customer.FavoriteDealerId,
                CustomerId = Customer.Id,
                VehicleId = VehicleSelected.Id,
                Intervention = BuildReason(),
                PromoIds = PromosSelected.Select(p => PromoMapper.MapPromoModelToPromoDto(p)).ToList(),
                ServiceIds = PrestigeServicesSelected?.Select(s => s.ServiceId).ToList(),
                ComprehensiveInsurance = AllRiskInsurance != null && AllRiskInsurance.IsSelected,
                IsResponsible = IsUserResponsableSelected
            };
            request.ServiceIds.AddRange(MobilityServicesSelected?.Select(s => s.ServiceId).ToList());
            return request;
        }

        /// <summary>
        /// The partial request carries no slot or assessor. Its AppointmentDate is DateSelected
        /// converted to Unix time, and it names a day moment instead of a time.
        /// </summary>
        private DmsAppointment BuildRequestForPartialDms()
        {
            var request = new DmsAppointment
            {
                DealerId = DealerSelected != null ? DealerSelected.Id : Customer.FavoriteDealerId,
                AppointmentDate = DateTimeUtils.ToUnixTime(DateSelected),
                CustomerId = Customer.Id,
                VehicleId = VehicleSelected.Id,
                Intervention = BuildReason(),
            };
            request.PromoIds = PromosSelected.Select(p => PromoMapper.MapPromoModelToPromoDto(p)).ToList();
            // DayMomentSelected must be set for the partial flow.
            request.DayMoment = new DayMoment() { Code = DayMomentSelected.Code,Name= DayMomentSelected.Name };
            request.ServiceIds = PrestigeServicesSelected?.Select(s => s.ServiceId).ToList();
            request.ComprehensiveInsurance = AllRiskInsurance != null && AllRiskInsurance.IsSelected;
            request.IsResponsible = IsUserResponsableSelected;
            request.ServiceIds.AddRange(MobilityServicesSelected?.Select(s => s.ServiceId).ToList());
            return request;
        }

        /// <summary>
        /// This follows the same "Otros: " rule as the booking flow, but writes it to
        /// Intervention.Name.
        /// </summary>
        private Intervention BuildReason()
        {
            return new Intervention()
            {
                Code = ReasonSelected.Code,
                Name = string.IsNullOrEmpty(ReasonSelected.Explanation) ? ReasonSelected.Reason : "Otros: " + ReasonSelected.Explanation
            };
        }
    }

    /// <summary>
    /// This base class holds the shared services, refreshes the stored appointments, cancels a
    /// booking and offers the dealer chat.
    /// </summary>
    public abstract class SummaryViewModel : AppointmentBaseViewModel
    {
        /// <summary>
        /// Protected so both subclasses can create calendar reminders.
        /// </summary>
        protected readonly IAppointmentService _appointmentService;
        /// <summary>
        /// This serializer writes the appointments stored in Preferences.
        /// </summary>
        private readonly ISerializer _serializer;
        /// <summary>
        /// Supplies the UserName that both appointment lookups query by.
        /// </summary>
        private readonly IAuthenticationService _authenticationService;

        protected readonly IDealerService _dealerService;
        protected readonly IDealerAppointmentService _dealerAppointmentService;

        public SummaryViewModel()
        {
            _dealerService = ServiceLocator.Current.GetInstance<IDealerService>();
            _dealerAppointmentService = ServiceLocator.Current.GetInstance<IDealerAppointmentService>();
            _authenticationService = ServiceLocator.Current.GetInstance<IAuthenticationService>();
            _serializer = ServiceLocator.Current.GetInstance<ISerializer>();
            // Unlike the other services, this one is resolved through Xamarin.Forms
            // DependencyService, which returns the registered platform implementation.
            _appointmentService = DependencyService.Get<IAppointmentService>();
        }

        public override ICommand NextCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // RefreshAppointment catches its own errors, so the chat prompt is offered
                    // even when the refresh fails.
                    await RefreshAppointment();
                    await ManageChatWithSelectedDealer();
                });
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // EndLoad in the finally block balances this call, whatever CancelAppointment
                    // returns.
                    BeginLoad();

                    try
                    {
                        // A cancellation that failed has shown its error and stays here.
                        if (await CancelAppointment())
                            await NextPage();
                    }
                    finally
                    {
                        EndLoad();
                    }
                });
            }
        }

        /// <summary>
        /// The DMS booking takes precedence when both kinds are held. On a failed DMS cancel, the
        /// local copy is still dropped and the user is told to contact the workshop. Returns false
        /// when the cancellation threw, after telling the user.
        /// </summary>
        private async Task<bool> CancelAppointment()
        {
            try
            {
                // This is a second BeginLoad inside the command's own, paired with the EndLoad in
                // this method's finally block.
                BeginLoad();

                // Here the accept button is "Sí", so true means the user confirmed. Declining
                // skips straight to returning true, so CancelCommand still moves to the next page.
                if (await Application.Current.MainPage.DisplayAlert("Cancelar Cita Previa", "¿Estás seguro que quieres cancelar la Cita Previa con tu Servicio Oficial Valvivia?", "Sí", "No"))
                {
                    //Llamar al endpoint que corresponda
                    if (_dealerService.DmsAppointment != null)
                    {
                        //Para dms-aware
                        ApiResponse<DmsAppointment> response = await _dealerAppointmentService.DeleteDmsAppointment(_dealerService.DmsAppointment.PinCode);

                        if (!response.IsSuccess)
                        {
                            if (response.ErrorMessages != null) {
                                await Application.Current.MainPage.DisplayAlert("Atención", response.ErrorMessages?.FirstOrDefault(), "Aceptar");

                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("Atención", "Error inesperado en la aplicación.", "Aceptar");
                            }
                            _dealerService.DmsAppointment = null;
                            Preferences.Remove("dmsAppointment");
                            await Application.Current.MainPage.DisplayAlert("Atención", "Ha habido un error al cancelar la cita, contacte con el taller.", "Aceptar");

                            // True lets CancelCommand move to the next page even though the server
                            // reported a failure.
                            return true;
                        }
                        else
                        {
                            _dealerService.DmsAppointment = null;
                            // Both the in-memory copy and the copy stored in Preferences are
                            // cleared.
                            Preferences.Remove("dmsAppointment");
                        }
                    }
                    else if(_dealerService.Appointment!=null)
                    {
                        //Para valvivia-com aware
                        //Liberar hueco en backend de Valvivia.com
                        _ = ServiceLocator.Current.GetInstance<ICustomerService>().Customer.FavoriteDealerId;
                        var code = ServiceLocator.Current.GetInstance<IDealerService>().CurrentDealer.Dealer.Code;
                        // The call's result is not checked; only an exception changes the outcome,
                        // through the catch below.
                        await _dealerService.PostBookingCancelAppointmentAsync(_dealerService.Appointment, DalvorixAppointmentUtils.getSOAEmail(code));

                        _dealerService.Appointment = null;
                        // The local booking is cleared only after the cancel call returns without
                        // throwing.
                        Preferences.Remove("bookingAppointment");
                    }

                

                    // This alert is also shown when neither booking was held, because both
                    // branches are skipped.
                    await Application.Current.MainPage.DisplayAlert("Cita Previa cancelada", "Has cancelado la Cita Previa.", "Aceptar");
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error on Cancel Command.", ex);
                await Application.Current.MainPage.DisplayAlert("Atención", "Ha habido un error al cancelar la cita, contacte con el taller.", "Aceptar");
                return false;
            }
            finally
            {
                EndLoad();
            }
        }

        /// <summary>
        /// Each backend is queried by user name, and only the first appointment from each list is
        /// kept. Each Preferences key is overwritten, or removed when the list is empty; for
        /// example, an empty DMS list removes "dmsAppointment".
        /// </summary>
        private async Task RefreshAppointment()
        {
            try
            {
                var response = await _dealerAppointmentService.GetDmsAppointment(_authenticationService.UserName);
                Library.Dtos.AppointmentResponse appointmentDMS = response.Result.FirstOrDefault();

                //Todas las citas valvivia.com del usuario (de todos los concesionarios)
                ApiResponse<System.Collections.Generic.List<Library.Dtos.AppointmentResponse>> appResSummary = await _dealerService.GetAppointmentAsync(_authenticationService.UserName);
                Library.Dtos.AppointmentResponse appointmentDalvoRix = appResSummary.Result.FirstOrDefault();

                // Both fetches finish before any key is written, so a failed fetch leaves both
                // stored values as they were.
                if (appointmentDMS != null)
                {
                    var serializedDmsAppointment = _serializer.Serialize(appointmentDMS);
                    Preferences.Set("dmsAppointment", serializedDmsAppointment);
                }
                else
                {
                    Preferences.Remove("dmsAppointment");
                }

                if (appointmentDalvoRix != null)
                {
                    var serializedAppointmentDalvoRix = _serializer.Serialize(appointmentDalvoRix);
                    Preferences.Set("bookingAppointment", serializedAppointmentDalvoRix);
                }
                else
                {
                    Preferences.Remove("bookingAppointment");
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; callers continue as if the refresh had succeeded.
                Log.Error(GetType().Name, "Error on RefreshAppointment Task.", ex);
            }
        }

        private async Task ManageChatWithSelectedDealer()
        {
            // Accept is "Sí" here, so true opens the chat.
            if (await Application.Current.MainPage.DisplayAlert("Cita Previa", "¿Deseas ponerte en contacto con tu Servicio Oficial mediante Chat?", "Sí", "No"))
            {
                ChatRoomViewModel chatVM = ServiceLocator.Current.GetInstance<ChatRoomViewModel>();
                // The room id joins the customer id and the dealer id, falling back to the
                // favourite dealer. For example, customer 12 with favourite dealer 7 and no dealer
                // selected gives "room_12_7".
                chatVM.OpenPageDeepLink($"room_{Customer.Id}_{ (DealerSelected != null ? DealerSelected.Id : Customer.FavoriteDealerId)}");
                // OnCollectionChangedDeepLink is called with this view model as sender and null
                // event arguments right after the deep link is set.
                chatVM.OnCollectionChangedDeepLink(this, null);
            }
        }
    }
}
