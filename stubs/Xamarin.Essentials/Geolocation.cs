// Stand-in for Xamarin.Essentials Geolocation (the served 1.8.1 netstandard build throws here): answers from the phone's GPS.
using System.Threading.Tasks;
using DeviceStandIn;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        /// <summary>The position the phone's GPS gives, or null while the GPS is off.</summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            var gps = Phone.Gps;
            return Task.FromResult(gps == null ? null : new Location(gps.Latitude, gps.Longitude));
        }
    }
}
