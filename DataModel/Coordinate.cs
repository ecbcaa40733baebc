/*
 * Stores a position as latitude and longitude in degrees and derives UTM easting and northing from
 * them on each read of Easting or Northing, through ToUtm, with no value cached. Only ID raises
 * PropertyChanged; Latitude and Longitude change without notice.
 */
using System;

namespace DataModel
{
    /// <summary>
    /// A WGS84 position with an optional ID. Easting and Northing are UTM metres in the zone of
    /// the coordinate's own longitude. Coordinates compare by reference.
    /// </summary>
    public class Coordinate : ModelBase
    {
        /// <summary>
        /// WGS84 ellipsoid radius and flattening, then the UTM scale on the central meridian and
        /// the offsets that keep eastings and southern northings positive.
        /// </summary>
        private const double SemiMajorAxis = 6378137.0;
        private const double Flattening = 1 / 298.257223563;
        private const double ScaleFactor = 0.9996;
        private const double FalseEasting = 500000.0;
        private const double FalseNorthingSouth = 10000000.0;

        private string m_id;

        public Coordinate()
        {
        }

        public Coordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public string ID
        {
            get { return m_id; }
            set
            {
                if (m_id == value)
                    return;

                m_id = value;
                OnPropertyChanged("ID");
            }
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Easting
        {
            get
            {
                double easting, northing;
                ToUtm(out easting, out northing);
                return easting;
            }
        }

        public double Northing
        {
            get
            {
                double easting, northing;
                ToUtm(out easting, out northing);
                return northing;
            }
        }

        /// <summary>
        /// Transverse Mercator series (Snyder, Map Projections: A Working Manual, 8-9 to 8-10).
        /// </summary>
        private void ToUtm(out double easting, out double northing)
        {
            // Zones are 6 degrees wide counting from longitude -180: for longitude -1.5, 178.5 / 6
            // floors to 29, so zone 30, whose central meridian is 29 * 6 - 180 + 3 = -3 degrees.
            int zone = (int)Math.Floor((Longitude + 180) / 6) + 1;
            double centralMeridian = ((zone - 1) * 6 - 180 + 3) * Math.PI / 180;

            // e2 is the first eccentricity squared and ep2 the second; e4 and e6 are powers of e2
            // used by the meridian arc series.
            double e2 = Flattening * (2 - Flattening);
            double e4 = e2 * e2;
            double e6 = e4 * e2;
            double ep2 = e2 / (1 - e2);

            double phi = Latitude * Math.PI / 180;
            double sinPhi = Math.Sin(phi);
            double cosPhi = Math.Cos(phi);
            double n = SemiMajorAxis / Math.Sqrt(1 - e2 * sinPhi * sinPhi);
            double t = Math.Tan(phi) * Math.Tan(phi);
            double c = ep2 * cosPhi * cosPhi;
            // a is the longitude offset from the central meridian in radians times cos(phi); on
            // the central meridian it is 0, so easting comes out at exactly 500000.
            double a = cosPhi * (Longitude * Math.PI / 180 - centralMeridian);
            double m = SemiMajorAxis * ((1 - e2 / 4 - 3 * e4 / 64 - 5 * e6 / 256) * phi
                - (3 * e2 / 8 + 3 * e4 / 32 + 45 * e6 / 1024) * Math.Sin(2 * phi)
                + (15 * e4 / 256 + 45 * e6 / 1024) * Math.Sin(4 * phi)
                - (35 * e6 / 3072) * Math.Sin(6 * phi));

            easting = FalseEasting + ScaleFactor * n * (a + (1 - t + c) * Math.Pow(a, 3) / 6
                + (5 - 18 * t + t * t + 72 * c - 58 * ep2) * Math.Pow(a, 5) / 120);
            northing = ScaleFactor * (m + n * Math.Tan(phi) * (a * a / 2
                + (5 - t + 9 * c + 4 * c * c) * Math.Pow(a, 4) / 24
                + (61 - 58 * t + t * t + 600 * c - 330 * ep2) * Math.Pow(a, 6) / 720));

            // Only latitudes below 0 get the 10,000,000 m false northing; the equator itself stays
            // at northing 0.
            if (Latitude < 0)
            {
                northing += FalseNorthingSouth;
            }
        }
    }
}
