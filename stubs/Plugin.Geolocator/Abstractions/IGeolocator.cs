// Stand-in for Plugin.Geolocator.Abstractions IGeolocator (not served): the geocoding member 004 calls.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        /// <summary>The positions known for an address; empty when it is unknown.</summary>
        Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address);
    }
}
