/*
 * Drives the app's Home tab on a simulated device screen with Screen's text commands (tap, answer,
 * tab, back, gps) and checks the rendered text. Alongside the screen, the tests reach into backend
 * services through Backend.Get to book or cancel appointments, post assistance or switch server
 * notices on. Each test onboards a fresh customer for a given dealer with Customers.Onboard and
 * then starts the app at Home. Tests that need stored state seed Preferences through beforeStart.
 * Phone holds device state shared across tests (GPS fix, picked photo, main thread), and the
 * Backend collection makes the tests share one fixture without running in parallel.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DeviceStandIn;
using Xamarin.Essentials;
using Xunit;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Internal;
using ZalreRen.Library.Utils;
using ZalreRen.ViewModels;
using Screen = DeviceScreen.Screen;

namespace ZalreRen.Tests.Jobs
{
    /// <summary>
    /// The home tab: greeting, tiles, promotions, the parking spot, Clean &amp; Safe, the install
    /// popup, the server notices and the appointment and assistance tiles.
    /// </summary>
    [Collection("Backend")]
    public class HomeTests
    {
        /// <summary>
        /// Shared fixture injected by xUnit for the Backend collection; it is handed to
        /// Customers.Onboard so every test gets its own customer on the same backend.
        /// </summary>
        private readonly Backend _backend;

        public HomeTests(Backend backend)
        {
            _backend = backend;
        }

        /// <summary>
        /// The expected count follows both the dealer and the favourite model: dlr-1 with VU1
        /// expects two Ver promoción cards, dlr-1 with VS3 one, and dlr-3 with VU1 none.
        /// </summary>
        [Theory]
        [InlineData("dlr-1", "VU1", 2)]
        [InlineData("dlr-1", "VS3", 1)]
        [InlineData("dlr-3", "VU1", 0)]
        public async Task Home_greets_the_customer_and_shows_the_promotions_of_the_dealer_for_the_favourite_vehicle(string dealer, string model, int promos)
        {
            // StartAtHome closes the install popup unless told otherwise, so the render holds only
            // the Home tiles.
            var shown = (await Customers.StartAtHome(await Customers.Onboard(_backend, dealer, modelCode: model))).Render();

            Assert.Contains("tap \"Recibir Asistencia\"", shown);
            Assert.Contains("tap \"Cita Previa\"", shown);
            Assert.Contains("tap \"Localiza tu Valvivia\"", shown);
            // Counting regex matches checks the exact number of promotion cards; a plain Contains
            // could not tell one card from two, or accept zero.
            Assert.Equal(promos, Regex.Matches(shown, "tap \"Ver promoción\"").Count);
        }

        [Fact]
        public async Task Ver_promocion_opens_the_promotion()
        {
            var screen = await Customers.StartAtHome(await Customers.Onboard(_backend, "dlr-1"));

            // The tap names only the label, and the assertions below expect it to open the brake
            // review promotion of dlr-1.
            screen.Execute("tap Ver promoción");

            var shown = screen.WaitFor("(PromoDetailPage)");
            Assert.Contains("label: Revisión De Frenos", shown);
            Assert.Contains("Revisión del sistema de frenos con un 15% de descuento en mano de obra.", shown);
            Assert.Contains("Hasta el 31/12/30", shown);
        }

        [Fact]
        public async Task Saving_where_I_parked_keeps_the_position_and_the_photo()
        {
            var screen = await Customers.StartAtHome(await Customers.Onboard(_backend, "dlr-1"));
            // Position and photo are set on the shared Phone before the tap, so the map centres on
            // this fix and the gallery picker returns this file.
            Phone.Gps = new Position(40.4531, -3.6883);
            Phone.PhotoFile = Customers.Picture();

            screen.Execute("tap Localiza tu Valvivia");
            Assert.Contains("map: centre 40.4531, -3.6883", screen.WaitFor("(LocalizationPage)"));
            // The camera icon opens an action sheet, and the two answers pick from the gallery and
            // confirm the choice, which yields Phone.PhotoFile.
            screen.Execute("tap ic_camera_photo");
            screen.Execute("answer Escoger de la galería");
            screen.Execute("answer Elegir");
            screen.Execute("tap Guardar localización");

            // Saving brings Home back with the tile changed to Ver ubicación guardada; a popup is
            // closed before the stored values are checked.
            Assert.Contains("tap \"Ver ubicación guardada\"", screen.WaitFor("Ver ubicación guardada"));
            Customers.ClosePopup(screen);
            // The coordinates are kept as strings in Preferences, hence the parse; if nothing were
            // saved, the empty default would make double.Parse throw.
            Assert.Equal(40.4531, double.Parse(Preferences.Get("VehicleLatitude", "")));
            Assert.Equal(-3.6883, double.Parse(Preferences.Get("VehicleLongitude", "")));
            // The photo path is kept in the Forms application properties under photoVehicleStoped,
            // not in Preferences.
            Assert.Equal(Phone.PhotoFile, Xamarin.Forms.Application.Current.Properties["photoVehicleStoped"]);
        }

        [Fact]
        public async Task Without_a_position_the_parking_spot_is_not_opened()
        {
            var screen = await Customers.StartAtHome(await Customers.Onboard(_backend, "dlr-1"));
            // With gps off the device gives no position, so opening the localization page must end
            // in the error alert instead.
            screen.Execute("gps off");

            screen.Execute("tap Localiza tu Valvivia");

            var shown = screen.WaitFor("Error inesperado obteniendo la localización del dispositivo.");
            Assert.Contains("Error inesperado obteniendo la localización del dispositivo.", shown);
            Assert.DoesNotContain("(LocalizationPage)", shown);
            screen.Execute("answer Aceptar");
        }

        [Theory]
        [InlineData("Sí", true)]
        [InlineData("No", false)]
        public async Task A_saved_parking_spot_is_shown_where_it_was_saved_and_finished_after_the_confirmation(string answer, bool finished)
        {
            var customer = await Customers.Onboard(_backend, "dlr-1");
            // beforeStart writes the saved spot before the app starts, so Home reads it at startup
            // and offers Ver ubicación guardada instead of the locate tile.
            var screen = await Customers.StartAtHome(customer, beforeStart: () =>
            {
                Preferences.Set("VehicleLatitude", 40.4531.ToString());
                Preferences.Set("VehicleLongitude", (-3.6883).ToString());
                Preferences.Set("VehicleDateTime", "2025-06-01 10:00:00");
                Preferences.Set("VehicleAddress", "Calle de Alcalá 512\n");
            });
            // The device is put somewhere other than the saved spot, so the map assertions prove
            // the page centres on the saved position, not on the current fix.
            Phone.Gps = new Position(41.3925, 2.133);

            screen.WaitFor("Ver ubicación guardada");
            screen.Execute("tap Ver ubicación guardada");
            var shown = screen.WaitFor("(LocalizationPage)");
            Assert.Contains("map: centre 40.4531, -3.6883", shown);
            Assert.Contains("pin \"Mi Valvivia\": 40.4531, -3.6883", shown);
            screen.Execute("tap Finalizar");
            Assert.Contains("? alert \"Atención\"", screen.WaitFor("¿Estas seguro que deseas finalizar la visualización de tu última ubicación guardada?"));
            // Sí ends the display of the saved spot and returns to Home; No keeps the spot and
            // leaves the localization page open.
            screen.Execute("answer " + answer);

            if (finished)
            {
                Assert.Contains("tap \"Localiza tu Valvivia\"", screen.WaitFor("Localiza tu Valvivia\""));
                Customers.ClosePopup(screen);
            }
            else
                Assert.Contains("(LocalizationPage)", screen.Render());
            // Finishing removes VehicleLatitude, so the not_set default comes back; after No the
            // stored latitude is still there.
            Assert.Equal(finished, Preferences.Get("VehicleLatitude", "not_set") == "not_set");
        }

        [Fact]
        public async Task Clean_and_safe_opens_the_health_measures()
        {
            var screen = await Customers.StartAtHome(await Customers.Onboard(_backend, "dlr-1"));

            // Execute returns the render after the tap; the external link appears as an Abre: line
            // rather than leaving the app.
            var shown = screen.Execute("tap Conocer más detalles >");

            Assert.Contains("Abre: https://www.carbrand.example/es/web/es/tools/navigation/layer/covid/medidas.html", shown);
        }

        [Fact]
        public async Task The_install_popup_opens_the_store_and_back_closes_it()
        {
            // closePopup: false keeps the install popup that StartAtHome would otherwise close.
            var screen = await Customers.StartAtHome(await Customers.Onboard(_backend, "dlr-1"), closePopup: false);
            Assert.Contains("¡Te esperamos en la app myValvivia&Me!", screen.WaitFor("(AlertPopupPage)"));

            // Only the store prefix is checked, so the app id after id= is not pinned.
            Assert.Contains("Abre: https://play.google.com/store/apps/details?id=", screen.Execute("tap Instalar"));

            Assert.DoesNotContain("(AlertPopupPage)", screen.Execute("back"));
        }

        [Fact]
        public async Task An_active_home_notice_is_shown_once()
        {
            var screen = await Customers.StartAtHome(await Customers.Onboard(_backend, "dlr-1"));
            // The notice is switched on after Home has loaded, so only the tab round trip below
            // makes Home fetch and show it.
            Backend.Get<IAlertsService>().Alerts.Find(a => a.Name == "TextHomeCovid19").IsActive = true;

            screen.Execute("tab 1");
            screen.Execute("tab 0");
            Assert.Contains("Nuestros talleres aplican medidas de limpieza y desinfección en cada vehículo.", screen.WaitFor("Medidas de seguridad"));
            screen.Execute("answer Aceptar");
            Customers.ClosePopup(screen);
            screen.Execute("tab 1");
            screen.Execute("tab 0");

            // On the second return the popup appears without the notice, which shows the notice is
            // given only once; back then closes the popup.
            Assert.DoesNotContain("Medidas de seguridad", screen.WaitFor("(AlertPopupPage)"));
            screen.Execute("back");
        }

        [Fact]
        public async Task An_active_dealer_notice_is_shown_on_the_dealer_tab()
        {
            var screen = await Customers.StartAtHome(await Customers.Onboard(_backend, "dlr-1"));
            // The dealer notice is switched on before the dealer tab is opened, so opening it
            // shows the notice.
            Backend.Get<IAlertsService>().Alerts.Find(a => a.Name == "TextDealerCovid19").IsActive = true;

            screen.Execute("tab 2");

            Assert.Contains("Te recomendamos pedir cita previa antes de acudir al concesionario.", screen.WaitFor("Atención en el concesionario"));
            screen.Execute("answer Aceptar");
        }

        [Fact]
        public async Task Booking_at_a_dealer_without_slots_shows_the_server_notice_instead()
        {
            // dlr-5 is the dealer without bookable slots, so Cita Previa yields the server notice
            // and the app stays on HomePage.
            var screen = await Customers.StartAtHome(await Customers.Onboard(_backend, "dlr-5"));

            screen.Execute("tap Cita Previa");

            var shown = screen.WaitFor("Cita previa no disponible");
            Assert.Contains("Tu Servicio Oficial no admite ahora citas desde la aplicación.", shown);
            Assert.Contains("(HomePage)", shown);
            screen.Execute("answer Aceptar");
        }

        [Fact]
        public async Task The_appointment_tile_follows_the_booking_on_the_server()
        {
            var customer = await Customers.Onboard(_backend, "dlr-1");
            var customers = Backend.Get<ICustomerService>();
            // Loading the complete customer fills customers.Customer, whose Id and
            // FavoriteVehicleId the booking below needs.
            await customers.GetCompleteCustomerAsync(Backend.Get<IAuthenticationService>().Account.CustomerId);
            var dealers = Backend.Get<IDealerService>();
            // The availability window runs from now to now plus 10 × 86400000, and the first slot
            // returned is the one booked.
            var now = DateTime.UtcNow.ToUnixTime();
            var slots = await Backend.Get<IDealerAppointmentService>().GetDealerAvailabilitiesBookingModeAsync(
                new AvailabilityRequest { DealerId = "dlr-1", StartDate = now, EndDate = now + 10L * 86400000 });
            // The booking goes straight through the dealer service before Home starts, so Home has
            // to learn of it from the server and show Ver Cita Previa.
            var booked = await dealers.PostBookingConfirmAppointmentAsync(new ZalreRen.Library.Dtos.Appointment
            {
                CustomerId = customers.Customer.Id,
                DealerId = "dlr-1",
                VehicleId = customers.Customer.FavoriteVehicleId,
                Slot = slots[0].ToUnixTime(),
                Reason = new AppointmentOperation { Code = "MANT", Description = "Mantenimiento" },
            }, "taller@example.com");

            var screen = await Customers.StartAtHome(customer);
            Assert.Contains("tap \"Ver Cita Previa\"", screen.WaitFor("Ver Cita Previa"));

            // The cancellation needs only the booking Id and customer; the tab round trip then
            // reloads Home, which must fall back to Cita Previa and empty bookingAppointment.
            await Backend.Get<IDealerService>().PostBookingCancelAppointmentAsync(new ZalreRen.Library.Dtos.Appointment { Id = booked.Id, CustomerId = booked.CustomerId }, "taller@example.com");
            var shown = BackToHome(screen);

            Assert.Contains("tap \"Cita Previa\"", shown);
            Assert.Equal("", Preferences.Get("bookingAppointment", ""));
        }

        /// <summary>
        /// Rows set the slot 49 hours back, more than a day past, expecting it dropped, and 2 hours
        /// back, expecting it kept, for both stored keys.
        /// </summary>
        [Theory]
        [InlineData("bookingAppointment", -49, false)]
        [InlineData("bookingAppointment", -2, true)]
        [InlineData("dmsAppointment", -49, false)]
        [InlineData("dmsAppointment", -2, true)]
        public async Task A_stored_appointment_is_dropped_a_day_after_its_slot(string key, int hours, bool kept)
        {
            await Customers.StartAtHome(await Customers.Onboard(_backend, "dlr-1"));
            var home = Backend.Get<HomeViewModel>();
            var slot = DateTime.UtcNow.AddHours(hours).ToUnixTime();
            // The appointment is serialized with the app's own ISerializer so RestoreAppointment
            // can read it back; only the dmsAppointment entry carries a dealer slot and an
            // assessor.
            Preferences.Set(key, Backend.Get<ISerializer>().Serialize(new AppointmentResponse
            {
                Pincode = "R1234567",
                AppointmentDate = slot,
                DealerSlot = key == "dmsAppointment" ? new AssessorSlot { AssessorCode = "A101", From = slot, To = slot + 3600000 } : null,
                AssesorTo = key == "dmsAppointment" ? new Assessor { Code = "A101", Name = "Javier Ruiz" } : null,
                CustomerTo = new Customer { Id = "cus" },
                DealerTo = new Dealer { Id = "dlr-1", Name = "Valvivia Madrid Norte", Address = new Address() },
                VehicleTo = new CustomerVehicle { Id = "veh", Name = "Mi coche" },
                InterventionTO = new Intervention { Code = "I-MANT", Name = "Mantenimiento" },
            }));

            bool hasAppointment = false;
            // The view model calls run on the phone's main thread, and restoring must come first,
            // since the passed check works on the restored appointment.
            await Phone.MainThread.Run(() =>
            {
                home.RestoreAppointment();
                home.HandleAppointmentHasPassedIfNeeded();
                hasAppointment = home.HasAppointment;
            });

            Assert.Equal(kept, hasAppointment);
            // The stored key must be emptied together with the in-memory flag, and kept together
            // with it.
            Assert.Equal(kept, Preferences.Get(key, "") != "");
        }

        [Fact]
        public async Task The_assistance_tile_follows_the_assistance_on_the_server()
        {
            var screen = await Customers.StartAtHome(await Customers.Onboard(_backend, "dlr-1"));
            var customer = Backend.Get<ICustomerService>().Customer;
            var assistance = Backend.Get<IAssistanceService>();
            // mishaps[1] needs at least two mishaps from the service; the assistance is posted
            // straight to the server, not through the screen.
            var mishaps = await assistance.GetMihsaps();
            await assistance.PostAssistanceAsync(new Assistance
            {
                CustomerId = customer.Id,
                VehicleId = customer.FavoriteVehicleId,
                Mishap = mishaps[1],
                MishapLatitude = 40.4168f,
                MishapLongitude = -3.7038f,
            });

            // Opening and leaving the assistance page brings Home back, which must then show
            // Asistencia en camino.
            screen.Execute("tap Recibir Asistencia");
            screen.WaitFor("(AssistancePage)");
            screen.Execute("back");
            Assert.Contains("tap \"Asistencia en camino\"", screen.WaitFor("Asistencia en camino"));
            Customers.ClosePopup(screen);

            // The assigned assistance supplies the AssistanceAssignedId that the cancellation
            // takes as ServiceId.
            var assigned = await assistance.GetAssignedAssistanceAsync(customer.Id, customer.FavoriteVehicleId);
            await assistance.CancelAssistance(new AssistanceCancellationRequestTO { CustomerId = customer.Id, ServiceId = assigned.AssistanceAssignedId, VehicleId = customer.FavoriteVehicleId });
            var shown = BackToHome(screen);

            Assert.Contains("tap \"Recibir Asistencia\"", shown);
        }

        /// <summary>Goes to the vehicles tab and back to Home, so Home appears again, and closes the install popup.</summary>
        private static string BackToHome(Screen screen)
        {
            // Leaving for tab 1 and returning to tab 0 is what makes Home reload its tiles from
            // the server.
            screen.Execute("tab 1");
            screen.Execute("tab 0");
            Customers.ClosePopup(screen);
            return screen.Render();
        }
    }
}
