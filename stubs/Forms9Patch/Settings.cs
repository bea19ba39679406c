// Stand-in for Forms9Patch.Droid.Settings: the head's start of the library.
using Android.App;

namespace Forms9Patch.Droid
{
    public static class Settings
    {
        /// <summary>Nothing to keep: the label turns its HTML into formatted text with no activity.</summary>
        public static void Initialize(Activity activity)
        {
        }
    }
}
