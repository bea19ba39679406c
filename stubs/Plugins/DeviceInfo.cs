// Stand-in for Xam.Plugin.DeviceInfo (CrossDeviceInfo): what the phone stand-in says about itself.
using System;
using DeviceStandIn;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo
{
    /// <summary>
    /// Entry point of the device information plugin.
    /// </summary>
    public static class CrossDeviceInfo
    {
        /// <summary>The phone's information.</summary>
        public static IDeviceInfo Current { get; } = new PhoneDeviceInfo();
    }

    /// <summary>
    /// The stand-in phone's fixed make, model and system version, and an id made on its first
    /// start and kept in the phone's "device" store, so it stays the same across restarts.
    /// </summary>
    internal class PhoneDeviceInfo : IDeviceInfo
    {
        private const string IdKey = "id";
        private static readonly object Gate = new object();

        public string Id
        {
            get
            {
                lock (Gate)
                {
                    var store = Phone.Store("device");
                    var id = store.Get(IdKey);
                    if (string.IsNullOrEmpty(id))
                    {
                        // Sixteen hex digits, as the phone's own id.
                        id = Guid.NewGuid().ToString("N").Substring(0, 16);
                        store.Set(IdKey, id);
                    }
                    return id;
                }
            }
        }

        public Platform Platform => Platform.Android;

        public string Model => "StandIn Phone";

        public string Version => "10";

        public string Manufacturer => "DeviceStandIn";
    }
}

namespace Plugin.DeviceInfo.Abstractions
{
    /// <summary>
    /// What the phone says about itself.
    /// </summary>
    public interface IDeviceInfo
    {
        /// <summary>Id of the phone, the same on every start.</summary>
        string Id { get; }

        /// <summary>Operating system of the phone.</summary>
        Platform Platform { get; }

        /// <summary>Model of the phone.</summary>
        string Model { get; }

        /// <summary>Version of the operating system.</summary>
        string Version { get; }

        /// <summary>Maker of the phone.</summary>
        string Manufacturer { get; }
    }

    /// <summary>
    /// Operating system of a phone.
    /// </summary>
    public enum Platform
    {
        Android
    }
}
