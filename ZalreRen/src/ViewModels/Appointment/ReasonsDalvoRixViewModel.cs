/*
 * Supplies the appointment reasons from the dealer service's available operations and blocks the
 * next step until a reason is chosen. Reasons are loaded before the base load runs. On the next
 * tap, the choice is validated, then either the body-work flow or the next page opens.
 */
using System.Collections.Generic;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Models;
using ZalreRen.Views.Appointment;
using CommonServiceLocator;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalreRen.ViewModels.Appointment
{
    public class ReasonsDalvoRixViewModel : ReasonsViewModel
    {
        private readonly IDealerService _dealerService;

        public ReasonsDalvoRixViewModel()
        {
            _dealerService = ServiceLocator.Current.GetInstance<IDealerService>();
            CurrentPage = new ReasonPage(this);
        }

        protected override async Task Load()
        {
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

                    // Validation comes before BeginLoad, so a missing reason only shows the alert
                    // and leaves the loading state untouched.
                    if (!await ValidateViewModel())
                        return;
                    
                    BeginLoad();
                    try
                    {
                        // Navigation is awaited, so a second tap meanwhile finds the loading state.
                        await OpenNextStep();
                    }
                    finally
                    {
                        EndLoad();
                    }
                });
            }
        }

        protected override async Task LoadReasons()
        {
            List<AppointmentOperation> operations = await _dealerService.GetOperationsAvailableAsync();
            // Entries are appended to Reasons without clearing it first.
            foreach (AppointmentOperation operation in operations)
            {
                // IsEntry is set when the description equals one of ReasonOthers exactly, case
                // included; for example, Otros matches but otros does not.
                Reasons.Add(new ReasonModel
                {
                    Code = operation.Code,
                    Reason = operation.Description,
                    IsEntry = ReasonOthers.Contains(operation.Description)
                });
            }
        }
    }
}
