// Stand-in for Android.Content (Mono.Android): contexts, intents and the content resolver of the stand-in phone.
using System.Collections.Generic;
using Android.Content.PM;
using Android.Database;
using Android.Provider;
using Android.Views.InputMethods;
using DeviceStandIn;

namespace Android.Content
{
    /// <summary>
    /// Access to the phone from the app: its packages, services, content and activities.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";

        private static readonly InputMethodManager Keyboard = new InputMethodManager();

        public PackageManager PackageManager { get; } = new PackageManager();

        /// <summary>Name of the app's package.</summary>
        public string PackageName => PackageManager.InstalledAppName;

        public ContentResolver ContentResolver => new ContentResolver(this);

        /// <summary>The system service of that name, or null when the phone has none by it.</summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            return name == InputMethodService ? Keyboard : null;
        }

        /// <summary>
        /// Opens the screen the intent asks for. Outside an activity Android 9 and later want the
        /// intent to start a new task, and refuse it otherwise.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            if (!(this is App.Activity) && (intent.Flags & ActivityFlags.NewTask) == 0)
                throw new Util.AndroidRuntimeException("startActivity() outside an Activity context needs the FLAG_ACTIVITY_NEW_TASK flag");
            if (intent.Action == Settings.ActionSettings)
                Phone.Screen.Toast("Ajustes");
            else
                throw new ActivityNotFoundException("No Activity found to handle Intent { act=" + intent.Action + " }");
        }
    }

    /// <summary>
    /// A request to open a screen, by action.
    /// </summary>
    public class Intent : Java.Lang.Object
    {
        public Intent(string action)
        {
            Action = action;
        }

        internal string Action { get; }

        internal ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        /// <summary>The data the intent carries, or null when it carries none.</summary>
        public OS.Bundle Extras { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            Extras = Extras ?? new OS.Bundle();
            Extras.PutString(name, value);
            return this;
        }
    }

    [System.Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
    }

    public class ActivityNotFoundException : Util.AndroidRuntimeException
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Column values of a row to insert.
    /// </summary>
    public sealed class ContentValues : Java.Lang.Object
    {
        internal Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public void Put(string key, int value) => Values[key] = value;

        public void Put(string key, long value) => Values[key] = value;

        public void Put(string key, string value) => Values[key] = value;
    }

    /// <summary>
    /// Reaches the content providers of the phone by the authority of a content URI; the phone has
    /// its calendar provider.
    /// </summary>
    public class ContentResolver : Java.Lang.Object
    {
        private readonly Context _context;

        internal ContentResolver(Context context)
        {
            _context = context;
        }

        /// <summary>Inserts a row; the URI of the new row ends with its id.</summary>
        public Net.Uri Insert(Net.Uri url, ContentValues values)
        {
            return ProviderOf(url).Insert(url, values.Values);
        }

        internal ICursor Query(Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            return ProviderOf(uri).Query(uri, projection, selection, selectionArgs, sortOrder);
        }

        private static CalendarProvider ProviderOf(Net.Uri uri)
        {
            if (uri.Authority != CalendarProvider.Authority)
                throw new Java.Lang.IllegalArgumentException("Unknown URL " + uri);
            return new CalendarProvider();
        }
    }
}
