// Stand-in for Xamarin.Essentials Browser (the served 1.8.1 netstandard build throws here): the page it opens is shown on the phone's screen.
using System.Threading.Tasks;
using DeviceStandIn;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Phone.Screen.Toast("Abre: " + uri);
            return Task.CompletedTask;
        }
    }
}
