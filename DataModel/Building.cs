namespace DataModel
{
    /// <summary>
    /// A building outline: its corners, joined into a polygon.
    /// </summary>
    public class Building : CoordinateList
    {
        public Building()
        {
            ConnectCoordinates = true;
        }

        public string ID { get; set; }
    }
}
