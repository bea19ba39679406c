/*
 * Loads a dealer's DMS availabilities, each tied to an assessor, and turns the ones for the chosen
 * day and assessor into slots. Load fetches from the start of tomorrow to the end of the month
 * three months ahead, retrying on failure. It keeps the full list in DmsDealerAvailabilities and
 * puts each start time into Availabilities for the calendar. SkipPage runs Load and skips the step
 * when nothing came back. NextCommand validates the date and filters through
 * GetSelectedDmsDealerAvailabilities; SetAvailabilities then fills AssessorSlots and Slots before
 * NextPage.
 */
using System;
using ZalreRen.Library.Utils;
using ZalreRen.Models;
using ZalreRen.Resources;
using ZalreRen.Views.Appointment;

namespace ZalreRen.ViewModels.Appointment
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Acr.UserDialogs;
    using ZalreRen.Library.Contracts;
    using ZalreRen.Library.Dtos;
    using ZalreRen.Library.Logging;
    using CommonServiceLocator;
    using Plugin.Media;
    using Polly;
    using Xamarin.Forms;

    public class CalendarDmsViewModel : CalendarViewModel
    {
        /// <summary>
        /// Holds the full fetched list, so NextCommand can filter it by day and assessor without
        /// another service call.
        /// </summary>
        public List<DmsDealerAvailability> DmsDealerAvailabilities { get; set; } = new List<DmsDealerAvailability>();
        private readonly IDealerAppointmentService _dealerAppointmentService;
        /// <summary>
        /// An assessor code that contains this text, in any letter case, turns off the assessor
        /// filter.
        /// </summary>
        private const string UNDEFINED_STRING = "undefined";

        public CalendarDmsViewModel()
        {
            _dealerAppointmentService = ServiceLocator.Current.GetInstance<IDealerAppointmentService>();
            CurrentPage = new CalendarPage(this);
        }

        protected override async Task<bool> SkipPage()
        {
            // Fetching here means an empty dealer calendar is found before the page is shown.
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
                // Makes up to six attempts: the first call plus five retries. Each retry waits two
                // seconds before the next attempt without holding the calling thread.
                var retryPolicy = Policy.Handle<Exception>().RetryAsync(5,
                    async (exception, retryCount) =>
                    {
                        Log.Error(GetType().Name, $"Failed trying to load slots availability from dms remote API. {exception.Message}", exception);
                        UserDialogs.Instance.Toast("Se ha producido un error inesperado. Reintentando operación ...");
                        await Task.Delay(2000);
                    });
                await retryPolicy.ExecuteAsync(async () =>
                {
                    // Cleared first, so a retry or a second load does not add the dates again.
                    DmsDealerAvailabilities = await GetAvailableSlots();
                    Availabilities.Clear();
                    DmsDealerAvailabilities.ForEach(x =>
                    {
                        Availabilities.Add(x.FromDateTime);
                    });
                    ((CalendarPage)CurrentPage).BuildCalendar(Availabilities.ToList());
                });
            }
            await base.Load();
        }

        public override ICommand NextCommand =>
            new Command(async () =>
            {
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

                    // Works on DmsDealerAvailabilities from the last Load, together with the
                    // current AssessorSelected and DateSelected.
                    var selectedDmsDealerAvailabilities = GetSelectedDmsDealerAvailabilities();

                    if (!selectedDmsDealerAvailabilities.Any())
                    {
                        await Application.Current.MainPage.DisplayAlert("Atención", "No se han encontrado horas disponibles para la fecha indicada.", "Aceptar");
                        return;
                    }

                    // Cleared before SetAvailabilities appends, so only the selected day's slots
                    // remain.
                    Slots?.Clear();
                    SetAvailabilities(selectedDmsDealerAvailabilities);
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

        public List<DmsDealerAvailability> GetSelectedDmsDealerAvailabilities()
        {
            // ToLower makes the check case-insensitive, so a code such as "UNDEFINED" still takes
            // the else branch and returns every assessor's times for that day. Any other code must
            // equal AssessorCode exactly.
            if (!AssessorSelected.Code.ToLower().Contains(UNDEFINED_STRING))
            {
                return DmsDealerAvailabilities
                    .Where(a => a.AssessorCode == AssessorSelected.Code
                                && a.FromDateTime.Year == DateSelected.Year
                                && a.FromDateTime.Month == DateSelected.Month
                                && a.FromDateTime.Day == DateSelected.Day).ToList();
            }
            else
            {
                return DmsDealerAvailabilities
                    .Where(a => a.FromDateTime.Year == DateSelected.Year
                                && a.FromDateTime.Month == DateSelected.Month
                                && a.FromDateTime.Day == DateSelected.Day).ToList();
            }
        }

        public async Task<List<DmsDealerAvailability>> GetAvailableSlots()
        {
            // Starts at the beginning of tomorrow, so today's times are never requested. The end
            // is the last day of the month three months ahead; starting in month 11, that is the
            // last day of month 2 of the next year.
            var today = DateTime.Now;
            var toTime = today.AddMonths(3);
            return await _dealerAppointmentService.GetDealerBetweenDatesAvailabilitiesDmsAsync(
                BuildAvailabilityRequest(DateTimeUtils.GetBeginOfTheDay(today.AddDays(1)), DateTimeUtils.GetEndOfTheMonth(toTime.Month, toTime.Year)));
        }

        private void SetAvailabilities(List<DmsDealerAvailability> dmsAvailabilities)
        {
            // A new list is created on each call, so AssessorSlots holds only the day being
            // booked.
            AssessorSlots = new List<AssessorSlot>();
            // Grouping by FromDate keeps one entry per start time. If two assessors offer the same
            // start, only the first in input order is used, and its AssessorCode goes into
            // AssessorSlots.
            var distinctDmsAvailabilities = dmsAvailabilities.GroupBy(c => c.FromDate).Select(g => g.FirstOrDefault());
            foreach (var availability in distinctDmsAvailabilities?.OrderBy(c => c.FromDate))
            {
                AssessorSlots.Add(new AssessorSlot
                {
                    AssessorCode = availability.AssessorCode,
                    From = availability.FromDate,
                    To = availability.ToDate
                });
                // Slots and AssessorSlots receive one entry per start time, in the same ascending
                // order.
                Slots.Add(new DmsSlotModel
                {
                    DateAndHour = availability.FromDate
                });
            }
        }
    }
}
