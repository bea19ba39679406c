// Stand-in for Xamarin.Essentials Geolocation (the served 1.8.1 netstandard build throws here): answers from the phone's GPS.
using System.Threading.Tasks;
using DeviceStandIn;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        /// <summary>
        /// The position the phone's GPS gives, or null while the GPS is off. With the location
        /// permission refused it throws, as Essentials' PermissionException (an
        /// UnauthorizedAccessException) does.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            lock (Phone.Permissions)
            {
                if (Phone.Permissions.TryGetValue("LocationWhenInUse", out var granted) && !granted)
                    return Task.FromException<Location>(new System.UnauthorizedAccessException("LocationWhenInUse permission was not granted: Denied"));
            }
            var gps = Phone.Gps;
            return Task.FromResult(gps == null ? null : new Location(gps.Latitude, gps.Longitude));
        }
    }
}
