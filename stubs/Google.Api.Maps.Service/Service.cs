// Stand-in for the Google Maps client library's service types (Google.Api.Maps.Service):
// only the members that belteFen calls.
namespace Google.Api.Maps.Service
{
    public enum ServiceResponseStatus
    {
        Ok,
        ZeroResults,
        InvalidRequest
    }

    public class GeographicPosition
    {
        public decimal Latitude { get; set; }

        public decimal Longitude { get; set; }
    }
}
