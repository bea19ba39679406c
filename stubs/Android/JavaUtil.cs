// Stand-in for Java.Util (Mono.Android): Calendar and TimeZone as the Java library computes them.
using System;
using System.Text.RegularExpressions;

namespace Java.Util
{
    /// <summary>
    /// Fields of a <see cref="Calendar"/>, numbered as in Java.
    /// </summary>
    public enum CalendarField
    {
        Year = 1,
        Month = 2,
        DayOfMonth = 5,
        HourOfDay = 11,
        Minute = 12
    }

    /// <summary>
    /// A time zone by Java id: a tz database name (e.g. "Europe/Madrid", "UTC") or a custom
    /// "GMT+hh:mm"; any other id is GMT, as Java gives.
    /// </summary>
    public class TimeZone : Java.Lang.Object
    {
        private static readonly Regex Custom = new Regex(@"^GMT([+-])(\d{1,2})(?::?(\d{2}))?$");

        private TimeZone(TimeZoneInfo zone)
        {
            Zone = zone;
        }

        internal TimeZoneInfo Zone { get; }

        public static TimeZone GetTimeZone(string id)
        {
            if (id != null)
            {
                var custom = Custom.Match(id);
                if (custom.Success)
                {
                    var offset = new TimeSpan(int.Parse(custom.Groups[2].Value), custom.Groups[3].Success ? int.Parse(custom.Groups[3].Value) : 0, 0);
                    if (custom.Groups[1].Value == "-")
                        offset = offset.Negate();
                    return new TimeZone(TimeZoneInfo.CreateCustomTimeZone(id, offset, id, id));
                }
                // Tz database names have no spaces; the .NET display names ("Romance Standard Time") are no Java ids.
                if (id.Length > 0 && id.IndexOf(' ') < 0)
                {
                    try
                    {
                        return new TimeZone(TimeZoneInfo.FindSystemTimeZoneById(id));
                    }
                    catch (TimeZoneNotFoundException)
                    {
                    }
                    catch (InvalidTimeZoneException)
                    {
                    }
                }
            }
            return new TimeZone(TimeZoneInfo.CreateCustomTimeZone("GMT", TimeSpan.Zero, "GMT", "GMT"));
        }
    }

    /// <summary>
    /// A lenient Gregorian calendar: it starts at the current instant in its zone; each field set
    /// replaces that field only, and out-of-range values roll over into the next field.
    /// </summary>
    public class Calendar : Java.Lang.Object
    {
        private readonly TimeZone _zone;
        private int _year, _month, _day, _hour, _minute, _second, _millisecond;

        private Calendar(TimeZone zone)
        {
            _zone = zone;
            var now = TimeZoneInfo.ConvertTime(DateTimeOffset.UtcNow, zone.Zone);
            _year = now.Year;
            _month = now.Month - 1;
            _day = now.Day;
            _hour = now.Hour;
            _minute = now.Minute;
            _second = now.Second;
            _millisecond = now.Millisecond;
        }

        public static Calendar GetInstance(TimeZone zone) => new Calendar(zone);

        public void Set(CalendarField field, int value)
        {
            switch (field)
            {
                case CalendarField.Year: _year = value; break;
                case CalendarField.Month: _month = value; break;
                case CalendarField.DayOfMonth: _day = value; break;
                case CalendarField.HourOfDay: _hour = value; break;
                case CalendarField.Minute: _minute = value; break;
            }
        }

        /// <summary>The calendar's instant in milliseconds since 1970-01-01 UTC.</summary>
        public long TimeInMillis
        {
            get
            {
                var local = new DateTime(_year, 1, 1, 0, 0, 0, DateTimeKind.Unspecified)
                    .AddMonths(_month).AddDays(_day - 1).AddHours(_hour).AddMinutes(_minute)
                    .AddSeconds(_second).AddMilliseconds(_millisecond);
                var utc = local - _zone.Zone.GetUtcOffset(local);
                return (long)(utc - new DateTime(1970, 1, 1)).TotalMilliseconds;
            }
        }
    }
}
