/*
 * Loads two embedded text resources for a legal warning screen and records the user's RGPD
 * (data-protection) choice on the server. The constructor reads both texts once, and the two
 * commands then act on LegalWarningState. Accept sends true and then branches: back to the root
 * after registration, into the app after login, or back one page from the RGPD tab. Reject sends
 * false, wipes stored credentials and preferences, and restarts at the login page.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Input;
using ZalreRen.DI;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Logging;
using ZalreRen.Views;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace ZalreRen.ViewModels
{
    public class LegalWarningViewModel
    {
        private readonly ICustomerService _customerService;
        private readonly IAuthenticationService _authenticationService;

        public string LegalWarningText { get; set; }
        public string LegalWarningText2 { get; set; }
        
        /// <summary>
        /// 0 = Registro, 1 = Login, 2 = Pestaña RGPD
        /// </summary>
        public int LegalWarningState { get; set; }

        /// <summary>
        /// Both resources are read in order inside one try block. A missing resource gives a null
        /// stream, and the StreamReader constructor throws on null. The error is logged and the
        /// rest is skipped, so LegalWarningText, LegalWarningText2 or both stay null.
        /// </summary>
        public LegalWarningViewModel(IAuthenticationService authenticationService, ICustomerService customerService)
        {
            _authenticationService = authenticationService;
            _customerService = customerService;

            try
            {
                var assembly = typeof(LegalWarningViewModel).GetTypeInfo().Assembly;
                var stream = assembly.GetManifestResourceStream("ZalreRen.Resources.LegalWarning.txt");
                string text = "";

                using (var reader = new System.IO.StreamReader(stream))
                {
                    text = reader.ReadToEnd();
                }

                LegalWarningText = text;

                var stream2 = assembly.GetManifestResourceStream("ZalreRen.Resources.LegalWarning2.txt");
                string text2 = "";

                using (var reader = new System.IO.StreamReader(stream2))
                {
                    text2 = reader.ReadToEnd();
                }

                LegalWarningText2 = text2;
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error building LegalWarningViewModel.", ex);
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Clear wipes every preference, so OnBoardSeen has to be written back afterwards. If this
        /// Set ran before Clear, the flag would be lost.
        /// </summary>
        private void DeleteCredentials()
        {
            SecureStorage.RemoveAll();
            Preferences.Clear();
            Preferences.Set("OnBoardSeen", true);
        }

        /// <summary>
        /// The server call runs before any branch, so a LegalWarningState outside 0 to 2 still
        /// records acceptance but neither navigates nor alerts. In state 1, InitializeServicesData
        /// runs before TabMenuPage becomes the root page.
        /// </summary>
        public ICommand AcceptButtonCommand => new Command(async () =>
        {
            await _customerService.PutCustomerRgpdAsync(true);

            if (LegalWarningState == 0)
            {
                await Application.Current.MainPage.DisplayAlert("Registro completado", "En breve recibirás un email de confirmación de alta. Activa tu cuenta y procede a iniciar sesión.", "Aceptar");
                await Application.Current.MainPage.Navigation.PopToRootAsync();
            }
            else if (LegalWarningState == 1)
            {
                await Application.Current.MainPage.DisplayAlert("RGPD actualizado", "Cláusulas de protección de datos aceptadas.", "Aceptar");

                if(_authenticationService.Account.OnboardingComplete)
                {
                    AutofacBootstrap.InitializeServicesData();
                    Application.Current.MainPage = new NavigationPage(new TabMenuPage());
                }
                else
                {
                    Application.Current.MainPage = new NavigationPage(new OnBoardUserPage());
                }
            }
            else if (LegalWarningState == 2)
            {
                await Application.Current.MainPage.Navigation.PopAsync();
            }
        });

        /// <summary>
        /// The rejection is sent to the customer service before the local credentials are deleted.
        /// The login page then replaces the whole navigation stack.
        /// </summary>
        public ICommand RejectButtonCommand => new Command(async () =>
        {
            await Application.Current.MainPage.DisplayAlert("Atención", "Es necesario aceptar los Términos y condiciones de uso para poder registarse.", "Aceptar");
            await _customerService.PutCustomerRgpdAsync(false);
            DeleteCredentials();

            Application.Current.MainPage = new NavigationPage(new LoginPage());
        });
    }
}
