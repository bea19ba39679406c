// Stand-in for Xamarin.Forms.GoogleMaps.Position: a point on the map.
namespace Xamarin.Forms.GoogleMaps
{
    /// <summary>
    /// A point on the map, in degrees.
    /// </summary>
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>Degrees north; read by the device screen.</summary>
        public double Latitude { get; }

        /// <summary>Degrees east; read by the device screen.</summary>
        public double Longitude { get; }
    }
}
