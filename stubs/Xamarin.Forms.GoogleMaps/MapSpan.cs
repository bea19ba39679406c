// Stand-in for Xamarin.Forms.GoogleMaps.MapSpan: the region a map shows.
namespace Xamarin.Forms.GoogleMaps
{
    /// <summary>
    /// A region: a centre and the distance from it to the region's edge.
    /// </summary>
    public sealed class MapSpan
    {
        private MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        /// <summary>Centre of the region; read by the device screen.</summary>
        public Position Center { get; }

        /// <summary>Distance from the centre to the region's edge.</summary>
        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }
}
