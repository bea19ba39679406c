/*
 * View model of the hour-picking step on the DalvoRix path. SetAvailabilities turns a list of
 * times into SlotModels for DayHoursPage, and NextCommand requires a selected slot before moving
 * on.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System;
using ZalreRen.Library.Logging;
using ZalreRen.Library.Utils;
using ZalreRen.Models;
using ZalreRen.Resources;
using ZalreRen.Views.Appointment;
using Xamarin.Forms;

namespace ZalreRen.ViewModels.Appointment
{
    public class DayHoursDalvoRixViewModel : DayHoursViewModel
    {
        public DayHoursDalvoRixViewModel()
        {
            CurrentPage = new DayHoursPage(this);
        }

        /// <summary>
        /// Appends one SlotModel per time in ascending order, each stored as a Unix time. It does
        /// not clear Slots first.
        /// </summary>
        public void SetAvailabilities(List<DateTime> dalvoRixAvailabilities)
        {
            foreach (var date in dalvoRixAvailabilities.OrderBy(c => c))
            {
                Slots.Add(new SlotModel
                {
                    DateAndHour = DateTimeUtils.ToUnixTime(date)
                });
            }
        }

        public override ICommand NextCommand =>
            new Command(async () =>
            {
                // Loading starts before Validate, so the finally block also ends it on the
                // validation-failure path.
                BeginLoad();
                try
                {
                    var validation = await Validate();
                    if (!validation)
                    {
                        return;
                    }
                    await NextPage();
                }
                catch (Exception exception)
                {
                    Log.Error(GetType().Name, "Error on NextCommand.", exception);
                    await Application.Current.MainPage.DisplayAlert("Atención",
                        "No ha sido posible tramitar la Cita Previa, vuelve a intentarlo.", "Aceptar");
                    // After a failure the page is popped, which returns the user to the previous
                    // step.
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
                finally
                {
                    EndLoad();
                }
                EndLoad();
            });
    }
}
