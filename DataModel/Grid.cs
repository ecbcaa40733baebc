using System.Collections.Generic;

namespace DataModel
{
    /// <summary>
    /// A rectangular receptor grid: two opposite corners, the line spacings in metres and the
    /// grid points left out of it.
    /// </summary>
    public class Grid
    {
        public Grid()
        {
            Corners = new List<Coordinate>();
            ExcludedGridPoints = new List<Coordinate>();
            SpacingHorizontal = 50d;
            SpacingVertical = 50d;
        }

        public List<Coordinate> Corners { get; set; }

        public List<Coordinate> ExcludedGridPoints { get; set; }

        public double SpacingHorizontal { get; set; }

        public double SpacingVertical { get; set; }
    }
}
