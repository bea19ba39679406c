// Stand-in for Xamarin.Essentials Preferences (the served 1.8.1 netstandard build throws here): kept in the phone's "preferences" file.
using System;
using DeviceStandIn;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static KeyValueStore Store => Phone.Store("preferences");

        /// <summary>The stored value, or defaultValue when the key was never set.</summary>
        public static bool Get(string key, bool defaultValue)
        {
            var value = Store.Get(key);
            return value == null ? defaultValue : bool.Parse(value);
        }

        /// <summary>The stored value, or defaultValue when the key was never set.</summary>
        public static string Get(string key, string defaultValue)
        {
            var store = Store;
            return store.Contains(key) ? store.Get(key) : defaultValue;
        }

        public static void Set(string key, bool value) => Store.Set(key, value.ToString());

        public static void Set(string key, string value) => Store.Set(key, value);

        public static void Remove(string key) => Store.Remove(key);

        public static void Clear() => Store.Clear();
    }
}
