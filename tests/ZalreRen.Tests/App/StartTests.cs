/*
 * Starts the app the way a phone would and checks which page appears, using the screen that Phones
 * hands back for rendering, tapping and waiting. All test classes in the "Backend" collection
 * share one running backend and one built container. The second test calls Phones.New and
 * Phones.Start separately so that preferences and secure storage can be filled between the two
 * calls, before the app first reads them.
 */
using System.Threading.Tasks;
using DeviceStandIn;
using Xamarin.Essentials;
using Xunit;

namespace ZalreRen.Tests.App
{
    /// <summary>
    /// The program starts as on a phone: the device screen creates MainActivity and runs OnCreate.
    /// </summary>
    [Collection("Backend")]
    public class StartTests
    {
        private readonly Backend _backend;

        public StartTests(Backend backend)
        {
            _backend = backend;
        }

        [Fact]
        public void First_start_shows_the_welcome_slides_and_skipping_them_opens_login()
        {
            var screen = Phones.StartNew();
            Assert.Contains("(WelcomePage)", screen.Render());

            screen.Execute("tap ic_delete_onboarding");
            Assert.Contains("(LoginPage)", screen.WaitFor("(LoginPage)"));
            // Skipping the slides stores OnBoardSeen as true, the same flag the stored-credentials
            // test sets by hand to start past the slides.
            Assert.True(Preferences.Get("OnBoardSeen", false));
        }

        [Fact]
        public async Task A_start_with_stored_credentials_goes_through_loading_to_the_flow()
        {
            // A fresh activated account on every run keeps this test from depending on accounts
            // that other tests created. Its credentials go under the UserName and Password keys
            // before Start, so the loading page finds them there.
            var email = await _backend.NewActiveAccount("secreta1");
            Phones.New();
            Preferences.Set("OnBoardSeen", true);
            await SecureStorage.SetAsync("UserName", email);
            await SecureStorage.SetAsync("Password", "secreta1");

            var screen = Phones.Start();

            // LoadingPage runs the flow; a new account has not accepted the data-protection terms yet.
            Assert.Contains("(LegalWarningPage)", screen.WaitFor("(LegalWarningPage)"));
        }

        [Fact]
        public void The_heads_platform_services_are_the_apps_dependencies()
        {
            Phones.StartNew();
            // Both services are resolved from the container that the Backend fixture built, so
            // this checks the registrations the phone head put into it.
            Assert.IsType<ZalreRen.Droid.DependencyServices.DeviceInfo_Android>(Backend.Get<ZalreRen.DependencyServices.IDeviceInfo>());
            Assert.IsType<ZalreRen.Droid.Services.AppointmentService>(Backend.Get<ZalreRen.Library.Contracts.IAppointmentService>());
        }
    }
}
