/*
 * Supplies a reasons step that builds its list from the interventions in
 * DealerAppointmentInformation and reuses the base class's validation and routing.
 */
using System.Threading.Tasks;
using ZalreRen.Models;
using ZalreRen.Views.Appointment;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalreRen.ViewModels.Appointment
{
    /// <summary>
    /// Reasons step whose reasons come from the interventions in DealerAppointmentInformation.
    /// </summary>
    public class ReasonsDmsViewModel : ReasonsViewModel
    {
        public ReasonsDmsViewModel()
        {
            CurrentPage = new ReasonPage(this);
        }

        protected override async Task Load()
        {
            // Reasons are filled before the base load runs.
            await LoadReasons();
            await base.Load();
        }

        public override ICommand NextCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (IsLoading)
                        return;
                    // Validation runs before BeginLoad, so its alert appears outside the loading
                    // state.
                    if(!await ValidateViewModel())
                        return;
                    BeginLoad();
                    try
                    {
                        await OpenNextStep();
                    }
                    finally
                    {
                        EndLoad();
                    }
                });
            }
        }

        /// <summary>
        /// Runs synchronously. It appends to Reasons without clearing it, so repeated loads
        /// duplicate entries.
        /// </summary>
        protected override Task LoadReasons()
        {
            foreach (var intervention in DealerAppointmentInformation.Interventions)
            {
                // "Chapa y pintura" is shown as "Carrocería", the label OpenNextStep routes to the
                // body-work flow, while IsEntry still tests the original name.
                Reasons.Add(new ReasonModel
                {
                    Code = intervention.Code,
                    Reason = intervention.Name == "Chapa y pintura" ? "Carrocería" : intervention.Name,
                    IsEntry = ReasonOthers.Contains(intervention.Name),
                });
            }

            // Returns an already completed task because no work here is awaited.
            return Task.FromResult(true);
        }

    }
}
