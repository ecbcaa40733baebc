// Stand-in for GMap.NET's core types (namespace GMap.NET): only the members that belteFen calls.
using System;

namespace GMap.NET
{
    public struct PointLatLng
    {
        public PointLatLng(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; set; }

        public double Lng { get; set; }
    }

    public struct GPoint
    {
        public GPoint(long x, long y)
        {
            X = x;
            Y = y;
        }

        public long X { get; set; }

        public long Y { get; set; }
    }

    /// <summary>
    /// A rectangle given by its top-left corner, its width in longitude and its height in latitude.
    /// </summary>
    public struct RectLatLng
    {
        public RectLatLng(double lat, double lng, double widthLng, double heightLat)
        {
            Lat = lat;
            Lng = lng;
            WidthLng = widthLng;
            HeightLat = heightLat;
        }

        public double Lat { get; set; }

        public double Lng { get; set; }

        public double WidthLng { get; set; }

        public double HeightLat { get; set; }
    }

    public enum AccessMode
    {
        ServerOnly
    }

    public class GMaps
    {
        public static readonly GMaps Instance = new GMaps();

        public AccessMode Mode { get; set; }
    }

    public enum GeoCoderStatusCode
    {
        G_GEO_SUCCESS,
        G_GEO_UNKNOWN_ADDRESS
    }

    /// <summary>
    /// Web Mercator on 256-pixel tiles: at zoom z the world is 256 * 2^z pixels square.
    /// </summary>
    public class MercatorProjection
    {
        public static readonly MercatorProjection Instance = new MercatorProjection();

        private const double EarthRadius = 6378137.0;
        private const double TileSize = 256.0;

        /// <summary>
        /// Metres a pixel at the given latitude.
        /// </summary>
        public double GetGroundResolution(int zoom, double latitude)
        {
            return Math.Cos(latitude * Math.PI / 180) * 2 * Math.PI * EarthRadius / MapSize(zoom);
        }

        public double LongitudeToPixel(double longitude, double zoom)
        {
            return (longitude + 180) / 360 * MapSize(zoom);
        }

        public double LatitudeToPixel(double latitude, double zoom)
        {
            double sinLatitude = Math.Sin(latitude * Math.PI / 180);
            return (0.5 - Math.Log((1 + sinLatitude) / (1 - sinLatitude)) / (4 * Math.PI)) * MapSize(zoom);
        }

        public double PixelToLongitude(double x, double zoom)
        {
            return x / MapSize(zoom) * 360 - 180;
        }

        public double PixelToLatitude(double y, double zoom)
        {
            return Math.Atan(Math.Sinh(Math.PI * (1 - 2 * y / MapSize(zoom)))) * 180 / Math.PI;
        }

        private static double MapSize(double zoom)
        {
            return TileSize * Math.Pow(2, zoom);
        }
    }
}
