/*
 * Gets the device location within a timeout, geocoding a fallback address when no fix comes back,
 * and wraps every outcome, exceptions included, in a LocationResponse instead of throwing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Essentials.Location.Models;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xamarin.Essentials;

namespace Essentials.Location.Services
{
	public class LocationService : ILocationService
	{
		/// <summary>
		/// Tries to get the current Location
		/// </summary>
		public async Task<LocationResponse> TryGetCurrentLocation(
			int gracePeriod = 3,
			GeolocationAccuracy accuracy = GeolocationAccuracy.Lowest,
			string fallbackAddress = "")
		{
			try
			{
				// gracePeriod is in seconds, so the default 3 gives a 3-second timeout.
				var location = await Geolocation.GetLocationAsync(new GeolocationRequest(accuracy)
				{
					Timeout = TimeSpan.FromSeconds(gracePeriod)
				});

				// The fallback is tried only when no location came back; a non-null location
				// returns as Real even if an address was given.
				if (!string.IsNullOrEmpty(fallbackAddress) && location is null)
				{
					// Use the fallback Address and return it as a location
					var positions = (await CrossGeolocator.Current.GetPositionsForAddressAsync(fallbackAddress)).ToList();
					// Only the first geocoded position is used; an address that resolves to
					// nothing yields Error without an exception.
					if (positions.Any())
					{
						return new LocationResponse()
						{
							ResponseType = LocationResponseType.Fallback,
							Location = new Xamarin.Essentials.Location(positions.First().Latitude, positions.First().Longitude),
						};
					}

					return new LocationResponse()
					{
						ResponseType = LocationResponseType.Error,
						Location = null
					};
				}
				else if (string.IsNullOrEmpty(fallbackAddress) && location is null)
				{
					// Neither Location nor fallback is available - return error
					return new LocationResponse()
					{
						ResponseType = LocationResponseType.Error,
						Location = null
					};
				}

				return new LocationResponse()
				{
					Location = location,
					ResponseType = LocationResponseType.Real
				};
			}
			catch (Exception ex)
			{
				// Failures from either lookup end here, so callers check ResponseType and
				// Exception.
				return new LocationResponse()
				{
					Location = null,
					ResponseType = LocationResponseType.Error,
					Exception = ex,
				};
			}
		}
	}
}
