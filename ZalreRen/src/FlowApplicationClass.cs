/*
 * Runs the app's startup navigation: it authenticates, decides between the login page and the
 * common flow, and sets Application.Current.MainPage. Services are resolved from
 * CommonServiceLocator, so they must be registered before ManageFlow runs. Later steps read state
 * that earlier calls fill in on the authentication, customer and dealer services, such as Account,
 * Customer, Devices and CurrentDealer. Most failures are logged and shown in an alert, and the
 * flow then continues with whatever state is available.
 */
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Logging;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZalreRen
{
    public class FlowApplicationClass
    {
        public FlowApplicationClass()
        {

        }

        /// <summary>
        /// If authentication fails, the user sees an alert and RequestLogin is still tried. If the
        /// login response has non-null Messages, the login page is shown and the common flow is
        /// skipped. In every other case, including when RequestLogin throws, control passes to
        /// ManageCommonFlow.
        /// </summary>
        public async Task<bool> ManageFlow()
        {
            var authenticationService = CommonServiceLocator.ServiceLocator.Current.GetInstance<IAuthenticationService>();
            try
            {
                await authenticationService.Authenticate();
            }
            catch (System.Exception ex)
            {
                Log.Error(GetType().Name, "Error Authenticating.", ex, false);
                await Application.Current.MainPage.DisplayAlert("Atención", "No ha sido posible iniciar sesión.", "Aceptar");
            }

            try
            {
                var userExists = await authenticationService.RequestLogin();
                // Any non-null Messages value, even an empty one, sends the user to the login
                // page.
                if (userExists.Messages != null)
                {
                    Application.Current.MainPage = new NavigationPage(new Views.LoginPage());
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                Log.Error(GetType().Name, "Error requesting login.", ex, false);
                await Application.Current.MainPage.DisplayAlert("Atención", "No ha sido posible iniciar sesión.", "Aceptar");
            }

            await ManageCommonFlow();
            return true;
        }

        public async Task<bool> ManageCommonFlow()
        {
            var authenticationService = CommonServiceLocator.ServiceLocator.Current.GetInstance<IAuthenticationService>();
            var customerService = CommonServiceLocator.ServiceLocator.Current.GetInstance<ICustomerService>();

            try
            {
                // The force-update check comes first. When ForceUpdate is set, the user sees an
                // alert and UpdateURL is opened, and the method returns without replacing the main
                // page. Failures in this block are only logged and show no alert.
                string version = CommonServiceLocator.ServiceLocator.Current.GetInstance<DependencyServices.IDeviceInfo>().GetVersionNumber();
                string forceUpdatePlatform = CommonServiceLocator.ServiceLocator.Current.GetInstance<DependencyServices.IDeviceInfo>().GetForceUpdatePlatform();
                await CommonServiceLocator.ServiceLocator.Current.GetInstance<IAlertsService>().GetAlertsAsync();
                var forceUpdate = await customerService.GetForceUpdate(version, forceUpdatePlatform);
                if (forceUpdate.ForceUpdate)
                {
                    await Application.Current.MainPage.DisplayAlert("Actualización necesaria", "Es necesario actualizar la aplicación ZalreRen Service.", "Aceptar");
                    Device.OpenUri(new System.Uri(forceUpdate.UpdateURL));
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                Log.Error(GetType().Name, "Error Managing Common Flow.", ex, false);
            }

            try
            {
                // This call fills customerService.Customer, which the rgpd, dealer and promo steps
                // below read. If it fails, those steps work with whatever Customer holds.
                await customerService.GetCompleteCustomerAsync(authenticationService.Account.CustomerId);
            }
            catch (System.Exception ex)
            {
                Log.Error(GetType().Name, "Error getting customer..", ex, false);
                await Application.Current.MainPage.DisplayAlert("Error", "Error al cargar los datos de usuario.", "Aceptar");
            }

            // rgpd starts as false and the read below swallows exceptions, so an unreadable
            // Customer leads to the legal warning page.
            bool rgpd = false;
            try
            {
                rgpd = customerService.Customer.Rgpd;
            }
            catch (System.Exception)
            {
            }
            // A null Account counts as onboarding not complete.
            bool onboardingComplete = authenticationService.Account?.OnboardingComplete ?? false;

            var dealerService = CommonServiceLocator.ServiceLocator.Current.GetInstance<IDealerService>();
            // This call is not inside a try block, so its exceptions go to the caller.
            await dealerService.PopulateDealersAsync();

            string dealerId = customerService.Customer?.FavoriteDealerId;
            bool deprecated = false;
            // The dealer is loaded only for onboarded users, so deprecated stays false for
            // everyone else.
            if (onboardingComplete)
            {
                try
                {
                    var completeDealer = await dealerService.GetCompleteDealerAsync(dealerId);
                    deprecated = completeDealer.Dealer.IsDeprecated;
                    if (!deprecated)
                    {
                        // Promos are requested with the current dealer's id, the first device's Id
                        // (null if there are no devices) and the favorite vehicle.
                        await dealerService.GetPromosByIdAsync(dealerService.CurrentDealer.Dealer.Id, customerService.Devices?.FirstOrDefault()?.Id, customerService.Customer.FavoriteVehicleId);
                    }
                }
                catch (System.Exception ex)
                {
                    Log.Error(GetType().Name, "Error getting dealer.", ex, false);
                    await Application.Current.MainPage.DisplayAlert("Error", "Error al cargar los datos del Servicio Oficial Valvivia.", "Aceptar");
                }
            }

            try
            {
                var devices = customerService.Devices;
                // If the cached device list is null or empty, the devices are fetched by customer
                // id.
                if (devices == null || !devices.Any())
                {
                    await customerService.GetDevicesByIdAsync(authenticationService.Account.CustomerId);
                }

                // Only the first device is checked. If its push token differs from
                // App.PushNotificationsToken, a copy is sent with every field unchanged except the
                // new token.
                if (devices != null && devices.Count > 0 && devices[0].PushServiceToken != App.PushNotificationsToken)
                {
                    await customerService.PutCustomerDeviceAsync(new Library.Dtos.Device
                    {
                        System = devices[0].System,
                        Id = devices[0].Id,
                        Model = devices[0].Model,
                        InnerId = devices[0].InnerId,
                        PushServiceToken = App.PushNotificationsToken,
                        Version = devices[0].Version,
                        Build = devices[0].Build
                    });
                }
            }
            catch (System.Exception ex)
            {
                Log.Error(GetType().Name, "Error getting devices.", ex, false);
                await Application.Current.MainPage.DisplayAlert("Error", "Error al cargar los datos de Dispositivo.", "Aceptar");
            }

            // The checks run in a fixed order: legal warning, then onboarding, then deprecated
            // dealer, then the tab menu. For example, with rgpd false and onboarding incomplete,
            // the legal warning page is shown and credentials are not deleted.
            if (!rgpd)
            {
                Application.Current.MainPage = new NavigationPage(new Views.LegalWarningPage(1));
            }
            else if (!onboardingComplete)
            {
                DeleteCredentials();
                Application.Current.MainPage = new NavigationPage(new Views.OnBoardUserPage());
            }
            else if (deprecated)
            {
                await Application.Current.MainPage.DisplayAlert("Concesionario", "Su concesionario ya no existe, por favor selecciona otro.", "Aceptar");
                Application.Current.MainPage = new NavigationPage(new Views.OnBoardDealerPage(1));
            }
            else
            {
                // Service data is initialized only on the normal path into the tab menu.
                DI.AutofacBootstrap.InitializeServicesData();

                // An app opened from a notification starts on the chat tab for App._room. The flag
                // is then cleared so later runs open the default tab.
                if (App._openByNotification)
                {
                    Application.Current.MainPage = new NavigationPage(new Views.TabMenuPage(ViewModels.TabMenuViewModel.ChatTabIndex, App._room));
                    App._openByNotification = false;
                }
                else
                {
                    Application.Current.MainPage = new NavigationPage(new Views.TabMenuPage());
                }
            }
            return true;
        }

        void DeleteCredentials()
        {
            // Secure storage and all preferences are cleared, and OnBoardSeen is set again
            // afterwards; setting it before Clear would erase it.
            Xamarin.Essentials.SecureStorage.RemoveAll();
            Xamarin.Essentials.Preferences.Clear();
            Xamarin.Essentials.Preferences.Set("OnBoardSeen", true);
        }

    }
}
