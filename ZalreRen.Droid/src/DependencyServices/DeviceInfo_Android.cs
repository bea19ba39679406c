/*
 * Supplies platform and app details to shared code through the Xamarin.Forms dependency service.
 * The platform strings are fixed, and the device model and device name come from Build. The app's
 * version name and version code are read once from the package manager, when the instance is
 * constructed.
 */
using ZalreRen.DependencyServices;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Content.PM;


[assembly: Xamarin.Forms.Dependency(typeof(ZalreRen.Droid.DependencyServices.DeviceInfo_Android))]
namespace ZalreRen.Droid.DependencyServices
{
    public class DeviceInfo_Android : IDeviceInfo
    {
        #region Constructors

        /// <summary>
        /// Holds the package info read by the constructor; the version getters return its values.
        /// </summary>
        PackageInfo _appInfo;

        public DeviceInfo_Android()
        {
            Context context 	= Application.Context;
            _appInfo            = context.PackageManager.GetPackageInfo(context.PackageName, 0);
        }

        #endregion

        #region IDeviceInfo

        public string GetPlatform()
        {
            return "Android";
        }

        public string GetForceUpdatePlatform()
        {
            return "ANDROID";
        }

        public string GetModel()
        {
            return Build.Model;
        }

        public string GetInnerId()
        {
            return Build.Device;
        }

        public string GetVersionNumber()
        {
            return _appInfo.VersionName;
        }

        public string GetBuildNumber()
        {
            // VersionCode is an integer, so it is turned into text to fit the string-returning
            // interface.
            return _appInfo.VersionCode.ToString();
        }

        #endregion
    }
}
