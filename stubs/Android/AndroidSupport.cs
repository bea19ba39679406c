// Stand-in for Android.Support.V4.Content and Android.Support.V4.App (Xamarin.Android.Support): permission checks and requests, the cursor loader.
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        /// <summary>Granted when the phone's user has granted the permission's group.</summary>
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return PermissionsOfPhone.Check(permission);
        }
    }

    /// <summary>
    /// Loads the rows of a query through the context's content resolver.
    /// </summary>
    public class CursorLoader : Java.Lang.Object
    {
        private readonly Context _context;
        private readonly Net.Uri _uri;
        private readonly string[] _projection;
        private readonly string _selection;
        private readonly string[] _selectionArgs;
        private readonly string _sortOrder;

        public CursorLoader(Context context, Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            _context = context;
            _uri = uri;
            _projection = projection;
            _selection = selection;
            _selectionArgs = selectionArgs;
            _sortOrder = sortOrder;
        }

        /// <summary>Runs the query on the calling thread; the result is an ICursor.</summary>
        public Java.Lang.Object LoadInBackground()
        {
            return (Java.Lang.Object)_context.ContentResolver.Query(_uri, _projection, _selection, _selectionArgs, _sortOrder);
        }
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// Shows the permission question for each group not answered yet and returns at once; the
        /// answers are kept by the phone.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            if (activity == null)
                throw new Java.Lang.NullPointerException("ActivityCompat.RequestPermissions needs an activity");
            PermissionsOfPhone.Request(permissions);
        }
    }
}
