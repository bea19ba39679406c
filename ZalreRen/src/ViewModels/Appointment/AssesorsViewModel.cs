/*
 * Shows the dealer's assessors so the customer can pick one before moving on. Load copies each
 * assessor from the dealer appointment information into Assessors through DealerMapper. SkipPage
 * skips the step when DmsAvailable is false. NextCommand will not advance until AssessorSelected
 * is set.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreRen.Library.Utils;
using ZalreRen.Mappers;
using ZalreRen.Resources;
using ZalreRen.Views.Appointment;
using Xamarin.Forms;

namespace ZalreRen.ViewModels.Appointment
{
    public class AssesorsViewModel : AppointmentBaseViewModel
    {
        public AssesorsViewModel()
        {
            CurrentPage = new AssessorPage(this);
        }

        protected override Task Load()
        {
            // Each DTO in DealerAppointmentInformation.Assesors is mapped and appended to
            // Assessors before the base Load runs.
            DealerAppointmentInformation
                .Assesors
                .ForEach(assesor =>
                {
                    Assessors.Add(DealerMapper.MapAssessorDto(assesor));
                });
            return base.Load();
        }

        /// <summary>
        /// Without DMS the dealer offers no advisors, so the step is skipped.
        /// </summary>
        protected override Task<bool> SkipPage()
        {
            return Task.FromResult(!DealerAppointmentInformation.DmsAvailable);
        }

        public override ICommand NextCommand =>
            new Command(async () =>
            {
                // The finally block ends the loading state on every exit, including the early
                // return when no assessor is chosen.
                BeginLoad();
                try
                {
                    if(AssessorSelected == null)
                    {
                        await Application.Current.MainPage
                            .DisplayAlert("Atención", "Debes seleccionar un asesor.", "Aceptar");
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
