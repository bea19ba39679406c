/*
 * Adds events with a reminder to the device calendar through the Android calendar content
 * provider. The constructor asks for calendar read and write permission. Each create call first
 * runs GetSystemCalendar, which stores a calendar id in the shared defaultCalendarId field. It
 * then inserts the event and, once the insert yields an id, a reminder row pointing at that event.
 * The returned tasks are completed before the methods return.
 */
using System;
using System.Threading.Tasks;
using ZalreRen.Library.Contracts;
using Android.Provider;
using Android.Content;
using Android.App;
using Java.Util;
using Android.Support.V4.Content;
using Android.Database;
using Android.OS;

using Android.Support.V4.App;
using Android.Content.PM;
using Xamarin.Forms;
using ZalreRen.Droid.Services;
using ZalreRen;

[assembly: Dependency(typeof(AppointmentService))]
namespace ZalreRen.Droid.Services
{
    public class AppointmentService : IAppointmentService
    {
        /// <summary>
        /// Zero means no calendar was found; each GetSystemCalendar call sets it again, and the
        /// create methods check it before inserting.
        /// </summary>
        int defaultCalendarId = 0;
        /// <summary>
        /// The first entry, the id column, is the one GetSystemCalendar reads back.
        /// </summary>
        string[] calendarsProjection = new string[] { CalendarContract.Calendars.InterfaceConsts.Id, CalendarContract.Calendars.InterfaceConsts.CalendarDisplayName, CalendarContract.Calendars.InterfaceConsts.AccountName };
        string[] eventProjection = new string[] { CalendarContract.Events.InterfaceConsts.Id, CalendarContract.Events.InterfaceConsts.Title, CalendarContract.Events.InterfaceConsts.CalendarId };


        public AppointmentService()
        {
            // Only starts the permission request; the user's answer arrives later, through the
            // activity, and is not awaited here.
            RequestAppPermissions();

        }

        public Task<string> CreateAlarmAsync(string title, string description, DateTime dateInit, DateTime hourAppoint, int alarmMinutes)
        {
            // Takes the date from dateInit and the time of day from hourAppoint, so day 5 of month
            // 3 with 14:30:00 gives 14:30:00 on that day.
            DateTime appointToInsert = new DateTime(dateInit.Year, dateInit.Month, dateInit.Day, hourAppoint.Hour, hourAppoint.Minute, hourAppoint.Second);
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();

            GetSystemCalendar();

            // With no calendar the result is an empty string, not a faulted task.
            if (defaultCalendarId == 0)
            {
                tcs.SetResult(string.Empty);
                return tcs.Task;
            }


            ContentValues eventValues = new ContentValues();
            eventValues.Put("calendar_id", defaultCalendarId);      // calendar found by GetSystemCalendar
            eventValues.Put("title", title);                        // title
            eventValues.Put("description", description);
            eventValues.Put("dtstart", GetDateTimeMS(appointToInsert));
            // The event always lasts one hour from its start.
            eventValues.Put("dtend", GetDateTimeMS(appointToInsert.AddHours(1)));
            // Both zones are given as the .NET standard zone name, the same name GetDateTimeMS
            // uses.
            eventValues.Put("eventTimezone", System.TimeZone.CurrentTimeZone.StandardName);
            eventValues.Put("eventEndTimezone", System.TimeZone.CurrentTimeZone.StandardName);
            eventValues.Put("allDay", 0);
            eventValues.Put("hasAlarm", 1);

            global::Android.Net.Uri uriEvent = Android.App.Application.Context.ContentResolver.Insert(CalendarContract.Events.ContentUri, eventValues);

            long id = 0;
            // The inserted event's id is the last segment of the returned URI; a refused insert
            // gives no URI.
            if (!long.TryParse(uriEvent?.LastPathSegment, out id))
            {
                tcs.SetResult(string.Empty);
            }
            else
            {
                ContentValues reminderValues = new ContentValues();
                reminderValues.Put("minutes", alarmMinutes);
                reminderValues.Put("event_id", id);
                // Method 1 is the provider's alert reminder method, and minutes is how long before
                // the start it fires.
                reminderValues.Put("method", 1);


                // The reminder insert's result is not checked, and the event id is returned either
                // way.
                Android.App.Application.Context.ContentResolver.Insert(CalendarContract.Reminders.ContentUri, reminderValues);

                tcs.SetResult(id.ToString());
            }
            return tcs.Task;

        }

        /// <summary>
        /// Follows the same steps as CreateAlarmAsync, but reports true or false instead of the
        /// event id.
        /// </summary>
        public Task<bool> CreateAlarmAsync1(string title, string description, DateTime dateInit, DateTime hourAppoint, int alarmMinutes)
        {
            DateTime appointToInsert = new DateTime(dateInit.Year, dateInit.Month, dateInit.Day, hourAppoint.Hour, hourAppoint.Minute, hourAppoint.Second);
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            GetSystemCalendar();

            if (defaultCalendarId == 0)
            {
                tcs.SetResult(false);
                return tcs.Task;
            }


            ContentValues eventValues = new ContentValues();
            eventValues.Put("calendar_id", defaultCalendarId);      // calendar found by GetSystemCalendar
            eventValues.Put("title", title);                        // title
            eventValues.Put("description", description);
            eventValues.Put("dtstart", GetDateTimeMS(appointToInsert));
            eventValues.Put("dtend", GetDateTimeMS(appointToInsert.AddHours(1)));
            eventValues.Put("eventTimezone", System.TimeZone.CurrentTimeZone.StandardName);
            eventValues.Put("eventEndTimezone", System.TimeZone.CurrentTimeZone.StandardName);
            eventValues.Put("allDay", 0);
            eventValues.Put("hasAlarm", 1);

            global::Android.Net.Uri uriEvent = Android.App.Application.Context.ContentResolver.Insert(CalendarContract.Events.ContentUri, eventValues);

            long id = 0;
            if (!long.TryParse(uriEvent?.LastPathSegment, out id))
            {
                tcs.SetResult(false);
                return tcs.Task;
            }


            ContentValues reminderValues = new ContentValues();
            reminderValues.Put("minutes", alarmMinutes);
            reminderValues.Put("event_id", id);
            reminderValues.Put("method", 1);


            Android.App.Application.Context.ContentResolver.Insert(CalendarContract.Reminders.ContentUri, reminderValues);

            tcs.SetResult(true);
            return tcs.Task;

        }

        public void GetSystemCalendar()
        {

            // Obtener todos los calendarios del sistema
            global::Android.Net.Uri calendars = CalendarContract.Calendars.ContentUri;

            Android.Support.V4.Content.CursorLoader cursorLoader = new Android.Support.V4.Content.CursorLoader(Android.App.Application.Context, calendars, calendarsProjection, null, null, null);
            // LoadInBackground runs the query on the calling thread and returns its cursor
            // directly.
            ICursor cursor = (ICursor)cursorLoader.LoadInBackground();

            // The first row taken is the default; with no rows, or no cursor, none is read.
            defaultCalendarId = cursor != null && cursor.MoveToFirst() ? cursor.GetInt(cursor.GetColumnIndex(calendarsProjection[0])) : 0;
            cursor?.Close();

        }

        private static void RequestAppPermissions()
        {
            // Below Lollipop (API 21) the check and the request are skipped.
            if (global::Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
                // No need to check for or request permissions on older Android versions
                return;

            if (HasPermissions())
                // We have permissions, nothing else to do
                return;
            string[] permissions = new string[] { Android.Manifest.Permission.WriteCalendar , Android.Manifest.Permission.ReadCalendar };
            // Request code 1000 identifies this request in the activity's permission result
            // callback; the dialog is shown on MainActivity.CurrentActivity.
            ActivityCompat.RequestPermissions(MainActivity.CurrentActivity, permissions, 1000);
        }

        private static bool HasPermissions()
        {
            // True only when both the write and the read calendar permission are granted.
            return ContextCompat.CheckSelfPermission(Android.App.Application.Context, Android.Manifest.Permission.WriteCalendar) == Permission.Granted
                && ContextCompat.CheckSelfPermission(Android.App.Application.Context, Android.Manifest.Permission.ReadCalendar) == Permission.Granted;
        }

        /// <summary>
        /// Sets day, month, year, hour and minute on a Java Calendar in the current zone and
        /// returns epoch milliseconds. Java months count from zero, so month 3 becomes 2. Seconds
        /// and milliseconds are not set, so they keep the current time's values from GetInstance.
        /// </summary>
        private long GetDateTimeMS(DateTime date)
        {
            var calendar = Calendar.GetInstance(Java.Util.TimeZone.GetTimeZone(System.TimeZone.CurrentTimeZone.StandardName));


            calendar.Set(CalendarField.DayOfMonth, date.Day);
            calendar.Set(CalendarField.Month, date.Month - 1);
            calendar.Set(CalendarField.Year, date.Year);

            calendar.Set(CalendarField.HourOfDay, date.Hour);
            calendar.Set(CalendarField.Minute, date.Minute);

            return calendar.TimeInMillis;
        }

        public Task<bool> CreateCalendarForAppAlarmsAsync()
        {
            // Returns null instead of a task.
            return null;
        }
    }
}
