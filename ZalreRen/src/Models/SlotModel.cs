/*
 * Bookable time slot stored as a Unix timestamp in DateAndHour, with selection state and two
 * display strings. Both strings are recomputed on every read and are virtual, so DmsSlotModel can
 * format them differently.
 */
using ZalreRen.ViewModels;
using System;
using ZalreRen.Helpers;
using System.Globalization;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Utils;

namespace ZalreRen.Models
{
    public class SlotModel : BaseViewModel
	{
		private bool _isSelected;

		public long DateAndHour { get; set; }

		public virtual string Hour
        {
            get
            {
                DateTime d = DateTimeUtils.FromUnixTime(DateAndHour);
                d = d.ToLocalTime();
                return d.ToString("HH:mm");
            }
        }

        public virtual string DateAndHourString
        {
            get
            {
                CultureInfo ci = new CultureInfo("es-ES", true);
                DateTime d = DateTimeUtils.FromUnixTime(DateAndHour);
                d = d.ToLocalTime();
                // The es-ES long date, then ", " and the HH:mm hour, goes through ToTitleCase,
                // which lower-cases everything and capitalises only the first word, so only the
                // weekday starts upper-case.
                var s = d.ToString(ci.DateTimeFormat.LongDatePattern, ci) + ", ";
                d = DateTimeUtils.FromUnixTime(DateAndHour);
                d = d.ToLocalTime();
                s +=  d.ToString("HH:mm");
                return s.ToTitleCase();
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }
	}
}
