/*
 * Slot whose date part is formatted from the converted DateTime without ToLocalTime, while the
 * hour is still converted to local time; the base SlotModel converts both.
 */
using System;
using ZalreRen.Library.Utils;
using ZalreRen.Helpers;
using System.Globalization;
using ZalreRen.Library.Dtos;

namespace ZalreRen.Models
{
	public class DmsSlotModel : SlotModel
	{
		public override string Hour
		{
			get
			{
				DateTime d = DateTimeUtils.FromUnixTime(DateAndHour);
				d = d.ToLocalTime();
				return d.ToString("HH:mm");
			}
		}

		public override string DateAndHourString
		{
			get
			{
				CultureInfo ci = new CultureInfo("es-ES", true);
				DateTime d = DateTimeUtils.FromUnixTime(DateAndHour);
				var s = d.ToString(ci.DateTimeFormat.LongDatePattern, ci) + ", ";
				d = DateTimeUtils.FromUnixTime(DateAndHour);
				d = d.ToLocalTime();
				s +=  d.ToString("HH:mm");
				return s.ToTitleCase();
			}
		}
	}
}
