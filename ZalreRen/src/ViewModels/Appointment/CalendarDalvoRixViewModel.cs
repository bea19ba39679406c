/*
 * Loads a dealer's open booking times for the DalvoRix calendar path, shows them on a CalendarPage
 * and turns the times of the chosen day into slots for the next step. SkipPage calls Load itself,
 * so the availability fetch happens when the flow asks whether to skip. An empty result shows a
 * notice, passes null to SetSuccessor and skips the page. NextCommand then needs a selected date,
 * checked by ValidateViewModel. It filters Availabilities to that day and fills Slots in time
 * order before NextPage.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Logging;
using ZalreRen.Library.Utils;
using ZalreRen.Models;
using ZalreRen.Resources;
using ZalreRen.Views.Appointment;
using CommonServiceLocator;
using Xamarin.Forms;

namespace ZalreRen.ViewModels.Appointment
{
    public class CalendarDalvoRixViewModel : CalendarViewModel
    {
        /// <summary>
        /// Resolved from the service locator in the constructor; Load uses it to fetch
        /// availabilities.
        /// </summary>
        protected readonly IDealerAppointmentService _dealerAppointmentService;

        public CalendarDalvoRixViewModel()
        {
            _dealerAppointmentService = ServiceLocator.Current.GetInstance<IDealerAppointmentService>();
            CurrentPage = new CalendarPage(this);
        }

        protected override async Task<bool> SkipPage()
        {
            // Load fills Availabilities, so the emptiness check below sees the freshly fetched
            // data.
            await Load();
            if (!Availabilities.Any())
            {
                await Application.Current.MainPage.DisplayAlert("Cita Previa", "Tu Servicio Oficial Valvivia no dispone de Slots disponibles para solicitar una Cita Previa a través de la Aplicación, inténtalo de nuevo más tarde o contacta directamente con tu concesionario.", "Aceptar");
                SetSuccessor(null);
                return await Task.FromResult(true);
            }

            return await Task.FromResult(false);
        }

        protected override async Task Load()
        {
            using (UserDialogs.Instance.Loading("Cargando slots disponibles ...", maskType: MaskType.Black))
            {
                var today = DateTime.Now;
                // The window runs from now to the last day of the month five months ahead.
                // AddMonths rolls the year over, so starting in month 10 the window ends on the
                // last day of month 3 of the next year.
                var toTime = today.AddMonths(5);
                var request = BuildAvailabilityRequest(today, DateTimeUtils.GetEndOfTheMonth(toTime.Month, toTime.Year));
                var availabilities = await _dealerAppointmentService.GetDealerAvailabilitiesBookingModeAsync(request);

                // A new collection replaces the old one, so results of an earlier load do not
                // remain.
                Availabilities = new System.Collections.ObjectModel.ObservableCollection<DateTime>();
                availabilities.ForEach(x =>
                {
                    Availabilities.Add(x);

                });
                ((CalendarPage)CurrentPage).BuildCalendar(Availabilities.ToList());
            }

            await base.Load();
        }

        public override ICommand NextCommand =>
            new Command(async () =>
            {
                // Ignores taps while a previous run is still loading.
                if (IsLoading)
                {
                    return;
                }

                var validation = await ValidateViewModel();
                if (!validation)
                {
                    return;
                }

                try
                {
                    BeginLoad();

                    // Matches on year, month and day only, so every time on the selected day is
                    // kept whatever its hour.
                    var selectedDateFromAvailabilities =
                        Availabilities.Where(d => d.Year == DateSelected.Year && d.Month == DateSelected.Month && d.Day == DateSelected.Day).ToList();
                    if (!selectedDateFromAvailabilities.Any())
                    {
                        await Application.Current.MainPage.DisplayAlert("Atención", "No se han encontrado horas disponibles para la fecha indicada.", "Aceptar");
                        return;
                    }
                    Slots?.Clear();
                    // Slots was cleared just above, so it ends up holding only the selected day's
                    // times.
                    SetAvailabilities(selectedDateFromAvailabilities);
                    await NextPage();
                }
                catch (Exception exception)
                {
                    Log.Error(GetType().Name, "Error on NextCommand.", exception);
                    await Application.Current.MainPage.DisplayAlert("Atención",
                        "No ha sido posible tramitar la Cita Previa, vuelve a intentarlo.", "Aceptar");
                }
                finally
                {
                    EndLoad();
                }
            });

        /// <summary>
        /// Adds one SlotModel per time, in ascending order, with the time converted to Unix time by
        /// DateTimeUtils. It appends to Slots and leaves clearing to the caller.
        /// </summary>
        private void SetAvailabilities(System.Collections.Generic.List<DateTime> selectedDateFromAvailabilities)
        {
            foreach (var date in selectedDateFromAvailabilities.OrderBy(c => c))
            {
                Slots.Add(new SlotModel
                {
                    DateAndHour = DateTimeUtils.ToUnixTime(date)
                });
            }
        }
    }
}
