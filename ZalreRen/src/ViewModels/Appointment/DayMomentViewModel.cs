/*
 * Step where the customer chooses a moment of the day. Load fills DayMoments from the dealer
 * appointment information, but only for dealers that recommend DMS while DMS is not available.
 * NextCommand then requires DayMomentSelected before NextPage.
 */
using ZalreRen.Mappers;
using ZalreRen.Models;
using ZalreRen.Resources;
using ZalreRen.Views.Appointment;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalreRen.ViewModels.Appointment
{
    public class DayMomentViewModel : AppointmentBaseViewModel
    {
        public DayMomentViewModel()
        {
            CurrentPage = new DayMomentPage(this);
        }

        protected override Task Load()
        {
            LoadDayMoments();
            return base.Load();
        }

        public override ICommand NextCommand =>
            new Command(async () =>
            {
                BeginLoad();
                try
                {
                    // The finally block ends loading even on this early return.
                    if (DayMomentSelected == null)
                    {
                        await Application.Current.MainPage.DisplayAlert("Atención", "Debes seleccionar un momento del día.", "Aceptar");
                        return;
                    }
                    await NextPage();
                }
                finally
                {
                    EndLoad();
                }
            });

        private void LoadDayMoments()
        {
            // Returns early unless DmsRecommended is true and DmsAvailable is false, leaving
            // DayMoments as it was.
            if (!CompleteDealer.Dealer.DmsRecommended || DealerAppointmentInformation.DmsAvailable) return;

            DayMoments = new ObservableCollection<DayMomentModel>(
                DealerMapper.MapDealerAppointmentInformationDto(DealerAppointmentInformation).DayMoments);
            // DayMoments is replaced rather than updated, so the property change is raised
            // explicitly.
            OnPropertyChanged(nameof(DayMoments));
        }
    }
}
