// Stand-in for Xamarin.Essentials Location (the served 1.8.1 netstandard build throws here for Geolocation).
using System;

namespace Xamarin.Essentials
{
    public class Location
    {
        private const double EarthRadiusKilometers = 6371.0;
        private const double KilometersPerMile = 1.609344;

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// Latitude and Longitude are read-only in this stub, unlike Xamarin.Essentials, where they
        /// can also be set.
        /// </summary>
        public double Latitude { get; }

        public double Longitude { get; }

        /// <summary>Great-circle (haversine) distance between two positions.</summary>
        public static double CalculateDistance(Location locationStart, Location locationEnd, DistanceUnits units)
        {
            var lat1 = ToRadians(locationStart.Latitude);
            var lat2 = ToRadians(locationEnd.Latitude);
            var dLat = lat2 - lat1;
            var dLon = ToRadians(locationEnd.Longitude - locationStart.Longitude);

            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                    Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            var kilometers = EarthRadiusKilometers * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));

            return units == DistanceUnits.Miles ? kilometers / KilometersPerMile : kilometers;
        }

        private static double ToRadians(double degrees) => degrees * Math.PI / 180.0;
    }
}
