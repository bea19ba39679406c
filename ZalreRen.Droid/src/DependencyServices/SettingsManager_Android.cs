using Xamarin.Forms;
using ZalreRen.DependencyServices;
using Android.Content;
using ZalreRen.Droid.DependencyServices;
using Android.Net;
using Android.Support.V4.Content;
using Android.Content.PM;
using Android.Support.V4.App;
using Android.App;

[assembly: Dependency(typeof(SettingsManager_Android))]
namespace ZalreRen.Droid.DependencyServices
{
    public class SettingsManager_Android : ISettingsManager
    {
 

        public void OpenSettings()
        {
            // Started from the application context, outside any activity task, so it starts a
            // task of its own.
            Android.App.Application.Context.StartActivity(
                         new Intent(Android.Provider.Settings.ActionSettings).AddFlags(ActivityFlags.NewTask)); 

        }
    }
}
