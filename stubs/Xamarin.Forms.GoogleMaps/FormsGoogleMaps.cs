// Stand-in for Xamarin.FormsGoogleMaps (Android): the head's start of the map library.
using Android.App;
using Android.OS;

namespace Xamarin
{
    public static class FormsGoogleMaps
    {
        /// <summary>Nothing to start: the device screen draws the map and its pins as text, with no Google Play services.</summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }
}
