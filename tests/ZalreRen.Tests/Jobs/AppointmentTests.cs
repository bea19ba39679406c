/*
 * Runs workshop appointment bookings on the phone screen for customers onboarded at dealers of two
 * kinds: DMS dealers with advisors and pin codes (dlr-1 and dlr-4, as BookThroughLibrary treats
 * them) and booking-mode dealers with plain slots. Each test drives the pages up to the summary
 * and confirmation, then reads back through the library's dealer services what the backend stored.
 * Some tests prepare state through those services first: a booking made as if from another phone,
 * a slot taken by another customer, or a DMS taken offline. AppointmentCustomer holds the shared
 * steps. A day is chosen as the n-th weekday from the day after tomorrow and an hour by its
 * position in the rendered list, so the index a test passes decides which slot it takes.
 * DmsOffline changes shared backend state, so every test that calls it undoes it in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DeviceStandIn;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xunit;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Internal;
using ZalreRen.Library.Utils;
using Screen = DeviceScreen.Screen;

namespace ZalreRen.Tests.Jobs
{
    /// <summary>
    /// Workshop appointments (jobs F1-F9), from the home tab, the dealer tab or the assistance page
    /// of a customer who finished the onboarding with a vehicle and a favourite dealer. Each test
    /// books on its own weekday, so the tests don't take each other's slots.
    /// </summary>
    [Collection("Backend")]
    public class AppointmentTests
    {
        private readonly Backend _backend;

        public AppointmentTests(Backend backend)
        {
            _backend = backend;
        }

        [Fact]
        public async Task F1_a_booking_mode_appointment_with_the_second_vehicle_and_a_free_text_reason()
        {
            // dlr-2 takes bookings in booking mode; the second vehicle gives the vehicle page a
            // choice to make.
            var customer = await Customers.Onboard(_backend, "dlr-2", secondVehicle: true);
            var screen = await Customers.StartAtHome(customer);
            // Records the requests the app sends while in scope, so the event log sent on
            // confirmation can be inspected.
            using var requests = new AppLevelTests.AppLevelRequests();

            screen.Execute("tap Cita Previa");
            // Weekday 0 and its second hour (index 1).
            AppointmentCustomer.PickDay(screen, 0);
            var hour = AppointmentCustomer.PickHour(screen, 1);
            screen.WaitFor("(VehicleSelectionPage)");
            screen.Execute("tap Luis");
            screen.Execute("tap Aceptar");
            screen.WaitFor("(ReasonPage)");
            screen.Execute("tap Otros");
            // The free-text editor only appears after "Otros" is tapped, so its number is read
            // from the current render.
            screen.Execute("type " + Customers.Number(screen.Render(), "editor") + " Ruido al frenar");
            screen.Execute("tap Aceptar");
            screen.WaitFor("(MobilityPrestigePage)");
            screen.Execute("tap Vehículo de sustitución");
            screen.Execute("tap Prestige");
            screen.Execute("tap Lavado interior");
            screen.Execute("tap Aceptar");
            screen.WaitFor("(PromoSelectionPage)");
            screen.Execute("tap Neumáticos");
            screen.Execute("tap Aceptar");

            var summary = screen.WaitFor("(SummaryPage)");
            Assert.Contains("label: Luis - Valvivia Sport - " + customer.SecondPlate, summary);
            Assert.Contains("label: Otros: Ruido al frenar", summary);
            // The hour follows a comma after the date in the summary's date label.
            Assert.Contains(", " + hour, summary);
            Assert.Contains("label: Vehículo de sustitución", summary);
            Assert.Contains("label: Lavado interior y exterior", summary);
            AppointmentCustomer.Confirm(screen, "No", "No");

            Assert.Contains("tap \"Ver Cita Previa\"", screen.WaitFor("Ver Cita Previa"));
            // Single fails if the backend holds no appointment or more than one for this customer.
            var booked = (await Backend.Get<IDealerService>().GetAppointmentAsync(customer.Email)).Result.Single();
            Assert.Equal(customer.SecondVehicleId, booked.VehicleTo.Id);
            Assert.Equal("Otros: Ruido al frenar", booked.InterventionTO.Name);
            // The stored date is Unix time and is compared only by its hour and minute.
            Assert.Equal(hour, booked.AppointmentDate.FromUnixTime().ToString("HH:mm"));
            Assert.Equal(new[] { "Vehículo de sustitución" }, booked.servicesMobility.Select(s => s.Name));
            Assert.Equal(new[] { "Lavado interior y exterior" }, booked.servicesPrestige.Select(s => s.Name));
            Assert.Equal(new[] { "Neumáticos" }, booked.PromoIds.Select(p => p.Title));
            // The promotion goes back with the dates it was read with, as Unix time.
            requests.WaitForAnswer("/eventlogs", "Solicitud de cita tramitada.");
            // The event log body is JSON whose eventData field is itself a JSON string, hence the
            // two parses; Last takes the latest log of this booking.
            var sent = JObject.Parse(JObject.Parse(requests.Sent().Last(r => r.Body.Contains("Solicitud de cita tramitada.")).Body).Value<string>("eventData"));
            var promo = sent["promoIds"].Single();
            // The tuples compare both dates at once, as stored and as sent.
            Assert.Equal((booked.PromoIds.Single().StartDate, booked.PromoIds.Single().EndDate), (promo.Value<long>("startDate"), promo.Value<long>("endDate")));
        }

        [Fact]
        public async Task F2_a_dms_appointment_with_an_advisor_comes_back_with_its_pin_code()
        {
            // dlr-1 books through its DMS with an advisor.
            var customer = await Customers.Onboard(_backend, "dlr-1");
            var screen = await Customers.StartAtHome(customer);

            var hour = AppointmentCustomer.DmsWithMartaForABreakdown(screen, 1, 2);
            screen.WaitFor("(MobilityPrestigePage)");
            screen.Execute("tap Recogida y entrega");
            screen.Execute("tap Aceptar");
            screen.WaitFor("(PromoSelectionPage)");
            screen.Execute("tap Aceptar");

            var summary = screen.WaitFor("(SummaryPage)");
            Assert.Contains("label: Marta Gómez", summary);
            Assert.Contains("label: Recogida y entrega a domicilio", summary);
            AppointmentCustomer.Confirm(screen, "No", "No");

            screen.WaitFor("Ver Cita Previa");
            var booked = (await Backend.Get<IDealerAppointmentService>().GetDmsAppointment(customer.Email)).Result.Single();
            // The pin the app holds equals the stored one, and it has exactly six digits.
            Assert.Equal(booked.Pincode, Backend.Get<IDealerService>().DmsAppointment.PinCode);
            Assert.Matches("^[0-9]{6}$", booked.Pincode);
            // The advisor's code appears both on the advisor and on the booked slot.
            Assert.Equal("A102", booked.AssesorTo.Code);
            Assert.Equal("A102", booked.DealerSlot.AssessorCode);
            Assert.Equal(hour, booked.DealerSlot.From.FromUnixTime().ToString("HH:mm"));
            Assert.Equal("I-AVER", booked.InterventionTO.Code);
        }

        [Fact]
        public async Task F2_a_dms_booking_the_workshop_refuses_is_told_and_goes_no_further()
        {
            var customer = await Customers.Onboard(_backend, "dlr-1");
            var screen = await Customers.StartAtHome(customer);
            AppointmentCustomer.DmsWithMartaForABreakdown(screen, 8, 0);
            AppointmentCustomer.SkipServicesAndPromotions(screen);
            screen.WaitFor("(SummaryPage)");

            // The DMS is taken offline only once the summary is showing, so the failure comes
            // exactly at confirmation.
            await AppointmentCustomer.DmsOffline("dlr-1", true);
            try
            {
                screen.Execute("tap Confirmar Cita Previa");
                Assert.Contains("? alert \"Atención\": Ha habido un error en la tramitación de la Cita Previa.", screen.WaitFor("Ha habido un error"));
                screen.Execute("answer Ok");
                // No chat is offered after a booking that failed.
                var shown = screen.WaitFor("mediante Chat", 5);
                Assert.DoesNotContain("mediante Chat", shown);
                Assert.Contains("(HomePage)", shown);
            }
            finally
            {
                // Back online even if an assert failed, since later tests use the same dealer.
                await AppointmentCustomer.DmsOffline("dlr-1", false);
            }
            // The refused confirmation left nothing on the backend.
            Assert.Empty((await Backend.Get<IDealerAppointmentService>().GetDmsAppointment(customer.Email)).Result);
            Customers.ClosePopup(screen);
        }

        [Fact]
        public async Task F3_without_dms_the_dealer_is_booked_for_a_part_of_the_day()
        {
            var customer = await Customers.Onboard(_backend, "dlr-4");
            // Offline before the app starts, so the app offers parts of the day instead of advisor
            // slots.
            await AppointmentCustomer.DmsOffline("dlr-4", true);
            try
            {
                var screen = await Customers.StartAtHome(customer);

                screen.Execute("tap Cita Previa");
                var day = AppointmentCustomer.PickDay(screen, 2);
                screen.WaitFor("(DayMomentPage)");
                // Aceptar without a part of the day is refused.
                Assert.Contains("? alert \"Atención\": Debes seleccionar un momento del día.", screen.Execute("tap Aceptar"));
                screen.Execute("answer Aceptar");
                screen.Execute("tap Tarde");
                screen.Execute("tap Aceptar");
                // The bodywork branch ends in the same summary of a part of the day.
                screen.WaitFor("(ReasonPage)");
                screen.Execute("tap Carrocería");
                screen.Execute("tap Aceptar");
                AppointmentCustomer.SkipServicesAndPromotions(screen);
                screen.WaitFor("(InsuranceTypeSelectionPage)");
                Assert.Contains("? alert \"Atención\": Debes seleccionar el tipo de seguro", screen.Execute("tap Aceptar"));
                screen.Execute("answer Aceptar");
                screen.Execute("tap Seguro a todo riesgo");
                screen.Execute("tap Aceptar");
                screen.WaitFor("(StatementCarImagePage)");
                screen.Execute("tap Siguiente");

                var summary = screen.WaitFor("(SummaryPage)");
                Assert.Contains("label: " + day.ToString("dd/MM/yyyy"), summary);
                Assert.Contains("label: Momento del día", summary);
                Assert.Contains("label: Tarde", summary);
                AppointmentCustomer.Confirm(screen, "Sí", "No");

                var booked = (await Backend.Get<IDealerAppointmentService>().GetDmsAppointment(customer.Email)).Result.Single();
                // "T" is the code stored for Tarde; DealerSlot is null because no advisor slot was
                // booked.
                Assert.Equal("T", booked.DayMomentTo.Code);
                Assert.Equal("I-CHAPA", booked.InterventionTO.Code);
                Assert.True(booked.ComprehensiveInsurance);
                Assert.Null(booked.DealerSlot);
                // Only the date is compared, since a part of the day has no hour.
                Assert.Equal(day, booked.AppointmentDate.FromUnixTime().Date);
            }
            finally
            {
                await AppointmentCustomer.DmsOffline("dlr-4", false);
            }
        }

        [Fact]
        public async Task F4_after_an_accident_the_assistance_page_books_the_bodywork_at_a_dealer_found_by_search()
        {
            var customer = await Customers.Onboard(_backend, "dlr-2");
            var screen = await Customers.StartAtHome(customer);
            // The assistance page asks for a dealer first instead of using the favourite.
            screen.Execute("tap Recibir Asistencia");
            screen.WaitFor("(AssistancePage)");

            screen.Execute("tap Cita Previa");
            var dealers = screen.WaitFor("(DealerSelectionPage)");
            // Each dealer is listed with its distance from the phone's location, written with a
            // decimal comma.
            Assert.Contains("item: Valvivia Barcelona Diagonal | a 502,28 km", dealers);
            Assert.Contains("item: Valvivia Madrid Norte | a 6,91 km", dealers);
            // The search entry's number is read from the render; "madrid" filters the list down to
            // one dealer.
            screen.Execute("type " + Customers.Number(dealers, "entry \"Búsqueda...\"") + " madrid");
            Assert.Contains("list: 1 items", screen.Execute("tap Valvivia Madrid Norte"));
            screen.Execute("tap Aceptar");
            AppointmentCustomer.PickDay(screen, 3);
            AppointmentCustomer.PickHour(screen, 1);
            AppointmentCustomer.SkipServicesAndPromotions(screen);
            screen.WaitFor("(InsuranceTypeSelectionPage)");
            screen.Execute("tap Seguro a todo riesgo");
            screen.Execute("tap Aceptar");
            screen.WaitFor("(StatementCarImagePage)");
            screen.Execute("tap Siguiente");

            var summary = screen.WaitFor("(SummaryPage)");
            Assert.Contains("label: Valvivia Madrid Norte", summary);
            Assert.Contains("label: Carrocería", summary);
            AppointmentCustomer.Confirm(screen, "No", "No");

            // The favourite stays the dealer of the home and dealer tabs.
            Assert.Equal("dlr-2", Backend.Get<IDealerService>().CurrentDealer.Dealer.Id);
            var booked = (await Backend.Get<IDealerService>().GetAppointmentAsync(customer.Email)).Result.Single();
            // The booking went to dlr-1, the dealer found by search.
            Assert.Equal("dlr-1", booked.DealerTo.Id);
            Assert.Equal("Carrocería", booked.InterventionTO.Name);
            Assert.True(booked.ComprehensiveInsurance);
        }

        [Fact]
        public async Task F4_a_dealer_tapped_on_the_map_is_the_one_selected_back_in_the_list()
        {
            var screen = await Customers.StartAtHome(await Customers.Onboard(_backend, "dlr-2"));
            screen.Execute("tap Recibir Asistencia");
            screen.WaitFor("(AssistancePage)");
            screen.Execute("tap Cita Previa");
            screen.WaitFor("(DealerSelectionPage)");

            // The map opens from the list; tapping a pin and going back has to leave that dealer
            // selected and the list filtered to it.
            screen.Execute("tap ic_onboarding_map");
            screen.WaitFor("pin \"Valvivia Sevilla Nervión\"");
            screen.Execute("tap " + Customers.Number(screen.Render(), "pin \"Valvivia Sevilla Nervión\""));
            var shown = screen.Execute("back");

            Assert.Contains("(DealerSelectionPage)", shown);
            Assert.Contains("item: Valvivia Sevilla Nervión | a 390,35 km | Avenida de Eduardo Dato 45, 41005, Sevilla (selected)", shown);
            Assert.Contains("list: 1 items", shown);
        }

        [Theory]
        [InlineData("dlr-1")]
        [InlineData("dlr-2")]
        public async Task F4_an_appointment_in_progress_is_refused_with_the_apps_message(string dealerId)
        {
            var customer = await Customers.Onboard(_backend, dealerId);
            // Index 0 books the last free slot in the window; the app must then refuse a second
            // booking.
            await AppointmentCustomer.BookThroughLibrary(customer, dealerId, 0);
            var screen = await Customers.StartAtHome(customer);
            screen.WaitFor("Ver Cita Previa");
            screen.Execute("tap Recibir Asistencia");
            screen.WaitFor("(AssistancePage)");

            screen.Execute("tap Cita Previa");

            Assert.Contains("? alert \"Atención\": Ya tienes una cita tramitada.", screen.WaitFor("Ya tienes"));
            screen.Execute("answer Aceptar");
            Assert.Contains("(AssistancePage)", screen.Render());
        }

        [Fact]
        public async Task F5_the_bodywork_reason_asks_the_insurance_and_sends_the_damage_photos()
        {
            var customer = await Customers.Onboard(_backend, "dlr-1");
            var screen = await Customers.StartAtHome(customer);
            // The file the gallery pick will return, set before the pick.
            Phone.PhotoFile = Customers.Picture();

            screen.Execute("tap Cita Previa");
            screen.WaitFor("(AssessorPage)");
            screen.Execute("tap Sin preferencia");
            screen.Execute("tap Aceptar");
            AppointmentCustomer.PickDay(screen, 4);
            AppointmentCustomer.PickHour(screen, 3);
            screen.WaitFor("(ReasonPage)");
            screen.Execute("tap Carrocería");
            screen.Execute("tap Aceptar");
            AppointmentCustomer.SkipServicesAndPromotions(screen);
            screen.WaitFor("(InsuranceTypeSelectionPage)");
            // Third party asks who was responsible; without an answer the step refuses to go on.
            screen.Execute("tap Seguro a terceros");
            Assert.Contains("? alert \"Atención\": Debes seleccionar el tipo de seguro", screen.Execute("tap Aceptar"));
            screen.Execute("answer Aceptar");
            // The responsibility question's No is tapped by the number read from the render.
            screen.Execute("tap " + Customers.Number(screen.Render(), "tap \"No\""));
            screen.Execute("tap Aceptar");
            screen.WaitFor("(StatementCarImagePage)");
            screen.Execute("tap ic_camera_new_valvivia");
            screen.Execute("answer Galería");
            screen.WaitFor("? photo");
            screen.Execute("answer ok");
            screen.Execute("tap Siguiente");

            var summary = screen.WaitFor("(SummaryPage)");
            Assert.Contains("label: Carrocería", summary);
            Assert.Contains("image " + Phone.PhotoFile, summary);
            AppointmentCustomer.Confirm(screen, "No", "No");

            var booked = (await Backend.Get<IDealerAppointmentService>().GetDmsAppointment(customer.Email)).Result.Single();
            Assert.Equal("I-CHAPA", booked.InterventionTO.Code);
            // No means not responsible, and third party means not comprehensive insurance.
            Assert.False(booked.IsResponsible);
            Assert.False(booked.ComprehensiveInsurance);
            // The one photo picked is stored with the appointment.
            Assert.Single(booked.Images);
        }

        [Theory]
        [InlineData("dlr-1", false)]
        [InlineData("dlr-2", true)]
        public async Task F6_F7_the_current_appointment_is_shown_and_cancelled_everywhere(string dealerId, bool fromDealerPage)
        {
            var customer = await Customers.Onboard(_backend, dealerId);
            // Index 1 is the second-to-last slot of the window.
            await AppointmentCustomer.BookThroughLibrary(customer, dealerId, 1);
            var screen = await Customers.StartAtHome(customer);
            screen.WaitFor("Ver Cita Previa");

            // Returns the render once the cancel button shows.
            var summary = AppointmentCustomer.OpenCurrentAppointment(screen, fromDealerPage);
            Assert.Contains("label: " + (dealerId == "dlr-1" ? "Valvivia Madrid Norte" : "Valvivia Barcelona Diagonal"), summary);
            Assert.Contains("label: Mantenimiento", summary);
            screen.Execute("tap Cancelar Cita Previa");
            Assert.Contains("¿Estás seguro que quieres cancelar la Cita Previa", screen.WaitFor("Estás seguro"));
            screen.Execute("answer Sí");
            Assert.Contains("? alert \"Cita Previa cancelada\": Has cancelado la Cita Previa.", screen.WaitFor("Has cancelado"));
            screen.Execute("answer Aceptar");

            var shown = screen.WaitFor("tap \"Cita Previa\"");
            Assert.Contains(fromDealerPage ? "(DealerPage)" : "(HomePage)", shown);
            Assert.Contains("tap \"Cita Previa\"", shown);
            Assert.Empty((await Backend.Get<IDealerAppointmentService>().GetDmsAppointment(customer.Email)).Result);
            Assert.Empty((await Backend.Get<IDealerService>().GetAppointmentAsync(customer.Email)).Result);
            // Both local appointment keys have to be empty; joined, they must give the empty
            // string.
            Assert.Equal("", Preferences.Get("dmsAppointment", "") + Preferences.Get("bookingAppointment", ""));
            // Only Home opens a popup; the dealer tab has none.
            if (!fromDealerPage)
                Customers.ClosePopup(screen);
        }

        [Fact]
        public async Task F7_answering_no_keeps_the_appointment()
        {
            var customer = await Customers.Onboard(_backend, "dlr-2");
            await AppointmentCustomer.BookThroughLibrary(customer, "dlr-2", 2);
            var screen = await Customers.StartAtHome(customer);
            screen.WaitFor("Ver Cita Previa");
            AppointmentCustomer.OpenCurrentAppointment(screen, false);

            screen.Execute("tap Cancelar Cita Previa");
            screen.WaitFor("Estás seguro");
            screen.Execute("answer No");

            Assert.Contains("tap \"Ver Cita Previa\"", screen.WaitFor("(HomePage)"));
            Assert.Single((await Backend.Get<IDealerService>().GetAppointmentAsync(customer.Email)).Result);
            Customers.ClosePopup(screen);
        }

        [Fact]
        public async Task F7_a_dms_appointment_the_workshop_no_longer_holds_is_dropped_with_an_error()
        {
            var customer = await Customers.Onboard(_backend, "dlr-1");
            // The pin is kept so the appointment can be deleted on the backend while the app still
            // shows it.
            var pin = await AppointmentCustomer.BookThroughLibrary(customer, "dlr-1", 2);
            var screen = await Customers.StartAtHome(customer);
            screen.WaitFor("Ver Cita Previa");
            AppointmentCustomer.OpenCurrentAppointment(screen, false);
            await Backend.Get<IDealerAppointmentService>().DeleteDmsAppointment(pin);

            screen.Execute("tap Cancelar Cita Previa");
            screen.WaitFor("Estás seguro");
            screen.Execute("answer Sí");

            // The library reads no body of a refused delete, so the app shows its own text.
            Assert.Contains("? alert \"Atención\": Error inesperado en la aplicación.", screen.WaitFor("Error inesperado"));
            screen.Execute("answer Aceptar");
            Assert.Contains("Ha habido un error al cancelar la cita, contacte con el taller.", screen.WaitFor("contacte con el taller"));
            screen.Execute("answer Aceptar");
            Assert.Contains("tap \"Cita Previa\"", screen.WaitFor("tap \"Cita Previa\""));
            // The app drops its local appointment even though the cancellation failed.
            Assert.Equal("", Preferences.Get("dmsAppointment", ""));
            Customers.ClosePopup(screen);
        }

        [Theory]
        [InlineData("allowed", 5, "? alert \"Recordatorio creado\": Cita previa añadida al calendario")]
        [InlineData("refused", 6, "? alert \"Atención\": No se ha podido crear el recordatorio.")]
        [InlineData("no calendar", 8, "? alert \"Atención\": No se ha podido crear el recordatorio ya que no tienes el acceso al Calendario habilitado.")]
        public async Task F8_the_reminder_goes_into_the_phones_calendar(string calendar, int day, string shown)
        {
            var calendarAllowed = calendar == "allowed";
            var customer = await Customers.Onboard(_backend, "dlr-2");
            // Calendar permission is refused only in the "refused" row; "no calendar" grants it
            // but leaves no calendar.
            var screen = await Customers.StartAtHome(customer, calendarAllowed: calendar != "refused");
            if (calendar == "no calendar")
                Phone.Store("calendar").Set("calendars", "[]");

            var hour = AppointmentCustomer.BookWithFewestSteps(screen, day, 2);
            Assert.Contains("¿Deseas añadir un recordatorio", screen.WaitFor("recordatorio"));
            screen.Execute("answer Sí");

            Assert.Contains(shown, screen.WaitFor(calendarAllowed ? "Recordatorio creado" : "No se ha podido"));
            screen.Execute("answer Ok");
            screen.WaitFor("mediante Chat");
            screen.Execute("answer No");
            Customers.ClosePopup(screen);
            var events = Phone.Store("calendar").Get("events");
            // When the reminder fails, no event is written.
            if (!calendarAllowed)
            {
                Assert.Null(events);
                return;
            }
            // Json.NET reads integers as long, hence 1L and 30L.
            var calendarEvent = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(events).Single();
            Assert.Equal(1L, calendarEvent["calendar_id"]);
            Assert.Equal("Valvivia - Cita Previa", calendarEvent["title"]);
            Assert.Equal("Avería", calendarEvent["description"]);
            var booked = (await Backend.Get<IDealerService>().GetAppointmentAsync(customer.Email)).Result.Single();
            // The times are compared to the minute by dividing milliseconds by 60000: 120000 and
            // 150000 both give 2.
            Assert.Equal(booked.AppointmentDate / 60000, (long)calendarEvent["dtstart"] / 60000);
            var reminder = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(Phone.Store("calendar").Get("reminders")).Single();
            // The reminder belongs to the new event and fires 30 minutes before it.
            Assert.Equal(calendarEvent["_id"], reminder["event_id"]);
            Assert.Equal(30L, reminder["minutes"]);
        }

        [Fact]
        public async Task F9_the_chat_with_the_workshop_opens_right_after_booking()
        {
            var customer = await Customers.Onboard(_backend, "dlr-2");
            var screen = await Customers.StartAtHome(customer);

            AppointmentCustomer.BookWithFewestSteps(screen, 7, 3);
            screen.WaitFor("recordatorio");
            screen.Execute("answer No");
            Assert.Contains("¿Deseas ponerte en contacto con tu Servicio Oficial mediante Chat?", screen.WaitFor("mediante Chat"));
            // Answering Sí to the chat question opens the chat with the favourite dealer.
            screen.Execute("answer Sí");

            var chat = screen.WaitFor("(ChatPage)");
            Assert.Contains("label: Jordi Puig", chat);
            Assert.Contains("label: Valvivia Barcelona Diagonal", chat);
            Customers.ClosePopup(screen);
        }

        [Fact]
        public async Task Each_step_refuses_to_go_on_without_its_choice()
        {
            var customer = await Customers.Onboard(_backend, "dlr-1");
            var screen = await Customers.StartAtHome(customer);
            screen.Execute("tap Cita Previa");
            screen.WaitFor("(AssessorPage)");

            Assert.Contains("? alert \"Atención\": Debes seleccionar un asesor.", screen.Execute("tap Aceptar"));
            screen.Execute("answer Aceptar");
            screen.Execute("tap Javier Ruiz");
            screen.Execute("tap Aceptar");
            screen.WaitFor("(CalendarPage)");
            // A day without availability (a Sunday) can't be chosen.
            AppointmentCustomer.TapDay(screen, AppointmentCustomer.Sunday());
            Assert.Contains("? alert \"Atención\": Debes seleccionar una fecha.", screen.Execute("tap Aceptar"));
            screen.Execute("answer Aceptar");
            AppointmentCustomer.PickDay(screen, 5);
            screen.WaitFor("(DayHoursPage)");
            Assert.Contains("? alert \"Atención\": Debes seleccionar una hora.", screen.Execute("tap Aceptar"));
            screen.Execute("answer Aceptar");
            // An hour is picked only after the empty-hour refusal has been checked.
            AppointmentCustomer.PickHour(screen, 4);
            screen.WaitFor("(ReasonPage)");
            Assert.Contains("? alert \"Atención\": Debes indicar el motivo de la cita.", screen.Execute("tap Aceptar"));
            screen.Execute("answer Aceptar");
            Assert.Contains("(ReasonPage)", screen.Render());
        }

        [Fact]
        public async Task The_hours_of_a_dms_day_are_the_chosen_advisors_free_slots()
        {
            var customer = await Customers.Onboard(_backend, "dlr-4");
            var other = await Customers.Onboard(_backend, "dlr-4");
            // Weekday 6 is shared by the customer on screen and by the other customer's booking.
            var day = AppointmentCustomer.Weekday(6);
            var slots = await Backend.Get<IDealerAppointmentService>().GetDealerBetweenDatesAvailabilitiesDmsAsync(new AvailabilityRequest
            {
                DealerId = "dlr-4", StartDate = day.ToUnixTime(), EndDate = day.AddDays(1).ToUnixTime(),
            });
            // The first slot of advisor S201 is taken by another customer before the app starts.
            var taken = slots.First(s => s.AssessorCode == "S201");
            await Backend.Get<IDealerAppointmentService>().CreateDmsAppointment(AppointmentCustomer.DmsRequest(other, "dlr-4", taken));
            var screen = await Customers.StartAtHome(customer);

            screen.Execute("tap Cita Previa");
            screen.WaitFor("(AssessorPage)");
            // The advisor tapped here is expected to be the one with code S201.
            screen.Execute("tap Antonio Castillo");
            screen.Execute("tap Aceptar");
            screen.WaitFor("(CalendarPage)");
            AppointmentCustomer.TapDay(screen, day);
            var hours = screen.Execute("tap Aceptar");

            Assert.Contains("(DayHoursPage)", hours);
            Assert.DoesNotContain("item: " + taken.FromDate.FromUnixTime().ToString("HH:mm"), hours);
            // The slots are expected to be an hour apart, so the hour after the taken one is still
            // offered.
            Assert.Contains("item: " + taken.FromDate.FromUnixTime().AddHours(1).ToString("HH:mm"), hours);
        }

        [Fact]
        public async Task A_booked_slot_of_a_one_bay_workshop_is_no_longer_offered()
        {
            // dlr-3 has one bay, so one booking fills its slot.
            var customer = await Customers.Onboard(_backend, "dlr-3");
            var other = await Customers.Onboard(_backend, "dlr-3");
            var day = AppointmentCustomer.Weekday(7);
            var slot = (await Backend.Get<IDealerAppointmentService>().GetDealerAvailabilitiesBookingModeAsync(new AvailabilityRequest
            {
                DealerId = "dlr-3", StartDate = day.ToUnixTime(), EndDate = day.AddDays(1).ToUnixTime(),
            })).First();
            // The second argument is a workshop mail address passed along with the confirmation.
            await Backend.Get<IDealerService>().PostBookingConfirmAppointmentAsync(AppointmentCustomer.BookingRequest(other, "dlr-3", slot.ToUnixTime()), "taller@example.com");
            var screen = await Customers.StartAtHome(customer);

            screen.Execute("tap Cita Previa");
            screen.WaitFor("(CalendarPage)");
            AppointmentCustomer.TapDay(screen, day);
            var hours = screen.Execute("tap Aceptar");

            Assert.Contains("(DayHoursPage)", hours);
            Assert.DoesNotContain("item: " + slot.ToString("HH:mm"), hours);
            Assert.Contains("item: " + slot.AddHours(1).ToString("HH:mm"), hours);
        }

        [Fact]
        public async Task A_dealer_without_slots_ends_the_booking_with_its_message()
        {
            var customer = await Customers.Onboard(_backend, "dlr-2");
            var screen = await Customers.StartAtHome(customer);
            screen.Execute("tap Recibir Asistencia");
            screen.WaitFor("(AssistancePage)");
            screen.Execute("tap Cita Previa");
            screen.WaitFor("(DealerSelectionPage)");

            // This dealer has no free slots, so the booking ends with its message and returns to
            // Home.
            screen.Execute("tap Valvivia Bilbao Deusto");
            screen.Execute("tap Aceptar");

            Assert.Contains("Tu Servicio Oficial Valvivia no dispone de Slots disponibles", screen.WaitFor("no dispone de Slots"));
            screen.Execute("answer Aceptar");
            Assert.Contains("(HomePage)", screen.WaitFor("(HomePage)"));
            Customers.ClosePopup(screen);
        }

        [Fact]
        public async Task A_dealer_that_takes_no_bookings_now_shows_its_notice()
        {
            // dlr-5 refuses bookings from the app, so the booking stops at the very first tap.
            var customer = await Customers.Onboard(_backend, "dlr-5");
            var screen = await Customers.StartAtHome(customer);

            screen.Execute("tap Cita Previa");

            Assert.Contains("? alert \"Cita previa no disponible\": Tu Servicio Oficial no admite ahora citas desde la aplicación.", screen.WaitFor("Cita previa no disponible"));
            screen.Execute("answer Aceptar");
            Assert.Contains("(HomePage)", screen.Render());
        }
    }

    /// <summary>The steps of the appointment tests' bookings for an onboarded customer.</summary>
    internal static class AppointmentCustomer
    {
        /// <summary>
        /// es-ES month names, matching the calendar page's titles.
        /// </summary>
        private static readonly CultureInfo Spanish = new CultureInfo("es-ES");

        /// <summary>Opens the stored appointment from the home tile or from the dealer tab.</summary>
        public static string OpenCurrentAppointment(Screen screen, bool fromDealerPage)
        {
            if (fromDealerPage)
            {
                // Tab 2 is the dealer tab.
                screen.Execute("tab 2");
                screen.WaitFor("Ver tu Cita Previa");
                screen.Execute("tap Ver tu Cita Previa");
            }
            else
            {
                screen.Execute("tap Ver Cita Previa");
            }
            // Waits until the cancel button shows and returns that render to the caller.
            return screen.WaitFor("tap \"Cancelar Cita Previa\"");
        }

        /// <summary>The weekday (Monday to Friday) that is the given number of weekdays after the day after tomorrow.</summary>
        public static DateTime Weekday(int index)
        {
            // Counting starts at the day after tomorrow, and n starts at -1 so the first weekday
            // found is index 0. For example, if it is Thursday, the count starts on Saturday; the
            // weekend is skipped, Monday is 0, and index 2 gives Wednesday.
            var day = DateTime.Now.Date.AddDays(2);
            for (var n = -1; ; day = day.AddDays(1))
            {
                if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday && ++n == index)
                    return day;
            }
        }

        public static DateTime Sunday()
        {
            // The first Sunday on or after the day after tomorrow.
            var day = DateTime.Now.Date.AddDays(2);
            while (day.DayOfWeek != DayOfWeek.Sunday)
                day = day.AddDays(1);
            return day;
        }

        /// <summary>Taps the day in the calendar (its month is titled as the page titles it).</summary>
        public static void TapDay(Screen screen, DateTime day)
        {
            var shown = screen.WaitFor("(CalendarPage)");
            var month = day.ToString("MMMM yyyy", Spanish);
            // es-ES month names are lower case, so the first letter is raised to match the page
            // title.
            month = char.ToUpper(month[0]) + month.Substring(1);
            // The search starts after the month title, so a day number from another month shown
            // earlier can't match; if the title is missing, IndexOf gives -1 and Substring throws.
            var after = shown.Substring(shown.IndexOf("label: " + month + "\n", StringComparison.Ordinal));
            // Group 1 is the control number of the tap labelled with the day number; if nothing
            // matches, the command is "tap " with no number.
            screen.Execute("tap " + Regex.Match(after, @"\[(\d+)\] tap """ + day.Day + @"""\n").Groups[1].Value);
        }

        /// <summary>Picks the index-th weekday in the calendar and goes on to its hours.</summary>
        public static DateTime PickDay(Screen screen, int index)
        {
            var day = Weekday(index);
            TapDay(screen, day);
            screen.Execute("tap Aceptar");
            return day;
        }

        /// <summary>Picks the index-th hour of the day, goes on and returns the hour picked.</summary>
        public static string PickHour(Screen screen, int index)
        {
            // Each match holds a control number and an HH:mm hour; an index past the last hour
            // throws.
            var hours = Regex.Matches(screen.WaitFor("(DayHoursPage)"), @"\[(\d+)\] item: (\d\d:\d\d)");
            screen.Execute("tap " + hours[index].Groups[1].Value);
            screen.Execute("tap Aceptar");
            return hours[index].Groups[2].Value;
        }

        /// <summary>A DMS booking with the advisor Marta Gómez: the index-th day and hour, "Avería"; returns the hour picked.</summary>
        public static string DmsWithMartaForABreakdown(Screen screen, int day, int hour)
        {
            screen.Execute("tap Cita Previa");
            screen.WaitFor("(AssessorPage)");
            screen.Execute("tap Marta Gómez");
            screen.Execute("tap Aceptar");
            PickDay(screen, day);
            var picked = PickHour(screen, hour);
            screen.WaitFor("(ReasonPage)");
            screen.Execute("tap Avería");
            screen.Execute("tap Aceptar");
            return picked;
        }

        /// <summary>Goes on from the services and the promotions without choosing any.</summary>
        public static void SkipServicesAndPromotions(Screen screen)
        {
            screen.WaitFor("(MobilityPrestigePage)");
            screen.Execute("tap Aceptar");
            screen.WaitFor("(PromoSelectionPage)");
            screen.Execute("tap Aceptar");
        }

        /// <summary>A booking at the favourite booking-mode dealer: day, hour, "Avería", no services or promotions, confirmed.</summary>
        public static string BookWithFewestSteps(Screen screen, int day, int hour)
        {
            screen.Execute("tap Cita Previa");
            PickDay(screen, day);
            var picked = PickHour(screen, hour);
            screen.WaitFor("(ReasonPage)");
            screen.Execute("tap Avería");
            screen.Execute("tap Aceptar");
            SkipServicesAndPromotions(screen);
            screen.WaitFor("(SummaryPage)");
            screen.Execute("tap Confirmar Cita Previa");
            screen.WaitFor("Solicitud de cita tramitada");
            screen.Execute("answer Aceptar");
            return picked;
        }

        /// <summary>Confirms the summary and answers the reminder and chat questions.</summary>
        public static void Confirm(Screen screen, string reminder, string chat)
        {
            screen.Execute("tap Confirmar Cita Previa");
            Assert.Contains("? alert \"Cita Previa\": Solicitud de cita tramitada.", screen.WaitFor("Solicitud de cita tramitada"));
            screen.Execute("answer Aceptar");
            screen.WaitFor("recordatorio");
            screen.Execute("answer " + reminder);
            if (reminder == "Sí")
            {
                Assert.Contains("Cita previa añadida al calendario", screen.WaitFor("Recordatorio creado"));
                screen.Execute("answer Ok");
            }
            screen.WaitFor("mediante Chat");
            screen.Execute("answer " + chat);
            screen.WaitFor("(HomePage)");
            Customers.ClosePopup(screen);
        }

        /// <summary>
        /// Books through the library, as another phone of the customer would: at a DMS dealer the
        /// index-th last free slot of its first advisor, else the index-th last booking slot.
        /// Returns the pin code or booking reference.
        /// </summary>
        public static async Task<string> BookThroughLibrary(Customers.Onboarded customer, string dealerId, int index)
        {
            // The window of 20 to 60 days ahead lies beyond the days chosen on screen (Weekday(8)
            // is about two weeks ahead at most), so these bookings don't take their slots.
            var request = new AvailabilityRequest { DealerId = dealerId, StartDate = DateTime.Now.AddDays(20).ToUnixTime(), EndDate = DateTime.Now.AddDays(60).ToUnixTime() };
            // dlr-1 and dlr-4 are booked through the DMS, every other dealer in booking mode.
            if (dealerId == "dlr-1" || dealerId == "dlr-4")
            {
                var slots = await Backend.Get<IDealerAppointmentService>().GetDealerBetweenDatesAvailabilitiesDmsAsync(request);
                // Only the first advisor's slots, reversed, so index 0 is the last free slot.
                var slot = slots.Where(s => s.AssessorCode == slots[0].AssessorCode).Reverse().ElementAt(index);
                return (await Backend.Get<IDealerAppointmentService>().CreateDmsAppointment(DmsRequest(customer, dealerId, slot))).PinCode;
            }
            var times = await Backend.Get<IDealerAppointmentService>().GetDealerAvailabilitiesBookingModeAsync(request);
            // Counted from the end as well: index 0 is the last slot time.
            var booked = await Backend.Get<IDealerService>().PostBookingConfirmAppointmentAsync(
                BookingRequest(customer, dealerId, times[times.Count - 1 - index].ToUnixTime()), "taller@example.com");
            return booked.Id;
        }

        public static DmsAppointment DmsRequest(Customers.Onboarded customer, string dealerId, DmsDealerAvailability slot)
        {
            return new DmsAppointment
            {
                CustomerId = customer.Id, DealerId = dealerId, VehicleId = customer.FavoriteVehicleId, AppointmentDate = slot.FromDate,
                DealerSlot = new AssessorSlot { AssessorCode = slot.AssessorCode, From = slot.FromDate, To = slot.ToDate },
                Intervention = new Intervention { Code = "I-MANT", Name = "Mantenimiento" }, PromoIds = new List<Promo>(), ServiceIds = new List<string>(),
            };
        }

        public static Appointment BookingRequest(Customers.Onboarded customer, string dealerId, long slot)
        {
            return new Appointment
            {
                CustomerId = customer.Id, DealerId = dealerId, VehicleId = customer.FavoriteVehicleId, Slot = slot,
                Reason = new AppointmentOperation { Code = "MANT", Description = "Mantenimiento" },
            };
        }

        /// <summary>The back office takes the dealer's DMS offline or back online.</summary>
        public static async Task DmsOffline(string dealerId, bool offline)
        {
            // The library's access token is sent as the bearer to the back-office endpoint.
            var token = (await Backend.Get<IAuthenticationService>().Token()).AccessToken;
            using (var http = new HttpClient())
            {
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                // The backend listens on loopback at Backend.Port; the last path segment switches
                // offline on or off.
                var url = "http://127.0.0.1:" + Backend.Port + "/api/dms/dealers/" + dealerId + "/offline/" + (offline ? "true" : "false");
                (await http.PutAsync(url, null)).EnsureSuccessStatusCode();
            }
        }
    }
}
