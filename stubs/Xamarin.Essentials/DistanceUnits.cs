// Stand-in for Xamarin.Essentials DistanceUnits (the served 1.8.1 netstandard build throws here for Geolocation).
namespace Xamarin.Essentials
{
    public enum DistanceUnits
    {
        Kilometers,
        Miles
    }
}
