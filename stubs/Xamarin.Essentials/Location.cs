// Stand-in for Xamarin.Essentials' geocoding and geolocation. This host has no GPS and no map service:
// a place is described from its own coordinates (while the phone's network is on), and asking for the
// current location fails as on a phone without the feature.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Placemark
    {
        public string AdminArea { get; set; }

        public string SubAdminArea { get; set; }

        public string SubLocality { get; set; }

        public string Thoroughfare { get; set; }

        public string Locality { get; set; }
    }

    public static class Geocoding
    {
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                // A phone's geocoder asks a service on the network.
                return Task.FromException<IEnumerable<Placemark>>(new System.IO.IOException("The geocoding service cannot be reached."));
            }
            var place = new Placemark
            {
                Thoroughfare = string.Format(CultureInfo.InvariantCulture, "{0:0.0000}°{1}", Math.Abs(latitude), latitude < 0 ? "S" : "N"),
                Locality = string.Format(CultureInfo.InvariantCulture, "{0:0.0000}°{1}", Math.Abs(longitude), longitude < 0 ? "W" : "E"),
                SubLocality = string.Format(CultureInfo.InvariantCulture, "cell {0},{1}", Math.Floor(latitude), Math.Floor(longitude)),
                SubAdminArea = longitude < 0 ? "Western Hemisphere" : "Eastern Hemisphere",
                AdminArea = latitude < 0 ? "Southern Hemisphere" : "Northern Hemisphere",
            };
            return Task.FromResult<IEnumerable<Placemark>>(new[] { place });
        }
    }

    /// <summary>
    /// Only Medium is defined here, while the Xamarin.Essentials enum also has Default, Lowest,
    /// Low, High and Best.
    /// </summary>
    public enum GeolocationAccuracy
    {
        Medium
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; }

        public TimeSpan Timeout { get; }
    }

    public class Location
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancellationToken) =>
            throw new FeatureNotSupportedException("This host has no location sensor.");
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Only a parameterless constructor exists here, whereas the Xamarin.Essentials exception also
    /// takes a message.
    /// </summary>
    public class FeatureNotEnabledException : InvalidOperationException
    {
    }

    public class PermissionException : UnauthorizedAccessException
    {
    }
}
