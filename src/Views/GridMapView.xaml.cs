/*
 * Hosts a GMap.NET map inside a WPF control and draws on it the sampling grid held by a
 * GridViewModel: grid corners, horizontal and vertical grid lines and excluded grid points. When
 * the matching Show flags are set, it also draws buildings, discrete receptors, the site boundary
 * and sources. Three dependency properties drive the map: setting Address geocodes it and centres
 * the map on a marker, setting MapProvider swaps the tile source, and setting GridViewModel
 * subscribes GridViewModel_OnGridChanged, which clears and rebuilds the overlays from the model's
 * current state. A left click on empty map, when pan mode is off, is converted to a Coordinate and
 * passed to the view model. A left click on a marker selects a matching excluded grid point or
 * corner and sets a flag that makes the map-click handler skip its next left click.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using belteFen.ViewModels;
using DataModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Google.Api.Maps.Service;
using Google.Api.Maps.Service.Geocoding;
using GMap.NET;
using GMap.NET.WindowsForms;
using GMap.NET.WindowsForms.Markers;
using belteFen.Utilities;

namespace belteFen.Views
{
    /// <summary>
    /// Interaction logic for GridMapView.xaml
    /// </summary>
    public partial class GridMapView
    {
        #region Overlays

        /// <summary>
        /// Fixed overlays are created and added to gmapControl.Overlays once, in the constructor,
        /// and are only cleared on each redraw, never removed.
        /// </summary>
        private GMapOverlay m_markersOverlay;
        private GMapOverlay m_horizontalLinesOverlay;
        private GMapOverlay m_verticalLinesOverlay;
        private GMapOverlay m_centerMarkerOverlay;
        private GMapOverlay m_gridPointsOverlay;
        /// <summary>
        /// These lists hold overlays that are created per building, area source or line source on
        /// each redraw; they are removed from the map control before being rebuilt.
        /// </summary>
        private List<GMapOverlay> m_buildingCornerOverlays;
        private List<GMapOverlay> m_buildingPolygonOverlays;
        private GMapOverlay m_discreteReceptorOverlay;
        private GMapOverlay m_siteBoundaryOverlay;
        private GMapOverlay m_siteBoundaryPolygonOverlay;
        private GMapOverlay m_sourceMarkersOverlay;
        private List<GMapOverlay> m_areaSourcesPolygonOverlays;
        private List<GMapOverlay> m_lineSourcesPolygonOverlays;

        #endregion

        /// <summary>
        /// Flag to ignore the next mouse click event.
        /// </summary>
        private bool m_ignoreNextMouseClick;

        /// <summary>
        /// Each change calls Search, which geocodes the new value; a null or empty value does
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty AddressProperty =
            DependencyProperty.Register("Address", typeof(string), typeof(GridMapView),
                new UIPropertyMetadata(null, OnAddressChanged));

        /// <summary>
        /// Defaults to GOOGLE_HYBRID, which matches the provider set in the constructor, so no
        /// callback is needed to start in a consistent state.
        /// </summary>
        public static readonly DependencyProperty MapProviderProperty =
            DependencyProperty.Register("MapProvider", typeof(MapProvider), typeof(GridMapView),
                new UIPropertyMetadata(MapProvider.GOOGLE_HYBRID, OnMapProviderChanged));

        /// <summary>
        /// Changing this moves the OnGridChanged subscription from the old model to the new one.
        /// </summary>
        public static readonly DependencyProperty GridViewModelProperty =
            DependencyProperty.Register("GridViewModel", typeof(GridViewModel), typeof(GridMapView),
                new UIPropertyMetadata(null, OnGridViewModelChanged));

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public MapProvider MapProvider
        {
            get { return (MapProvider)GetValue(MapProviderProperty); }
            set { SetValue(MapProviderProperty, value); }
        }

        public GridViewModel GridViewModel
        {
            get { return (GridViewModel)GetValue(GridViewModelProperty); }
            set { SetValue(GridViewModelProperty, value); }
        }

        public GridMapView()
        {
            InitializeComponent();

            // Use google map provider.
            gmapControl.MapProvider = GMap.NET.MapProviders.GoogleHybridMapProvider.Instance;
            // Zoom may go from 3 to 20 and starts at 17; left-button drag pans the map until
            // panButton_Click changes it.
            gmapControl.MinZoom = 3;
            gmapControl.MaxZoom = 20;
            gmapControl.Zoom = 17;
            gmapControl.ShowCenter = false;
            gmapControl.DragButton = System.Windows.Forms.MouseButtons.Left;

            // The order of these Add calls sets the order of the fixed overlays in the control's
            // Overlays collection, and per-item overlays added on redraw come after all of them.
            m_markersOverlay = new GMapOverlay("markers");
            gmapControl.Overlays.Add(m_markersOverlay);

            m_horizontalLinesOverlay = new GMapOverlay("horizontal");
            gmapControl.Overlays.Add(m_horizontalLinesOverlay);

            m_verticalLinesOverlay = new GMapOverlay("vertical");
            gmapControl.Overlays.Add(m_verticalLinesOverlay);

            m_gridPointsOverlay = new GMapOverlay("gridPoint");
            gmapControl.Overlays.Add(m_gridPointsOverlay);

            m_centerMarkerOverlay = new GMapOverlay("centre");
            gmapControl.Overlays.Add(m_centerMarkerOverlay);

            m_discreteReceptorOverlay = new GMapOverlay();
            gmapControl.Overlays.Add(m_discreteReceptorOverlay);

            m_siteBoundaryOverlay = new GMapOverlay();
            gmapControl.Overlays.Add(m_siteBoundaryOverlay);

            m_siteBoundaryPolygonOverlay = new GMapOverlay();
            gmapControl.Overlays.Add(m_siteBoundaryPolygonOverlay);

            // The per-item overlay lists start empty and are not added to the map here;
            // GridViewModel_OnGridChanged adds their contents on each redraw.
            m_buildingCornerOverlays = new List<GMapOverlay>();
            m_buildingPolygonOverlays = new List<GMapOverlay>();

            m_sourceMarkersOverlay = new GMapOverlay();
            gmapControl.Overlays.Add(m_sourceMarkersOverlay);

            m_areaSourcesPolygonOverlays = new List<GMapOverlay>();
            m_lineSourcesPolygonOverlays = new List<GMapOverlay>();
        }

        private void gmapControl_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Static callback required by the dependency property system; it casts back to the owning
        /// control and geocodes the new address.
        /// </summary>
        private static void OnAddressChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            ((GridMapView)dependencyObject).Search();
        }

        /// <summary>
        /// Static callback that forwards to UpdateMapProvider on the owning instance.
        /// </summary>
        private static void OnMapProviderChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            ((GridMapView)dependencyObject).UpdateMapProvider();
        }

        /// <summary>
        /// Gets the latitude and longitude of the address and search for it in the google map.
        /// </summary>
        private void Search()
        {
            // An empty or null address leaves the current marker and map position unchanged.
            if (!String.IsNullOrEmpty(Address))
            {
                GeocodingRequest request = new GeocodingRequest();
                request.Address = Address;
                request.Sensor = "false";
                try
                {
                    // A failed request, a non-Ok status and an empty result list all end in the
                    // same error message; an empty list makes First throw, and the catch below
                    // handles it.
                    GeocodingResponse response = GeocodingService.GetResponse(request);

                    if (response.Status == ServiceResponseStatus.Ok)
                    {
                        // Only the first geocoding result is used, even when the address matches
                        // several places.
                        GeographicPosition location = response.Results.First().Geometry.Location;
                        PointLatLng point = new PointLatLng((double)location.Latitude, (double)location.Longitude);
                        GMarkerGoogle marker = new GMarkerGoogle(point, GMarkerGoogleType.arrow);
                        // The centre overlay holds at most one marker, so a new search replaces
                        // the previous one.
                        m_centerMarkerOverlay.Clear();
                        m_centerMarkerOverlay.Markers.Add(marker);
                        // Center the map to the address.
                        gmapControl.Position = point;
                    }
                    else
                    {
                        MessageBoxHelper.ShowError("Unable to locate address");
                    }
                }
                catch (Exception)
                {
                    MessageBoxHelper.ShowError("Unable to locate address");
                }
            }
        }

        /// <summary>
        /// Changes the map provider when user selects a different one from the UI.
        /// </summary>
        private void UpdateMapProvider()
        {
            // Each enum value maps to the hybrid (satellite plus labels) variant of that provider
            // where one exists, and WIKI_MAPIA uses its only provider.
            switch (MapProvider)
            {
                case MapProvider.GOOGLE_HYBRID:
                    gmapControl.MapProvider = GMap.NET.MapProviders.GoogleHybridMapProvider.Instance;
                    break;
                case MapProvider.BING:
                    gmapControl.MapProvider = GMap.NET.MapProviders.BingHybridMapProvider.Instance;
                    break;
                case MapProvider.YAHOO:
                    gmapControl.MapProvider = GMap.NET.MapProviders.YahooHybridMapProvider.Instance;
                    break;
                case MapProvider.OPEN_STREET_MAP_QUEST:
                    gmapControl.MapProvider = GMap.NET.MapProviders.OpenStreetMapQuestHybridProvider.Instance;
                    break;
                case MapProvider.NEAR:
                    gmapControl.MapProvider = GMap.NET.MapProviders.NearHybridMapProvider.Instance;
                    break;
                case MapProvider.OVI:
                    gmapControl.MapProvider = GMap.NET.MapProviders.OviHybridMapProvider.Instance;
                    break;
                case MapProvider.WIKI_MAPIA:
                    gmapControl.MapProvider = GMap.NET.MapProviders.WikiMapiaMapProvider.Instance;
                    break;
                // A MapProvider value not listed above throws, and because this runs from the
                // property-changed callback, the exception reaches whoever set MapProvider.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #region ControlButtonEvents

        private void zoomInButton_Click(object sender, RoutedEventArgs e)
        {
            gmapControl.Zoom += 1;
        }

        private void zoomOutButton_Click(object sender, RoutedEventArgs e)
        {
            gmapControl.Zoom -= 1;
        }

        private void panButton_Click(object sender, RoutedEventArgs e)
        {
            // Pan mode on: left drag pans and the click handlers ignore clicks. Pan mode off:
            // panning moves to the right button, so left clicks can add coordinates or select
            // markers.
            if (panButton.IsChecked == true)
            {
                gmapControl.DragButton = System.Windows.Forms.MouseButtons.Left;
            }
            else
            {
                gmapControl.DragButton = System.Windows.Forms.MouseButtons.Right;
            }
        }

        #endregion

        private void gmapControl_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // In pan mode a left click belongs to dragging, so it must not be reported as a
            // coordinate.
            if (panButton.IsChecked == true)
            {
                return;
            }

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Set by gmapControl_OnMarkerClick, so the left map click that follows a marker
                // click is not also reported to the view model as a new coordinate; the flag is
                // reset so only one click is skipped.
                if (m_ignoreNextMouseClick)
                {
                    m_ignoreNextMouseClick = false;
                    return;
                }

                // Converts the control's pixel position under the cursor to latitude and longitude
                // at the current zoom and pan.
                GMap.NET.PointLatLng point = gmapControl.FromLocalToLatLng(e.X, e.Y);
                Coordinate coordinate = new Coordinate(point.Lat, point.Lng);
                // The view model decides what the clicked coordinate means; if it changes the
                // grid, OnGridChanged redraws the overlays.
                GridViewModel.CoordinateClicked(coordinate);

                // Write the map to a bitmap.
                System.Drawing.Image image = gmapControl.ToImage();
                // After each reported click, the rendered map is written as image.png in the
                // process's current working directory, overwriting any earlier file of that name.
                string filename = System.IO.Path.Combine(System.Environment.CurrentDirectory, "image.png");

                image.Save(filename);
                image.Dispose();
            }
        }

        /// <summary>
        /// Selection is found by position, not by marker identity: the marker's latitude and
        /// longitude are compared against the view model's coordinate lists.
        /// </summary>
        private void gmapControl_OnMarkerClick(GMapMarker item, System.Windows.Forms.MouseEventArgs e)
        {
            if (panButton.IsChecked == true)
            {
                return;
            }

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // The tolerance is 0.00001 degrees, about 1.1 m of latitude. If two excluded
                // points both fall within it, the first one is selected.
                Coordinate pointClicked = GridViewModel.ExcludedGridPoints.FirstOrDefault(p => Math.Abs(p.Latitude - item.Position.Lat) < 0.00001 && Math.Abs(p.Longitude - item.Position.Lng) < 0.00001);
                if (pointClicked != null)
                {
                    GridViewModel.SelectedGridPoint = pointClicked;
                }
                else
                {
                    // Corners are checked only when no excluded grid point matched. The same
                    // tolerance and the same first-match rule apply.
                    Coordinate cornerClicked =
                        GridViewModel.Corners.FirstOrDefault(
                            p =>
                            Math.Abs(p.Latitude - item.Position.Lat) < 0.00001 &&
                            Math.Abs(p.Longitude - item.Position.Lng) < 0.00001);
                    if (cornerClicked != null)
                    {
                        GridViewModel.SelectedCorner = cornerClicked;
                    }
                }
                // Set after every left marker click, even when no grid point or corner matched, so
                // the map click handler skips its next left click.
                m_ignoreNextMouseClick = true;
            }
        }

        #region GridViewModel

        private static void OnGridViewModelChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // The handler is removed from the old model first; otherwise the old model would keep
            // redrawing this map and keep a reference to this control.
            var oldViewModel = dependencyPropertyChangedEventArgs.OldValue as GridViewModel;
            if (oldViewModel != null)
            {
                oldViewModel.OnGridChanged -= ((GridMapView)dependencyObject).GridViewModel_OnGridChanged;
            }
            ((GridMapView)dependencyObject).SetGridViewModel();
        }

        /// <summary>
        /// Bind the grid change handler so that the map is redrawn whenever the grid changes.
        /// </summary>
        private void SetGridViewModel()
        {
            // A null value, such as a cleared data context, attaches nothing.
            if (GridViewModel != null)
            {
                GridViewModel.OnGridChanged += GridViewModel_OnGridChanged;
            }
        }

        /// <summary>
        /// Whenever the grid changes this function gets invoked. Draw the corners and gridpoints with different
        /// marker icons. Clear the previous results.
        /// </summary>
        private void GridViewModel_OnGridChanged()
        {
            // Grid overlays are cleared first so each redraw starts empty and markers do not pile
            // up across grid changes.
            m_markersOverlay.Clear();
            m_verticalLinesOverlay.Clear();
            m_horizontalLinesOverlay.Clear();
            m_gridPointsOverlay.Clear();

            foreach (Coordinate corner in GridViewModel.Corners)
            {
                GMarkerGoogleType markerType = GMarkerGoogleType.orange_dot;
                // Corners and lines are highlighted by == against the selected item. For the line
                // tuples this is reference equality, so the selected line must be the same Tuple
                // instance as in the list, not just one with equal ends.
                if (corner == GridViewModel.SelectedCorner)
                {
                    markerType = GMarkerGoogleType.yellow_dot;
                }
                AddCoordinateMarker(markerType, corner, m_markersOverlay);
            }

            foreach (Tuple<Coordinate, Coordinate> horizontalLine in GridViewModel.HorizontalGridLines)
            {
                List<PointLatLng> points = new List<PointLatLng>();
                points.Add(new PointLatLng(horizontalLine.Item1.Latitude, horizontalLine.Item1.Longitude));
                points.Add(new PointLatLng(horizontalLine.Item2.Latitude, horizontalLine.Item2.Longitude));
                GMapPolygon polygon = new GMapPolygon(points, "horizontal lines");
                m_horizontalLinesOverlay.Polygons.Add(polygon);
                Color polygonColor = Color.Gray;
                // Every line is drawn grey with a 3-pixel stroke, and only the selected one is
                // drawn yellow.
                if (horizontalLine == GridViewModel.SelectedHorizontalGridLine)
                {
                    polygonColor = Color.Yellow;
                }
                polygon.Stroke = new System.Drawing.Pen(polygonColor, 3);
            }

            foreach (Tuple<Coordinate, Coordinate> verticalLine in GridViewModel.VerticalGridLines)
            {
                List<PointLatLng> points = new List<PointLatLng>();
                points.Add(new PointLatLng(verticalLine.Item1.Latitude, verticalLine.Item1.Longitude));
                points.Add(new PointLatLng(verticalLine.Item2.Latitude, verticalLine.Item2.Longitude));
                GMapPolygon polygon = new GMapPolygon(points, "vertical lines");
                m_verticalLinesOverlay.Polygons.Add(polygon);
                Color polygonColor = Color.Gray;
                if (verticalLine == GridViewModel.SelectedVerticalGridLine)
                {
                    polygonColor = Color.Yellow;
                }
                polygon.Stroke = new System.Drawing.Pen(polygonColor, 3);
            }

            // Excluded grid points are drawn red; the selected grid point is added after them in
            // the same overlay.
            foreach (Coordinate excludedGridPoint in GridViewModel.ExcludedGridPoints)
            {
                AddCoordinateMarker(GMarkerGoogleType.red_dot, excludedGridPoint, m_gridPointsOverlay);
            }

            if (GridViewModel.SelectedGridPoint != null)
            {
                AddCoordinateMarker(GMarkerGoogleType.yellow_small, GridViewModel.SelectedGridPoint, m_gridPointsOverlay);
            }            

            // Clear building overlays.
            foreach (var overlay in m_buildingCornerOverlays)
            {
                // Building overlays from the previous redraw are taken off the map before the new
                // set is added further down.
                gmapControl.Overlays.Remove(overlay);
            }
            foreach (var overlay in m_buildingPolygonOverlays)
            {
                gmapControl.Overlays.Remove(overlay);
            }

            // Clear site boundary overlay.
            m_discreteReceptorOverlay.Clear();
            m_siteBoundaryOverlay.Clear();
            m_siteBoundaryPolygonOverlay.Clear();

            // Clear source overlays.
            m_sourceMarkersOverlay.Clear();
            // Area and line source overlays are removed from the map here; the DrawSources call at
            // the end works with the same lists.
            foreach (var overlay in m_areaSourcesPolygonOverlays)
            {
                gmapControl.Overlays.Remove(overlay);
            }
            foreach (var overlay in m_lineSourcesPolygonOverlays)
            {
                gmapControl.Overlays.Remove(overlay);
            }

            // Buildings are drawn only when the flag is on and a project is loaded, with one
            // marker overlay and one polygon overlay per building.
            if (GridViewModel.ShowBuildings && GridViewModel.BuildingViewModel.CurrentProject != null)
            {
                foreach (Building building in GridViewModel.BuildingViewModel.CurrentProject.Buildings)
                {
                    // Each building gets its own pair of overlays, so its red corner markers and
                    // red filled outline are drawn separately from other buildings.
                    GMapOverlay overlay = new GMapOverlay();
                    m_buildingCornerOverlays.Add(overlay);
                    gmapControl.Overlays.Add(overlay);

                    GMapOverlay polygonOverlay = new GMapOverlay();
                    m_buildingPolygonOverlays.Add(polygonOverlay);
                    gmapControl.Overlays.Add(polygonOverlay);

                    DrawCoordinates(building.Coordinates, overlay, GMarkerGoogleType.red_dot, true, Color.Red, polygonOverlay);
                }
            }

            // Discrete receptors are drawn as small blue markers only, without a polygon, since
            // drawPolygon is false and no polygon overlay is passed.
            if (GridViewModel.ShowDiscreteReceptors &&
                GridViewModel.DiscreteReceptorViewModel.CoordinateViewModel.CoordinateList != null)
            {
                DrawCoordinates(
                    GridViewModel.DiscreteReceptorViewModel.CoordinateViewModel.CoordinateList.Coordinates,
                    m_discreteReceptorOverlay, GMarkerGoogleType.blue_small, false, Color.Blue);
            }

            if (GridViewModel.ShowSiteBoundary &&
                GridViewModel.SiteBoundaryViewModel.CoordinateViewModel.CoordinateList != null)
            {
                DrawCoordinates(
                    GridViewModel.SiteBoundaryViewModel.CoordinateViewModel.CoordinateList.Coordinates,
                    m_siteBoundaryOverlay,
                    GMarkerGoogleType.green_small,
                    true, Color.Green, m_siteBoundaryPolygonOverlay);
            }

            // Sources are drawn only when the flag is on and both the project and its source
            // collection exist; the shared source marker overlay and both polygon overlay lists
            // are passed to MapDrawer.DrawSources, with null for the other arguments.
            if (GridViewModel.ShowSources && GridViewModel.SourcesViewModel.CurrentProject != null && GridViewModel.SourcesViewModel.CurrentProject.Sources != null)
            {
                MapDrawer.DrawSources(gmapControl, GridViewModel.SourcesViewModel.CurrentProject.Sources, null, m_sourceMarkersOverlay, m_areaSourcesPolygonOverlays, m_lineSourcesPolygonOverlays, null, null);
            }
        }

        /// <summary>
        /// Draw given coordinates using the markerOverlay. If drawPolygon is true draw an area polygon with polygonColor using
        /// polygonOverlay if specified.
        /// </summary>
        private void DrawCoordinates(IEnumerable<DataModel.Coordinate> coordinates, GMapOverlay markerOverlay,
            GMarkerGoogleType markerType, bool drawPolygon, System.Drawing.Color polygonColor,
            GMapOverlay polygonOverlay = null)
        {
            // Both target overlays are cleared first, so calling this twice with the same overlays
            // replaces the drawing rather than adding to it.
            markerOverlay.Clear();
            if (polygonOverlay != null)
            {
                polygonOverlay.Clear();
            }
            List<PointLatLng> boundaryPoints = new List<PointLatLng>();
            foreach (DataModel.Coordinate corner in coordinates)
            {
                AddCoordinateMarker(markerType, corner, markerOverlay);
                boundaryPoints.Add(new PointLatLng(corner.Latitude, corner.Longitude));
            }

            // A polygon needs at least three points; with zero, one or two coordinates only
            // markers are drawn, and no polygon is drawn without a polygon overlay.
            if (drawPolygon == true && polygonOverlay != null && boundaryPoints.Count > 2)
            {
                GMapPolygon polygon = new GMapPolygon(boundaryPoints, "");
                // The fill uses alpha 50 of 255, about 20% opaque, so the map stays visible under
                // the area while the 3-pixel outline stays solid.
                polygon.Fill = new SolidBrush(Color.FromArgb(50, polygonColor));
                polygon.Stroke = new Pen(polygonColor, 3);
                polygonOverlay.Polygons.Add(polygon);
            }
        }

        /// <summary>
        /// Adds a given coordinate to the overlay as a marker of type markerType.
        /// </summary>
        private void AddCoordinateMarker(GMarkerGoogleType markerType, Coordinate coordinate, GMapOverlay overlay)
        {
            // The marker's Position is set to this latitude and longitude after construction, so
            // the marker ends up at the coordinate itself.
            PointLatLng point = new PointLatLng(coordinate.Latitude, coordinate.Longitude);
            GPoint pointPos = gmapControl.FromLatLngToLocal(point);
            GMarkerGoogle marker = new GMarkerGoogle(new PointLatLng(pointPos.X, pointPos.Y), markerType);
            marker.Position = point;
            overlay.Markers.Add(marker);
        }

        #endregion

        #region AutoZoom

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // Every time the control gets focus it redraws all overlays from the view model's
            // current state.
            GridViewModel_OnGridChanged();
        }

        /// <summary>
        /// Zoom to display whole grid.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Needs more than one line in each direction; otherwise the button does nothing.
            if (GridViewModel.VerticalGridLines.Count > 1 && GridViewModel.HorizontalGridLines.Count > 1)
            {
                double latMin = GridViewModel.HorizontalGridLines.Min(p => p.Item1.Latitude);
                double latMax = GridViewModel.HorizontalGridLines.Max(p => p.Item2.Latitude);
                double longMin = GridViewModel.VerticalGridLines.Min(p => p.Item1.Longitude);
                // The longitude span of the grid, from its western to its eastern edge.
                double width = GridViewModel.VerticalGridLines.Max(p => p.Item2.Longitude) - longMin;
                // RectLatLng takes the top-left corner, so the top is latMin + height, which
                // equals latMax. For example, a grid from latitude 51.00 to 51.20 gives height
                // 0.20 and top 51.20, and longitudes 0.10 to 0.40 give left 0.10 and width 0.30.
                double height = latMax - latMin;
                // top left lat, top left long, width, height
                gmapControl.SetZoomToFitRect(new RectLatLng(latMin + height, longMin, width, height));
            }
        }

        #endregion
    }
}
