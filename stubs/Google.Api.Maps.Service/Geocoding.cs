// Stand-in for the Google Maps geocoding client (Google.Api.Maps.Service.Geocoding). In place of
// the web service it answers from the gazetteer places.csv (name, latitude, longitude) beside
// this assembly, or from an address written as "latitude, longitude".
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Google.Api.Maps.Service.Geocoding
{
    public class GeocodingRequest
    {
        public string Address { get; set; }

        public string Sensor { get; set; }
    }

    public class GeocodingResponse
    {
        public ServiceResponseStatus Status { get; set; }

        public GeocodingResult[] Results { get; set; }
    }

    public class GeocodingResult
    {
        public GeocodingGeometry Geometry { get; set; }
    }

    public class GeocodingGeometry
    {
        public GeographicPosition Location { get; set; }
    }

    public static class GeocodingService
    {
        /// <summary>
        /// The gazetteer entries whose name occurs in the address, ignoring case, longest name
        /// first; an empty or unmatched address gives no results.
        /// </summary>
        public static GeocodingResponse GetResponse(GeocodingRequest request)
        {
            if (string.IsNullOrWhiteSpace(request.Address))
            {
                return Response(ServiceResponseStatus.InvalidRequest);
            }

            var parts = request.Address.Split(',');
            decimal latitude, longitude;
            if (parts.Length == 2
                && decimal.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude)
                && decimal.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude))
            {
                return Response(ServiceResponseStatus.Ok, Position(latitude, longitude));
            }

            var gazetteer = Path.Combine(Path.GetDirectoryName(typeof(GeocodingService).Assembly.Location), "places.csv");
            var positions = File.ReadAllLines(gazetteer)
                .Select(line => line.Split(','))
                .Where(place => request.Address.IndexOf(place[0], StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderByDescending(place => place[0].Length)
                .Select(place => Position(decimal.Parse(place[1], CultureInfo.InvariantCulture), decimal.Parse(place[2], CultureInfo.InvariantCulture)))
                .ToArray();

            return Response(positions.Length > 0 ? ServiceResponseStatus.Ok : ServiceResponseStatus.ZeroResults, positions);
        }

        private static GeographicPosition Position(decimal latitude, decimal longitude)
        {
            return new GeographicPosition { Latitude = latitude, Longitude = longitude };
        }

        private static GeocodingResponse Response(ServiceResponseStatus status, params GeographicPosition[] positions)
        {
            return new GeocodingResponse
            {
                Status = status,
                Results = positions.Select(p => new GeocodingResult { Geometry = new GeocodingGeometry { Location = p } }).ToArray()
            };
        }
    }
}
