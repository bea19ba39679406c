/*
 * Signs a user in from the bound Email and Password and then hands control to a shared application
 * flow. LoginCommand checks that both fields are filled, then calls the authentication service
 * twice in a fixed order: first Authenticate, then RequestLogin. A returned account with a
 * CustomerId counts as success, so the credentials are kept on the service and in SecureStorage
 * before the flow runs. Any other account goes to HandleInvalidLoginResponse, which can offer to
 * resend the activation email. Other members show a store-redirect popup, open the store page for
 * the platform, and push the password-change and registration pages.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreRen.Components;
using ZalreRen.DI;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Logging;
using ZalreRen.Views;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalreRen.ViewModels
{
    /// <summary>
    /// Signs the user in, stores the credentials and hands control to the shared application flow.
    /// </summary>
    public class LoginViewModel : BaseViewModel
    {
        private readonly IAuthenticationService _authenticationService;

        private string _email;
        private string _password;

        public LoginViewModel(IAuthenticationService authenticationService, ICustomerService customerService)
        {
            _authenticationService = authenticationService;
        }

        /// <summary>
        /// LoginCommand calls this before RequestLogin, and an exception from either call lands in
        /// the command's catch block.
        /// </summary>
        public async Task AuthenticateUser()
        {
            await _authenticationService.Authenticate();
        }

        /// <summary>
        /// Sends the Email and Password values held at the moment of the call, so later edits to
        /// the fields do not affect a request already in flight.
        /// </summary>
        public async Task<Library.Dtos.Account> RequestLogin()
        {
            return await _authenticationService.RequestLogin(Email, Password);
        }

        /// <summary>
        /// The one-second delay lets the previous screen settle before the popup is pushed.
        /// </summary>
        public async Task RedirectMyValviviaAndMeApp()
        {
            await Task.Delay(1000);
            
            // The popup gets this instance as an argument, along with the title, the body text and
            // the "Instalar" button label.
            await PopupNavigation.Instance.PushAsync(new AlertPopupPage(false, "¡Te esperamos en la app myValvivia&Me!", "A partir de ahora la App ZalreRen Service dejará de estar activa para dar paso a la nueva app exclusiva para clientes Valvivia myValvivia&Me. Descárgatela y empieza a disfrutar de muchos más beneficios y ventajas para llevar tu experiencia Valvivia más lejos que nunca.", "Instalar", null, this, false));
        }

        public ICommand MyAlertBlackButtonAction
        {
            get
            {
                return new Command(async () =>
                {
                    // Opens the store for the current platform; anything other than Android gets
                    // the App Store link.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        // External launch mode opens the link outside the app rather than in an
                        // in-app browser view.
                        Browser.OpenAsync("https://play.google.com/store/apps/details?id=com.example.companionapp", BrowserLaunchMode.External);
                    }
                    else
                    {
                        Browser.OpenAsync("https://apps.apple.com/es/app/companion-app/id0000000000?mt=8", BrowserLaunchMode.External);
                    }
                });
            }

        }
        public string Email
        {
            get => _email;
            set
            {
                // Assigning the same text again raises no PropertyChanged, so bindings are not
                // refreshed for an unchanged value.
                if (_email != value)
                {
                    _email = value;
                    OnPropertyChanged("Email");
                }
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                if (_password != value)
                {
                    _password = value;
                    OnPropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// The SetAsync calls are not awaited, so the writes may still be running when navigation
        /// continues.
        /// </summary>
        public void SaveCredentials(string userName, string customerId, string password)
        {
            SecureStorage.SetAsync("UserName", userName);
            SecureStorage.SetAsync("CustomerId", customerId);
            SecureStorage.SetAsync("Password", password);
        }

        /// <summary>
        /// IsLoading blocks repeated taps; EndLoad runs on every path, twice after an exception.
        /// </summary>
        public ICommand LoginCommand => new Command(async () =>
        {

            if (!IsLoading)
            {
                BeginLoad();

                // Null and empty both count as missing, and no service call is made. Spaces alone
                // still pass this check.
                if (string.IsNullOrEmpty(Email) || string.IsNullOrEmpty(Password))
                {
                    await Application.Current.MainPage.DisplayAlert("Atención", "Se deben rellenar todos los campos.", "Aceptar");
                }
                else
                {
                    try
                    {
                        await AuthenticateUser();
                        var account = await RequestLogin();
                        // A null CustomerId means the server rejected the login, and its first
                        // message explains why.
                        if (account.CustomerId != null)
                        {
                            // The service keeps the entered credentials in memory, alongside the
                            // SecureStorage copy that is written next.
                            _authenticationService.UserName = Email;
                            _authenticationService.Password = Password;

                            SaveCredentials(Email, account.CustomerId, Password);

                            // EndLoad below runs only after ManageCommonFlow finishes, so the
                            // loading state lasts for the whole flow.
                            var flow = new FlowApplicationClass();
                            await flow.ManageCommonFlow();
                        }
                        else
                        {
                            await HandleInvalidLoginResponse(account);
                        }
                    }
                    catch (Exception ex)
                    {
                        EndLoad();
                        Log.Error(GetType().Name, "Error on logging.", ex);
                        await Application.Current.MainPage.DisplayAlert("Atención", "No ha sido posible iniciar sesión.", "Aceptar");
                    }
                }

                EndLoad();
            }
        });

        /// <summary>
        /// Only the first message is ever read. A message such as "La cuenta está pediente de
        /// activar" leads to the resend prompt. An empty Messages list is treated as empty text
        /// here, so it falls into the else branch, which then shows an alert with no message body.
        /// </summary>
        private async Task HandleInvalidLoginResponse(Library.Dtos.Account account)
        {
            // Accounts awaiting activation are recognised only by this Spanish phrase in the first
            // message; any other text is just shown.
            if ((account.Messages.FirstOrDefault() ?? string.Empty).Contains("está pediente de activar"))
            {
                bool respuesta = await Application.Current.MainPage.DisplayAlert("Atención", $"{account.Messages.FirstOrDefault()}. ¿Deseas recibir de nuevo el email de activación de cuenta? ", "Sí", "No");

                if (respuesta)
                {
                    // The resend uses the Email property as typed, not any address taken from the
                    // account.
                    await _authenticationService.ResendConfirmationEmail(Email);
                    await Application.Current.MainPage.DisplayAlert("Atención", "El envío del email de activación de cuenta se ha realizado correctamente, por favor, revisa tu buzón de correo.", "Aceptar");
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Atención", account.Messages.FirstOrDefault(), "Aceptar");
            }
        }

        public ICommand ChangePasswordCommand => new Command(async () =>
        {
            // A new page instance is pushed on every tap, so repeated taps stack several copies of
            // the page.
            await Application.Current.MainPage.Navigation.PushAsync(new ChangePasswordPage());
        });

        public ICommand RegisterCommand => new Command(async () =>
        {
            // As with ChangePasswordCommand, each execution pushes a fresh RegisterPage onto the
            // navigation stack.
            await Application.Current.MainPage.Navigation.PushAsync(new RegisterPage());
        });
    }
}
