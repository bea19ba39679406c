using ZalreRen.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPageBase
    {
        public LoginPage() : base("")
        {
            InitializeComponent();
            // Keeps the logo and title clear of the notch and status bar on iOS.
            On<iOS>().SetUseSafeArea(true);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Posts the redirect to the main thread so it runs after OnAppearing returns.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The page's BindingContext comes from the ViewModelLocator in XAML; the cast
                // throws if it is replaced with anything other than a LoginViewModel.
                await ((LoginViewModel)BindingContext).RedirectMyValviviaAndMeApp();
            });
        }

        /// <summary>
        /// Mostrar/Ocultar contraseña
        /// </summary>
        public void ShowPass(object sender, EventArgs args)
        {
            //Muestra u oculta la contraseña
            Password.IsPassword = !Password.IsPassword;
            //Cambia el ojo a ver la contraseña
            ViewPass.IsVisible = Password.IsPassword;
            //Cambia el ojo a ocultar la contraseña
            ViewPassnegate.IsVisible = !Password.IsPassword;
         }
    }
}
