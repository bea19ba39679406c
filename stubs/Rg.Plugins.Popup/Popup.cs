// Stand-in for Rg.Plugins.Popup.Popup (Android): the head's start of the plugin.
using Android.Content;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>Nothing to keep: popups are shown over the current page by the device screen, not by a native view.</summary>
        public static void Init(Context context)
        {
        }
    }
}
