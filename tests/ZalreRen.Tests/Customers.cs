using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DeviceStandIn;
using Xamarin.Essentials;
using Xunit;
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using Screen = DeviceScreen.Screen;

namespace ZalreRen.Tests
{
    /// <summary>
    /// The customer the job tests start from: registered, activated and onboarded through the
    /// library, signed in on a new phone that starts into the home tab; and the small screen
    /// helpers the job tests share.
    /// </summary>
    internal static class Customers
    {
        internal const string Password = "secreta1";
        private static readonly Random Random = new Random();

        internal class Onboarded
        {
            public string Email, Id, FavoriteVehicleId, Plate, SecondVehicleId, SecondPlate;
        }

        /// <summary>
        /// Registers, activates and onboards "Ana Ruiz" through the library, as OnBoardViewModel does: the
        /// favourite dealer, a first vehicle of the model with the plate and name (unless without one), a
        /// second vehicle "Luis" Valvivia Sport if asked, and the data-protection terms accepted unless not.
        /// </summary>
        public static async Task<Onboarded> Onboard(Backend backend, string dealerId = "dlr-1", string plate = null, string modelCode = "VU1",
            string vehicleName = "Ana", bool withVehicle = true, bool secondVehicle = false, bool rgpd = true)
        {
            var email = await backend.NewActiveAccount(Password);
            var account = await Backend.Get<IAuthenticationService>().RequestLogin(email, Password);
            var customers = Backend.Get<ICustomerService>();
            if (rgpd)
                await customers.PutCustomerRgpdAsync(true);
            var onboarded = new Onboarded { Email = email, Id = account.CustomerId, Plate = plate ?? NewPlate() };
            var models = await Backend.Get<IVehicleModelsService>().GetVehicleModelsAsync();
            var done = await customers.PostRegistrationOnBoardingAsync(new OnBoarding
            {
                AccountId = account.Id,
                Customer = new Customer { Name = "Ana", Surnames = "Ruiz", PrefixMobilePhone = "+34", MobilePhone = "600111222", FavoriteDealerId = dealerId },
                Vehicle = withVehicle ? new CustomerVehicle { Plate = onboarded.Plate, Name = vehicleName, ModelCode = modelCode, ModelName = models.First(m => m.Id == modelCode).Name, Vin = NewVin(modelCode) } : null,
            });
            Assert.True(done.OnboardingComplete);
            if (secondVehicle)
            {
                onboarded.SecondPlate = NewPlate();
                onboarded.SecondVehicleId = (await customers.PostCustomerVehicleAsync(new CustomerVehicle { Plate = onboarded.SecondPlate, Name = "Luis", ModelName = "Valvivia Sport" })).Result.Id;
            }
            onboarded.FavoriteVehicleId = (await customers.GetCustomerAsync()).FavoriteVehicleId;
            return onboarded;
        }

        /// <summary>
        /// A new phone that has seen the welcome slides and keeps the credentials, as after a login, with its
        /// GPS in Madrid and the location, calendar, camera and storage allowed (unless not: then the app asks).
        /// </summary>
        public static async Task SignIn(string email, string password = Password, bool allowed = true)
        {
            Phones.New();
            Phone.Gps = new Position(40.4168, -3.7038);
            Preferences.Set("OnBoardSeen", true);
            await SecureStorage.SetAsync("UserName", email);
            await SecureStorage.SetAsync("Password", password);
            if (allowed)
                lock (Phone.Permissions)
                    foreach (var permission in new[] { "LocationWhenInUse", "Calendar", "Camera", "Storage" })
                        Phone.Permissions[permission] = true;
        }

        /// <summary>
        /// Starts the app signed in as the customer (see <see cref="SignIn"/>), the location and the calendar
        /// allowed or refused as given; waits for the home tab's greeting and closes its install popup.
        /// </summary>
        public static async Task<Screen> StartAtHome(Onboarded customer, bool locationAllowed = true, bool calendarAllowed = true,
            Action beforeStart = null, bool closePopup = true)
        {
            await SignIn(customer.Email);
            lock (Phone.Permissions)
            {
                Phone.Permissions["LocationWhenInUse"] = locationAllowed;
                Phone.Permissions["Calendar"] = calendarAllowed;
            }
            beforeStart?.Invoke();
            var screen = Phones.Start();
            Assert.Contains("Hola, Ana", screen.WaitFor("Hola, Ana", 40));
            if (closePopup)
                ClosePopup(screen);
            return screen;
        }

        /// <summary>
        /// Closes the install popup that Login and the home tab open a moment after they show; back closes it.
        /// An app left by an earlier test may still open one late, so this goes on until none comes for a while.
        /// </summary>
        public static void ClosePopup(Screen screen)
        {
            Assert.Contains("(AlertPopupPage)", screen.WaitFor("(AlertPopupPage)"));
            do
                screen.Execute("back");
            while (screen.WaitFor("(AlertPopupPage)", 3).Contains("(AlertPopupPage)"));
        }

        /// <summary>Renders until the screen shows what passes the check, or the seconds are over; returns the last render.</summary>
        public static string WaitUntil(Screen screen, Func<string, bool> shows, int seconds = 20)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            var shown = screen.Render();
            while (!shows(shown) && DateTime.UtcNow < until)
            {
                System.Threading.Thread.Sleep(200);
                shown = screen.Render();
            }
            return shown;
        }

        /// <summary>The number the screen gives the first element whose line shows the text, for tap, type and swipe.</summary>
        public static string Number(string shown, string text)
        {
            var line = shown.Split('\n').FirstOrDefault(l => l.Contains(text));
            Assert.True(line != null, "no \"" + text + "\" on the screen:\n" + shown);
            return Regex.Match(line, @"\[(\d+)\]").Groups[1].Value;
        }

        /// <summary>
        /// Points the running app's settings at a port where nothing listens, as a phone without a
        /// connection meets the backend, until disposed.
        /// </summary>
        public static IDisposable Unreachable()
        {
            var configuration = (PrestigeConfiguration)Backend.Get<IPrestigeConfiguration>();
            var (baseUrl, authUrl) = (configuration.PrestigeBaseUrl, configuration.AuthEndpointUrl);
            configuration.PrestigeBaseUrl = configuration.AuthEndpointUrl = "http://127.0.0.1:9";
            return new Restore(() => (configuration.PrestigeBaseUrl, configuration.AuthEndpointUrl) = (baseUrl, authUrl));
        }

        private sealed class Restore : IDisposable
        {
            private readonly Action _restore;

            public Restore(Action restore)
            {
                _restore = restore;
            }

            public void Dispose() => _restore();
        }

        /// <summary>A plate of the 0000BBB form that the plate registry does not know.</summary>
        public static string NewPlate()
        {
            const string letters = "BCDFGHJKLMNPRSTVWXYZ";
            lock (Random)
                return Random.Next(1000, 10000) + new string(Enumerable.Range(0, 3).Select(_ => letters[Random.Next(letters.Length)]).ToArray());
        }

        /// <summary>A VIN of 17 characters of the given model.</summary>
        public static string NewVin(string modelCode)
        {
            lock (Random)
                return "VVA0" + modelCode + "ZZ9" + Random.Next(1000000, 10000000);
        }

        /// <summary>A small picture file for the phone's camera and gallery.</summary>
        public static string Picture()
        {
            var path = Path.Combine(Phone.DataFolder, "picture.png");
            File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg=="));
            return path;
        }
    }
}
