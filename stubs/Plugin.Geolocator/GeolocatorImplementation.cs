// Stand-in for the Plugin.Geolocator implementation (not served): geocodes from the address table in AddressTable.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    internal class GeolocatorImplementation : IGeolocator
    {
        /// <summary>
        /// Positions of the table's entries whose address equals the given one, ignoring case and
        /// surrounding spaces; none for an unknown address.
        /// </summary>
        public Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address)
        {
            var wanted = (address ?? string.Empty).Trim();
            IEnumerable<Position> positions = AddressTable.Addresses
                .Where(a => string.Equals(a.Address.Trim(), wanted, StringComparison.OrdinalIgnoreCase))
                .Select(a => new Position(a.Latitude, a.Longitude))
                .ToList();
            return Task.FromResult(positions);
        }
    }
}
