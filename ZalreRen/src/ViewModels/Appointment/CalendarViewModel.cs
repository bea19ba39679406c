/*
 * Base class for the calendar steps. It holds the offered dates in Availabilities, tracks whether
 * the user has picked a date, and builds the availability request that subclasses send. The
 * constructor resets the selection, and subclasses call ValidateViewModel to block NextCommand
 * until a date is chosen.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Internal;
using ZalreRen.Library.Utils;
using ZalreRen.Views.Appointment;
using Xamarin.Forms;

namespace ZalreRen.ViewModels.Appointment
{
    using System.Threading.Tasks;
    using System.Windows.Input;
    using ZalreRen.Resources;
    using ZalreRen.Library.Contracts;
    using CommonServiceLocator;

    public abstract class CalendarViewModel : AppointmentBaseViewModel
    {
        /// <summary>
        /// Kept in step with DateSelected by its setter and read by ValidateViewModel.
        /// </summary>
        private bool _isDateSelected;
        public ObservableCollection<DateTime> Availabilities { get; set; } = new ObservableCollection<DateTime>();

        public CalendarViewModel()
        {
            ResetDayMomentSelected();
        }

        public override DateTime DateSelected
        {
            get => base.DateSelected;
            set
            {
                base.DateSelected = value;
                // default(DateTime) has year 1, so the reset value counts as no selection, while
                // any real calendar date sets the flag.
                _isDateSelected = value.Year != 1;
                OnPropertyChanged(nameof(DateSelected));
            }
        }

        /// <summary>
        /// The base command does nothing; the concrete calendar view models replace it.
        /// </summary>
        public override ICommand NextCommand =>
            new Command(() =>
            {
                return;
            });

        protected async Task<bool> ValidateViewModel()
        {
            if (_isDateSelected)
            {
                return true;
            }
            await Application.Current.MainPage.DisplayAlert("Atención", "Debes seleccionar una fecha.", "Aceptar");
            return false;
        }

        protected AvailabilityRequest BuildAvailabilityRequest(DateTime from, DateTime to)
        {
            return new AvailabilityRequest
            {
                DealerId = DealerSelected == null ? Customer.FavoriteDealerId : DealerSelected.Id,
                StartDate = DateTimeUtils.ToUnixTime(from),
                EndDate = DateTimeUtils.ToUnixTime(to)
            };
        }

        private void ResetDayMomentSelected()
        {
            OnPropertyChanged(nameof(DayMomentSelected));
            _isDateSelected = false;
            // Goes through the overriding setter, which also clears _isDateSelected and raises the
            // change for DateSelected.
            DateSelected = default(DateTime);
        }
    }
}
