using System.Linq;

namespace DataModel
{
    /// <summary>
    /// An area source: a polygon, one of whose corners is the source's location (its south-west
    /// corner), or a circle of CircleRadius metres around that location.
    /// </summary>
    public class AreaSource : Source
    {
        private AreaSourceType m_areaSourceType;
        private double m_circleRadius;

        public AreaSource()
        {
            SourceType = SourceType.Area;
            PolygonCorners = new CoordinateList { ConnectCoordinates = true };
        }

        public AreaSource(Coordinate coordinate) : this()
        {
            Coordinate = coordinate;
            PolygonCorners.Coordinates.Add(coordinate);
        }

        public CoordinateList PolygonCorners { get; set; }

        public AreaSourceType AreaSourceType
        {
            get { return m_areaSourceType; }
            set
            {
                if (m_areaSourceType == value)
                    return;

                m_areaSourceType = value;
                OnPropertyChanged("AreaSourceType");
            }
        }

        /// <summary>
        /// The radius of a circle area source, in metres.
        /// </summary>
        public double CircleRadius
        {
            get { return m_circleRadius; }
            set
            {
                if (m_circleRadius == value)
                    return;

                m_circleRadius = value;
                OnPropertyChanged("CircleRadius");
            }
        }

        /// <summary>
        /// The corner that stands at the source's location. It is found by position, since after
        /// loading from XML it is no longer the same object as Coordinate.
        /// </summary>
        public Coordinate GetAreaSourceSouthWestCorner()
        {
            return PolygonCorners.Coordinates.FirstOrDefault(
                p => p.Latitude == Coordinate.Latitude && p.Longitude == Coordinate.Longitude);
        }
    }
}
