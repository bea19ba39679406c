// Stand-in for Xam.Plugin.Connectivity (CrossConnectivity): the network state of the phone stand-in.
using DeviceStandIn;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    /// <summary>
    /// Entry point of the connectivity plugin.
    /// </summary>
    public static class CrossConnectivity
    {
        /// <summary>The network of the phone.</summary>
        public static IConnectivity Current { get; } = new PhoneConnectivity();
    }

    /// <summary>
    /// Follows <see cref="Phone.NetworkOn"/> and raises the change when the phone's network goes
    /// on or off.
    /// </summary>
    internal class PhoneConnectivity : IConnectivity
    {
        public PhoneConnectivity()
        {
            Phone.NetworkChanged += on => ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs());
        }

        public bool IsConnected => Phone.NetworkOn;

        public event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}

namespace Plugin.Connectivity.Abstractions
{
    /// <summary>
    /// Network state of the phone.
    /// </summary>
    public interface IConnectivity
    {
        /// <summary>Whether the phone has a network connection.</summary>
        bool IsConnected { get; }

        /// <summary>Raised when the connection goes on or off.</summary>
        event ConnectivityChangedEventHandler ConnectivityChanged;
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    /// <summary>
    /// A change of the network connection.
    /// </summary>
    public class ConnectivityChangedEventArgs : System.EventArgs
    {
    }
}
