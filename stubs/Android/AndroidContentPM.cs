// Stand-in for Android.Content.PM (Mono.Android): the package manager of the stand-in phone and permission results.
using System.Linq;
using System.Reflection;

namespace Android.Content.PM
{
    public enum Permission
    {
        Granted = 0,
        Denied = -1
    }

    [System.Flags]
    public enum PackageInfoFlags
    {
    }

    /// <summary>
    /// The version of an installed package.
    /// </summary>
    public class PackageInfo : Java.Lang.Object
    {
        internal PackageInfo()
        {
        }

        public string VersionName { get; internal set; }

        public int VersionCode { get; internal set; }
    }

    /// <summary>
    /// The packages installed on the phone: the app, built from the assembly that holds its
    /// activity. Its package name is that assembly's name in lower case; its versionName is the
    /// assembly's informational version (the project's Version) and its versionCode the last
    /// number of the assembly's file version (the project's FileVersion).
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        private static Assembly _installedApp;

        internal PackageManager()
        {
        }

        internal static Assembly InstalledApp
        {
            get { return _installedApp ?? Assembly.GetEntryAssembly(); }
            set { _installedApp = value; }
        }

        internal static string InstalledAppName => InstalledApp.GetName().Name.ToLowerInvariant();

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != InstalledAppName)
                throw new NameNotFoundException(packageName);

            var app = InstalledApp;
            var version = app.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
                ?? app.GetName().Version.ToString(3);
            var fileVersion = app.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version ?? app.GetName().Version.ToString();
            return new PackageInfo
            {
                VersionName = version.Split('+')[0],
                VersionCode = int.Parse(fileVersion.Split('.').Last())
            };
        }

        public class NameNotFoundException : Java.Lang.Throwable
        {
            public NameNotFoundException(string message) : base(message)
            {
            }
        }
    }
}
