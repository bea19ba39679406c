// Stand-in for Xamarin.Essentials Launcher (the served 1.8.1 netstandard build throws here): what it opens is shown on the phone's screen.
using System;
using System.Threading.Tasks;
using DeviceStandIn;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        /// <summary>The phone shows whatever it is asked to open, so any URI can be opened.</summary>
        public static Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public static Task OpenAsync(Uri uri)
        {
            Phone.Screen.Toast("Abre: " + uri);
            return Task.CompletedTask;
        }
    }
}
