// Stand-in for Xamarin.Essentials GeolocationRequest (the served 1.8.1 netstandard build throws here for Geolocation).
using System;

namespace Xamarin.Essentials
{
    public class GeolocationRequest
    {
        /// <summary>The stand-in's GPS has one fix, whatever the accuracy asked for.</summary>
        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
        }

        /// <summary>How long to wait for a fix; the stand-in's GPS answers at once.</summary>
        public TimeSpan Timeout { get; set; }
    }
}
