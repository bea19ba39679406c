// Stand-in for Plugin.Geolocator CrossGeolocator (not served): the geolocator the app reaches through Current.
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new GeolocatorImplementation();
    }
}
