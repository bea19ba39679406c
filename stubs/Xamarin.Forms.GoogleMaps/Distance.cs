// Stand-in for Xamarin.Forms.GoogleMaps.Distance: a length on the map.
namespace Xamarin.Forms.GoogleMaps
{
    /// <summary>
    /// A length, kept in meters.
    /// </summary>
    public struct Distance
    {
        private const double MetersPerKilometer = 1000;
        private const double MetersPerMile = 1609.344;

        private readonly double _meters;

        private Distance(double meters)
        {
            _meters = meters;
        }

        /// <summary>The length in kilometers.</summary>
        public double Kilometers => _meters / MetersPerKilometer;

        public static Distance FromMeters(double meters) => new Distance(meters);

        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * MetersPerKilometer);

        public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);
    }
}
