// Stand-in for Xamarin.Essentials GeolocationAccuracy (the served 1.8.1 netstandard build throws here for Geolocation).
namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        Lowest,
        Best
    }
}
