/*
 * Hosts a GMap.NET WinForms map inside a WPF control and draws a coordinate list as markers,
 * optionally joined into a filled polygon, along with optional source drawings. Dependency
 * properties drive it. Address geocodes and places an arrow marker, and MapProvider swaps the tile
 * provider. CoordinateViewModel and Sources are subscribed to so that their change events call
 * Redraw, which rebuilds the overlays from the current state. Left clicks on the map add
 * coordinates, marker clicks select one, and the pan toggle decides which mouse button drags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DataModel;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsForms;
using GMap.NET.WindowsForms.Markers;
using belteFen.ViewModels;

namespace belteFen.Views
{
    /// <summary>
    /// Interaction logic for MapView.xaml
    /// </summary>
    public partial class MapView : UserControl
    {
        /// <summary>
        /// A change of Address runs Search through OnAddressChanged; a null or empty value is
        /// ignored, so clearing it leaves the previous centre marker on the map.
        /// </summary>
        public static readonly DependencyProperty AddressProperty =
           DependencyProperty.Register("Address", typeof(string), typeof(MapView),
                                       new UIPropertyMetadata(null, OnAddressChanged));

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        /// <summary>
        /// The default GOOGLE_HYBRID matches the provider the constructor sets directly, which
        /// matters because WPF does not call the changed callback for a default value, so
        /// UpdateMapProvider first runs only when the property actually changes.
        /// </summary>
        public static readonly DependencyProperty MapProviderProperty =
           DependencyProperty.Register("MapProvider", typeof(DataModel.MapProvider), typeof(MapView),
                                       new UIPropertyMetadata(DataModel.MapProvider.GOOGLE_HYBRID, OnMapProviderChanged));

        public DataModel.MapProvider MapProvider
        {
            get { return (DataModel.MapProvider)GetValue(MapProviderProperty); }
            set { SetValue(MapProviderProperty, value); }
        }

        /// <summary>
        /// Assigning a view model swaps event subscriptions but does not itself redraw; the markers
        /// appear on the view model's next PropertyChanged or OnCoordinateListChanged event.
        /// </summary>
        public static readonly DependencyProperty CoordinateViewModelProperty =
           DependencyProperty.Register("CoordinateViewModel", typeof(CoordinateViewModel),
                                       typeof(MapView),
                                       new UIPropertyMetadata(null, OnCoordinatesViewModelChanged));

        public CoordinateViewModel CoordinateViewModel
        {
            get { return (CoordinateViewModel)GetValue(CoordinateViewModelProperty); }
            set { SetValue(CoordinateViewModelProperty, value); }
        }

        /// <summary>
        /// MarkerType, SelectedMarkerType and PolygonColor have no changed callback, so a new value
        /// shows only on the next Redraw.
        /// </summary>
        public static readonly DependencyProperty MarkerTypeProperty =
                DependencyProperty.Register("MarkerType", typeof(GMarkerGoogleType), typeof(MapView),
                                        new UIPropertyMetadata(GMarkerGoogleType.red_dot));

        public GMarkerGoogleType MarkerType
        {
            get { return (GMarkerGoogleType)GetValue(MarkerTypeProperty); }
            set { SetValue(MarkerTypeProperty, value); }
        }

        /// <summary>
        /// A System.Drawing colour is used because the polygon is painted by the WinForms map
        /// control, not by WPF.
        /// </summary>
        public static readonly DependencyProperty PolygonColorProperty =
                    DependencyProperty.Register("PolygonColor", typeof(Color), typeof(MapView),
                                            new UIPropertyMetadata(Color.Red));

        public Color PolygonColor
        {
            get { return (Color)GetValue(PolygonColorProperty); }
            set { SetValue(PolygonColorProperty, value); }
        }

        public static readonly DependencyProperty SelectedMarkerTypeProperty =
                DependencyProperty.Register("SelectedMarkerType", typeof(GMarkerGoogleType), typeof(MapView),
                                        new UIPropertyMetadata(GMarkerGoogleType.yellow_dot));

        public GMarkerGoogleType SelectedMarkerType
        {
            get { return (GMarkerGoogleType)GetValue(SelectedMarkerTypeProperty); }
            set { SetValue(SelectedMarkerTypeProperty, value); }
        }

        /// <summary>
        /// Toggling redraws at once; when false, Redraw still clears the source overlays but skips
        /// drawing them, so the sources vanish.
        /// </summary>
        public static readonly DependencyProperty ShowSourcesProperty =
              DependencyProperty.Register("ShowSources", typeof(bool), typeof(MapView),
                                          new UIPropertyMetadata(false, OnShowSourcesChanged));

        public bool ShowSources
        {
            get { return (bool)GetValue(ShowSourcesProperty); }
            set { SetValue(ShowSourcesProperty, value); }
        }

        /// <summary>
        /// Replacing the collection moves the CollectionChanged subscription to the new one and
        /// redraws; adding or removing items in the current collection also redraws.
        /// </summary>
        public static readonly DependencyProperty SourcesProperty =
             DependencyProperty.Register("Sources", typeof(ObservableCollection<Source>), typeof(MapView),
                                         new UIPropertyMetadata(null, OnSourcesChanged));

        public ObservableCollection<Source> Sources
        {
            get { return (ObservableCollection<Source>)GetValue(SourcesProperty); }
            set { SetValue(SourcesProperty, value); }
        }

        /// <summary>
        /// These four overlays are added once in the constructor and afterwards only cleared, never
        /// removed from the map.
        /// </summary>
        GMapOverlay m_markersOverlay;
        GMapOverlay m_polygonOverlay;
        GMapOverlay m_centerMarkerOverlay;
        GMapOverlay m_sourceMarkersOverlay;
        /// <summary>
        /// Filled by MapDrawer.DrawSources with one overlay per drawn source; Redraw removes every
        /// listed overlay from the map before drawing sources again.
        /// </summary>
        List<GMapOverlay> m_areaSourcesPolygonOverlays;
        List<GMapOverlay> m_lineSourcesPolygonOverlays;

        /// <summary>
        /// Set by a left-button marker click and consumed by the next left-button map click, so
        /// clicking a marker selects it instead of also adding a new coordinate at that spot.
        /// </summary>
        bool m_ignoreNextMouseClick;

        /// <summary>
        /// Dragging starts on the left button, the same setting panButton_Click applies when pan
        /// mode is checked; zoom is limited to levels 3 through 30 and opens at 18.
        /// </summary>
        public MapView()
        {
            InitializeComponent();

            this.gmapControl.MapProvider = GoogleHybridMapProvider.Instance;
            this.gmapControl.MinZoom = 3;
            this.gmapControl.MaxZoom = 30;
            this.gmapControl.Zoom = 18;
            this.gmapControl.ShowCenter = false;
            this.gmapControl.DragButton = System.Windows.Forms.MouseButtons.Left;

            this.m_markersOverlay = new GMapOverlay("markers");
            this.gmapControl.Overlays.Add(this.m_markersOverlay);

            this.m_polygonOverlay = new GMapOverlay("connectors");
            this.gmapControl.Overlays.Add(this.m_polygonOverlay);

            this.m_centerMarkerOverlay = new GMapOverlay("centre");
            this.gmapControl.Overlays.Add(this.m_centerMarkerOverlay);

            // Unlike the other overlays, this one is created without an id.
            this.m_sourceMarkersOverlay = new GMapOverlay();
            this.gmapControl.Overlays.Add(this.m_sourceMarkersOverlay);

            this.m_areaSourcesPolygonOverlays = new List<GMapOverlay>();
            this.m_lineSourcesPolygonOverlays = new List<GMapOverlay>();
        }

        private void gmapControl_Load(object sender, EventArgs e)
        {
            
        }

        private static void OnAddressChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var mapView = (MapView)dependencyObject;
            mapView.Search();
        }

        private static void OnMapProviderChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var mapView = (MapView)dependencyObject;
            mapView.UpdateMapProvider();
        }

        private static void OnShowSourcesChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var mapView = (MapView)dependencyObject;
            mapView.Redraw();
        }

        /// <summary>
        /// The handler is removed from the old collection before the new one is hooked, so a
        /// replaced collection no longer triggers redraws of this control.
        /// </summary>
        private static void OnSourcesChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var mapView = (MapView)dependencyObject;
            var oldSources = e.OldValue as ObservableCollection<Source>;
            if (oldSources != null)
            {
                oldSources.CollectionChanged -= mapView.Sources_CollectionChanged;
            }
            mapView.RegisterSourceListChanges();
        }

        /// <summary>
        /// Redraw runs even when Sources is null, which clears any sources drawn from the previous
        /// collection.
        /// </summary>
        private void RegisterSourceListChanges()
        {
            if (this.Sources != null)
            {
                this.Sources.CollectionChanged += Sources_CollectionChanged;
            }
            Redraw();
        }

        private void Sources_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Redraw();
        }

        /// <summary>
        /// SetPositionByKeywords geocodes the text and recentres the map; only on G_GEO_SUCCESS is
        /// the old centre marker replaced by an arrow at the new position, otherwise the old marker
        /// stays.
        /// </summary>
        private void Search()
        {
            if (String.IsNullOrEmpty(this.Address))
            {
                return;
            }

            var status = this.gmapControl.SetPositionByKeywords(this.Address);
            if (status == GeoCoderStatusCode.G_GEO_SUCCESS)
            {
                var marker = new GMarkerGoogle(
                    new PointLatLng(this.gmapControl.Position.Lat, gmapControl.Position.Lng),
                    GMarkerGoogleType.arrow);

                this.m_centerMarkerOverlay.Clear();
                this.m_centerMarkerOverlay.Markers.Add(marker);
            }
        }

        /// <summary>
        /// Each enum value maps to a provider singleton; an unlisted value throws
        /// ArgumentOutOfRangeException from the property callback, so the exception surfaces at the
        /// MapProvider setter.
        /// </summary>
        private void UpdateMapProvider()
        {
            switch (MapProvider)
            {
                case DataModel.MapProvider.GOOGLE_HYBRID:
                    this.gmapControl.MapProvider = GoogleHybridMapProvider.Instance;
                    break;
                case DataModel.MapProvider.BING:
                    this.gmapControl.MapProvider = BingHybridMapProvider.Instance;
                    break;
                case DataModel.MapProvider.YAHOO:
                    this.gmapControl.MapProvider = YahooHybridMapProvider.Instance;
                    break;
                case DataModel.MapProvider.OPEN_STREET_MAP_QUEST:
                    this.gmapControl.MapProvider = OpenStreetMapQuestHybridProvider.Instance;
                    break;
                case DataModel.MapProvider.NEAR:
                    this.gmapControl.MapProvider = NearHybridMapProvider.Instance;
                    break;
                case DataModel.MapProvider.OVI:
                    this.gmapControl.MapProvider = OviHybridMapProvider.Instance;
                    break;
                case DataModel.MapProvider.WIKI_MAPIA:
                    this.gmapControl.MapProvider = WikiMapiaMapProvider.Instance;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void zoomInButton_Click(object sender, RoutedEventArgs e)
        {
            // Steps one zoom level per click, within the 3 to 30 range set in the constructor.
            this.gmapControl.Zoom++;
        }

        private void zoomOutButton_Click(object sender, RoutedEventArgs e)
        {
            this.gmapControl.Zoom--;
        }

        /// <summary>
        /// Handlers on the previous view model are removed first, so only the current view model
        /// triggers redraws; assigning null just detaches.
        /// </summary>
        private static void OnCoordinatesViewModelChanged(DependencyObject dependencyObject,
                                                      DependencyPropertyChangedEventArgs e)
        {
            var mapView = (MapView)dependencyObject;
            var oldViewModel = e.OldValue as CoordinateViewModel;
            if (oldViewModel != null)
            {
                oldViewModel.PropertyChanged -= mapView.CoordinateViewModelPropertyChanged;
                oldViewModel.OnCoordinateListChanged -= mapView.CoordinateViewModel_OnCoordinateListChanged;
            }
            mapView.SetCoordinatesViewModel();
        }

        private void SetCoordinatesViewModel()
        {
            if (this.CoordinateViewModel == null)
            {
                return;
            }
            this.CoordinateViewModel.PropertyChanged += CoordinateViewModelPropertyChanged;
            this.CoordinateViewModel.OnCoordinateListChanged += CoordinateViewModel_OnCoordinateListChanged;
        }

        private void CoordinateViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Redraw();
        }

        private void CoordinateViewModel_OnCoordinateListChanged(CoordinateList coordinateList)
        {
            Redraw();
        }

        /// <summary>
        /// Every call rebuilds from scratch: markers, polygon and source markers are cleared and
        /// source polygon overlays are taken off the map before anything is drawn again.
        /// </summary>
        public void Redraw()
        {
            m_markersOverlay.Clear();
            m_polygonOverlay.Clear();

            this.m_sourceMarkersOverlay.Clear();

            foreach (var overlay in this.m_areaSourcesPolygonOverlays)
            {
                this.gmapControl.Overlays.Remove(overlay);
            }            
            foreach (var overlay in this.m_lineSourcesPolygonOverlays)
            {
                this.gmapControl.Overlays.Remove(overlay);
            }

            if(this.CoordinateViewModel != null && this.CoordinateViewModel.CoordinateList != null)
            {
                var points = new List<PointLatLng>();

                foreach (var coordinate in this.CoordinateViewModel.CoordinateList.Coordinates)
                {
                    // The selected coordinate is matched by reference, so it gets
                    // SelectedMarkerType and every other coordinate gets MarkerType.
                    var markerType = MarkerType;
                    if (coordinate == this.CoordinateViewModel.SelectedCoordinate)
                    {
                        markerType = SelectedMarkerType;
                    }

                    var point = new PointLatLng(coordinate.Latitude, coordinate.Longitude);
                    // The marker is built from pixel values, but its Position is overwritten with
                    // the geographic point two lines later, so that point is where it is drawn.
                    var localPoint = this.gmapControl.FromLatLngToLocal(point);

                    var marker = new GMarkerGoogle(
                        new PointLatLng(localPoint.X, localPoint.Y), markerType);
                    marker.Position = point;

                    this.m_markersOverlay.Markers.Add(marker);

                    // Points are collected only when ConnectCoordinates is set; otherwise the list
                    // stays empty and no polygon is drawn.
                    if (this.CoordinateViewModel.CoordinateList.ConnectCoordinates)
                    {
                        points.Add(point);
                    }
                }

                // A polygon needs at least three points. For example, two connected coordinates
                // give two markers and no polygon, and three give a triangle.
                if(points.Count > 2)
                {
                    GMapPolygon polygon = new GMapPolygon(points, "");
                    // Alpha 50 out of 255 gives a translucent fill of PolygonColor, outlined in
                    // the same colour, opaque and 3 pixels wide.
                    polygon.Fill = new SolidBrush(Color.FromArgb(50, this.PolygonColor));
                    polygon.Stroke = new Pen(this.PolygonColor, 3);

                    this.m_polygonOverlay.Polygons.Add(polygon);
                }
            }

            // Sources is passed as it stands, possibly null, together with the overlay lists that
            // DrawSources fills and that the next Redraw removes again.
            if(ShowSources)
            {
                MapDrawer.DrawSources(
                    gmapControl, Sources, null, this.m_sourceMarkersOverlay,
                    this.m_areaSourcesPolygonOverlays, this.m_lineSourcesPolygonOverlays, null, null);
            }           
        }

        /// <summary>
        /// In pan mode clicks only move the map. Otherwise a left click converts its pixel position
        /// to latitude and longitude and hands it to the view model; any redraw then comes from the
        /// view model's events, not from this handler.
        /// </summary>
        private void gmapControl_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (this.panButton.IsChecked == true)
            {
                return;
            }

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // A click that follows a marker click is swallowed once and the flag is reset, so
                // exactly one map click is skipped.
                if (this.m_ignoreNextMouseClick)
                {
                    this.m_ignoreNextMouseClick = false;
                    return;
                }

                var point = this.gmapControl.FromLocalToLatLng(e.X, e.Y);

                if (this.CoordinateViewModel != null)
                {
                    this.CoordinateViewModel.AddCoordinate(point.Lat, point.Lng);
                }
            }
        }

        private void gmapControl_OnMarkerClick(GMapMarker item, System.Windows.Forms.MouseEventArgs e)
        {
            if (this.panButton.IsChecked == true)
            {
                return;
            }

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Markers are matched back to coordinates by position within 0.00001 degrees,
                // about 1.1 m of latitude. If two coordinates fall within that tolerance of the
                // clicked marker, the first one is selected.
                var coordinate = this.CoordinateViewModel.CoordinateList.Coordinates.FirstOrDefault(p => Math.Abs(p.Latitude - item.Position.Lat) < 0.00001 && Math.Abs(p.Longitude - item.Position.Lng) < 0.00001);
                // If no coordinate lies within the tolerance, for example when the clicked marker
                // is the centre arrow, the selection stays unchanged.
                if (coordinate != null)
                {
                    this.CoordinateViewModel.SelectedCoordinate = coordinate;
                }

                // The flag is set even when no coordinate matched, so the next left map click is
                // still skipped.
                this.m_ignoreNextMouseClick = true;
            }
        }

        /// <summary>
        /// Checked means pan mode: the left button drags and clicks are ignored. Unchecked moves
        /// dragging to the right button, freeing left clicks to add and select coordinates.
        /// </summary>
        private void panButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.panButton.IsChecked == true)
            {
                this.gmapControl.DragButton = System.Windows.Forms.MouseButtons.Left;
            }
            else
            {
                this.gmapControl.DragButton = System.Windows.Forms.MouseButtons.Right;
            }
        }        
    }
}
