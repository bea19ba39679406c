using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using DeviceStandIn;
using Xunit;
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Logging;
using ZalreRen.ViewModels;
using Screen = DeviceScreen.Screen;

namespace ZalreRen.Tests.Jobs
{
    /// <summary>
    /// What the app does by itself: the push token (M2), losing the network (M3), analytics (M4),
    /// sleep and resume (M6).
    /// </summary>
    [Collection("Backend")]
    public class AppLevelTests
    {
        private readonly Backend _backend;

        public AppLevelTests(Backend backend)
        {
            _backend = backend;
        }

        [Fact]
        public async Task The_start_sends_the_phones_push_token_when_the_stored_device_has_another()
        {
            // The account's device was registered without a token.
            var customerId = await AppLevelOnboardedCustomer(_backend);

            var screen = Phones.Start();
            Assert.Contains("(HomePage)", screen.WaitFor("(HomePage)"));

            Assert.NotEmpty(ZalreRen.App.PushNotificationsToken);
            var devices = await Backend.Get<ICustomerService>().GetDevicesByIdAsync(customerId);
            Assert.Equal(ZalreRen.App.PushNotificationsToken, Assert.Single(devices).PushServiceToken);
        }

        [Fact]
        public async Task A_registration_sends_the_phones_push_token()
        {
            var email = "cliente" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            var screen = Phones.StartNew();
            screen.WaitFor("(WelcomePage)");
            screen.Execute("tap ic_delete_onboarding");
            // The login page shows its notice over itself once it has appeared.
            screen.WaitFor("-- popup");
            AppLevelClosePopups(screen, "(LoginPage)");
            screen.Execute("tap Registrar");
            AppLevelClosePopups(screen, "(RegisterPage)");
            var fields = screen.Elements.Where(e => e.Kind == DeviceScreen.ElementKind.Entry).Select(e => e.Number).ToList();
            screen.Execute($"type {fields[0]} {email}");
            screen.Execute($"type {fields[1]} {Customers.Password}");
            screen.Execute($"type {fields[2]} {Customers.Password}");
            AppLevelClosePopups(screen, "(RegisterPage)");
            screen.Execute("tap Registrar");
            Assert.Contains("(LegalWarningPage)", screen.WaitFor("(LegalWarningPage)"));

            var account = Backend.Get<IAuthenticationService>().Account;
            var devices = await Backend.Get<ICustomerService>().GetDevicesByIdAsync(account.CustomerId);
            Assert.NotEmpty(ZalreRen.App.PushNotificationsToken);
            Assert.Equal(ZalreRen.App.PushNotificationsToken, Assert.Single(devices).PushServiceToken);
        }

        [Fact]
        public async Task Without_network_the_screens_show_it_and_retry_with_network_brings_home_back()
        {
            await AppLevelOnboardedCustomer(_backend);
            var screen = Phones.Start();
            AppLevelClosePopups(screen, "(HomePage)");

            screen.Execute("net off");
            Assert.Contains("No hay conexión a Internet", screen.Render());
            Assert.All(AppLevelConnectedFlags(), connected => Assert.False(connected));

            // Home appearing without network opens the connection error page.
            screen.Execute("tab 1");
            Assert.Contains("(VehiclePage)", screen.Render());
            // Each time home appears, its install popup comes two seconds later: close it before a tap.
            screen.Execute("tab 0");
            Customers.ClosePopup(screen);
            AppLevelClosePopups(screen, "(ConnectionErrorPage)");

            // A retry while still offline comes back to the error page.
            screen.Execute("tap Reintentar");
            Customers.ClosePopup(screen);
            AppLevelClosePopups(screen, "(ConnectionErrorPage)");

            screen.Execute("net on");
            Assert.All(AppLevelConnectedFlags(), connected => Assert.True(connected));
            screen.Execute("tap Reintentar");
            var home = AppLevelClosePopups(screen, "(HomePage)");
            Assert.DoesNotContain("No hay conexión a Internet", home);
        }

        [Fact]
        public async Task Views_events_and_errors_reach_the_analytics_endpoints()
        {
            await AppLevelOnboardedCustomer(_backend);
            using (var requests = new AppLevelRequests())
            {
                var screen = Phones.Start();
                AppLevelClosePopups(screen, "(HomePage)");

                screen.Execute("tap Ver promoción");
                Assert.Contains("(PromoDetailPage)", screen.WaitFor("(PromoDetailPage)"));
                var marker = Guid.NewGuid().ToString("N");
                Log.Error(nameof(AppLevelTests), "Marker", new Exception(marker));

                requests.WaitForAnswer("/eventlogs", "\"OpenPromotionCommand\"");
                requests.WaitForAnswer("/viewlogs", "\"loaded\":true");
                requests.WaitForAnswer("/viewlogs", "\"unloaded\":true");
                requests.WaitForAnswer("/errorlogs", marker);
            }
        }

        [Fact]
        public void Nothing_is_logged_while_asleep_and_logging_resumes_on_resume()
        {
            using (var requests = new AppLevelRequests())
            {
                var screen = Phones.StartNew();
                screen.Execute("sleep");
                try
                {
                    Assert.True(ZalreRen.App._onSleep);
                    var asleep = Guid.NewGuid().ToString("N");
                    AppLevelEvent(asleep);

                    screen.Execute("resume");
                    var awake = Guid.NewGuid().ToString("N");
                    AppLevelEvent(awake);

                    requests.WaitForAnswer("/eventlogs", awake);
                    Assert.DoesNotContain(requests.Sent(), r => r.Body.Contains(asleep));
                }
                finally
                {
                    // The flag outlives the resume; the next app of this process starts as a new
                    // process would.
                    ZalreRen.App._onSleep = false;
                }
            }
        }

        [Fact]
        public void An_error_post_that_fails_is_posted_once_more_and_no_further()
        {
            Phones.StartNew();
            var configuration = Backend.Get<IPrestigeConfiguration>();
            var baseUrl = configuration.PrestigeBaseUrl;
            // Nothing listens on the discard port: each post fails and is logged as an error.
            configuration.PrestigeBaseUrl = "http://127.0.0.1:9";
            try
            {
                using (var requests = new AppLevelRequests())
                {
                    var marker = Guid.NewGuid().ToString("N");
                    Log.Error(nameof(AppLevelTests), "Unreachable", new Exception(marker));

                    var posts = requests.WaitForQuiet(r => r.Url.StartsWith("http://127.0.0.1:9/"));
                    Assert.Equal(2, posts.Count);
                    Assert.Contains(marker, posts[0].Body);
                    Assert.Contains("Error on POST.", posts[1].Body);
                }
            }
            finally
            {
                configuration.PrestigeBaseUrl = baseUrl;
            }
        }

        [Fact]
        public async Task A_chat_push_while_asleep_opens_the_room_and_wakes_the_app()
        {
            var customerId = await AppLevelOnboardedCustomer(_backend);
            var screen = Phones.Start();
            AppLevelClosePopups(screen, "(HomePage)");

            screen.Execute("sleep");
            try
            {
                screen.Execute($"push TYPE=CHAT room=room_{customerId}_dlr-1");

                Assert.Contains("(ChatPage)", screen.WaitFor("(ChatPage)"));
                Assert.False(ZalreRen.App._onSleep);
                Assert.True(Phone.Awake);
            }
            finally
            {
                // The apps started before in this process hear the push too and keep the room
                // for the next start.
                ZalreRen.App._openByNotification = false;
            }
        }

        /// <summary>
        /// An account registered with a device without push token, activated, onboarded (a dealer
        /// and a new vehicle) with the data-protection terms accepted, stored on a new phone that
        /// has seen the welcome slides and allowed the location, calendar, camera and storage; returns the customer id.
        /// </summary>
        private static async Task<string> AppLevelOnboardedCustomer(Backend backend)
        {
            var customer = await Customers.Onboard(backend);
            await Customers.SignIn(customer.Email);
            return customer.Id;
        }

        /// <summary>Waits for the page, closing the popups shown over it; returns the screen.</summary>
        private static string AppLevelClosePopups(Screen screen, string page)
        {
            var shown = screen.WaitFor(page);
            while (shown.Contains("-- popup"))
                shown = screen.Execute("back");
            Assert.Contains(page, shown);
            return shown;
        }

        /// <summary>An event with the data, told to every analytics of the app as the view models do.</summary>
        private static void AppLevelEvent(string data)
        {
            foreach (var analytics in CommonServiceLocator.ServiceLocator.Current.GetAllInstances<IAnalytics>())
                analytics.LogEvent(nameof(AppLevelTests), "Marker", data);
        }

        /// <summary>IsConnected of the view models the connectivity change sets.</summary>
        private static IEnumerable<bool> AppLevelConnectedFlags()
        {
            yield return Backend.Get<HomeViewModel>().IsConnected;
            yield return Backend.Get<DealerViewModel>().IsConnected;
            yield return Backend.Get<VehicleViewModel>().IsConnected;
            yield return Backend.Get<ChatRoomViewModel>().IsConnected;
            yield return Backend.Get<CustomerViewModel>().IsConnected;
        }

        /// <summary>An analytics post the app's HTTP client sent, and its answer's status (0 until answered or when it failed).</summary>
        internal sealed class AppLevelPost
        {
            public string Url;
            public string Body;
            public int Status;
        }

        /// <summary>
        /// Listens to the HTTP client's diagnostics and keeps the analytics posts the app sends while
        /// it is alive.
        /// </summary>
        internal sealed class AppLevelRequests : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>, IDisposable
        {
            private readonly List<AppLevelPost> _posts = new List<AppLevelPost>();
            private readonly List<IDisposable> _subscriptions = new List<IDisposable>();
            private readonly IDisposable _all;

            public AppLevelRequests()
            {
                _all = DiagnosticListener.AllListeners.Subscribe(this);
            }

            public List<AppLevelPost> Sent()
            {
                lock (_posts)
                    return _posts.ToList();
            }

            /// <summary>Waits until a post to the endpoint whose body holds the text was answered 200.</summary>
            public void WaitForAnswer(string endpoint, string text)
            {
                var until = DateTime.UtcNow.AddSeconds(20);
                while (!Sent().Any(p => p.Url.EndsWith("/api/analytics" + endpoint) && p.Body.Contains(text) && p.Status == 200))
                {
                    Assert.True(DateTime.UtcNow < until, $"no answered post to {endpoint} with {text}");
                    System.Threading.Thread.Sleep(50);
                }
            }

            /// <summary>The matching posts once none has come for half a second.</summary>
            public List<AppLevelPost> WaitForQuiet(Func<AppLevelPost, bool> match)
            {
                var until = DateTime.UtcNow.AddSeconds(20);
                var count = -1;
                var since = DateTime.UtcNow;
                while (DateTime.UtcNow - since < TimeSpan.FromMilliseconds(500) && DateTime.UtcNow < until)
                {
                    System.Threading.Thread.Sleep(50);
                    var now = Sent().Count(match);
                    if (now != count || now == 0)
                    {
                        count = now;
                        since = DateTime.UtcNow;
                    }
                }
                return Sent().Where(match).ToList();
            }

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    lock (_subscriptions)
                        _subscriptions.Add(listener.Subscribe(this));
            }

            public void OnNext(KeyValuePair<string, object> value)
            {
                if (value.Key == "System.Net.Http.Request")
                {
                    var request = (HttpRequestMessage)value.Value.GetType().GetProperty("Request").GetValue(value.Value);
                    if (!request.RequestUri.AbsolutePath.StartsWith("/api/analytics/"))
                        return;
                    lock (_posts)
                        _posts.Add(new AppLevelPost { Url = request.RequestUri.ToString(), Body = request.Content?.ReadAsStringAsync().Result ?? "" });
                }
                else if (value.Key == "System.Net.Http.Response")
                {
                    var response = (HttpResponseMessage)value.Value.GetType().GetProperty("Response").GetValue(value.Value);
                    if (response == null)
                        return;
                    lock (_posts)
                    {
                        var post = _posts.LastOrDefault(p => p.Url == response.RequestMessage.RequestUri.ToString() && p.Status == 0
                            && p.Body == (response.RequestMessage.Content?.ReadAsStringAsync().Result ?? ""));
                        if (post != null)
                            post.Status = (int)response.StatusCode;
                    }
                }
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }

            public void Dispose()
            {
                _all.Dispose();
                lock (_subscriptions)
                    _subscriptions.ForEach(s => s.Dispose());
            }
        }
    }
}
