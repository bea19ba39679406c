// Stand-in for Xamarin.Essentials Platform (Android): the head's start of the library and the permission answers it passes on.
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>Nothing to keep: the stand-in's members read the phone stand-in, not an activity.</summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        /// <summary>Nothing to take: the phone stand-in keeps each permission answer as the user gives it.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
