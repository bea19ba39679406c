using ZalreRen.ViewModels;
using CommonServiceLocator;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ZalreRen.Resources;
using ZalreRen.Helpers.Interfaces;
using static ZalreRen.ViewModels.MyCarViewModel;

namespace ZalreRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPageBase
    {          
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // All three checks are posted to the main thread because they update UI elements; the
            // void async methods run independently and any exception inside them is not observed
            // here.
            Device.BeginInvokeOnMainThread(VerificarAsistenciaEnProceso);

            Device.BeginInvokeOnMainThread(ComprobaEstadoCita);

            Device.BeginInvokeOnMainThread(RedirectMyValviviaAndMeApp);
        }

        private async void VerificarAsistenciaEnProceso()
        {
            // Loops as long as the "Pendiente" key stays in the application properties, so the
            // status check can only stop when something removes that key; the tile state is
            // refreshed once the loop ends.
            while (Application.Current.Properties.ContainsKey("Pendiente"))
            {
                await ServiceLocator.Current.GetInstance<AssistanceViewModel>().ComprobaAssistance();
                // Waits 30 seconds between checks; the loop keeps going even if the page has
                // disappeared.
                await Task.Delay(30 * 1000);
            }

            ComprobaEstadoAsistencia();
        }

        async void RedirectMyValviviaAndMeApp()
        {
            await ((HomeViewModel)BindingContext).RedirectMyValviviaAndMeApp();
        }


        private async void ComprobaEstadoCita()
        {

            // The appointment must be loaded before restoring it and checking whether it has
            // passed, since HasAppointment depends on both.
            await ((HomeViewModel)BindingContext).GetAppointmentInProgress();

            ((HomeViewModel)BindingContext).RestoreAppointment();
            ((HomeViewModel)BindingContext).HandleAppointmentHasPassedIfNeeded();


            if (((HomeViewModel)BindingContext).HasAppointment)
            {
                AppointmentImage.Source = ImageStore.CitaPreviaWhite;
                AppointmentLabel.Text = "Ver Cita Previa";
                AppointmentLabel.TextColor = Color.White;
                AppointmentBoxView.Color = (Color)Application.Current.Resources["ValviviaRedColor"];
            }
            else
            {
                AppointmentImage.Source = ImageStore.CitaPreviaRed;
                AppointmentLabel.Text = "Cita Previa";
                AppointmentLabel.TextColor = (Color)Application.Current.Resources["ValviviaRedColor"];
                AppointmentBoxView.Color = Color.White;
            }

            // Cambia el texto de Localizar valvivia si tenemos datos guardados

            string fechaIsGuardada = Preferences.Get("VehicleDateTime", "not_set");
            string direccionIsGuardada = Preferences.Get("VehicleAddress", "not_set");

            // Only the saved date decides the tile state; "not_set" is the default returned when
            // no location has been stored.
            if (fechaIsGuardada != "not_set")
            {
                LocalizeImage.Source = ImageStore.PointValviviaWhite;
                LocalizeLabel.Text = "Ver ubicación guardada";
                LocalizeLabel.TextColor = Color.White;
                LocalizationBoxView.Color = (Color)Application.Current.Resources["ValviviaRedColor"];
            }
            else
            {
                LocalizeImage.Source = ImageStore.PointValviviaRed;
                LocalizeLabel.Text = "Localiza tu Valvivia";
                LocalizeLabel.TextColor = (Color)Application.Current.Resources["ValviviaRedColor"];
                LocalizationBoxView.Color = (Color)Application.Current.Resources["ValviviaWhiteColor"];
            }

            // Runs again after the tiles are set so the assistance tile is refreshed even while
            // the pending loop is still waiting.
            ComprobaEstadoAsistencia();
        }
    }
}
