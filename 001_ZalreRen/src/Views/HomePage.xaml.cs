using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalreRen.ViewModels;
using ZalreRen.Resources;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Essentials;
using Permissions = Plugin.Permissions.CrossPermissions;
using Permission = Plugin.Permissions.Abstractions.Permission;
using Application = Xamarin.Forms.Application;

namespace ZalreRen.Views
{
    public partial class HomePage : ContentPageBase
    {
        public HomePage() : base("")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            ((HomeViewModel)BindingContext).HomePage = this;
            // Runs only once, at construction. Returning to this page does not refresh the banner.
            ComprobaEstadoAsistencia();
        }

        protected async override void OnAppearing()
        {

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Navigation.PushAsync(new ConnectionErrorPage
                {
                    OnRetry = () =>
                    {
                        // When this page is the only entry on the stack, popping has nothing to
                        // return to, so the connectivity check runs again instead.
                        if (Navigation.NavigationStack.Count > 1)
                            Navigation.PopAsync();
                        else
                            OnAppearing();
                    }
                });
            }

            // Runs even with no connection, so the permission request can come up on top of the
            // error page.
            await Task.Factory.StartNew(async () =>
            {

            await Permissions.Current.RequestPermissionsAsync(new[]
            {
                Permission.LocationWhenInUse
            });
            });
            
        }

        /// <summary>
        /// Sets the assistance banner from the "Cancelado" and "Pendiente" keys in
        /// Application.Current.Properties. When both keys are present, the first block removes
        /// "Pendiente", so the second block is skipped and the cancelled look wins.
        /// </summary>
        public void ComprobaEstadoAsistencia()
        {
            if (Application.Current.Properties.ContainsKey("Cancelado"))
            {
                AsistenciaEnCamino.Text = "Recibir Asistencia";
                AssistanceImage.Source = ImageStore.PhoneValviviaBlack;
                AsistenciaEnCamino.TextColor = Color.Black;
                CallAssistanceBoxView.Color = Color.White;

                if (Application.Current.Properties.ContainsKey("Pendiente"))
                {
                    Application.Current.Properties.Remove("Pendiente");
                }
            }
            // Runs after the cancelled check on purpose. Swapping the two blocks would let
            // "Pendiente" win when both keys are set.
            if (Application.Current.Properties.ContainsKey("Pendiente"))
            {
                AsistenciaEnCamino.Text = "Asistencia en camino";
                AssistanceImage.Source = ImageStore.AssistanceWhite;
                AsistenciaEnCamino.TextColor = Color.White;
                CallAssistanceBoxView.Color = (Color)Application.Current.Resources["ValviviaRedColor"];

                if (Application.Current.Properties.ContainsKey("Cancelado"))
                {
                    Application.Current.Properties.Remove("Cancelado");
                }
            }
        }

        void Carousel_CurrentItemChanged(System.Object sender, Xamarin.Forms.CurrentItemChangedEventArgs e)
        {

        }
    }
}
