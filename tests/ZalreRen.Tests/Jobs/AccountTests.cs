/*
 * Runs the app on a scripted phone screen through first start, sign-in, registration, activation
 * mail, password recovery, acceptance of the terms and sign-out. Each test checks what the screen
 * shows and also what ends up in SecureStorage, Preferences and the backend. The helpers at the
 * bottom prepare accounts on the backend (active, pending, onboarded, with or without the terms
 * accepted) and bring the app either to a closed-popup Login or to a start with stored
 * credentials. Screen commands are plain strings such as "type N text", "tap label" and "answer
 * button", where N is a control's number in the rendered screen. All tests share the Backend
 * fixture of the "Backend" collection.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using DeviceStandIn;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using ZalreRen.DependencyServices;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Views;
using Screen = DeviceScreen.Screen;

namespace ZalreRen.Tests.Jobs
{
    /// <summary>
    /// First start, account and sign-in (jobs A1-A8 and M5), driven on the device screen against the
    /// backend stand-in.
    /// </summary>
    [Collection("Backend")]
    public class AccountTests
    {
        /// <summary>
        /// The app's own alert texts; the tests only check that they are contained, so any change
        /// to the app's wording has to be copied here.
        /// </summary>
        private const string FillAllFields = "Se deben rellenar todos los campos.";
        private const string ResendOffer = "¿Deseas recibir de nuevo el email de activación de cuenta?";
        private const string ResendDone = "El envío del email de activación de cuenta se ha realizado correctamente";

        /// <summary>
        /// Shared by the collection; it creates accounts and hands out the links of the mails the
        /// backend sends.
        /// </summary>
        private readonly Backend _backend;

        public AccountTests(Backend backend)
        {
            _backend = backend;
        }

        // ---------- A1 ----------

        [Fact]
        public async Task Skipping_the_last_slide_is_remembered_and_the_replay_returns_where_it_came_from()
        {
            // StartNew gives a first start, so the carousel opens on slide 0 of the 3 slides
            // instead of on Login.
            var screen = Phones.StartNew();
            Assert.Contains("carousel: position 0 of 3", screen.Render());
            Assert.Contains("Recibe atención personalizada", screen.Execute("swipe 1 2"));
            // The delete icon skips the remaining slides; the skip has to be stored for the next
            // start to open on Login.
            screen.Execute("tap ic_delete_onboarding");
            Assert.Contains("(LoginPage)", screen.WaitFor("(LoginPage)"));

            // Start without a new phone: the skip was remembered, so Login opens directly and the
            // carousel never shows.
            screen = Phones.Start();
            Assert.Contains("(LoginPage)", screen.Render());
            Customers.ClosePopup(screen);

            // The slides are pushed on the current navigation stack on the main thread, as a
            // replay from inside the app; skipping them has to pop back to Login, where they were
            // pushed from.
            await Phone.MainThread.Run(() => Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new WelcomePage(1)));
            Assert.Contains("(WelcomePage)", screen.WaitFor("(WelcomePage)"));
            screen.Execute("tap ic_delete_onboarding");
            Assert.Contains("(LoginPage)", screen.WaitFor("(LoginPage)"));
            Customers.ClosePopup(screen);
        }

        // ---------- A2 ----------

        [Fact]
        public async Task Logging_in_stores_the_credentials_and_runs_the_common_flow()
        {
            // The terms are accepted and onboarding is done, so nothing stands between the login
            // and Home.
            var email = await AccountOnboarded(_backend, rgpd: true);
            var screen = AccountStartAtLogin();

            // Fields 4 and 6 are the email and password entries as the Login render numbers them.
            screen.Execute("type 4 " + email);
            screen.Execute("type 6 secreta1");
            screen.Execute("tap Entrar");

            Assert.Contains("(HomePage)", screen.WaitFor("(HomePage)"));
            Assert.Equal(email, await SecureStorage.GetAsync("UserName"));
            Assert.Equal("secreta1", await SecureStorage.GetAsync("Password"));
            // The stored CustomerId has to be the one the app's authentication service received
            // for this login.
            Assert.Equal(Backend.Get<IAuthenticationService>().Account.CustomerId, await SecureStorage.GetAsync("CustomerId"));
            AccountLeaveHome(screen);
        }

        [Theory]
        [InlineData("", "secreta1", FillAllFields)]
        [InlineData("{email}", "", FillAllFields)]
        [InlineData("{email}", "otraclave", "Usuario o contraseña incorrectos.")]
        [InlineData("nadie@example.com", "secreta1", "Usuario o contraseña incorrectos.")]
        public async Task Login_refuses_empty_fields_and_shows_the_servers_message(string email, string password, string message)
        {
            // The account is created for every row, even the rows that never type it.
            var account = await _backend.NewActiveAccount();
            var screen = AccountStartAtLogin();

            // An empty row value leaves the field untouched, so the app sees it blank; "{email}"
            // becomes the new account.
            if (email.Length > 0)
                screen.Execute("type 4 " + email.Replace("{email}", account));
            if (password.Length > 0)
                screen.Execute("type 6 " + password);
            screen.Execute("tap Entrar");

            // The alert is titled "Atención" in every row, and an unknown email gets the same text
            // as a wrong password.
            Assert.Contains("\"Atención\": " + message, screen.WaitFor(message));
            Assert.Contains("(LoginPage)", screen.Execute("answer Aceptar"));
            // A refused login stores nothing.
            Assert.Null(await SecureStorage.GetAsync("UserName"));
        }

        // ---------- A3 and M5 ----------

        [Theory]
        [InlineData(true, "secreta1", "(HomePage)")]
        [InlineData(false, "secreta1", "(OnBoardUserPage)")]
        [InlineData(true, "otraclave", "(LoginPage)")]
        public async Task A_start_with_stored_credentials_goes_where_the_account_needs(bool onboarded, string storedPassword, string page)
        {
            // A not-onboarded account has the terms accepted but no onboarding, so its start lands
            // on OnBoardUserPage.
            var email = onboarded ? await AccountOnboarded(_backend, rgpd: true) : await AccountNotOnboarded(_backend);

            // The stored password may be wrong ("otraclave"); the start then has to fall back to
            // Login.
            var screen = await AccountStartSignedIn(email, storedPassword);

            Assert.Contains(page, screen.WaitFor(page));
            // Only an account still to onboard loses its stored credentials on the way.
            Assert.Equal(onboarded ? email : null, await SecureStorage.GetAsync("UserName"));
            // The welcome slides count as seen on every path, so none of these starts shows the
            // carousel.
            Assert.True(Preferences.Get("OnBoardSeen", false));
            // Each landing page leaves its own prompt or popup, and it has to be cleared before
            // the test ends.
            if (page == "(HomePage)")
                AccountLeaveHome(screen);
            if (page == "(LoginPage)")
                Customers.ClosePopup(screen);
        }

        [Fact]
        public async Task An_outdated_version_shows_the_update_alert_and_opens_the_store()
        {
            var email = await AccountOnboarded(_backend, rgpd: true);
            Phones.StartNew();
            // The registered device info is kept so the finally block can put it back; otherwise
            // later tests would run as the older build.
            var installed = Backend.Get<IDeviceInfo>();
            // The app's device info now reports version 0.9.0, which the backend answers with the
            // forced update alert.
            DependencyService.RegisterSingleton<IDeviceInfo>(new AccountOlderBuild(installed));
            try
            {
                var screen = await AccountStartSignedIn(email, "secreta1");

                var shown = screen.WaitFor("Actualización necesaria");
                Assert.Contains("? alert \"Actualización necesaria\": Es necesario actualizar la aplicación ZalreRen Service.", shown);
                shown = screen.Execute("answer Aceptar");
                Assert.Contains("toast: https://play.google.com/store/apps/details?id=com.example.companionapp", shown);
                // The flow stops there.
                Assert.Contains("(LoadingPage)", screen.Execute("wait 1"));
            }
            finally
            {
                DependencyService.RegisterSingleton(installed);
            }
        }

        // ---------- A4 ----------

        [Fact]
        public async Task Registering_accepts_the_terms_and_sends_the_activation_mail()
        {
            // A random address, so the registration never meets an existing account.
            var email = AccountNewEmail();
            var screen = AccountStartAtLogin();
            screen.Execute("tap Registrar");
            screen.WaitFor("(RegisterPage)");

            // On RegisterPage, 6, 7 and 8 are the email, password and repeat entries, and 10 is
            // the register button.
            screen.Execute("type 6 " + email);
            screen.Execute("type 7 secreta1");
            screen.Execute("type 8 secreta1");
            screen.Execute("tap 10");
            Assert.Contains("(LegalWarningPage)", screen.WaitFor("(LegalWarningPage)"));
            // The accept button only appears once the text is scrolled, as the terms test below
            // confirms.
            screen.Execute("scroll");
            screen.Execute("tap Aceptar");

            Assert.Contains("\"Registro completado\"", screen.WaitFor("Registro completado"));
            Assert.Contains("(LoginPage)", screen.Execute("answer Aceptar"));
            Customers.ClosePopup(screen);

            // Fetching the activation link activates the account; a failed request throws from
            // EnsureSuccessStatusCode.
            using (var http = new HttpClient())
                (await http.GetAsync(_backend.LinkFor(email))).EnsureSuccessStatusCode();
            // After activation the backend login reports the terms as accepted during
            // registration.
            Assert.True((await AccountLogin(email, "secreta1")).Rgpd);
        }

        /// <summary>
        /// The password rows test the bounds: 6 characters ("secre5") and 12 ("secreta12345") pass
        /// to the terms page, while 5 ("abcde") and 13 ("secreta123456") are refused.
        /// </summary>
        [Theory]
        [InlineData("", "secreta1", "secreta1", FillAllFields)]
        [InlineData("{new}", "secreta1", "", FillAllFields)]
        [InlineData("{new}", "secre5", "secre5", "(LegalWarningPage)")]
        [InlineData("{new}", "abcde", "abcde", "La contraseña debe tener entre 6 y 12 caracteres.")]
        [InlineData("{new}", "secreta12345", "secreta12345", "(LegalWarningPage)")]
        [InlineData("{new}", "secreta123456", "secreta123456", "La contraseña debe tener entre 6 y 12 caracteres.")]
        [InlineData("{new}", "secreta1", "secreta2", "Las contraseñas no coinciden.")]
        [InlineData("{active}", "secreta1", "secreta1", "Ya existe una cuenta registrada con el email")]
        public async Task Registering_checks_the_fields_and_shows_the_servers_message(string email, string password, string repeat, string shown)
        {
            // "{new}" becomes a fresh address, "{active}" becomes an existing active account, and
            // an empty value stays empty.
            email = email.Replace("{new}", AccountNewEmail());
            if (email == "{active}")
                email = await _backend.NewActiveAccount();
            var screen = AccountStartAtLogin();
            screen.Execute("tap Registrar");
            screen.WaitFor("(RegisterPage)");

            if (email.Length > 0)
                screen.Execute("type 6 " + email);
            if (password.Length > 0)
                screen.Execute("type 7 " + password);
            if (repeat.Length > 0)
                screen.Execute("type 8 " + repeat);
            screen.Execute("tap 10");

            Assert.Contains(shown, screen.WaitFor(shown));
            // A row expecting a page name (starting with "(") means the fields passed, so there is
            // no alert to check.
            if (shown.StartsWith("("))
                return;
            // Otherwise the refusal is an "Atención" alert, and answering it keeps RegisterPage.
            Assert.Contains("\"Atención\": " + shown, screen.Render());
            Assert.Contains("(RegisterPage)", screen.Execute("answer Aceptar"));
        }

        [Theory]
        [InlineData("login", "? alert \"Atención\": No ha sido posible iniciar sesión.", "(LoginPage)")]
        [InlineData("register", "? alert \"Registro no completado\": No ha sido posible hacer el registro.", "(RegisterPage)")]
        [InlineData("change password", "? alert \"Error\": Error inesperado en la aplicación.", "(ChangePasswordPage)")]
        public async Task Without_a_connection_signing_in_registering_and_recovering_say_so_and_stay(string from, string shown, string page)
        {
            var email = await _backend.NewActiveAccount();
            var screen = AccountStartAtLogin();
            // The fields are filled while the backend is reachable, and only the final tap happens
            // inside the unreachable scope.
            string send;
            if (from == "login")
            {
                screen.Execute("type 4 " + email);
                screen.Execute("type 6 secreta1");
                send = "tap Entrar";
            }
            else if (from == "register")
            {
                screen.Execute("tap Registrar");
                screen.WaitFor("(RegisterPage)");
                screen.Execute("type 6 " + AccountNewEmail());
                screen.Execute("type 7 secreta1");
                screen.Execute("type 8 secreta1");
                send = "tap 10";
            }
            else
            {
                screen.Execute("tap Cambiar contraseña");
                screen.WaitFor("(ChangePasswordPage)");
                screen.Execute("type 6 " + email);
                send = "tap Cambiar";
            }

            // While the scope is open the backend can't be reached; disposing it restores the
            // connection before the alert is answered.
            using (Customers.Unreachable())
            {
                screen.Execute(send);
                Assert.Contains(shown, screen.WaitFor(shown));
            }
            // Each flow stays on the page it was sent from, and nothing is stored.
            Assert.Contains(page, screen.Execute("answer Aceptar"));
            Assert.Null(await SecureStorage.GetAsync("UserName"));
        }

        // ---------- A5 ----------

        [Theory]
        [InlineData("login")]
        [InlineData("register")]
        [InlineData("change password")]
        public async Task A_pending_account_is_offered_the_activation_mail_again(string from)
        {
            var email = AccountNewEmail();
            // The account is registered through the library with quick sign-in and never
            // activated, so it stays pending.
            var authentication = Backend.Get<IAuthenticationService>();
            // Authenticate runs first, as it does before every direct library call in this class.
            await authentication.Authenticate();
            await authentication.RegisterQuickSignIn(email, "secreta1", new ZalreRen.Library.Dtos.Device());
            // The first activation link is kept so the resend can be shown to produce a different
            // one.
            var firstLink = _backend.LinkFor(email);
            var screen = AccountStartAtLogin();

            if (from == "login")
            {
                screen.Execute("type 4 " + email);
                screen.Execute("type 6 secreta1");
                screen.Execute("tap Entrar");
            }
            else if (from == "register")
            {
                screen.Execute("tap Registrar");
                screen.WaitFor("(RegisterPage)");
                screen.Execute("type 6 " + email);
                screen.Execute("type 7 secreta1");
                screen.Execute("type 8 secreta1");
                screen.Execute("tap 10");
            }
            else
            {
                screen.Execute("tap Cambiar contraseña");
                screen.WaitFor("(ChangePasswordPage)");
                screen.Execute("type 6 " + email);
                screen.Execute("tap Cambiar");
            }

            Assert.Contains("La cuenta " + email + " está pediente de activar. " + ResendOffer, screen.WaitFor(ResendOffer));
            screen.Execute("answer Sí");
            Assert.Contains(ResendDone, screen.WaitFor(ResendDone));
            screen.Execute("answer Aceptar");
            Assert.Contains("(LoginPage)", screen.WaitFor("(LoginPage)"));
            // Register and change password go back to Login, which opens its popup again.
            if (from != "login")
                Customers.ClosePopup(screen);

            // The resent mail carries a new link, and that new link activates the account.
            var link = _backend.LinkFor(email);
            Assert.NotEqual(firstLink, link);
            using (var http = new HttpClient())
                (await http.GetAsync(link)).EnsureSuccessStatusCode();
            // Once activated, the login returns a CustomerId.
            Assert.NotNull((await AccountLogin(email, "secreta1")).CustomerId);
        }

        // ---------- A6 ----------

        [Fact]
        public async Task Recovering_the_password_sends_the_mail_with_a_new_password()
        {
            var email = await _backend.NewActiveAccount();
            var screen = AccountStartAtLogin();
            screen.Execute("tap Cambiar contraseña");
            screen.WaitFor("(ChangePasswordPage)");

            screen.Execute("type 6 " + email);
            screen.Execute("tap Cambiar");

            // The wait matches a prefix, and the assert then checks the whole text.
            Assert.Contains("Te hemos enviado un e-mail con las instrucciones para recuperar tu contraseña.", screen.WaitFor("Te hemos enviado"));
            Assert.Contains("(LoginPage)", screen.Execute("answer Aceptar"));
            Customers.ClosePopup(screen);
            using (var http = new HttpClient())
            {
                // The recovery mail's page tells the new password, so it is read as text and not
                // just requested.
                var page = await http.GetStringAsync(_backend.LinkFor(email));
                Assert.Contains("Tu nueva contraseña es", page);
            }
        }

        /// <summary>
        /// An empty email is refused on the page itself; an unknown one is answered by the backend
        /// and sends the app back to Login.
        /// </summary>
        [Theory]
        [InlineData("", "Debes rellenar todos los campos.", "(ChangePasswordPage)")]
        [InlineData("nadie@example.com", "No existe ninguna cuenta con el email nadie@example.com.", "(LoginPage)")]
        public async Task Recovering_the_password_checks_the_email(string email, string message, string page)
        {
            var screen = AccountStartAtLogin();
            screen.Execute("tap Cambiar contraseña");
            screen.WaitFor("(ChangePasswordPage)");

            if (email.Length > 0)
                screen.Execute("type 6 " + email);
            screen.Execute("tap Cambiar");

            Assert.Contains(message, screen.WaitFor(message));
            Assert.Contains(page, screen.Execute("answer Aceptar"));
            if (page == "(LoginPage)")
                Customers.ClosePopup(screen);
        }

        // ---------- A7 ----------

        [Fact]
        public async Task Accepting_the_terms_at_sign_in_opens_the_tabs()
        {
            // The terms are not accepted, so the start with stored credentials stops on
            // LegalWarningPage before Home.
            var email = await AccountOnboarded(_backend, rgpd: false);
            var screen = await AccountStartSignedIn(email, "secreta1");
            Assert.Contains("(LegalWarningPage)", screen.WaitFor("(LegalWarningPage)"));
            // The accept button is hidden until the text has been scrolled.
            Assert.DoesNotContain("Aceptar", screen.Render());

            screen.Execute("scroll");
            screen.Execute("tap Aceptar");
            Assert.Contains("\"RGPD actualizado\": Cláusulas de protección de datos aceptadas.", screen.WaitFor("RGPD actualizado"));
            screen.Execute("answer Aceptar");

            Assert.Contains("(HomePage)", screen.WaitFor("(HomePage)"));
            // Accepting at sign-in is saved on the backend.
            Assert.True((await AccountLogin(email, "secreta1")).Rgpd);
            AccountLeaveHome(screen);
        }

        /// <summary>
        /// State 1 means the terms are not accepted and shown at sign-in; state 2 means they were
        /// accepted and are reopened from the profile's legal notice. Rejecting signs out in both
        /// cases, while accepting from the profile returns to it.
        /// </summary>
        [Theory]
        [InlineData(1, "Rechazar")]
        [InlineData(2, "Rechazar")]
        [InlineData(2, "Aceptar")]
        public async Task The_terms_rejected_sign_out_and_accepted_from_the_profile_go_back(int state, string button)
        {
            var email = await AccountOnboarded(_backend, rgpd: state == 2);
            var screen = await AccountStartSignedIn(email, "secreta1");
            // In state 2 the start reaches Home, so the legal notice is opened from the profile
            // tab.
            if (state == 2)
            {
                AccountOpenProfile(screen);
                screen.Execute("tap Aviso legal");
            }
            Assert.Contains("(LegalWarningPage)", screen.WaitFor("(LegalWarningPage)"));

            screen.Execute("scroll");
            screen.Execute("tap " + button);

            if (button == "Aceptar")
            {
                // Accepting from the profile only closes the page; the session and the stored
                // credentials stay.
                Assert.Contains("(ProfilePage)", screen.WaitFor("(ProfilePage)"));
                Assert.Equal(email, await SecureStorage.GetAsync("UserName"));
                return;
            }
            Assert.Contains("Es necesario aceptar los Términos y condiciones de uso", screen.WaitFor("Términos y condiciones"));
            screen.Execute("answer Aceptar");
            // Rejecting ends the session and clears the stored credentials, but the slides stay
            // marked as seen.
            Assert.Contains("(LoginPage)", screen.WaitFor("(LoginPage)"));
            Assert.Null(await SecureStorage.GetAsync("UserName"));
            Assert.Null(await SecureStorage.GetAsync("Password"));
            Assert.True(Preferences.Get("OnBoardSeen", false));
            // Even in state 2 the backend ends up with the terms not accepted: the rejection is
            // saved.
            Assert.False((await AccountLogin(email, "secreta1")).Rgpd);
            Customers.ClosePopup(screen);
        }

        // ---------- A8 ----------

        [Fact]
        public async Task Logging_out_asks_first_then_forgets_the_credentials()
        {
            var email = await AccountOnboarded(_backend, rgpd: true);
            var screen = await AccountStartSignedIn(email, "secreta1");
            AccountOpenProfile(screen);

            screen.Execute("tap Cerrar sesión");
            // The first tap only asks; answering No changes nothing and keeps ProfilePage.
            Assert.Contains("? alert \"Cerrar sesión\": ¿Estás seguro que deseas cerrar sesión? [Sí | No]", screen.Render());
            Assert.Contains("(ProfilePage)", screen.Execute("answer No"));
            Assert.Equal(email, await SecureStorage.GetAsync("UserName"));

            screen.Execute("tap Cerrar sesión");
            // Only Sí signs out, and it clears the user name, the CustomerId and the password.
            Assert.Contains("(LoginPage)", screen.Execute("answer Sí"));
            Assert.Null(await SecureStorage.GetAsync("UserName"));
            Assert.Null(await SecureStorage.GetAsync("CustomerId"));
            Assert.Null(await SecureStorage.GetAsync("Password"));
            Assert.True(Preferences.Get("OnBoardSeen", false));
            Customers.ClosePopup(screen);

            // A restart after sign-out opens on Login, with no carousel and no stored session.
            screen = Phones.Start();
            Assert.Contains("(LoginPage)", screen.Render());
            Customers.ClosePopup(screen);
        }

        // ---------- helpers ----------

        private static string AccountNewEmail() => "cuenta" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";

        /// <summary>An active account whose onboarding is done (favourite dealer dlr-1, no vehicle), with the terms accepted or not.</summary>
        private static async Task<string> AccountOnboarded(Backend backend, bool rgpd) => (await Customers.Onboard(backend, withVehicle: false, rgpd: rgpd)).Email;

        /// <summary>An active account with the terms accepted and the onboarding still to do.</summary>
        private static async Task<string> AccountNotOnboarded(Backend backend)
        {
            var email = await backend.NewActiveAccount();
            // The terms are accepted through the app's customer service without onboarding, so a
            // start with these credentials reaches OnBoardUserPage rather than LegalWarningPage.
            await Backend.Get<ICustomerService>().PutCustomerRgpdAsync(true);
            return email;
        }

        /// <summary>The account as the backend answers a login through the app's service.</summary>
        private static async Task<Account> AccountLogin(string email, string password)
        {
            var authentication = Backend.Get<IAuthenticationService>();
            // The library has to authenticate before RequestLogin can be called.
            await authentication.Authenticate();
            return await authentication.RequestLogin(email, password);
        }

        /// <summary>A new phone whose welcome slides were seen: the app opens on Login, its popup closed.</summary>
        private static Screen AccountStartAtLogin()
        {
            Phones.New();
            // Setting the preference before the start skips the carousel, so the app opens on
            // Login.
            Preferences.Set("OnBoardSeen", true);
            var screen = Phones.Start();
            Assert.Contains("(LoginPage)", screen.Render());
            Customers.ClosePopup(screen);
            return screen;
        }

        /// <summary>A new phone that has the credentials stored, as after a login.</summary>
        private static async Task<Screen> AccountStartSignedIn(string email, string password)
        {
            // The credentials are stored before the app starts, so the start takes the
            // stored-credentials path.
            await Customers.SignIn(email, password, allowed: false);
            return Phones.Start();
        }

        /// <summary>Answers the location question and closes the popup that Home opens.</summary>
        private static void AccountLeaveHome(Screen screen)
        {
            // Home asks for location first; the popup can only be closed after Permitir is
            // answered.
            Assert.Contains("? permission", screen.WaitFor("? permission"));
            screen.Execute("answer Permitir");
            Customers.ClosePopup(screen);
        }

        /// <summary>From the start with stored credentials to the profile tab.</summary>
        private static void AccountOpenProfile(Screen screen)
        {
            Assert.Contains("(HomePage)", screen.WaitFor("(HomePage)"));
            AccountLeaveHome(screen);
            // Tab 4 is the profile tab.
            Assert.Contains("(ProfilePage)", screen.Execute("tab 4"));
        }

        /// <summary>The installed app as an older build: the head's device info with a lower version.</summary>
        private class AccountOlderBuild : IDeviceInfo
        {
            private readonly IDeviceInfo _installed;

            public AccountOlderBuild(IDeviceInfo installed)
            {
                _installed = installed;
            }

            /// <summary>
            /// A version lower than the backend requires; everything else is passed through to the
            /// installed device info.
            /// </summary>
            public string GetVersionNumber() => "0.9.0";

            public string GetForceUpdatePlatform() => _installed.GetForceUpdatePlatform();

            public string GetPlatform() => _installed.GetPlatform();

            public string GetModel() => _installed.GetModel();

            public string GetInnerId() => _installed.GetInnerId();

            public string GetBuildNumber() => _installed.GetBuildNumber();
        }
    }
}
