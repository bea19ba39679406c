/*
 * Drives the road assistance flow through a scripted device screen. Each test onboards a fresh
 * customer through the backend and opens the assistance page with AssistanceCustomer. It then
 * sends text commands such as tap, answer, gps and back, and asserts on the rendered text, often
 * checking the request status through IAssistanceService as well. StartAtAssistance must come
 * first: RequestFor taps a button on the assistance page, walks the confirmation and mishap
 * questions, and leaves waiting for the outcome to the caller. The tests share the "Backend" xUnit
 * collection, so they do not run in parallel.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DeviceStandIn;
using Xunit;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using Screen = DeviceScreen.Screen;

namespace ZalreRen.Tests.Jobs
{
    /// <summary>
    /// Road assistance (jobs G1-G6), from the home tab of a customer who finished the onboarding
    /// with a vehicle and a favourite dealer.
    /// </summary>
    [Collection("Backend")]
    public class AssistanceTests
    {
        /// <summary>
        /// Only passed to Customers.Onboard; service calls go through the static Backend.Get
        /// instead.
        /// </summary>
        private readonly Backend _backend;

        public AssistanceTests(Backend backend)
        {
            _backend = backend;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task G1_the_assistance_page_shows_the_favourite_vehicle_and_the_status_of_an_open_request(bool connected)
        {
            var customer = await Customers.Onboard(_backend);
            // Posts an open request straight to the service before the page is opened, so the page
            // finds an existing request in state "Pendiente" rather than asking for a mishap.
            await Backend.Get<IAssistanceService>().PostAssistanceAsync(new Assistance
            {
                CustomerId = customer.Id, VehicleId = customer.FavoriteVehicleId, MishapLatitude = 40.4168f, MishapLongitude = -3.7038f,
                Mishap = new Mihsaps { Code = "AVE", Description = "Avería" },
            });
            var screen = await AssistanceCustomer.StartAtAssistance(customer);

            // The label is vehicle name, plate and model; the name Ana and the model Valvivia
            // Urbano are the ones StartAtAssistance already waits for.
            Assert.Contains("label: Ana - " + customer.Plate + " - Valvivia Urbano", screen.Render());
            screen.Execute("tap Iniciar asistencia en carretera");
            // With a request already open, tapping start reports its status instead of starting a
            // new one.
            Assert.Contains("? alert \"Asistencia\": En estado: Pendiente", screen.WaitFor("En estado"));
            // Without a connection the request's location can't be read, which is told.
            using (connected ? null : Customers.Unreachable())
            {
                // A using over null is legal C# and disposes nothing, so only the disconnected
                // case runs under Unreachable. The answer is given inside the block so the
                // location lookup that follows it happens while the backend is unreachable.
                screen.Execute("answer Aceptar");
                if (connected)
                    Assert.Contains("label: En estado: Pendiente", screen.WaitFor("(AssistanceMapPage)"));
                else
                    Assert.Contains("? alert \"Asistencia\": No ha sido posible la localización de la asistencia", screen.WaitFor("No ha sido posible"));
            }
        }

        [Fact]
        public async Task G2_calling_hands_the_assistance_number_to_the_dialer()
        {
            var screen = await AssistanceCustomer.StartAtAssistance(await Customers.Onboard(_backend));

            // The dialer is observed as a toast carrying the tel: URI.
            Assert.Contains("toast: tel:900000000", screen.Execute("tap Llamar"));
        }

        /// <summary>
        /// With GPS on, the pin sits at the phone's position; with GPS off, it sits at the fallback
        /// coordinates 40.4155, -3.7074.
        /// </summary>
        [Theory]
        [InlineData(true, "40.4168, -3.7038")]
        [InlineData(false, "40.4155, -3.7074")]
        public async Task G3_a_request_posts_the_mishap_at_the_phones_position_or_the_fallback_address_and_opens_the_map(bool gpsOn, string position)
        {
            var customer = await Customers.Onboard(_backend);
            var screen = await AssistanceCustomer.StartAtAssistance(customer);
            // Set before RequestFor so the position is in place when the mishap is answered and
            // the request is posted.
            screen.Execute(gpsOn ? "gps 40.4168 -3.7038" : "gps off");

            screen = AssistanceCustomer.RequestFor(screen, "Avería");

            Assert.Contains("pin \"Valvivia Urbano\": " + position, screen.WaitFor("pin \"Valvivia Urbano\""));
            // Confirms through the backend that the request really was posted, not only that the
            // map opened.
            var assigned = await Backend.Get<IAssistanceService>().GetAssignedAssistanceAsync(customer.Id, customer.FavoriteVehicleId);
            Assert.Equal("Pendiente", assigned.Status);
        }

        [Fact]
        public async Task G4_the_map_follows_the_crane_and_keeps_the_apps_status_when_refreshed()
        {
            var screen = AssistanceCustomer.RequestFor(await AssistanceCustomer.StartAtAssistance(await Customers.Onboard(_backend)), "Accidente");
            var shown = screen.WaitFor("pin \"Asistencia\"");
            Assert.Contains("label: En estado: Pendiente", shown);
            Assert.Matches(@"label: \d+ min", shown);
            // Takes the whole crane pin line, coordinates included, so the wait below can tell
            // when the crane has moved.
            var crane = Regex.Match(shown, "pin \"Asistencia\": [^\n]*").Value;

            // The page refreshes every 30 seconds: the crane has moved on, the status reads the same.
            shown = Customers.WaitUntil(screen, s => !s.Contains(crane), 45);
            // Uses 45 rather than 30 so that at least one refresh lands inside the wait.
            Assert.Contains("pin \"Asistencia\"", shown);
            Assert.Contains("label: En estado: Pendiente", shown);
        }

        [Fact]
        public async Task G5_finishing_the_follow_up_cancels_the_request_and_clears_the_home_tile()
        {
            var customer = await Customers.Onboard(_backend);
            var screen = AssistanceCustomer.RequestFor(await AssistanceCustomer.StartAtAssistance(customer), "Otros/as");
            screen.WaitFor("(AssistanceMapPage)");

            // Finishing asks for confirmation first and then shows a notice; each needs its own
            // "answer Aceptar".
            screen.Execute("tap Finalizar");
            screen.WaitFor("? ");
            screen.Execute("answer Aceptar");
            Assert.Contains("Servicio de seguimiento de asistencia finalizado", screen.WaitFor("finalizado"));
            screen.Execute("answer Aceptar");

            // Back on the home page, the tile offers a new request again, which shows the old one
            // was cleared.
            Assert.Contains("tap \"Recibir Asistencia\"", screen.WaitFor("(HomePage)"));
            var assigned = await Backend.Get<IAssistanceService>().GetAssignedAssistanceAsync(customer.Id, customer.FavoriteVehicleId);
            Assert.Equal("Cancelado", assigned.Status);
            Customers.ClosePopup(screen);
        }

        /// <summary>
        /// Both leaving the question with back and answering Cancel must leave the map open and the
        /// request untouched.
        /// </summary>
        [Theory]
        [InlineData("back")]
        [InlineData("answer Cancel")]
        public async Task G5_dismissing_or_cancelling_the_finish_question_keeps_following(string command)
        {
            var customer = await Customers.Onboard(_backend);
            var screen = AssistanceCustomer.RequestFor(await AssistanceCustomer.StartAtAssistance(customer), "Avería");
            screen.WaitFor("(AssistanceMapPage)");

            screen.Execute("tap Finalizar");
            screen.WaitFor("? ");
            var shown = screen.Execute(command);

            Assert.Contains("(AssistanceMapPage)", shown);
            Assert.DoesNotContain("! error", shown);
            var assigned = await Backend.Get<IAssistanceService>().GetAssignedAssistanceAsync(customer.Id, customer.FavoriteVehicleId);
            // The status is still "Pendiente", so dismissing sent no cancellation.
            Assert.Equal("Pendiente", assigned.Status);
        }

        [Fact]
        public async Task G6_a_photo_of_the_damage_from_the_camera_is_shown()
        {
            var screen = await AssistanceCustomer.StartAtAssistance(await Customers.Onboard(_backend));
            // Phone settings are static and set before tapping, so the camera path meets granted
            // permissions and a picture to return.
            Phone.Permissions["Camera"] = true;
            Phone.Permissions["Storage"] = true;
            Phone.PhotoFile = Customers.Picture();

            screen.Execute("tap Enviar fotos");
            screen.WaitFor("(StatementCarImagePage)");
            screen.Execute("tap ic_camera_new_valvivia");
            screen.Execute("answer Cámara");
            // The "? photo" prompt stands for the camera; answering ok returns Customers.Picture,
            // stored under the app's Pictures folder.
            screen.WaitFor("? photo");

            Assert.Contains("image " + Path.Combine(Phone.DataFolder, "Pictures", "ZalreRen", "valvivia_vehicle.jpg"), screen.Execute("answer ok"));
        }

        [Fact]
        public async Task G3_cancelling_the_mishap_question_posts_nothing_and_goes_back()
        {
            var customer = await Customers.Onboard(_backend);
            var screen = await AssistanceCustomer.StartAtAssistance(customer);

            // "Cancelar" is one of the mishap answers, so the request is abandoned before anything
            // is posted.
            screen = AssistanceCustomer.RequestFor(screen, "Cancelar");

            Assert.Contains("La solicitud de asistencia ha sido cancelada.", screen.WaitFor("cancelada"));
            screen.Execute("answer Aceptar");
            screen.WaitFor("(HomePage)");
            var assigned = await Backend.Get<IAssistanceService>().GetAssignedAssistanceAsync(customer.Id, customer.FavoriteVehicleId);
            // "Sin asistencia" shows that no request exists for this vehicle.
            Assert.Equal("Sin asistencia", assigned.Status);
            Customers.ClosePopup(screen);
        }

        /// <summary>
        /// One case has no vehicle, the other has location denied; each expects the backend's
        /// refusal text in the alert.
        /// </summary>
        [Theory]
        [InlineData(false, true, "El vehículo no pertenece al cliente. Puedes iniciarla con una llamada.")]
        [InlineData(true, false, "No se ha podido obtener tu ubicación. Puedes iniciarla con una llamada.")]
        public async Task G3_a_refused_request_shows_the_backends_reason(bool withVehicle, bool locationAllowed, string reason)
        {
            var customer = await Customers.Onboard(_backend, withVehicle: withVehicle);
            // locationAllowed reaches StartAtHome, which decides whether the app may read the
            // location.
            var screen = await AssistanceCustomer.StartAtAssistance(customer, locationAllowed);

            screen = AssistanceCustomer.RequestFor(screen, "Accidente");

            Assert.Contains("? alert \"Asistencia no iniciada\": " + reason, screen.WaitFor("Asistencia no iniciada"));
        }

        [Fact]
        public async Task G1_the_page_follows_a_favourite_vehicle_changed_after_it_was_first_opened()
        {
            var customer = await Customers.Onboard(_backend);
            var screen = await AssistanceCustomer.StartAtAssistance(customer);
            // Leaves the assistance page with its back arrow, so the page has been opened once
            // before the favourite changes.
            screen.Execute("tap ic_onboarding_arrow_left_black");
            Customers.ClosePopup(screen);

            // As "Mi Valvivia" does: a second vehicle marked favourite, then the customer reloaded.
            var customers = Backend.Get<ICustomerService>();
            var plate = Customers.NewPlate();
            var added = await customers.PostCustomerVehicleAsync(new CustomerVehicle { Plate = plate, Name = "Luis", ModelName = "Valvivia Sport" });
            await customers.PutFavoriteVehicle(new CustomerFavoriteVehicle { CustomerId = customer.Id, VehicleId = added.Result.Id });
            // Reloads the customer so the app holds the new favourite before the page is opened
            // again.
            await customers.GetCustomerAsync();

            screen.Execute("tap Recibir Asistencia");
            // The page must show the new vehicle Luis, not the Ana it showed on first opening.
            Assert.Contains("label: Luis - " + plate + " - Valvivia Sport", screen.WaitFor("label: Luis"));
        }
    }

    /// <summary>The way of the assistance tests to the assistance page.</summary>
    internal static class AssistanceCustomer
    {
        /// <summary>Starts the app with the stored credentials and opens the assistance from the home tab.</summary>
        public static async Task<Screen> StartAtAssistance(Customers.Onboarded customer, bool locationAllowed = true)
        {
            var screen = await Customers.StartAtHome(customer, locationAllowed);
            screen.Execute("tap Recibir Asistencia");
            // Waiting for the vehicle label ties this helper to customers whose favourite vehicle
            // is named Ana, as Onboard gives.
            screen.WaitFor("label: Ana - ");
            return screen;
        }

        /// <summary>Starts a request and answers the mishap question.</summary>
        public static Screen RequestFor(Screen screen, string mishap)
        {
            screen.Execute("tap Iniciar asistencia en carretera");
            // The first question confirms that tracking starts; "Sí" moves on to the mishap
            // choice.
            screen.WaitFor("Vamos a iniciar el seguimiento");
            screen.Execute("answer Sí");
            // Asserts the four offered choices, so callers must pass one of Accidente, Avería,
            // Otros/as or Cancelar.
            Assert.Contains("[Accidente | Avería | Otros/as | Cancelar]", screen.WaitFor("Motivo de la asistencia"));
            // Returns right after answering; each test waits for the outcome it expects, such as
            // the map, an alert or the home page.
            screen.Execute("answer " + mishap);
            return screen;
        }
    }
}
