/*
 * Exercises the DataModel classes. A MapProject holding every kind of content is saved to XML,
 * loaded back and checked field by field. The area-source south-west corner lookup, UTM easting
 * and northing, coordinate insertion and deletion, and the CSV table writer are tested alone, with
 * files in a per-test temporary folder.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using DataModel;
using DataModel.Utilities;
using Xunit;

namespace belteFen.Tests
{
    public class DataModelTests : IDisposable
    {
        private readonly string m_folder = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void ProjectComesBackFromXmlWithItsValues()
        {
            var project = MapProject.CreateNew("Site1");
            project.ApplicationSite.Address = "Melbourne";
            project.ApplicationSite.Latitude = -37.8136;
            project.MapProvider = MapProvider.BING;
            var building = new Building { ID = "BLD1" };
            // The second argument is the insert index, so 0 on an empty list makes this the first
            // point.
            building.AddCoordinate(new Coordinate(-37.81, 144.96), 0);
            project.Buildings.Add(building);
            project.DiscreteReceptors.AddCoordinate(new Coordinate(-37.82, 144.97) { ID = "R1" }, 0);
            project.SiteBoundary.AddCoordinate(new Coordinate(-37.83, 144.98), 0);
            project.Sources.Add(new Source(SourceType.MCS, new Coordinate(-37.84, 144.99)) { ID = "S1" });
            var areaSource = new AreaSource(new Coordinate(-37.85, 145.0)) { ID = "S2", AreaSourceType = AreaSourceType.Circle, CircleRadius = 25 };
            // Index 1 places this point after the one expected at index 0, the area source's own
            // -37.85. That point lies further south, so the check on the loaded source expects
            // index 0.
            areaSource.PolygonCorners.AddCoordinate(new Coordinate(-37.84, 145.0), 1);
            project.Sources.Add(areaSource);
            project.Sources.Add(new LineSource(new Coordinate(-37.86, 145.01), new Coordinate(-37.87, 145.02)) { ID = "S3" });
            project.FineGrid.Corners.Add(new Coordinate(-37.80, 144.90));
            project.FineGrid.SpacingHorizontal = 20;
            project.PointExclusionGrid.ExcludedGridPoints.Add(new Coordinate(-37.79, 144.91) { ID = "P1" });
            var filename = Path.Combine(m_folder, "Site1.xml");

            project.SaveToXml(filename);
            var loaded = MapProject.LoadFromXml(filename);

            Assert.Equal("Site1", loaded.Name);
            Assert.Equal("Melbourne", loaded.ApplicationSite.Address);
            Assert.Equal(-37.8136, loaded.ApplicationSite.Latitude);
            Assert.Equal(MapProvider.BING, loaded.MapProvider);
            Assert.Equal("BLD1", loaded.Buildings.Single().ID);
            // The test never sets ConnectCoordinates, so these are the values each list must have
            // after loading. Buildings and the site boundary come back connected, and discrete
            // receptors come back as loose points.
            Assert.True(loaded.Buildings[0].ConnectCoordinates);
            Assert.Equal(144.96, loaded.Buildings[0].Coordinates.Single().Longitude);
            Assert.Equal("R1", loaded.DiscreteReceptors.Coordinates.Single().ID);
            Assert.False(loaded.DiscreteReceptors.ConnectCoordinates);
            Assert.True(loaded.SiteBoundary.ConnectCoordinates);
            // Sources must keep their order and come back as their subclasses. Their SourceType
            // comes from the class, since the test sets it only for the first.
            Assert.Equal(new[] { SourceType.MCS, SourceType.Area, SourceType.Line }, loaded.Sources.Select(s => s.SourceType));
            var loadedArea = Assert.IsType<AreaSource>(loaded.Sources[1]);
            Assert.Equal(AreaSourceType.Circle, loadedArea.AreaSourceType);
            Assert.Equal(25, loadedArea.CircleRadius);
            Assert.Same(loadedArea.PolygonCorners.Coordinates[0], loadedArea.GetAreaSourceSouthWestCorner());
            Assert.Equal(-37.87, Assert.IsType<LineSource>(loaded.Sources[2]).Coordinate2.Latitude);
            Assert.Equal(-37.80, loaded.FineGrid.Corners.Single().Latitude);
            Assert.Equal(20, loaded.FineGrid.SpacingHorizontal);
            // Only the horizontal spacing was set, so the vertical one must come back as 50.
            Assert.Equal(50, loaded.FineGrid.SpacingVertical);
            Assert.Equal("P1", loaded.PointExclusionGrid.ExcludedGridPoints.Single().ID);
        }

        [Fact]
        public void AreaSourceSouthWestCornerIsFoundByPositionNotFirstPlace()
        {
            var areaSource = new AreaSource(new Coordinate(-37.85, 145.0));
            areaSource.PolygonCorners.AddCoordinate(new Coordinate(-37.84, 145.0), 0);
            // An equal but distinct centre stops a match by reference. After the insert at 0, the
            // constructor's point is expected at index 1. At -37.85 it lies south of -37.84, so it
            // must be returned.
            areaSource.Coordinate = new Coordinate(-37.85, 145.0);

            Assert.Same(areaSource.PolygonCorners.Coordinates[1], areaSource.GetAreaSourceSouthWestCorner());
        }

        [Fact]
        public void LoadingAMissingFileOrOneThatIsNotAProjectThrows()
        {
            var filename = Path.Combine(m_folder, "other.xml");
            File.WriteAllText(filename, "<ApplicationData />");

            // Both a file with another root element and a missing file must throw, unlike
            // ApplicationData, which loads a missing file as empty.
            Assert.ThrowsAny<Exception>(() => MapProject.LoadFromXml(filename));
            Assert.ThrowsAny<Exception>(() => MapProject.LoadFromXml(Path.Combine(m_folder, "missing.xml")));
        }

        /// <summary>
        /// Melbourne is in zone 55 south, west of its central meridian 147, so its easting is below
        /// 500000 and its northing includes the 10,000,000 m southern offset. London is in zone 30,
        /// east of meridian -3, so its easting is above 500000. Both values must match within 0.01
        /// m.
        /// </summary>
        [Theory]
        [InlineData(-37.8136, 144.9631, 320704.45, 5812911.70)]
        [InlineData(51.5074, -0.1278, 699316.23, 5710163.76)]
        public void EastingAndNorthingAreUtmInTheCoordinatesOwnZone(double latitude, double longitude, double easting, double northing)
        {
            var coordinate = new Coordinate(latitude, longitude);

            Assert.Equal(easting, coordinate.Easting, 0.01);
            Assert.Equal(northing, coordinate.Northing, 0.01);
        }

        [Fact]
        public void CoordinatesAreInsertedAtTheirIndexAndDeletedByReference()
        {
            var list = new CoordinateList();
            var first = new Coordinate(1, 1);
            var second = new Coordinate(1, 1);
            var middle = new Coordinate(2, 2);
            list.AddCoordinate(first, 0);
            list.AddCoordinate(second, 1);
            // Trace: [first], then [first, second], then middle at index 1 gives [first, middle,
            // second]. Deleting second must remove that object, not the equal-valued first.
            list.AddCoordinate(middle, 1);

            list.DeleteCoordinate(second);

            Assert.Equal(new[] { first, middle }, list.Coordinates);
        }

        [Fact]
        public void DataWriterWritesAHeaderAndOneLineARow()
        {
            var table = new DataTable();
            table.Columns.Add("ID");
            table.Columns.Add("Easting");
            table.Rows.Add("R1", "320704.45");
            table.Rows.Add("R2", ".50");
            var filename = Path.Combine(m_folder, "DR.csv");

            DataWriter.WriteDataTable(table, filename);

            var nl = Environment.NewLine;
            // The header joins the column names with commas, and every row, including the last,
            // ends with Environment.NewLine. Values are written as given, so .50 is not
            // reformatted.
            Assert.Equal("ID,Easting" + nl + "R1,320704.45" + nl + "R2,.50" + nl, File.ReadAllText(filename));
        }
    }
}
