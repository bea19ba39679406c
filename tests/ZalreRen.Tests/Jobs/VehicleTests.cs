/*
 * Drives the vehicles tab through the same text-command Screen. Each test onboards a customer with
 * a vehicle, or uses StartWithSecondVehicle, which adds a second vehicle through the service
 * before the app starts. OpenVehicles then opens the tab, and the tests check rendered text and
 * the vehicles stored for the account. FillNewVehicle and Toasted share the add-vehicle form
 * steps, since a toast can arrive with a command's result or on a later screen. Customers.Number
 * turns a rendered label into the command number that type and tap need.
 */
using System.Linq;
using System.Threading.Tasks;
using DeviceStandIn;
using Xunit;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using Screen = DeviceScreen.Screen;

namespace ZalreRen.Tests.Jobs
{
    /// <summary>
    /// The vehicles tab: see, add, edit, delete and mark a vehicle as favourite, and its
    /// ValviviaCam videos.
    /// </summary>
    [Collection("Backend")]
    public class VehicleTests
    {
        /// <summary>
        /// The collection fixture shared by every test in the Backend collection.
        /// </summary>
        private readonly Backend _backend;

        public VehicleTests(Backend backend)
        {
            _backend = backend;
        }

        [Fact]
        public async Task The_vehicles_tab_shows_my_vehicle()
        {
            // The vehicle name given here is the one the tab must show.
            var customer = await Customers.Onboard(_backend, "dlr-1", vehicleName: "Mi coche");
            var screen = await Customers.StartAtHome(customer);

            var shown = OpenVehicles(screen);

            Assert.Contains("label: Valvivia Urbano", shown);
            Assert.Contains("label: Mi coche", shown);
            Assert.Contains("label: " + customer.Plate, shown);
            Assert.Contains("label: VVA0VU1ZZ9", shown);
            // The only vehicle is shown as the favourite.
            Assert.Contains("image ic_favorite_white_selected", shown);
        }

        [Fact]
        public async Task A_vehicle_is_added_by_plate_with_its_model_vin_and_photo()
        {
            var screen = await Customers.StartAtHome(await Customers.Onboard(_backend, "dlr-1"));
            OpenVehicles(screen);
            // A fresh plate and a VIN built for the model code asserted below keep the new vehicle
            // apart from earlier runs.
            var plate = Customers.NewPlate();
            var vin = Customers.NewVin("VS3");
            Phone.PhotoFile = Customers.Picture();

            screen.Execute("tap Añadir vehículo");
            screen.WaitFor("Nuevo Valvivia");
            var typed = FillNewVehicle(screen, "Coche de Luis", plate);
            // An unknown plate leaves the VIN entry editable and tells the customer to type it.
            Assert.Contains("Numero de bastidor", Toasted(screen, typed, "Bastidor no encontrado. Introdúcelo manualmente."));
            // The VIN entry is found by its label, because its command number changes with the
            // form.
            screen.Execute("type " + Customers.Number(screen.Render(), "entry \"Numero de bastidor\"") + " " + vin);
            screen.Execute("tap ic_camera_new_valvivia");
            screen.Execute("answer Hacer una foto");
            screen.Execute("answer Disparar");
            screen.Execute("tap Aceptar");
            screen.WaitFor("Vehículo añadido correctamente");
            screen.Execute("answer Aceptar");

            // The carousel now holds two vehicles.
            Assert.Contains("carousel: position 0 of 2", screen.WaitFor("of 2"));
            var added = (await Vehicles()).Single(v => v.Plate == plate);
            // The model code and name come from the catalogue pick in FillNewVehicle.
            Assert.Equal(("VS3", "Valvivia Sedán 3", "Coche de Luis", vin), (added.ModelCode, added.ModelName, added.Name, added.Vin));
            Assert.NotNull(added.PhotoSrc);
        }

        [Fact]
        public async Task A_plate_of_the_registry_fills_the_vin()
        {
            var screen = await Customers.StartAtHome(await Customers.Onboard(_backend, "dlr-1"));
            OpenVehicles(screen);
            screen.Execute("tap Añadir vehículo");
            screen.WaitFor("Nuevo Valvivia");

            // This plate is one the registry knows, so the VIN is filled in and its entry becomes
            // read only.
            var shown = screen.Execute("type " + Customers.Number(screen.Render(), "entry \"Matrícula\"") + " M1234AB");

            // The toast may come with the typing result or on a later screen.
            shown = Toasted(screen, shown, "Bastidor encontrado.");
            Assert.Contains("Bastidor encontrado.", shown);
            Assert.Contains("entry \"Numero de bastidor\" (read only): VVA0U1LM3WX000606", shown);
        }

        /// <summary>
        /// An empty name with a full VIN breaks the all-fields rule, and a VIN one short of 17
        /// breaks the length rule.
        /// </summary>
        [Theory]
        [InlineData("", 17, "Se deben rellenar todos los campos.")]
        [InlineData("Coche de Luis", 16, "El bastidor es incorrecto, debe tener 17 dígitos.")]
        public async Task A_new_vehicle_needs_every_field_and_a_vin_of_17(string name, int vinLength, string alert)
        {
            var screen = await Customers.StartAtHome(await Customers.Onboard(_backend, "dlr-1"));
            OpenVehicles(screen);
            screen.Execute("tap Añadir vehículo");
            screen.WaitFor("Nuevo Valvivia");

            // With an empty name the driver entry is left blank.
            Toasted(screen, FillNewVehicle(screen, name, Customers.NewPlate()), "Bastidor no encontrado. Introdúcelo manualmente.");
            // Substring cuts a new VIN down to the length under test, so 16 leaves one character
            // out.
            screen.Execute("type " + Customers.Number(screen.Render(), "entry \"Numero de bastidor\"") + " " + Customers.NewVin("VS3").Substring(0, vinLength));
            screen.Execute("tap Aceptar");

            Assert.Contains(alert, screen.WaitFor(alert));
            screen.Execute("answer Aceptar");
            // Only the onboarding vehicle remains, so the refused form stored nothing.
            Assert.Single(await Vehicles());
        }

        [Fact]
        public async Task Editing_my_vehicle_saves_its_name_and_photo()
        {
            var screen = await Customers.StartAtHome(await Customers.Onboard(_backend, "dlr-1"));
            OpenVehicles(screen);
            Phone.PhotoFile = Customers.Picture();

            screen.Execute("tap ic_edit_car");
            var shown = screen.WaitFor("Editar mi Valvivia");
            // The favourite vehicle cannot be deleted.
            Assert.DoesNotContain("ic_delete_car_black", shown);
            screen.Execute("type " + Customers.Number(screen.Render(), "entry \"Conductor\"") + " Coche de Marta");
            // Tapping the model image opens the choice of photo source.
            screen.Execute("tap model_valvivia_urbano");
            screen.Execute("answer Escoger de la galería");
            screen.Execute("answer Elegir");
            screen.Execute("tap Aceptar");
            screen.WaitFor("Vehículo modificado correctamente");
            screen.Execute("answer Aceptar");

            Assert.Contains("label: Coche de Marta", screen.WaitFor("Coche de Marta"));
            // Single also checks that the edit changed the vehicle in place instead of adding one.
            var saved = (await Vehicles()).Single();
            Assert.Equal("Coche de Marta", saved.Name);
            Assert.NotNull(saved.PhotoSrc);
        }

        [Fact]
        public async Task Discarding_the_edit_of_my_vehicle_shows_its_stored_name_again()
        {
            var screen = await Customers.StartAtHome(await Customers.Onboard(_backend, "dlr-1"));
            OpenVehicles(screen);

            screen.Execute("tap ic_edit_car");
            screen.WaitFor("Editar mi Valvivia");
            screen.Execute("type " + Customers.Number(screen.Render(), "entry \"Conductor\"") + " Coche de Marta");
            screen.Execute("tap ic_onboarding_arrow_left_black");
            screen.WaitFor("¿Descartas la información introducida?");
            screen.Execute("answer Sí");

            // The typed name can still show while the tab reloads, so the wait lasts until the
            // page shows without it.
            var shown = Customers.WaitUntil(screen, s => s.Contains("(VehiclePage)") && !s.Contains("Coche de Marta"));
            Assert.DoesNotContain("Coche de Marta", shown);
            // The stored driver label shows again.
            Assert.Contains("label: Ana", shown);
        }

        [Theory]
        [InlineData("Sí", 1)]
        [InlineData("No", 2)]
        public async Task A_vehicle_is_deleted_only_after_the_confirmation(string answer, int left)
        {
            // Two vehicles are needed, because the favourite one offers no delete.
            var screen = await StartWithSecondVehicle();
            OpenVehicles(screen);

            // The swipe brings the second, non-favourite vehicle forward, so its edit page offers
            // delete.
            screen.Execute("swipe 1 1");
            screen.Execute("tap ic_edit_car");
            screen.WaitFor("Editar mi Valvivia");
            screen.Execute("tap ic_delete_car_black");
            Assert.Contains("? alert \"Atención\"", screen.WaitFor("¿Estas seguro que quieres eliminar este vehículo?"));
            screen.Execute("answer " + answer);

            // Only the confirmed case leaves a single vehicle.
            if (left == 1)
            {
                screen.WaitFor("Se ha eliminado el vehículo.");
                screen.Execute("answer Aceptar");
                // The tab shows again before its vehicles are reloaded.
                var shown = screen.WaitFor("carousel: position 0 of 1");
                Assert.Contains("(VehiclePage)", shown);
                Assert.Contains("label: Mi coche", shown);
            }
            else
            {
                // Declining keeps the edit page open.
                Assert.Contains("(VehicleDetailPage)", screen.Render());
            }
            Assert.Equal(left, (await Vehicles()).Count);
        }

        [Theory]
        [InlineData("discard")]
        [InlineData("delete")]
        public async Task Without_a_connection_a_discarded_edit_ends_its_reload_and_a_delete_says_it_failed(string action)
        {
            var screen = await StartWithSecondVehicle();
            OpenVehicles(screen);
            screen.Execute("swipe 1 1");
            screen.Execute("tap ic_edit_car");
            screen.WaitFor("Editar mi Valvivia");
            screen.Execute(action == "discard" ? "tap ic_onboarding_arrow_left_black" : "tap ic_delete_car_black");
            // Both actions first ask for a confirmation in an alert.
            screen.WaitFor("? alert");

            // The backend is unreachable only inside this block, so both the discard's reload and
            // the delete fail.
            using (Customers.Unreachable())
            {
                screen.Execute("answer Sí");
                if (action == "discard")
                {
                    // The vehicles tab comes back and stops loading once the reload has failed.
                    var shown = Customers.WaitUntil(screen, s => s.Contains("(VehiclePage)") && !s.Contains("busy"));
                    Assert.DoesNotContain("busy", shown);
                }
                else
                    Assert.Contains("? alert \"Error\": Error inesperado en la aplicación.", screen.WaitFor("Error inesperado"));
            }
            // The error alert is answered after the block, and the edit page stays open.
            if (action == "delete")
                Assert.Contains("(VehicleDetailPage)", screen.Execute("answer Aceptar"));
            // Neither case deleted anything.
            Assert.Equal(2, (await Vehicles()).Count);
        }

        [Fact]
        public async Task Marking_a_vehicle_as_favourite_puts_it_first_and_changes_the_home_promotions()
        {
            var screen = await StartWithSecondVehicle();
            OpenVehicles(screen);

            screen.Execute("swipe 1 1");
            screen.Execute("tap Marcar favorito");
            screen.WaitFor("Se ha cambiado el vehículo favorito.");
            screen.Execute("answer Aceptar");

            // The tab shows before its vehicles reload: wait for the reloaded carousel.
            var shown = screen.WaitFor("carousel: position 0 of 2");
            Assert.Contains("(VehiclePage)", shown);
            Assert.Contains("carousel: position 0 of 2", shown);
            Assert.Contains("label: Coche de Luis", shown);
            Assert.Contains("image ic_favorite_white_selected", shown);
            var customers = Backend.Get<ICustomerService>();
            // The second vehicle's id must now be stored as the customer's favourite.
            var favourite = (await Vehicles()).Single(v => v.Name == "Coche de Luis").Id;
            Assert.Equal(favourite, (await customers.GetCustomerByIdAsync(customers.Customer.Id)).FavoriteVehicleId);
            // The oil change promotion is for the Valvivia Urbano only.
            screen.Execute("tab 0");
            // Exactly one promotion offer shows in the popup for the new favourite; Single fails
            // on zero offers or several.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(screen.WaitFor("(AlertPopupPage)"), "tap \"Ver promoción\""));
            // Closes the popup.
            screen.Execute("back");
        }

        /// <summary>
        /// A plate with a recorded video lists it, while no plate gives the empty-list message.
        /// </summary>
        [Theory]
        [InlineData("5678FGH", "Valvivia Barcelona Diagonal | 03/09/2025 16:30")]
        [InlineData(null, "En estos momentos no hay ningún vídeo de Valvivia CAM disponible.")]
        public async Task ValviviaCam_lists_the_videos_of_my_vehicles(string plate, string shownText)
        {
            // The plate, when given, is passed to Onboard with the model code.
            var screen = await Customers.StartAtHome(await Customers.Onboard(_backend, "dlr-1", plate, "VS3"));
            try
            {
                OpenVehicles(screen);

                screen.Execute("tap Valvivia CAM");

                var shown = screen.WaitFor(shownText);
                Assert.Contains(shownText, shown);
                if (plate != null)
                    Assert.Contains("/valviviacam/watch/", screen.Execute("tap " + Customers.Number(screen.Render(), "Valvivia Barcelona Diagonal")));
                else
                    screen.Execute("answer Aceptar");
            }
            finally
            {
                // The seed plate is free again for another account.
                var customers = Backend.Get<ICustomerService>();
                // The favourite vehicle carries the seed plate; deleting it in finally runs even
                // when an assertion fails.
                if (plate != null)
                    await customers.DeleteCustomerVehicle(customers.Customer.Id, customers.Customer.FavoriteVehicleId);
            }
        }

        /// <summary>The onboarded customer also has a Valvivia Sedán 3 "Coche de Luis", added before the start.</summary>
        private async Task<Screen> StartWithSecondVehicle()
        {
            var customer = await Customers.Onboard(_backend, "dlr-1", vehicleName: "Mi coche");
            // The vehicle is posted before the app starts, so the tab loads both vehicles.
            var added = await Backend.Get<ICustomerService>().PostCustomerVehicleAsync(new CustomerVehicle
            {
                ModelCode = "VS3", ModelName = "Valvivia Sedán 3", Name = "Coche de Luis", Plate = Customers.NewPlate(), Vin = Customers.NewVin("VS3"),
            });
            // The response's Result carries the new id, and a missing id fails the test before the
            // app starts.
            Assert.NotNull(added.Result.Id);
            return await Customers.StartAtHome(customer);
        }

        private static string OpenVehicles(Screen screen)
        {
            screen.Execute("tab 1");
            return screen.WaitFor("(VehiclePage)");
        }

        /// <summary>Types the driver, picks the Valvivia Sedán 3 from the catalogue and types the plate.</summary>
        private static string FillNewVehicle(Screen screen, string name, string plate)
        {
            // An empty name leaves the driver entry blank for the all-fields test.
            if (name.Length > 0)
                screen.Execute("type " + Customers.Number(screen.Render(), "entry \"Conductor\"") + " " + name);
            // The arrow opens the model catalogue.
            screen.Execute("tap ic_arrow_assistance_home");
            screen.WaitFor("Selecciona tu modelo");
            screen.Execute("tap Valvivia Sedán 3");
            screen.Execute("tap Seleccionar");
            screen.WaitFor("(VehicleDetailPage)");
            // Returns the screen after typing the plate, which may already show the VIN lookup
            // toast.
            return screen.Execute("type " + Customers.Number(screen.Render(), "entry \"Matrícula\"") + " " + plate);
        }

        /// <summary>The screen that showed the toast: the one after the command, else the next one that shows it.</summary>
        private static string Toasted(Screen screen, string afterCommand, string toast)
        {
            // The wait is skipped when the command's own screen already has the toast, since a
            // later screen may no longer show it.
            var shown = afterCommand.Contains(toast) ? afterCommand : screen.WaitFor(toast);
            Assert.Contains(toast, shown);
            return shown;
        }

        private static async Task<System.Collections.Generic.List<CustomerVehicle>> Vehicles()
        {
            // The vehicles are read for the customer id of the account the authentication service
            // holds.
            return await Backend.Get<ICustomerService>().GetCustomerVehiclesByIdAsync(Backend.Get<IAuthenticationService>().Account.CustomerId);
        }
    }
}
