using System.Xml.Serialization;

namespace DataModel
{
    /// <summary>
    /// An emission source at one location. Point and MCS sources are plain Sources; area and
    /// line sources have their own classes, which the project XML carries by type.
    /// </summary>
    [XmlInclude(typeof(AreaSource))]
    [XmlInclude(typeof(LineSource))]
    public class Source : ModelBase
    {
        public Source()
        {
        }

        public Source(SourceType sourceType, Coordinate coordinate)
        {
            SourceType = sourceType;
            Coordinate = coordinate;
        }

        public string ID { get; set; }

        public SourceType SourceType { get; set; }

        public Coordinate Coordinate { get; set; }
    }
}
