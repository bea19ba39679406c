/*
 * Carries a location lookup's outcome: its kind (real, fallback or error), the coordinates, and
 * any caught exception.
 */
using System;
using Xamarin.Essentials;
namespace Essentials.Location.Models
{
	public class LocationResponse
	{
		public LocationResponseType ResponseType { get; set; }
		public Xamarin.Essentials.Location Location { get; set; }
		public Exception Exception { get; set; }
	}

	public enum LocationResponseType
	{
		Real,
		Fallback,
		Error
	}
}
