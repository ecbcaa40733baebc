/*
 * Hosts a GMap.NET Windows Forms map in a WPF user control tied to a SourcesViewModel. Address
 * triggers a Google geocoding lookup that recentres the map, MapProvider swaps the tile provider,
 * and SourcesViewModel hooks the view to PropertyChanged. Any view model property change, and any
 * change to the current project's Sources collection, calls Redraw, which passes the sources to
 * draw and shared overlays to MapDrawer.DrawSources. Left clicks on empty map send latitude and
 * longitude to CoordinateSelected, clicks on markers select a source or corner, and a shared flag
 * stops a marker click also counting as a map click.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using DataModel;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsForms;
using GMap.NET.WindowsForms.Markers;
using Google.Api.Maps.Service;
using Google.Api.Maps.Service.Geocoding;
using belteFen.Utilities;
using belteFen.ViewModels;
using MessageBox=System.Windows.Forms.MessageBox;
using UserControl=System.Windows.Controls.UserControl;

namespace belteFen.Views
{
    /// <summary>
    /// Interaction logic for SourcesMapView.xaml
    /// </summary>
    public partial class SourcesMapView : UserControl
    {
        /// <summary>
        /// Holds only the geocoded address marker; it is cleared before each new marker, so at most
        /// one is shown.
        /// </summary>
        private GMapOverlay m_centerMarkerOverlay;
        private GMapOverlay m_sourceMarkersOverlay;
        /// <summary>
        /// These two lists and the source marker overlay are passed to MapDrawer.DrawSources on
        /// every redraw.
        /// </summary>
        private List<GMapOverlay> m_areaSourcesPolygonOverlays;
        private List<GMapOverlay> m_lineSourcesPolygonOverlays;
        /// <summary>
        /// Set by the marker click handler and consumed by the next left click on the map, which is
        /// then ignored.
        /// </summary>
        private bool m_ignoreNextMouseClick = false;
        /// <summary>
        /// The sources list of the project whose changes are followed, released on a project change.
        /// </summary>
        private INotifyCollectionChanged m_sources;

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public static readonly DependencyProperty AddressProperty =
            DependencyProperty.Register("Address", typeof(string), typeof(SourcesMapView), new UIPropertyMetadata(null, OnAddressChanged));

        /// <summary>
        /// WPF calls this only when Address actually changes, so entering the same address twice
        /// does not search again.
        /// </summary>
        private static void OnAddressChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var view = (SourcesMapView)dependencyObject;
            view.Search();
        }

        public MapProvider MapProvider
        {
            get { return (MapProvider)GetValue(MapProviderProperty); }
            set { SetValue(MapProviderProperty, value); }
        }

        public static readonly DependencyProperty MapProviderProperty =
            DependencyProperty.Register("MapProvider", typeof(MapProvider), typeof(SourcesMapView), new UIPropertyMetadata(MapProvider.GOOGLE_HYBRID, OnMapProviderChanged));

        private static void OnMapProviderChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var view = (SourcesMapView)dependencyObject;
            view.UpdateMapProvider();
        }

        public SourcesMapView()
        {
            InitializeComponent();

            // Config map
            GMaps.Instance.Mode = GMap.NET.AccessMode.ServerOnly;
            // After GMaps is set to ServerOnly access, the map starts on Google hybrid tiles; zoom
            // may range from 3 to 20 and starts at 17.
            gmapControl.MapProvider = GoogleHybridMapProvider.Instance;
            gmapControl.MinZoom = 3;
            gmapControl.MaxZoom = 20;
            gmapControl.Zoom = 17;
            gmapControl.ShowCenter = false;
            // Dragging starts on the left button; panButton_Click later moves it to the right
            // button when the pan toggle is off, freeing left clicks for placing points.
            gmapControl.DragButton = MouseButtons.Left;

            // Add overlays
            m_sourceMarkersOverlay = new GMapOverlay();
            // All source markers share this single overlay; the centre overlay is added after it.
            gmapControl.Overlays.Add(m_sourceMarkersOverlay);
            m_centerMarkerOverlay = new GMapOverlay("centre");
            gmapControl.Overlays.Add(m_centerMarkerOverlay);
            m_areaSourcesPolygonOverlays = new List<GMapOverlay>();
            m_lineSourcesPolygonOverlays = new List<GMapOverlay>();
        }

        private void Search()
        {
            // A null or empty address does nothing.
            if (!string.IsNullOrEmpty(Address))
            {
                // Search address
                var request = new GeocodingRequest();
                request.Address = Address;
                // The Sensor flag is sent as the string "false".
                request.Sensor = "false";

                try
                {
                    // The lookup blocks the calling thread, and only the first result is used.
                    // Both a non-OK status and any exception end in the same error message.
                    var response = GeocodingService.GetResponse(request);
                    if (response.Status == ServiceResponseStatus.Ok)
                    {
                        GeographicPosition pos = response.Results.First().Geometry.Location;
                        // The geocoder's latitude and longitude are cast to double for the map
                        // point.
                        var addrPoint = new PointLatLng((double)pos.Latitude, (double)pos.Longitude);
                        var addrMark = new GMarkerGoogle(addrPoint, GMarkerGoogleType.arrow);

                        // Update overlay
                        m_centerMarkerOverlay.Clear();
                        m_centerMarkerOverlay.Markers.Add(addrMark);

                        // Set map control center
                        gmapControl.Position = addrPoint;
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

        private void UpdateMapProvider()
        {
            // Each enum value maps to one provider singleton; any other value throws
            // ArgumentOutOfRangeException.
            switch (MapProvider)
            {
                case MapProvider.GOOGLE_HYBRID:
                    gmapControl.MapProvider = GoogleHybridMapProvider.Instance;
                    break;
                case MapProvider.BING:
                    gmapControl.MapProvider = BingHybridMapProvider.Instance;
                    break;
                case MapProvider.YAHOO:
                    gmapControl.MapProvider = YahooHybridMapProvider.Instance;
                    break;
                case MapProvider.OPEN_STREET_MAP_QUEST:
                    gmapControl.MapProvider = OpenStreetMapQuestHybridProvider.Instance;
                    break;
                case MapProvider.NEAR:
                    gmapControl.MapProvider = NearHybridMapProvider.Instance;
                    break;
                case MapProvider.OVI:
                    gmapControl.MapProvider = OviHybridMapProvider.Instance;
                    break;
                case MapProvider.WIKI_MAPIA:
                    gmapControl.MapProvider = WikiMapiaMapProvider.Instance;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void zoomInButton_Click(object sender, RoutedEventArgs e)
        {
            // Steps one zoom level per click.
            gmapControl.Zoom++;
        }

        private void zoomOutButton_Click(object sender, RoutedEventArgs e)
        {
            gmapControl.Zoom--;
        }

        private void panButton_Click(object sender, RoutedEventArgs e)
        {
            // With the toggle checked, the left button drags the map; otherwise dragging moves to
            // the right button so left clicks can place coordinates.
            if (panButton.IsChecked == true)
            {
                gmapControl.DragButton = MouseButtons.Left;
            }
            else
            {
                gmapControl.DragButton = MouseButtons.Right;
            }
        }

        // Event that occurs when map is clicked.
        private void gmapControl_MouseClick(object sender, MouseEventArgs e)
        {
            // Ignore clicks if pan button has been selected
            if (panButton.IsChecked == true)
            {
                return;
            }

            // Only left clicks place coordinates; other buttons do nothing here.
            if (e.Button == MouseButtons.Left)
            {
                // this handles the case where a left click on a marker is registered as two events,

                // the marker click event and this event.
                // This is occurs since marker are also overlaid above the base gmapControl.
                // The m_ignoreNextMouseClick flag is set when a marker click event occurs,
                // and this flag is then used to ignore this event as a result.
                // The flag is reset after the event was handled.
                if (m_ignoreNextMouseClick)
                {
                    m_ignoreNextMouseClick = false;
                    return;
                }

                // The pixel position is converted to latitude and longitude for the map's current
                // view and passed to the view model.
                PointLatLng point = gmapControl.FromLocalToLatLng(e.X, e.Y);
                SourcesViewModel.CoordinateSelected(point.Lat, point.Lng);
            }
        }

        // Event occurs whenever a marker is clicked.
        private void gmapControl_OnMarkerClick(GMapMarker item, MouseEventArgs e)
        {
            // Ignore clicks if pan button has been selected
            if (panButton.IsChecked == true)
            {
                return;
            }

            // A marker matches a source or corner when both latitude and longitude differ by less
            // than 0.00001 degrees. The first match wins, and no match leaves the selection as it
            // was.
            if (e.Button == MouseButtons.Left)
            {
                // Test that source point clicked matches a stored source location
                var source = SourcesViewModel.CurrentProject.Sources.FirstOrDefault(p => Math.Abs(p.Coordinate.Latitude - item.Position.Lat) < 0.00001 && Math.Abs(p.Coordinate.Longitude - item.Position.Lng) < 0.00001);

                if (source != null)
                {
                    SourcesViewModel.SelectedSource = source;
                }

                // Also test polygon corners to see if note item should be selected
                if (SourcesViewModel.SelectedSource != null && SourcesViewModel.SelectedSource.SourceType == SourceType.Area)
                {
                    // The corner search uses the selection after the step above, so it also works
                    // when the clicked marker is a corner of the already selected area source
                    // rather than a source position.
                    var areaSource = (AreaSource)SourcesViewModel.SelectedSource;

                    // Test that source point clicked matches a stored source location
                    var polyPoint = areaSource.PolygonCorners.Coordinates.FirstOrDefault(p => Math.Abs(p.Latitude - item.Position.Lat) < 0.00001 && Math.Abs(p.Longitude - item.Position.Lng) < 0.00001);

                    if (polyPoint != null)
                    {
                        SourcesViewModel.PolygonCoordinateViewModel.SelectedCoordinate = polyPoint;
                    }
                }

                // Set for any left marker click, matched or not, so the map click event that
                // follows is swallowed.
                m_ignoreNextMouseClick = true;
            }
        }

        public SourcesViewModel SourcesViewModel
        {
            get { return (SourcesViewModel)GetValue(SourcesViewModelProperty); }
            set { SetValue(SourcesViewModelProperty, value); }
        }

        public static readonly DependencyProperty SourcesViewModelProperty =
            DependencyProperty.Register("SourcesViewModel", typeof(SourcesViewModel), typeof(SourcesMapView), new UIPropertyMetadata(null, OnSourcesViewModelChanged));

        private static void OnSourcesViewModelChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var view = (SourcesMapView)dependencyObject;
            var oldViewModel = dependencyPropertyChangedEventArgs.OldValue as SourcesViewModel;
            if (oldViewModel != null)
            {
                // Unhooking the old view model stops it from redrawing this view after being
                // replaced.
                oldViewModel.PropertyChanged -= view.SourcesViewModelOnPropertyChanged;
            }
            view.SetSourcesViewModel();
        }

        private void SetSourcesViewModel()
        {
            if (SourcesViewModel == null)
            {
                return;
            }
            // A null view model leaves the view unsubscribed.
            SourcesViewModel.PropertyChanged += SourcesViewModelOnPropertyChanged;
        }

        private void SourcesViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Each new project gets its own CollectionChanged subscription so that adding or
            // removing sources redraws the map. The previous project's subscription is dropped.
            if (propertyChangedEventArgs.PropertyName == "CurrentProject")
            {
                // m_sources records exactly which collection was subscribed, so the handler can
                // still be removed after the view model's CurrentProject already refers to the new
                // project.
                if (m_sources != null)
                {
                    m_sources.CollectionChanged -= Sources_CollectionChanged;
                    m_sources = null;
                }
                // Handle case where sources list changes (e.g., source deleted)
                if (SourcesViewModel.CurrentProject != null)
                {
                    SourcesViewModel.CurrentProject.Sources.CollectionChanged += Sources_CollectionChanged;
                    m_sources = SourcesViewModel.CurrentProject.Sources;
                }
            }

            // Redraw runs for every property change, not only CurrentProject, so selection or mode
            // changes also update the map.
            Redraw();
        }

        private void Sources_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or replace in Sources redraws the whole set.
            Redraw();
        }

        private void Redraw()
        {
            // Redraw sources
            Coordinate polygonSelectedCoordinate = null;

            // When the polygon editor has a selected corner, it is passed to MapDrawer along with
            // the sources.
            if (SourcesViewModel.PolygonCoordinateViewModel != null)
            {
                polygonSelectedCoordinate = SourcesViewModel.PolygonCoordinateViewModel.SelectedCoordinate;
            }

            // Determine the sources to draw
            var sourcesToDraw = new List<Source>();

            // In line mode every line source goes into sourcesToDraw. Otherwise only the
            // selected source goes in, or none.
            if (SourcesViewModel.SelectedSourceType == SourceType.Line && SourcesViewModel.CurrentProject != null)
            {
                sourcesToDraw.AddRange(SourcesViewModel.CurrentProject.Sources.Where(p => p is LineSource));
            }
            else
            {
                var selectedSource = SourcesViewModel.SelectedSource;

                if (selectedSource != null)
                {
                    sourcesToDraw.Add(selectedSource);
                }
            }

            // The overlays are reused across redraws; LastLineSourceCoordinate from the view model
            // is passed through as the final argument.
            MapDrawer.DrawSources(gmapControl, sourcesToDraw, null, m_sourceMarkersOverlay, m_areaSourcesPolygonOverlays, m_lineSourcesPolygonOverlays, polygonSelectedCoordinate, SourcesViewModel.LastLineSourceCoordinate);
        }
    }
}
