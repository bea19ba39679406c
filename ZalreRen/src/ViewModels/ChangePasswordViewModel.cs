/*
 * Drives password recovery for the address bound to Email. The change-password command
 * authenticates through the injected IAuthenticationService and then requests credential recovery
 * for Email, always in that order. A response that carries messages goes to
 * HandleAlreadyRegisteredButNotActivated, which may resend the activation email. Otherwise a
 * confirmation alert is shown and the page is popped. Failures are logged and shown, and the busy
 * state is always cleared.
 */
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Logging;
using ZalreRen.Resources;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalreRen.ViewModels
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        private readonly IAuthenticationService _authenticationService;
        private string _email;

        public ChangePasswordViewModel(IAuthenticationService authenticationService)
        {
            _authenticationService = authenticationService;
        }

        public async Task AuthenticateUser()
        {
            await _authenticationService.Authenticate();
        }

        /// <summary>
        /// Reads Email at call time, so it sends whatever address is bound when the command runs.
        /// </summary>
        public async Task<BasicResponse> RegisterCredentialsRecovering()
        {
            return await _authenticationService.RegisterCredentialsRecovering(Email);
        }

        public string Email
        {
            get { return _email; }
            set
            {
                // Raises PropertyChanged only on a real change. Setting the same string twice
                // notifies once.
                if (_email != value)
                {
                    _email = value;
                    OnPropertyChanged("Email");
                }
            }
        }

        public ICommand ChangePasswordCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // A null or empty address shows an alert and makes no service call.
                    if (string.IsNullOrEmpty(Email))
                    {
                        await Application.Current.MainPage.DisplayAlert("Atención", "Debes rellenar todos los campos.", "Aceptar");
                    }
                    else
                    {
                        // A failed call is shown and leaves the page open; EndLoad runs in the
                        // finally block in every case.
                        BeginLoad();
                        try
                        {
                            await AuthenticateUser();

                            var response = await RegisterCredentialsRecovering();

                            // A null response or one with no messages counts as success and shows
                            // the recovery-email confirmation.
                            if (response != null && response.Messages != null
                                                 && response.Messages.Count > 0)
                            {
                                await HandleAlreadyRegisteredButNotActivated(response);
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("Cambio de contraseña ", "Te hemos enviado un e-mail con las instrucciones para recuperar tu contraseña.", "Aceptar");
                            }

                            // Runs after both branches. So the page is popped even after a message
                            // alert, and after a resend, where the handler has already popped
                            // once.
                            await Application.Current.MainPage.Navigation.PopAsync();
                        }
                        catch (Exception ex)
                        {
                            Log.Error(GetType().Name, "Error recovering the password.", ex);
                            await Application.Current.MainPage.DisplayAlert(Literals.Error, Literals.Unexpected, Literals.Accept);
                        }
                        finally
                        {
                            EndLoad();
                        }
                    }
                });
            }
        }

        private async Task HandleAlreadyRegisteredButNotActivated(BasicResponse basicResponse)
        {
            // Only the first message is checked for the pending-activation phrase. A null first
            // message becomes an empty string, so Contains cannot throw. Answering No ends the
            // handler without a resend.
            if ((basicResponse.Messages.FirstOrDefault() ?? string.Empty).Contains("está pediente de activar"))
            {
                if (await Application.Current.MainPage.DisplayAlert("Cambio de contraseña ", basicResponse.Messages.FirstOrDefault() + ". ¿Deseas recibir de nuevo el email de activación de cuenta? ", "Sí", "No"))
                {
                    await _authenticationService.ResendConfirmationEmail(Email);
                    await Application.Current.MainPage.DisplayAlert("Atención", "El envío del email de activación de cuenta se ha realizado correctamente, por favor, revisa tu buzón de correo.", "Aceptar");
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
            }
            else
            {
                // Any other server message is shown to the user as it came.
                await Application.Current.MainPage.DisplayAlert("Cambio de contraseña ", basicResponse.Messages.FirstOrDefault(), "Aceptar");
            }
        }

        public ICommand BackCommand => new Command(async () =>
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        });
    }
}
