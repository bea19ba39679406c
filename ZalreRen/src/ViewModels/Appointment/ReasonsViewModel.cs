/*
 * Base for the reason-choice step: subclasses fill the reasons, and the next step branches on the
 * chosen reason. The body-work reason builds a separate chain of pages, hands this step's data to
 * its first view model and opens it; any other reason continues with NextPage.
 */
using ZalreRen.Library.Dtos;
using ZalreRen.Models;
using ZalreRen.Views.Appointment;
using Forms9Patch;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreRen.Builders.Appointments;
using ZalreRen.Library.Logging;
using CommonServiceLocator;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalreRen.ViewModels.Appointment
{
    public abstract class ReasonsViewModel : AppointmentBaseViewModel
    {
        /// <summary>
        /// Descriptions that count as an "other" reason; ReasonsDalvoRixViewModel uses them to set
        /// IsEntry.
        /// </summary>
        public List<string> ReasonOthers = new List<string> { "Otras", "Otros" };

        protected abstract Task LoadReasons();

        public override ICommand NextCommand
        {
            get
            {
                // This default has no loading guard or validation; ReasonsDalvoRixViewModel
                // overrides it to add both.
                return new Command(async () => await OpenNextStep());
            }
        }

        /// <summary>
        /// The body-work reason goes on through the insurance type and damage photos.
        /// </summary>
        protected async Task OpenNextStep() { if (ReasonSelected?.Reason == "Carrocería") await StartCarBodyWorkFlow(); else await NextPage(); }

        /// <summary>
        /// Returns false and shows an alert when no reason is chosen.
        /// </summary>
        protected async Task<bool> ValidateViewModel()
        {
            if (ReasonSelected == null)
            {
                await Application.Current.MainPage.DisplayAlert("Atención", "Debes indicar el motivo de la cita.", "Aceptar");
                return false;
            }
            return true;
        }

        private async Task StartCarBodyWorkFlow()
        {
            // The pages must be built before GetMainPage is read, and the data is handed over
            // before that page opens.
            var bodyCarBuilder = new CarBodyAppointmentPageBuilder(this);
            await bodyCarBuilder.BuildPages();
            var appointmentBaseViewModel = bodyCarBuilder.GetMainPage();
            SetSuccessorData(appointmentBaseViewModel);
            await appointmentBaseViewModel.OpenCurrentPage();
        }
    }
}
