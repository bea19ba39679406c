/*
 * Drives the dealer tab on the device screen against the shared backend. Each test onboards a
 * fresh customer with a chosen favourite dealer and opens the dealer tab through
 * DealerStartOnDealerTab, or reaches a non-favourite dealer's page through the map with
 * DealerOpenOtherDealer. Actions that leave the app, such as dialling or opening directions, show
 * up as "toast:" lines that carry the target URI. The assertions compare rendered text with the
 * backend's dealer data: names, distances, prices, dates and phone numbers. Some tests also check
 * the services' state through Backend.Get.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZalreRen.Library.Contracts;
using ZalreRen.ViewModels;
using Screen = DeviceScreen.Screen;

namespace ZalreRen.Tests.Jobs
{
    /// <summary>
    /// The dealer tab (E1-E10): my dealer's page, the dealers map, the favourite, calling, directions,
    /// the chat, promotions, the service card, news and events, and asking for more information.
    /// </summary>
    [Collection("Backend")]
    public class DealerTests
    {
        /// <summary>
        /// Text put into the chat when asking about an item; the item's title is appended to it.
        /// </summary>
        private const string MoreInfo = "Me interesaría tener más información de: ";
        /// <summary>
        /// The Backend collection fixture handed in by xUnit.
        /// </summary>
        private readonly Backend _backend;

        public DealerTests(Backend backend)
        {
            _backend = backend;
        }

        [Fact]
        public async Task E1_the_dealer_tab_shows_my_dealer_its_manager_distance_promotions_services_and_publications()
        {
            // Customer whose favourite dealer is dlr-1.
            var screen = await DealerStartOnDealerTab(_backend, "dlr-1");

            var shown = screen.Render();
            Assert.Contains("Valvivia Madrid Norte", shown);
            Assert.Contains("Lunes a Viernes, de 08:30 a 18:30", shown);
            Assert.Contains("Servicio Oficial Valvivia favorito", shown);
            Assert.Contains("Lucía Fernández", shown);
            // Distances are shown with a decimal comma and two decimals.
            Assert.Contains("06,91 km", shown);
            Assert.Contains("15% | Revisión De Frenos", shown);
            Assert.Contains("Diagnosis completa", shown);
            // A publication is dated by its day, whatever the phone's time zone.
            Assert.Contains("03/02/25 | Nuevo horario de sábados", shown);
            Assert.Contains("17/05/25 | Jornada de puertas abiertas", shown);
        }

        [Fact]
        public async Task E2_the_map_finds_a_dealer_opens_its_page_and_going_back_keeps_my_dealer()
        {
            var screen = await DealerStartOnDealerTab(_backend, "dlr-1");

            // The search icon opens the dealers map.
            var shown = screen.Execute("tap ic_search_my_service_valvivia");
            shown = screen.WaitFor("(DealersMapPage)");
            Assert.Contains("pin \"Valvivia Bilbao Deusto\"", shown);
            // Customers.Number finds the element number of the search entry. Typing "barcelona"
            // narrows the list to one dealer.
            shown = screen.Execute("type " + Customers.Number(shown, "entry \"Búsqueda...\"") + " barcelona");
            Assert.Contains("list: 1 items", shown);
            // Tapping the list item shows that dealer's label with its distance; tapping the label
            // then opens its page.
            shown = screen.Execute("tap " + Customers.Number(shown, "item: Valvivia Barcelona Diagonal"));
            Assert.Contains("a 502,28 km", shown);
            screen.Execute("tap " + Customers.Number(shown, "tap \"Valvivia Barcelona Diagonal\""));
            // The distance is the last thing the page shows once it has loaded.
            shown = screen.WaitFor("tap \"502,28 km\"");
            Assert.Contains("Paso de ITV", shown);
            Assert.Contains("Valvivia Barcelona Diagonal", shown);
            Assert.Contains("Marcar favorito", shown);
            Assert.Contains("Jordi Puig", shown);

            // Two backs lead from the other dealer's page to the map and then to the tab, which
            // must still show the favourite dealer without an error.
            screen.Execute("back");
            shown = screen.Execute("back");
            Assert.DoesNotContain("! error", shown);
            Assert.Contains("Valvivia Madrid Norte", shown);
            Assert.Contains("Servicio Oficial Valvivia favorito", shown);
            // Booking from home or the tab starts from the favourite dealer, not the one looked at.
            Assert.Equal("dlr-1", Backend.Get<IDealerService>().CurrentDealer.Dealer.Id);
        }

        [Fact]
        public async Task E3_marking_another_dealer_as_favourite_moves_the_tab_home_and_chat_to_it()
        {
            var screen = await DealerOpenOtherDealer(_backend, "dlr-1", "Valvivia Barcelona Diagonal");

            // Changing the favourite takes a confirmation and then an acknowledged notice.
            var shown = screen.Execute("tap Marcar favorito");
            Assert.Contains("¿Quieres cambiar tu Servicio Oficial Valvivia favorito?", shown);
            screen.Execute("answer Sí");
            screen.WaitFor("Se ha actualizado tu Servicio Oficial Valvivia favorito.");
            screen.Execute("answer Aceptar");

            // Back on the tab, which loads the new favourite down to its distance.
            screen.WaitFor("Concesionario (DealerPage)");
            shown = screen.WaitFor("502,28 km");
            Assert.Contains("0 € | Neumáticos", shown);
            Assert.Contains("Valvivia Barcelona Diagonal", shown);
            Assert.Contains("Servicio Oficial Valvivia favorito", shown);
            // The previous dealer's promotion must be gone from the reloaded tab.
            Assert.DoesNotContain("Revisión De Frenos", shown);
            // The customer's favourite, the current dealer and the chat list must all have moved
            // to dlr-2.
            Assert.Equal("dlr-2", Backend.Get<ICustomerService>().Customer.FavoriteDealerId);
            Assert.Equal("dlr-2", Backend.Get<IDealerService>().CurrentDealer.Dealer.Id);
            Assert.Equal(new[] { "dlr-2" }, Backend.Get<ChatRoomViewModel>().ChatUsers.Select(c => c.DealerId).ToArray());

            // Home now shows the new dealer's promotion.
            screen.Execute("tab 0");
            Assert.Contains("Neumáticos | Disfrute de la oferta: 0 €", screen.WaitFor("Neumáticos"));
            // Home shows the new app's notice again; it is closed so it doesn't cover the next test.
            Customers.ClosePopup(screen);
        }

        /// <summary>
        /// Runs once for each of the four controls reserved for the favourite dealer.
        /// </summary>
        [Theory]
        [InlineData("Teléfono")]
        [InlineData("Ruta")]
        [InlineData("Chat")]
        [InlineData("Cita Previa")]
        public async Task E3_another_dealers_call_route_chat_and_booking_ask_first_and_no_leaves_all_as_it_was(string control)
        {
            var screen = await DealerOpenOtherDealer(_backend, "dlr-1", "Valvivia Barcelona Diagonal");

            // The question comes before the action. Answering No leaves the page unchanged and
            // launches nothing, since no toast appears.
            var shown = screen.Execute("tap " + control);
            Assert.Contains("Sólo puedes interactuar con tu Servicio Oficial Valvivia. ¿Quieres marcarlo como favorito?", shown);
            shown = screen.Execute("answer No");

            Assert.DoesNotContain("toast:", shown);
            Assert.Contains("Marcar favorito", shown);
            Assert.Equal("dlr-1", Backend.Get<ICustomerService>().Customer.FavoriteDealerId);
        }

        [Fact]
        public async Task E3_saying_yes_to_the_question_makes_the_dealer_my_favourite_and_its_phone_rings()
        {
            // Opens the page of a dealer that is not the favourite.
            var screen = await DealerOpenOtherDealer(_backend, "dlr-1", "Valvivia Barcelona Diagonal");

            // Answering yes to the call's question changes the favourite as the confirmation does.
            screen.Execute("tap Teléfono");
            screen.Execute("answer Sí");
            screen.WaitFor("Se ha actualizado tu Servicio Oficial Valvivia favorito.");
            screen.Execute("answer Aceptar");

            screen.WaitFor("Concesionario (DealerPage)");
            var shown = screen.WaitFor("502,28 km");
            Assert.Contains("Valvivia Barcelona Diagonal", shown);
            Assert.Contains("Servicio Oficial Valvivia favorito", shown);
            // On the reloaded tab the phone button dials the new favourite directly.
            Assert.Contains("toast: tel:930000202", screen.Execute("tap Teléfono"));
        }

        [Fact]
        public async Task E4_calling_my_dealer_opens_the_dialer_with_its_number()
        {
            var screen = await DealerStartOnDealerTab(_backend, "dlr-1");

            // The dialer is opened with a tel: URI built from the dealer's number.
            Assert.Contains("toast: tel:910000101", screen.Execute("tap Teléfono"));
        }

        [Fact]
        public async Task E5_directions_open_the_maps_address_of_my_dealer()
        {
            var screen = await DealerStartOnDealerTab(_backend, "dlr-1");

            // Directions open a maps search URL built from the dealer's coordinates.
            Assert.Contains("toast: Abre: https://www.google.com/maps/search/?api=1&query=40.4418,-3.629", screen.Execute("tap Ruta"));
        }

        [Fact]
        public async Task E6_the_chat_opens_my_dealers_room()
        {
            var screen = await DealerStartOnDealerTab(_backend, "dlr-1");

            // The chat button goes straight to the favourite dealer's room.
            screen.Execute("tap Chat");
            var shown = screen.WaitFor("(ChatPage)");
            Assert.Contains("Lucía Fernández", shown);
            Assert.Contains("Valvivia Madrid Norte", shown);
        }

        [Fact]
        public async Task E6_a_dealer_without_a_customer_manager_has_no_chat()
        {
            // Dealer dlr-5 has no customer manager.
            var screen = await DealerStartOnDealerTab(_backend, "dlr-5");

            screen.Execute("tap Chat");
            var shown = screen.WaitFor("no dispone de canal de Chat");
            // An alert explains that there is no chat channel, and no room is opened.
            Assert.Contains("? alert \"Chat\": Tu Servicio Oficial Valvivia no dispone de canal de Chat.", shown);
            Assert.DoesNotContain("(ChatPage)", shown);
        }

        [Fact]
        public async Task E7_promotions_list_and_detail_and_asking_opens_the_chat_with_its_title()
        {
            var screen = await DealerStartOnDealerTab(_backend, "dlr-1");

            // Each promotion row shows its price, title and validity date.
            screen.Execute("tap Promociones");
            var shown = screen.WaitFor("(PromoPage)");
            Assert.Contains("89 € | Cambio De Aceite | Hasta el 31/12/30", shown);
            screen.Execute("tap Revisión De Frenos");
            shown = screen.WaitFor("(PromoDetailPage)");
            Assert.Contains("Revisión del sistema de frenos con un 15% de descuento en mano de obra.", shown);

            // Asking about a promotion opens the manager's room with the prefilled text. Its title
            // there is capitalised differently from the list row.
            screen.Execute("tap Solicitar información");
            shown = screen.WaitFor("(ChatPage)");
            Assert.Contains("Lucía Fernández", shown);
            Assert.Contains(MoreInfo + "Revisión de frenos", shown);
        }

        [Fact]
        public async Task E7_asking_about_another_dealers_promotion_offers_to_call_that_dealer()
        {
            // Opens the page of a dealer that is not the favourite.
            var screen = await DealerOpenOtherDealer(_backend, "dlr-1", "Valvivia Sevilla Nervión");

            screen.Execute("tap Promociones");
            screen.WaitFor("(PromoPage)");
            screen.Execute("tap Pre-Itv");
            screen.WaitFor("(PromoDetailPage)");
            screen.Execute("tap Solicitar información");
            // For another dealer's promotion, asking offers a call instead of the chat.
            screen.WaitFor("¿Deseas llamar a este Servicio Oficial Valvivia?");

            // Accepting the offer dials that dealer's number.
            Assert.Contains("toast: tel:950000404", screen.Execute("answer Sí"));
        }

        [Fact]
        public async Task E8_the_service_card_shows_prices_free_ones_as_sin_coste_and_asking_opens_the_chat()
        {
            var screen = await DealerStartOnDealerTab(_backend, "dlr-1");

            screen.Execute("tap Carta de servicios");
            var shown = screen.WaitFor("(CardServicePage)");
            // A service without a price is shown as "sin coste" instead of an amount.
            Assert.Contains("Lavado interior y exterior | sin coste", shown);
            Assert.Contains("Diagnosis completa | 39 €", shown);
            screen.Execute("tap Diagnosis completa");
            shown = screen.WaitFor("(CardServiceDetailPage)");
            Assert.Contains("Comprobación electrónica de todos los sistemas del vehículo con informe detallado.", shown);

            screen.Execute("tap Solicitar información");
            Assert.Contains(MoreInfo + "Diagnosis completa", screen.WaitFor("(ChatPage)"));
        }

        [Fact]
        public async Task E9_news_and_events_lists_and_details_and_asking_opens_the_chat()
        {
            var screen = await DealerStartOnDealerTab(_backend, "dlr-1");

            screen.Execute("tap Noticias");
            screen.WaitFor("(NewsPage)");
            screen.Execute("tap Nuevo horario de sábados");
            var shown = screen.WaitFor("(NewsDetailPage)");
            Assert.Contains("03/02/25", shown);
            Assert.Contains("Desde este mes el taller atiende también los sábados de 9:00 a 13:00 con cita previa.", shown);
            // Two backs return from the detail and the news list to the dealer tab.
            screen.Execute("back");
            screen.Execute("back");

            screen.Execute("tap Eventos");
            screen.WaitFor("(EventsPage)");
            screen.Execute("tap Jornada de puertas abiertas");
            shown = screen.WaitFor("(EventsDetailPage)");
            Assert.Contains("17/05/25", shown);
            Assert.Contains("Conoce la nueva gama eléctrica", shown);

            screen.Execute("tap Solicitar información");
            Assert.Contains(MoreInfo + "Jornada de puertas abiertas", screen.WaitFor("(ChatPage)"));
        }

        [Fact]
        public async Task E10_asking_a_dealer_without_chat_offers_the_call()
        {
            // Dealer dlr-5 has no customer manager and therefore no chat.
            var screen = await DealerStartOnDealerTab(_backend, "dlr-5");

            screen.Execute("tap Carta de servicios");
            screen.WaitFor("(CardServicePage)");
            screen.Execute("tap Lavado interior y exterior");
            screen.WaitFor("(CardServiceDetailPage)");
            screen.Execute("tap Solicitar información");
            // Without a chat, asking about a service offers a call instead.
            Assert.Contains("¿Deseas llamar a este Servicio Oficial Valvivia?", screen.WaitFor("¿Deseas llamar"));

            // Accepting dials the dealer's number and opens no room.
            var shown = screen.Execute("answer Sí");
            Assert.Contains("toast: tel:940000505", shown);
            Assert.DoesNotContain("(ChatPage)", shown);
        }

        /// <summary>
        /// A customer who finished onboarding with the given favourite dealer, signed in on a new
        /// phone, with the app started on the dealer tab.
        /// </summary>
        internal static async Task<Screen> DealerStartOnDealerTab(Backend backend, string dealerId)
        {
            // Onboards a customer with the given favourite dealer, starts the app at home, then
            // switches to tab 2, the dealer tab.
            var screen = await Customers.StartAtHome(await Customers.Onboard(backend, dealerId));
            screen.Execute("tab 2");
            // The distance to the dealer comes last, once the tab has loaded.
            screen.WaitFor(" km\"");
            return screen;
        }

        /// <summary>Another dealer's page, opened from the map of the dealer tab.</summary>
        internal static async Task<Screen> DealerOpenOtherDealer(Backend backend, string favouriteId, string otherName)
        {
            // Starts from the favourite's tab, then searches the map for the other dealer's full
            // name, taps its list item and then its label.
            var screen = await DealerStartOnDealerTab(backend, favouriteId);
            screen.Execute("tap ic_search_my_service_valvivia");
            var shown = screen.WaitFor("(DealersMapPage)");
            shown = screen.Execute("type " + Customers.Number(shown, "entry \"Búsqueda...\"") + " " + otherName);
            shown = screen.Execute("tap " + Customers.Number(shown, "item: " + otherName));
            screen.Execute("tap " + Customers.Number(shown, "tap \"" + otherName + "\""));
            // Only a non-favourite dealer's page offers "Marcar favorito", so this confirms the
            // right page has opened.
            screen.WaitFor("Marcar favorito");
            // Its distance comes last, once the page has loaded.
            screen.WaitFor(" km\"");
            return screen;
        }
    }
}
