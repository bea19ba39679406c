// Stand-in for Android.Net.Uri (Mono.Android): content URIs.
namespace Android.Net
{
    /// <summary>
    /// A URI such as content://com.android.calendar/events/12.
    /// </summary>
    public class Uri : Java.Lang.Object
    {
        private readonly System.Uri _uri;

        private Uri(string text)
        {
            _uri = new System.Uri(text);
        }

        internal static Uri Parse(string text) => new Uri(text);

        internal string Authority => _uri.Authority;

        internal string[] PathSegments => _uri.AbsolutePath.Trim('/').Split('/');

        /// <summary>The last segment of the path, e.g. the id of a row.</summary>
        public string LastPathSegment
        {
            get
            {
                var segments = PathSegments;
                return segments[segments.Length - 1];
            }
        }

        public override string ToString() => _uri.OriginalString;
    }
}
