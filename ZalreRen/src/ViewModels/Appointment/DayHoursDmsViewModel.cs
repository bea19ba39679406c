/*
 * Hour-picking step on the DMS path. It shares Validate with DayHoursViewModel and adds clearing
 * of AssessorSlots to the slot reset.
 */
using System;
using System.Windows.Input;
using ZalreRen.Library.Logging;
using ZalreRen.Resources;
using ZalreRen.Views.Appointment;
using Xamarin.Forms;

namespace ZalreRen.ViewModels.Appointment
{
    public class DayHoursDmsViewModel : DayHoursViewModel
    {
        public DayHoursDmsViewModel()
        {
            CurrentPage = new DayHoursPage(this);
        }

        public override ICommand NextCommand =>
            new Command(async () =>
            {
                // Loading also covers validation. On any exception the error is logged, the user
                // is warned and the page is popped.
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
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
                finally
                {
                    EndLoad();
                }
            });

        /// <summary>
        /// The base constructor calls ResetSlots, so this override also runs before this class's
        /// constructor body. The null-conditional keeps it from failing when AssessorSlots is null.
        /// </summary>
        protected override void ResetSlots()
        {
            AssessorSlots?.Clear();
            base.ResetSlots();
        }
    }
}
