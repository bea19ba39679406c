// Stand-in for Android.Provider (Mono.Android): Settings actions and the phone's calendar provider (CalendarContract),
// which keeps calendars, events and reminders in the "calendar" file of the phone stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Database;
using DeviceStandIn;
using Newtonsoft.Json;
using Uri = Android.Net.Uri;

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionSettings = "android.settings.SETTINGS";
    }

    /// <summary>
    /// The tables of the calendar provider and their columns.
    /// </summary>
    public static class CalendarContract
    {
        public static class Calendars
        {
            public static Uri ContentUri { get; } = Uri.Parse("content://" + CalendarProvider.Authority + "/calendars");

            public static class InterfaceConsts
            {
                public const string Id = "_id";
                public const string CalendarDisplayName = "calendar_displayName";
                public const string AccountName = "account_name";
            }
        }

        public static class Events
        {
            public static Uri ContentUri { get; } = Uri.Parse("content://" + CalendarProvider.Authority + "/events");

            public static class InterfaceConsts
            {
                public const string Id = "_id";
                public const string Title = "title";
                public const string CalendarId = "calendar_id";
            }
        }

        public static class Reminders
        {
            public static Uri ContentUri { get; } = Uri.Parse("content://" + CalendarProvider.Authority + "/reminders");
        }
    }

    /// <summary>
    /// The calendar provider of the phone. Each table is a list of rows kept under its name in
    /// <c>Phone.Store("calendar")</c>; a new row gets the next free id. Reading needs the
    /// READ_CALENDAR permission and writing WRITE_CALENDAR, as granted in <see cref="Phone.Permissions"/>.
    /// A new phone has one calendar, its own local one.
    /// </summary>
    internal class CalendarProvider
    {
        internal const string Authority = "com.android.calendar";

        private static readonly object Gate = new object();

        public Uri Insert(Uri uri, Dictionary<string, object> values)
        {
            Require(Manifest.Permission.WriteCalendar, uri);
            var table = TableOf(uri);
            switch (table)
            {
                case "events":
                    // The platform's provider also requires dtend for a one-off event, or duration
                    // for a repeating one. This stub checks only these three columns.
                    foreach (var column in new[] { "calendar_id", "dtstart", "eventTimezone" })
                        if (!values.ContainsKey(column))
                            throw new Java.Lang.IllegalArgumentException("New events must include " + column);
                    break;
                case "reminders":
                    if (!values.ContainsKey("event_id"))
                        throw new Java.Lang.IllegalArgumentException("Reminders values must contain a numeric event_id");
                    break;
                default:
                    // Calendars are added by the accounts' sync adapters, not by apps.
                    throw new Java.Lang.IllegalArgumentException("Unknown URL " + uri);
            }

            lock (Gate)
            {
                var rows = Read(table);
                var id = rows.Select(r => Convert.ToInt64(r["_id"])).DefaultIfEmpty(0).Max() + 1;
                var row = new Dictionary<string, object>(values) { ["_id"] = id };
                rows.Add(row);
                Write(table, rows);
                return Uri.Parse(uri + "/" + id);
            }
        }

        public ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            Require(Manifest.Permission.ReadCalendar, uri);
            // Any selection or sort order throws here, while the platform's provider filters and
            // sorts by them. Callers of this stub must pass null for both and filter the rows
            // themselves.
            if (selection != null || sortOrder != null)
                throw new NotSupportedException("The calendar stand-in answers queries without selection or sort order.");
            var table = TableOf(uri);
            List<Dictionary<string, object>> rows;
            lock (Gate)
                rows = Read(table);
            var columns = projection ?? rows.SelectMany(r => r.Keys).Distinct().ToArray();
            return new RowCursor(columns, rows.Select(r => columns.Select(c => r.TryGetValue(c, out var v) ? v : null).ToArray()).ToList());
        }

        private static string TableOf(Uri uri)
        {
            var table = uri.PathSegments[0];
            if (table != "calendars" && table != "events" && table != "reminders")
                throw new Java.Lang.IllegalArgumentException("Unknown URL " + uri);
            return table;
        }

        private static void Require(string permission, Uri uri)
        {
            if (Content.PM.PermissionsOfPhone.Check(permission) != Content.PM.Permission.Granted)
                throw new Java.Lang.SecurityException("Permission Denial: " + uri + " requires " + permission);
        }

        private static List<Dictionary<string, object>> Read(string table)
        {
            var text = Phone.Store("calendar").Get(table);
            if (text == null && table == "calendars")
                return new List<Dictionary<string, object>>
                {
                    new Dictionary<string, object> { ["_id"] = 1L, ["calendar_displayName"] = "Calendario", ["account_name"] = "Teléfono" }
                };
            return text == null ? new List<Dictionary<string, object>>() : JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(text);
        }

        private static void Write(string table, List<Dictionary<string, object>> rows)
        {
            Phone.Store("calendar").Set(table, JsonConvert.SerializeObject(rows));
        }
    }
}
