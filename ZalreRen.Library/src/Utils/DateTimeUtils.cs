/*
 * Converts between DateTime and Unix time, counted in milliseconds or seconds from a UTC 1970
 * epoch, and builds day and month boundary values that end at 23:59:59 with no fractional seconds.
 */
namespace ZalreRen.Library.Utils
{
    using System;

    /// <summary>
    /// Class containing useful utility methods handling DateTimes.
    /// </summary>
    public static class DateTimeUtils
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime FromUnixTime(this long unixTime)
        {
            try
            {
                // AddMilliseconds throws when the result falls outside the DateTime range; the
                // catch turns that into DateTime.MinValue.
                return epoch.AddMilliseconds(unixTime);
            }
            catch
            {
                return default(DateTime);
            }
        }

        public static long ToUnixTime(this DateTime date)
        {
            // Subtraction ignores DateTimeKind, so a local time is read as if it were UTC;
            // Convert.ToInt64 rounds, so 1.5 ms gives 2.
            return Convert.ToInt64((date - epoch).TotalMilliseconds);
        }

        public static DateTime FromUnixTimeSeconds(long unixTime)
        {
            // Unlike FromUnixTime there is no catch, so out-of-range input throws.
            return epoch.AddSeconds(unixTime);
        }

        public static long ToUnixTimeSeconds(this DateTime date)
        {
            return Convert.ToInt64((date - epoch).TotalSeconds);
        }

        public static DateTime GetEndOfTheMonth(int month, int year)
        {
            // Example: month 2, year 2024 gives 29 Feb 2024 23:59:59.
            return new DateTime(year, month, DateTime.DaysInMonth(year, month), 23, 59, 59);
        }

        public static DateTime GetBeginOfTheDay(DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
        }

        public static DateTime GetEndOfTheDay(DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
        }
    }
}
