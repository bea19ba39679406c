// Stand-in for Xamarin.Essentials Connectivity (the served 1.8.1 netstandard build throws here): answers from the phone's network.
using DeviceStandIn;

namespace Xamarin.Essentials
{
    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => Phone.NetworkOn ? NetworkAccess.Internet : NetworkAccess.None;
    }
}
