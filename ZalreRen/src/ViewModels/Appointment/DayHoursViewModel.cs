/*
 * Base class of the hour-picking steps. It clears Slots at construction, and Validate demands a
 * selected slot, warning the user otherwise.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreRen.Models;
using ZalreRen.Resources;
using ZalreRen.Views.Appointment;
using Xamarin.Forms;

namespace ZalreRen.ViewModels.Appointment
{
    public class DayHoursViewModel : AppointmentBaseViewModel
    {
        public DayHoursViewModel()
        {
            ResetSlots();
        }

        /// <summary>
        /// Virtual, so subclasses can add checks. Returns false after the alert when SlotSelected
        /// is null.
        /// </summary>
        protected virtual async Task<bool> Validate()
        {
            if (SlotSelected == null)
            {
                await Application.Current.MainPage.DisplayAlert("Atención", "Debes seleccionar una hora.", "Aceptar");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Does nothing; the DalvoRix and DMS subclasses supply the real command.
        /// </summary>
        public override ICommand NextCommand =>
            new Command(() =>
            {

            });

        protected virtual void ResetSlots()
        {
            Slots?.Clear();
        }
    }
}
