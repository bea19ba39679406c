// Stand-in for Plugin.CurrentActivity (CrossCurrentActivity): the activity the head hands to the plugins.
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
    /// <summary>
    /// Entry point of the current-activity plugin.
    /// </summary>
    public static class CrossCurrentActivity
    {
        public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
    }

    public class CurrentActivityImplementation
    {
        /// <summary>Nothing to keep: the Plugin.Media and Plugin.Permissions stand-ins ask on the phone's screen, with no activity.</summary>
        public void Init(Activity activity, Bundle bundle)
        {
        }
    }
}
