/*
 * Vehicle-choice step of the appointment flow: it requires a selected vehicle before advancing,
 * and picks the vehicle and advances by itself when the customer has exactly one.
 */
using ZalreRen.Views.Appointment;
using CarouselView.FormsPlugin.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalreRen.ViewModels.Appointment
{
    public class VehicleSelectionViewModel : AppointmentBaseViewModel
    {
        public VehicleSelectionViewModel()
        {
            CurrentPage = new VehicleSelectionPage(this);
        }

        protected override Task PageAppearing()
        {
            // With exactly one vehicle the choice is made for the user and the step is passed
            // through; with none or several, the user must pick.
            if (CustomerVehicles.Count == 1)
            {
                VehicleSelected = CustomerVehicles.FirstOrDefault();
                NextCommand.Execute(null);
            }

            return base.PageAppearing();
        }

        public override ICommand NextCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Ignores a second run while one is loading, so the automatic advance and a
                    // tap cannot both call NextPage.
                    if (IsLoading)
                    {
                        return;
                    }

                    BeginLoad();

                    try
                    {
                        // Without a selection the command stops after the alert, and EndLoad still
                        // runs.
                        if (VehicleSelected == null)
                        {
                            await Application.Current.MainPage.DisplayAlert("Atención", "Debes seleccionar un vehículo.", "Aceptar");
                            return;
                        }

                        await NextPage();
                    }
                    finally
                    {
                        EndLoad();
                    }
                });
            }
        }
    }
}
