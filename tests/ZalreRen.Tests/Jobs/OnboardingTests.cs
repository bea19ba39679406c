/*
 * Walks a new customer through onboarding on the device screen: personal details, vehicle details
 * with the registry lookup and model catalogue, the VIN help, and the dealer choice from the list
 * or the map. Each step's validation alerts are checked along the way. Most tests reach a step
 * through helpers that chain in order: OnboardingStart signs in a fresh account and passes the
 * legal warning, OnboardingUserDetails reaches the vehicle step, and OnboardingVehicleDetails
 * reaches the dealer step. Other tests push a page directly with OnboardingPushed, or set
 * OnBoardViewModel fields and run its command. Tests that move the shared Phone GPS or close a
 * dealer on the server undo it in finally.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DeviceStandIn;
using Xamarin.Essentials;
using Xunit;
using ZalreRen.Library.Contracts;
using ZalreRen.ViewModels;
using ZalreRen.Views;
using Screen = DeviceScreen.Screen;

namespace ZalreRen.Tests.Jobs
{
    /// <summary>
    /// Onboarding of a new customer (jobs B1-B6), driven on the device screen against the backend
    /// stand-in.
    /// </summary>
    [Collection("Backend")]
    public class OnboardingTests
    {
        /// <summary>
        /// Alert texts shared by the validation theories; they are constants so InlineData
        /// attributes can use them.
        /// </summary>
        private const string FillAllFields = "Se deben rellenar todos los campos.";
        private const string NameTooShort = "Debes introducir un Nombre y Apellido que tengan como mínimo 2 caracteres.";
        private const string PhoneInvalid = "Debes introducir un número de teléfono válido de 9 cifras.";
        /// <summary>
        /// A 17-character VIN, the length the vehicle step accepts; the theory below shows a
        /// 16-character one being refused.
        /// </summary>
        private const string Vin17 = "VVA0U1AB2LM000109";

        private readonly Backend _backend;

        public OnboardingTests(Backend backend)
        {
            _backend = backend;
        }

        // ---------- B1 ----------

        [Fact]
        public async Task Personal_details_lead_to_the_vehicle_step()
        {
            var screen = await OnboardingStart();
            // Tapping next with every field empty must raise the fill-all alert before anything
            // else.
            screen.Execute("tap ic_onboarding_arrow_right");
            Assert.Contains(FillAllFields, screen.WaitFor("? alert"));
            screen.Execute("answer Aceptar");

            OnboardingUserDetails(screen);
            // The typed name lands in the OnBoardViewModel resolved through Backend.Get, which the
            // page is bound to.
            Assert.Equal("Ana", Backend.Get<OnBoardViewModel>().FirstName);
        }

        /// <summary>
        /// Each row breaks exactly one rule, in checking order: an empty field comes before name
        /// length, and name length before the phone, where eight digits or a letter fail the
        /// nine-digit rule.
        /// </summary>
        [Theory]
        [InlineData("", "Pérez", "612345678", FillAllFields)]
        [InlineData("A", "Pérez", "612345678", NameTooShort)]
        [InlineData("Ana", "P", "612345678", NameTooShort)]
        [InlineData("Ana", "Pérez", "61234567", PhoneInvalid)]
        [InlineData("Ana", "Pérez", "61234567a", PhoneInvalid)]
        public async Task Personal_details_are_checked_in_order(string firstName, string lastName, string mobile, string message)
        {
            var screen = await OnboardingPushed(() => new OnBoardUserPage(), "(OnBoardUserPage)");
            OnboardingType(screen, "Nombre", firstName);
            OnboardingType(screen, "Apellidos", lastName);
            OnboardingType(screen, "Móvil", mobile);

            screen.Execute("tap ic_onboarding_arrow_right");
            var shown = screen.WaitFor("? alert");
            Assert.Contains(message, shown);
            // On any failed check the app stays on OnBoardUserPage.
            Assert.Contains("(OnBoardUserPage)", shown);
        }

        // ---------- B2 ----------

        [Fact]
        public async Task A_plate_in_the_registry_fills_and_locks_the_VIN_another_leaves_it_to_type()
        {
            var screen = await OnboardingAtVehicle();

            // A plate known to the registry fills the VIN as read only, and the plate is stored
            // upper-cased: 1234bcd becomes 1234BCD.
            OnboardingType(screen, "Matrícula", "1234bcd");
            Assert.Contains("entry \"Número de bastidor\" (read only): VVA0U1AB2LM000101", screen.WaitFor("VVA0U1AB2LM000101"));
            Assert.Equal("1234BCD", Backend.Get<OnBoardViewModel>().Plate);

            // An unknown plate empties the VIN field and leaves it editable for typing.
            OnboardingTypePlate(screen, "9999ZZZ");
            Assert.Contains("entry \"Número de bastidor\": ", screen.Render());
            OnboardingType(screen, "Número de bastidor", Vin17);
            Assert.Equal(Vin17, Backend.Get<OnBoardViewModel>().VinNumber);

            // A plate with a space removes the VIN field and clears VinNumber.
            OnboardingType(screen, "Matrícula", "1234 BCD");
            Assert.DoesNotContain("Número de bastidor", screen.Render());
            Assert.Equal(string.Empty, Backend.Get<OnBoardViewModel>().VinNumber);
        }

        /// <summary>
        /// Rows cover in order an empty model, a one-letter driver, a plate with a space, an
        /// eight-character plate and a 16-character VIN; none may reach the dealer page.
        /// </summary>
        [Theory]
        [InlineData("Ana", "", "1234BCD", Vin17, FillAllFields)]
        [InlineData("A", "Valvivia Urbano", "1234BCD", Vin17, "Debes introducir un nombre de Conductor que tenga como mínimo 2 caracteres.")]
        [InlineData("Ana", "Valvivia Urbano", "1234 BC", Vin17, "La matrícula no debe contener espacios o caracteres no permitidos")]
        [InlineData("Ana", "Valvivia Urbano", "AB1234CD", Vin17, "La matrícula es incorrecta, debe tener 7 dígitos.")]
        [InlineData("Ana", "Valvivia Urbano", "1234BCD", "VVA0U1AB2LM00010", "El bastidor es incorrecto, debe tener 17 dígitos.")]
        public async Task Vehicle_details_are_checked_in_order(string owner, string model, string plate, string vin, string message)
        {
            // The fields are set on the view model directly and the dealer command runs on the
            // main thread, skipping the screens before it.
            var screen = Phones.StartNew();
            var onboarding = Backend.Get<OnBoardViewModel>();
            onboarding.Owner = owner;
            onboarding.ModelName = model;
            onboarding.Plate = plate;
            onboarding.VinNumber = vin;

            await Phone.MainThread.Run(() => onboarding.OnBoardDealerCommand.Execute(null));
            var shown = screen.WaitFor("? alert");
            Assert.Contains(message, shown);
            Assert.DoesNotContain("(OnBoardDealerPage)", shown);
        }

        // ---------- B3 ----------

        [Fact]
        public async Task The_model_is_picked_from_the_catalogue_and_handed_back()
        {
            var screen = await OnboardingAtVehicle();
            // The model entry is read only; the control numbered right after it is what opens the
            // catalogue.
            screen.Execute("tap " + (int.Parse(Customers.Number(screen.Render(), "entry \"Modelo\" (read only)")) + 1));
            Assert.Contains("Valvivia Urbano", screen.WaitFor("(ModelSelectionPage)"));

            screen.Execute("tap Seleccionar");
            // Seleccionar without a chosen model alerts, and this alert is answered with Ok, not
            // Aceptar.
            Assert.Contains("Debes seleccionar un vehículo.", screen.WaitFor("? alert"));
            screen.Execute("answer Ok");

            // Searching valvivia 3 narrows the list to a single model before it is picked.
            OnboardingType(screen, "Búsqueda...", "valvivia 3");
            Assert.Contains("list: 1 items", screen.Render());
            screen.Execute("tap Sedán 3");
            screen.Execute("tap Seleccionar");

            Assert.Contains("entry \"Modelo\" (read only): Valvivia Sedán 3", screen.WaitFor("(OnBoardVehiclePage)"));
            Assert.Equal("VS3", Backend.Get<OnBoardViewModel>().ModelCode);
        }

        /// <summary>
        /// Every search word must appear in the name, with case and extra spaces ignored: SUV  x7
        /// finds Valvivia SUV X7, while sedán urbano finds nothing because no name holds both
        /// words.
        /// </summary>
        [Theory]
        [InlineData("valvivia 3", "Valvivia Sedán 3")]
        [InlineData("SUV  x7", "Valvivia SUV X7")]
        [InlineData("sedán urbano", "")]
        public async Task The_model_search_keeps_the_names_with_every_word(string search, string names)
        {
            // The models must be loaded into the service before the search view model can filter
            // them.
            await Backend.Get<IVehicleModelsService>().GetVehicleModelsAsync();
            var models = Backend.Get<ModelSelectionViewModel>();
            models.Search = search;
            Assert.Equal(names, string.Join(",", models.VehicleModelsSearched.Select(m => m.ModelName)));
        }

        // ---------- B4 ----------

        [Fact]
        public async Task The_VIN_help_opens_from_the_vehicle_step_and_goes_back()
        {
            var screen = await OnboardingAtVehicle();
            // An unknown plate is typed first, so the VIN entry and its help icon are present.
            OnboardingType(screen, "Matrícula", "9999ZZZ");

            screen.Execute("tap ic_onboarding_vin_black");
            Assert.Contains("documentación técnica", screen.WaitFor("(OnBoardVinPage)"));
            screen.Execute("tap Aceptar");
            Assert.Contains("(OnBoardVehiclePage)", screen.WaitFor("(OnBoardVehiclePage)"));
        }

        // ---------- B5 ----------

        [Fact]
        public async Task Choosing_the_dealer_on_the_map_finishes_the_onboarding()
        {
            // The shared GPS position is saved here and restored in finally, since the test moves
            // the device.
            var gps = Phone.Gps;
            try
            {
                var screen = await OnboardingAtVehicle();
                var plate = Customers.NewPlate();
                // The device gets a position before the dealer step so the list can show
                // distances; the expected order puts Barcelona Diagonal first.
                screen.Execute("gps 41.39 2.17");
                OnboardingVehicleDetails(screen, plate);

                // The dealers are listed before the location is asked for; their distances come after the answer.
                screen.WaitFor("? permission");
                screen.Execute("answer Permitir");
                // Barcelona Diagonal must come with a km distance, then Valencia Puerto, then
                // Madrid Norte; [\s\S]* lets the match span lines.
                const string byDistance = @"item: Valvivia Barcelona Diagonal \| a [\d,]+ km[\s\S]*item: Valvivia Valencia Puerto[\s\S]*item: Valvivia Madrid Norte";
                // WaitUntil polls until the pattern matches, because the distances arrive only
                // after the permission answer.
                var shown = Customers.WaitUntil(screen, s => Regex.IsMatch(s, byDistance));
                Assert.Matches(byDistance, shown);
                screen.Execute("tap ic_onboarding_arrow_right");
                Assert.Contains("Debes seleccionar un Servicio Oficial Valvivia.", screen.WaitFor("? alert"));
                screen.Execute("answer Aceptar");

                // Searching 46023 leaves one dealer, and the delete icon clears the search back to
                // all five.
                OnboardingType(screen, "Búsqueda...", "46023");
                Assert.Contains("list: 1 items", screen.Render());
                screen.Execute("tap ic_delete_onboarding");
                Assert.Contains("list: 5 items", screen.Render());

                screen.Execute("tap ic_onboarding_map");
                screen.WaitFor("(DealersMapPage)");
                // Tapping the pin opens its label, and tapping the dealer name there picks the
                // dealer and returns to the list with the name in the search entry.
                screen.Execute("tap " + Customers.Number(screen.Render(), "pin \"Valvivia Valencia Puerto\""));
                screen.Execute("tap " + Customers.Number(screen.Render(), "tap \"Valvivia Valencia Puerto\""));
                Assert.Contains("entry \"Búsqueda...\": Valvivia Valencia Puerto", screen.WaitFor("(OnBoardDealerPage)"));

                screen.Execute("tap ic_onboarding_arrow_right");
                Assert.Contains("(HomePage)", screen.WaitFor("(HomePage)"));

                // The server record must hold dlr-3 as the favourite dealer, the mobile from the
                // personal step, and one vehicle with the new plate, the VIN and model VU1.
                var account = Backend.Get<IAuthenticationService>().Account;
                var customer = await Backend.Get<ICustomerService>().GetCompleteCustomerAsync(account.CustomerId);
                Assert.Equal("dlr-3", customer.Customer.FavoriteDealerId);
                Assert.Equal("612345678", customer.Customer.MobilePhone);
                Assert.Equal(new[] { plate + " " + Vin17 + " VU1" }, customer.Vehicles.Select(v => v.Plate + " " + v.Vin + " " + v.ModelCode));
                Assert.Equal("secreta1", await SecureStorage.GetAsync("Password"));
                Customers.ClosePopup(screen);
            }
            finally
            {
                Phone.Gps = gps;
            }
        }

        [Fact]
        public async Task Without_a_connection_the_last_step_says_so_and_stays()
        {
            var screen = await OnboardingAtVehicle();
            OnboardingVehicleDetails(screen, Customers.NewPlate());
            screen.WaitFor("? permission");
            screen.Execute("answer Permitir");
            screen.WaitFor("list: 5 items");
            // The dealer is picked while still connected, so only the final save meets the outage.
            screen.Execute("tap Valvivia Madrid Norte");

            // Customers.Unreachable cuts the connection only inside the using block; after Aceptar
            // the app must still be on the dealer step.
            using (Customers.Unreachable())
            {
                screen.Execute("tap ic_onboarding_arrow_right");
                Assert.Contains("? alert \"Error\": Error inesperado en la aplicación.", screen.WaitFor("Error inesperado"));
            }
            Assert.Contains("(OnBoardDealerPage)", screen.Execute("answer Aceptar"));
        }

        [Fact]
        public async Task The_map_with_location_denied_offers_the_settings()
        {
            // OnBoardDealerPage is pushed with argument 0 and asks for location at once.
            var screen = await OnboardingPushed(() => new OnBoardDealerPage(0), "? permission");
            screen.Execute("answer Denegar");
            // With location denied, all five dealers are still listed, but without km distances.
            Assert.DoesNotContain(" km |", screen.WaitFor("list: 5 items"));

            screen.Execute("tap ic_onboarding_map");
            Assert.Contains("? alert \"Permisos de Localización denegados.\"", screen.WaitFor("? alert"));
            // Sí leads to the settings prompt, and allowing location there lets the next map tap
            // open the map.
            screen.Execute("answer Sí");
            Assert.Contains("? permission \"Ajustes - Ubicación\"", screen.WaitFor("Ajustes"));
            screen.Execute("answer Permitir");

            screen.Execute("tap ic_onboarding_map");
            Assert.Contains("(DealersMapPage)", screen.WaitFor("(DealersMapPage)"));
        }

        [Fact]
        public async Task The_map_without_a_position_shows_the_location_error()
        {
            var gps = Phone.Gps;
            try
            {
                var screen = await OnboardingPushed(() => new OnBoardDealerPage(0), "? permission");
                screen.Execute("answer Permitir");
                screen.WaitFor("list: 5 items");
                // Location is allowed, but the position is switched off after the list loads, so
                // the map tap fails while getting the position.
                screen.Execute("gps off");

                screen.Execute("tap ic_onboarding_map");
                var shown = screen.WaitFor("? alert");
                Assert.Contains("Error inesperado obteniendo la localización del dispositivo.", shown);
                Assert.DoesNotContain("(DealersMapPage)", shown);
            }
            finally
            {
                Phone.Gps = gps;
            }
        }

        // ---------- B6 ----------

        [Fact]
        public async Task A_customer_whose_dealer_closed_chooses_another()
        {
            // The customer is onboarded on dlr-5, which is then closed on the server; finally
            // reopens it for later tests.
            var onboarded = await Customers.Onboard(_backend, "dlr-5");
            await OnboardingCloseDealer("dlr-5", true);
            try
            {
                // Signing in again and starting the app makes the app check the favourite dealer,
                // which no longer exists.
                await Customers.SignIn(onboarded.Email, allowed: false);
                var screen = Phones.Start();

                Assert.Contains("Su concesionario ya no existe, por favor selecciona otro.", screen.WaitFor("? alert"));
                screen.Execute("answer Aceptar");
                screen.WaitFor("? permission");
                screen.Execute("answer Permitir");
                // Only four dealers remain: Bilbao must not be listed, and there is no back arrow,
                // so a dealer has to be chosen.
                var shown = screen.WaitFor("list: 4 items");
                Assert.Contains("(OnBoardDealerPage)", shown);
                Assert.DoesNotContain("Bilbao", shown);
                Assert.DoesNotContain("ic_onboarding_arrow_left", shown);

                screen.Execute("tap Valvivia Madrid Norte");
                screen.Execute("tap ic_onboarding_arrow_right");
                Assert.Contains("(HomePage)", screen.WaitFor("(HomePage)"));
                var customer = await Backend.Get<ICustomerService>().GetCustomerByIdAsync(onboarded.Id);
                Assert.Equal("dlr-1", customer.FavoriteDealerId);
                Customers.ClosePopup(screen);
            }
            finally
            {
                await OnboardingCloseDealer("dlr-5", false);
            }
        }

        // ---------- helpers ----------

        /// <summary>A new active account with stored credentials, started and past the legal warning.</summary>
        private async Task<Screen> OnboardingStart()
        {
            // A fresh active account each time, so onboarding always starts from the personal
            // details.
            await Customers.SignIn(await _backend.NewActiveAccount(), allowed: false);
            var screen = Phones.Start();
            screen.WaitFor("(LegalWarningPage)");
            screen.Execute("scroll");
            screen.Execute("tap Aceptar");
            // After the warning either the user page or an alert may show first; an alert is
            // answered before waiting for the page.
            var shown = Customers.WaitUntil(screen, s => s.Contains("(OnBoardUserPage)") || s.Contains("? alert"));
            if (shown.Contains("? alert"))
                screen.Execute("answer Aceptar");
            Assert.Contains("(OnBoardUserPage)", screen.WaitFor("(OnBoardUserPage)"));
            return screen;
        }

        private async Task<Screen> OnboardingAtVehicle()
        {
            var screen = await OnboardingStart();
            OnboardingUserDetails(screen);
            return screen;
        }

        private static void OnboardingUserDetails(Screen screen)
        {
            OnboardingType(screen, "Nombre", "Ana");
            OnboardingType(screen, "Apellidos", "Pérez");
            OnboardingType(screen, "Móvil", "612345678");
            screen.Execute("tap ic_onboarding_arrow_right");
            Assert.Contains("(OnBoardVehiclePage)", screen.WaitFor("(OnBoardVehiclePage)"));
        }

        /// <summary>Fills the vehicle step with a plate the registry doesn't know and goes on to the dealers.</summary>
        private static void OnboardingVehicleDetails(Screen screen, string plate)
        {
            OnboardingType(screen, "Conductor", "Ana");
            // As in the catalogue test, the control right after the read-only model entry opens
            // the catalogue.
            screen.Execute("tap " + (int.Parse(Customers.Number(screen.Render(), "entry \"Modelo\" (read only)")) + 1));
            screen.WaitFor("(ModelSelectionPage)");
            screen.Execute("tap Valvivia Urbano");
            screen.Execute("tap Seleccionar");
            screen.WaitFor("(OnBoardVehiclePage)");
            // Typed through OnboardingTypePlate so the lookup's answer arrives before the VIN is
            // typed, instead of wiping it afterwards.
            OnboardingTypePlate(screen, plate);
            OnboardingType(screen, "Número de bastidor", Vin17);
            screen.Execute("tap ic_onboarding_arrow_right");
            Assert.Contains("(OnBoardDealerPage)", screen.WaitFor("(OnBoardDealerPage)"));
        }

        /// <summary>A new phone on the welcome page with the page pushed on top.</summary>
        private static async Task<Screen> OnboardingPushed(Func<Xamarin.Forms.Page> page, string shows)
        {
            var screen = Phones.StartNew();
            // The page is pushed on the main thread, on top of the page the new phone starts on.
            await Phone.MainThread.Run(() => Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(page()));
            screen.WaitFor(shows);
            return screen;
        }

        private static void OnboardingType(Screen screen, string placeholder, string text)
        {
            // Customers.Number finds the number of the entry with this placeholder in the current
            // render, and type writes the text into that entry.
            screen.Execute("type " + Customers.Number(screen.Render(), "entry \"" + placeholder + "\"") + " " + text);
        }

        /// <summary>
        /// Types a plate the registry doesn't know and lets the VIN lookup answer before going on,
        /// since its answer empties the VIN field.
        /// </summary>
        private static void OnboardingTypePlate(Screen screen, string plate)
        {
            // Quiet is widened to one second only for this typing and then put back, so the screen
            // waits longer for the lookup to settle.
            var quiet = screen.Quiet;
            screen.Quiet = TimeSpan.FromSeconds(1);
            OnboardingType(screen, "Matrícula", plate);
            screen.Quiet = quiet;
        }

        private static async Task OnboardingCloseDealer(string dealerId, bool closed)
        {
            // The signed-in account's bearer token authorises the call that marks the dealer
            // closed or open.
            var token = (await Backend.Get<IAuthenticationService>().Token()).AccessToken;
            using (var http = new HttpClient())
            {
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                // The call goes to the local backend at Backend.Port with a bodyless PUT, and
                // EnsureSuccessStatusCode throws on any failure status.
                var url = "http://127.0.0.1:" + Backend.Port + "/api/dealers/" + dealerId + "/closed/" + (closed ? "true" : "false");
                (await http.PutAsync(url, null)).EnsureSuccessStatusCode();
            }
        }
    }
}
