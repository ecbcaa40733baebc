using System.Collections.ObjectModel;

namespace DataModel
{
    /// <summary>
    /// An ordered list of coordinates. ConnectCoordinates tells the map to join them into a
    /// polygon.
    /// </summary>
    public class CoordinateList
    {
        public CoordinateList()
        {
            Coordinates = new ObservableCollection<Coordinate>();
        }

        public ObservableCollection<Coordinate> Coordinates { get; set; }

        public bool ConnectCoordinates { get; set; }

        public void AddCoordinate(Coordinate coordinate, int index)
        {
            Coordinates.Insert(index, coordinate);
        }

        public void DeleteCoordinate(Coordinate coordinate)
        {
            Coordinates.Remove(coordinate);
        }
    }
}
