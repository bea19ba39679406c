// Stand-in for Xamarin.Essentials SecureStorage (the served 1.8.1 netstandard build throws here): kept in the phone's "securestorage" file.
using System.Threading.Tasks;
using DeviceStandIn;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static KeyValueStore Store => Phone.Store("securestorage");

        /// <summary>The stored value, or null when the key was never set.</summary>
        public static Task<string> GetAsync(string key) => Task.FromResult(Store.Get(key));

        public static Task SetAsync(string key, string value)
        {
            Store.Set(key, value);
            return Task.CompletedTask;
        }

        public static void RemoveAll() => Store.Clear();
    }
}
