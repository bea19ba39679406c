/*
 * Sets up the app at launch: it records device details for analytics, builds the dependency
 * container, starts every registered analytics service, then picks the first page from stored
 * preferences and secure-storage credentials. It also wires push-notification and connectivity
 * events whose handlers write to the static fields, so an opened chat notification leaves its room
 * id in _room. Lifecycle overrides turn analytics off on sleep and back on on resume, and the
 * sleep flag decides whether an opened chat notification pushes the chat tab at once.
 */
using ZalreRen.DI;
using ZalreRen.Library.Analytics;
using ZalreRen.ViewModels;
using ZalreRen.Views;
using CommonServiceLocator;
using Plugin.Connectivity;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalreRen
{
    public partial class App : Xamarin.Forms.Application
    {
        public static string User = "";
        public static string UserId = string.Empty;
        public static ObservableCollection<ChatViewModel> _chatUsers { get; set; }

        public static string PushNotificationsToken = string.Empty;
        /// <summary>
        /// Set to true, together with _room, when a chat notification is opened while _onSleep is
        /// false; no navigation happens here in that case.
        /// </summary>
        public static bool _openByNotification = false;
        /// <summary>
        /// Set by OnSleep and cleared only after an opened chat notification has pushed the chat
        /// tab; OnResume leaves it as it is.
        /// </summary>
        public static bool _onSleep = false;
        public static string _room = string.Empty;
        public App()
        {
            _chatUsers = new ObservableCollection<ChatViewModel>();

            // Runs first so the static DeviceInfo fields are filled before any analytics Init call
            // below.
            LoadDeviceInfo();

            InitializeComponent();

            // The container must be built before ServiceLocator.Current is used on the next lines
            // and in every event handler below.
            AutofacBootstrap.Initialize();

            foreach (var analytics in ServiceLocator.Current.GetAllInstances<Library.Contracts.IAnalytics>())
            {
                analytics.Init();
            }

            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("es-ES");

            // Page choice: onboarding not seen gives WelcomePage(0); seen with a stored user name
            // restores the credentials and shows LoadingPage; seen without a user name shows
            // LoginPage.
            if (WelcomePageSeen())
            {
                var passwordStored = PasswordStored();

                var userNameStored = UserNameStored();
                // Result waits for the secure-storage read to finish; the password read was
                // started first, and its Result is passed to RestoreCredentials as is, even when
                // it is null.
                if (userNameStored.Result != null)
                {
                    var authenticationService = ServiceLocator.Current.GetInstance<Library.Contracts.IAuthenticationService>();
                    authenticationService.RestoreCredentials(userNameStored.Result, passwordStored.Result);
                    MainPage = new NavigationPage(new LoadingPage());
                }
                else
                {
                    MainPage = new NavigationPage(new LoginPage());
                }
            }
            else
            {
                MainPage = new NavigationPage(new ZalreRen.Views.WelcomePage(0));
            }

            // Keeps the latest token in the static field; it stays empty until the plugin raises a
            // refresh.
            CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
            {
                PushNotificationsToken = p.Token;
            };

            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {
            };

            OnNotificationOpened();

            CrossFirebasePushNotification.Current.OnNotificationAction += (s, p) =>
            {
                if (!string.IsNullOrEmpty(p.Identifier))
                {
                    foreach (KeyValuePair<string, object> data in p.Data)
                    {
                    }
                }
            };

            // On each change, every listed view model gets the same value, read from the plugin's
            // current state rather than from args.
            CrossConnectivity.Current.ConnectivityChanged += (object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs args) =>
            {
                ServiceLocator.Current.GetInstance<HomeViewModel>().IsConnected = CrossConnectivity.Current.IsConnected;
                ServiceLocator.Current.GetInstance<DealerViewModel>().IsConnected = CrossConnectivity.Current.IsConnected;
                ServiceLocator.Current.GetInstance<VehicleViewModel>().IsConnected = CrossConnectivity.Current.IsConnected;
                ServiceLocator.Current.GetInstance<ChatRoomViewModel>().IsConnected = CrossConnectivity.Current.IsConnected;
                ServiceLocator.Current.GetInstance<CustomerViewModel>().IsConnected = CrossConnectivity.Current.IsConnected;
            };
        }

        private static void LoadDeviceInfo()
        {
            Library.Analytics.DeviceInfo.DeviceId = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;
            Library.Analytics.DeviceInfo.Platform = Plugin.DeviceInfo.CrossDeviceInfo.Current.Platform.ToString();
            Library.Analytics.DeviceInfo.Model = Plugin.DeviceInfo.CrossDeviceInfo.Current.Model;
            Library.Analytics.DeviceInfo.Version = Plugin.DeviceInfo.CrossDeviceInfo.Current.Version;
            Library.Analytics.DeviceInfo.Manufacturer = Plugin.DeviceInfo.CrossDeviceInfo.Current.Manufacturer;
        }

        void DeleteCredentials()
        {
            // After storage and preferences are wiped, the onboarding flag is written back, so the
            // next start has WelcomePageSeen true and no stored user name, and goes to LoginPage.
            SecureStorage.RemoveAll();
            Preferences.Clear();
            Preferences.Set("OnBoardSeen", true);
        }

        private async Task<string> UserNameStored()
        {
            return await SecureStorage.GetAsync("UserName");
        }

        private async Task<string> CustomerIdStored()
        {
            return await SecureStorage.GetAsync("CustomerId");
        }

        private async Task<string> PasswordStored()
        {
            return await SecureStorage.GetAsync("Password");
        }

        public static string AppName() {
            return "ZalreRenService";
        }

        private bool WelcomePageSeen()
        {
            // Defaults to false when the key was never written, so a fresh install starts on the
            // welcome page.
            return Preferences.Get("OnBoardSeen", false);
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
            _onSleep = true;
            foreach (var analytics in ServiceLocator.Current.GetAllInstances<Library.Contracts.IAnalytics>())
            {
                analytics.Enabled = false;
            }
        }

        protected override void OnResume()
        {
            foreach (var analytics in ServiceLocator.Current.GetAllInstances<Library.Contracts.IAnalytics>())
            {
                analytics.Enabled = true;
            }
        }

        void OnNotificationOpened()
        {
            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {
                foreach (var data in p.Data)
                {
                    // Only an entry keyed TYPE with the value CHAT triggers handling; the room is
                    // then read from the data's "room" key, which must be present because the
                    // indexer throws when a key is missing.
                    if(data.Key.Equals("TYPE") && data.Value.Equals("CHAT"))
                    {
                        // If the app had gone to sleep, the current NavigationPage pushes
                        // TabMenuPage on the chat tab with the room and the flag is reset;
                        // otherwise only _room and _openByNotification are recorded and nothing is
                        // pushed.
                        if (_onSleep)
                        {
                            (Xamarin.Forms.Application.Current.MainPage as NavigationPage)?.PushAsync(new TabMenuPage(TabMenuViewModel.ChatTabIndex, p.Data["room"].ToString()));
                            _room = p.Data["room"].ToString();
                            _onSleep = false;
                        }
                        else
                        {
                            _room = p.Data["room"].ToString();
                            _openByNotification = true;
                        }
                    }
                }
            };
        }
    }
}
