using System.Threading.Tasks;
using Essentials.Location.Models;
using Xamarin.Essentials;

namespace Essentials.Location.Services
{
	/// <summary>
	/// Implementations report failure through LocationResponse.ResponseType, not by throwing.
	/// </summary>
	public interface ILocationService
	{
		/// <summary>
		/// Tries to get the current Location
		/// </summary>
		/// <returns>LocationResponse</returns>
		Task<LocationResponse> TryGetCurrentLocation(
			int gracePeriod = 3,
			GeolocationAccuracy accuracy = GeolocationAccuracy.Lowest,
			string fallbackAddress = "");
	}
}
