namespace DataModel
{
    /// <summary>
    /// A line source from Coordinate to Coordinate2.
    /// </summary>
    public class LineSource : Source
    {
        public LineSource()
        {
            SourceType = SourceType.Line;
        }

        public LineSource(Coordinate coordinate, Coordinate coordinate2) : base(SourceType.Line, coordinate)
        {
            Coordinate2 = coordinate2;
        }

        public Coordinate Coordinate2 { get; set; }
    }
}
