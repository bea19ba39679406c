// Stand-in for Xamarin.Forms.GoogleMaps.Geocoder: addresses of a position, from the phone stand-in.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DeviceStandIn;

namespace Xamarin.Forms.GoogleMaps
{
    /// <summary>
    /// Finds the addresses of a position. The stand-in phone holds no street data, so the only
    /// address it knows for a position is the position itself, written as "latitude, longitude";
    /// without a network it finds none.
    /// </summary>
    public class Geocoder
    {
        public Task<IEnumerable<string>> GetAddressesForPositionAsync(Position position)
        {
            if (!Phone.NetworkOn)
                return Task.FromResult(Enumerable.Empty<string>());

            var address = string.Format(CultureInfo.InvariantCulture, "{0:0.00000}, {1:0.00000}", position.Latitude, position.Longitude);
            return Task.FromResult<IEnumerable<string>>(new[] { address });
        }
    }
}
