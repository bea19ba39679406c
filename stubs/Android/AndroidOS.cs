// Stand-in for Android.OS (Mono.Android): the saved-state bundle, the build of the stand-in phone, binder tokens.
using System.Collections.Generic;

namespace Android.OS
{
    /// <summary>
    /// Keys and values: the state an activity saved before it was destroyed (a fresh start gets
    /// none), or the data an intent carries.
    /// </summary>
    public sealed class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public void PutString(string key, string value) => _values[key] = value;

        public string GetString(string key) => _values.TryGetValue(key, out var value) ? value : null;

        public ICollection<string> KeySet() => _values.Keys;
    }

    /// <summary>
    /// A handle to an object of the system, such as a window.
    /// </summary>
    public interface IBinder
    {
    }

    /// <summary>
    /// API levels.
    /// </summary>
    public enum BuildVersionCodes
    {
        Lollipop = 21,
        Q = 29
    }

    /// <summary>
    /// What the stand-in phone is: its model, its device name and its Android version (10).
    /// </summary>
    public static class Build
    {
        public static string Model => "StandIn Phone";

        public static string Device => "standin";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }
}
