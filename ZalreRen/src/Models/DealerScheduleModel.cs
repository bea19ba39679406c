/*
 * Holds one row of dealer opening hours and builds FormattedSchedule, a Spanish sentence made from
 * the day range and the hours. Each of the four setters raises a notification for itself and for
 * FormattedSchedule, so a bound label refreshes when any part changes.
 */
using System;
using ZalreRen.ViewModels;
namespace ZalreRen.Models
{
    public class DealerScheduleModel : BaseViewModel
    {
		private string _closing;
		public string Closing
		{
			get { return _closing; }
			set {
				// The setters notify on every assignment, even when the value is unchanged.
				_closing = value;
				OnPropertyChanged(nameof(Closing));
				OnPropertyChanged(nameof(FormattedSchedule));
			}
		}
		private string _from;
		public string From
		{
			get { return _from; }
			set 
			{
				_from = value;
				OnPropertyChanged(nameof(From));
				OnPropertyChanged(nameof(FormattedSchedule));
			}
		}
		private string _openning;
		public string Opening
		{
			get { return _openning; }
			set {
				_openning = value;
				OnPropertyChanged(nameof(Opening));
				OnPropertyChanged(nameof(FormattedSchedule));
			}
		}
		private string _to;
		public string To
		{
			get { return _to; }
			set {
				_to = value;
				OnPropertyChanged(nameof(To));
				OnPropertyChanged(nameof(FormattedSchedule));
			}
		}

		/// <summary>
		/// Builds the line shown to the user, e.g. From "MONDAY", To "FRIDAY", Opening "09:00",
		/// Closing "18:00" gives "Lunes a Viernes, de 09:00 a 18:00".
		/// </summary>
		public string FormattedSchedule
		{
			get
			{
				String fromFormatted = "";
				if (!String.IsNullOrEmpty(_from))
				{
					// Day names must match upper-case English exactly; any other non-empty value,
					// such as "monday", is shown as given.
					if (_from.Equals("SUNDAY"))
					{
						fromFormatted = "Domingo";

					}
					else if (_from.Equals("MONDAY"))
					{
						fromFormatted = "Lunes";

					}
					else if (_from.Equals("TUESDAY"))
					{
						fromFormatted = "Martes";

					}
					else if (_from.Equals("WEDNESDAY"))
					{
						fromFormatted = "Miercoles";

					}
					else if (_from.Equals("THURSDAY"))
					{
						fromFormatted = "Jueves";

					}
					else if (_from.Equals("FRIDAY"))
					{
						fromFormatted = "Viernes";

					}
					else if (_from.Equals("SATURDAY"))
					{
						fromFormatted = "Sabado";

					}
					else
					{
						fromFormatted = _from;
					}

				}
				else
				{
					// With no start day the result is an empty string rather than part of a
					// sentence, and a missing end day below does the same.
					return string.Empty;
				}

				String toFormatted = "";
				if (!String.IsNullOrEmpty(_to))
				{
					if (_to.Equals("SUNDAY"))
					{
						toFormatted = "Domingo";

					}
					else if (_to.Equals("MONDAY"))
					{
						toFormatted = "Lunes";

					}
					else if (_to.Equals("TUESDAY"))
					{
						toFormatted = "Martes";

					}
					else if (_to.Equals("WEDNESDAY"))
					{
						toFormatted = "Miercoles";

					}
					else if (_to.Equals("THURSDAY"))
					{
						toFormatted = "Jueves";

					}
					else if (_to.Equals("FRIDAY"))
					{
						toFormatted = "Viernes";

					}
					else if (_to.Equals("SATURDAY"))
					{
						toFormatted = "Sabado";

					}
					else
					{
						toFormatted = _to;
					}
				}
                else
                {
					return string.Empty;
                }

				// Opening and Closing are used as stored, so a null hour leaves a gap, e.g. From
				// "SATURDAY", To "SATURDAY", Opening "10:00", Closing null gives "Sabado a Sabado,
				// de 10:00 a ".
				return string.Format("{0} a {1}, de {2} a {3}", fromFormatted, toFormatted, Opening, Closing);
			}
		}


    }
}
