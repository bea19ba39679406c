/*
 * Validates a sign-up form of email, password and repeated password, then authenticates with the
 * service and registers the account together with details of the device. RegisterCommand drives
 * the flow: it checks the fields, turns the loading state on, calls AuthenticateUser and then
 * RegisterQuickSignIn, and turns loading off in a finally block. The returned account decides the
 * next step. With no messages the legal notice page is pushed, while messages go to
 * HandleAlreadyRegisteredButNotActivated, which may resend the activation email and pop the page.
 * Email and both passwords live in bound properties that the command reads when it runs.
 */
using ZalreRen.DependencyServices;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Views;
using CommonServiceLocator;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalreRen.ViewModels
{
    /// <summary>
    /// Handles email and password sign-up and leads either to the legal notice page or to resending
    /// the activation email.
    /// </summary>
    public class RegisterViewModel : BaseViewModel
    {
        private readonly IAuthenticationService _authenticationService;
        private string _email;
        private string _password;
        /// <summary>
        /// Only compared with _password in RegisterCommand; unlike Email and Password it is never
        /// sent to the service.
        /// </summary>
        private string _passwordRepeat;

        public RegisterViewModel(IAuthenticationService authenticationService)
        {
            _authenticationService = authenticationService;

            // Starts with the loading state off so the form can be used right away.
            EndLoad();
        }

        /// <summary>
        /// RegisterCommand awaits this before RegisterQuickSignIn, so an exception here skips
        /// registration and reaches that command's catch.
        /// </summary>
        public async Task AuthenticateUser()
        {
            await _authenticationService.Authenticate();
        }

        /// <summary>
        /// Reads five device values from IDeviceInfo, resolved through the service locator on each
        /// read, and sends them with Email, Password and the current push token. Only InnerId and
        /// Model are checked; platform, version and build go as returned.
        /// </summary>
        public async Task<Account> RegisterQuickSignIn()
        {
            string innerId = ServiceLocator.Current.GetInstance<IDeviceInfo>().GetInnerId();
            string model = ServiceLocator.Current.GetInstance<IDeviceInfo>().GetModel();
            string platform = ServiceLocator.Current.GetInstance<IDeviceInfo>().GetPlatform();
            string version = ServiceLocator.Current.GetInstance<IDeviceInfo>().GetVersionNumber();
            string build = ServiceLocator.Current.GetInstance<IDeviceInfo>().GetBuildNumber();

            // Device ids and models that are empty or shorter than 5 characters are replaced by a
            // fixed placeholder before being sent.
            if (string.IsNullOrEmpty(innerId) || innerId.Length < 5)
            {
                innerId = "12345";
            }

            // For example a model of "X12" has 3 characters and is replaced, while "A-123" has 5
            // and is kept.
            if (string.IsNullOrEmpty(model) || model.Length < 5)
            {
                model = "12345";
            }

            return await _authenticationService.RegisterQuickSignIn(Email, Password, new Library.Dtos.Device { InnerId = innerId, Model = model, PushServiceToken = App.PushNotificationsToken, System = platform, Version = version, Build = build });
        }

        #region Properties

        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                if (_email != value)
                {
                    _email = value;
                    OnPropertyChanged(nameof(Email));
                }
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    OnPropertyChanged(nameof(Password));
                }
            }
        }

        public string PasswordRepeat
        {
            get
            {
                return _passwordRepeat;
            }
            set
            {
                if (_passwordRepeat != value)
                {
                    _passwordRepeat = value;
                    OnPropertyChanged(nameof(PasswordRepeat));
                }
            }
        }

        #endregion Properties

        #region Commands

        public ICommand RegisterCommand
        {
            get => new Command(
                async () =>
                {
                    // Email is only checked for being non-empty. The checks run in order and only
                    // the first failing one is shown.
                    if (string.IsNullOrEmpty(Email) || string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(PasswordRepeat))
                    {
                        await Application.Current.MainPage.DisplayAlert("Atención", "Se deben rellenar todos los campos.", "Aceptar");
                    }
                    else if (Password.Length < 6 || Password.Length > 12 || PasswordRepeat.Length < 6 || PasswordRepeat.Length > 12)
                    {
                        // Reached when either password is outside 6 to 12 characters inclusive: a
                        // 5-character "abc12" or a 13-character value fails, while 6 and 12 pass.
                        // So a mismatched pair whose repeat is too short gets this message rather
                        // than the mismatch one.
                        await Application.Current.MainPage.DisplayAlert("Atención", "La contraseña debe tener entre 6 y 12 caracteres.", "Aceptar");
                    }
                    else if (Password != PasswordRepeat)
                    {
                        // String != is an ordinal, case-sensitive comparison, so "Secret1" and
                        // "secret1" count as different.
                        await Application.Current.MainPage.DisplayAlert("Atención", "Las contraseñas no coinciden.", "Aceptar");
                    }
                    else
                    {
                        // Loading is turned on only after validation passes. The finally block
                        // below turns it off whether the calls succeed, throw or navigate.
                        BeginLoad();
                        try
                        {
                            try
                            {
                                await AuthenticateUser();
                                Account account = await RegisterQuickSignIn();
                                // Any message returned with the account means the registration did
                                // not go ahead normally; an account with no messages goes on to
                                // the legal notice page.
                                if (account.Messages != null && account.Messages.Count > 0)
                                {
                                    await HandleAlreadyRegisteredButNotActivated(account);
                                }
                                else
                                {
                                    await Application.Current.MainPage.Navigation.PushAsync(new LegalWarningPage(0));
                                }
                            }
                            catch (System.Exception)
                            {
                                // Any exception from authenticating, registering, handling the
                                // messages or navigating lands here. A null account also ends
                                // here, since its Messages is read above.
                                await Application.Current.MainPage.DisplayAlert("Registro no completado", "No ha sido posible hacer el registro.", "Aceptar");
                            }
                        }
                        finally
                        {
                            EndLoad();
                        }
                    }
                });
        }

        private async Task HandleAlreadyRegisteredButNotActivated(Account account)
        {
            // Only the first message is used. A null first entry becomes empty, so the Contains
            // call below does not throw.
            var infoMessage = account.Messages.FirstOrDefault() ?? string.Empty;
            // The server message is matched on this exact text, spelling included; any other
            // message is only shown.
            if (infoMessage.Contains("está pediente de activar"))
            {
                if (await Application.Current.MainPage.DisplayAlert("Atención", account.Messages.FirstOrDefault() + ". ¿Deseas recibir de nuevo el email de activación de cuenta? ", "Sí", "No"))
                {
                    // Resends to the address currently in Email. If this throws, the success alert
                    // and the pop are skipped and RegisterCommand's catch shows its alert instead.
                    await _authenticationService.ResendConfirmationEmail(Email);
                    await Application.Current.MainPage.DisplayAlert("Atención", "El envío del email de activación de cuenta se ha realizado correctamente, por favor, revisa tu buzón de correo.", "Aceptar");
                }
                // Goes back a page whether or not the email was resent.
                await Application.Current.MainPage.Navigation.PopAsync();
            }
            else
            {
                // Other messages are only shown; no navigation happens, so the user stays on the
                // form.
                await Application.Current.MainPage.DisplayAlert("Atención", account.Messages.FirstOrDefault(), "Aceptar");
            }
        }

        /// <summary>
        /// Pops one page and leaves the entered fields as they are.
        /// </summary>
        public ICommand BackCommand
        {
            get => new Command(
                async () =>
                {
                    await Application.Current.MainPage.Navigation.PopAsync();
                });
        }

        #endregion Commands
    }
}
