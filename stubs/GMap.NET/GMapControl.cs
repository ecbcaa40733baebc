// Stand-in for GMap.NET's Windows Forms map control: Web Mercator positions and zoom, panning by
// dragging, the overlays' polygons and markers drawn on a plain background, marker clicks and
// geocoding through the geocoding stand-in. It fetches no tiles and draws no imagery.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GMap.NET.MapProviders;
using Google.Api.Maps.Service;
using Google.Api.Maps.Service.Geocoding;

namespace GMap.NET.WindowsForms
{
    public delegate void MarkerClick(GMapMarker item, MouseEventArgs e);

    public class GMapControl : UserControl
    {
        private const int MarkerClickDistance = 8;

        private GMapProvider m_mapProvider;
        private double m_zoom;
        private PointLatLng m_position;
        private bool m_dragging;
        private Point m_dragFrom;

        public GMapControl()
        {
            DoubleBuffered = true;
            Overlays = new ObservableCollection<GMapOverlay>();
            Overlays.CollectionChanged += (sender, e) =>
            {
                if (e.NewItems != null)
                {
                    foreach (GMapOverlay overlay in e.NewItems)
                    {
                        overlay.Control = this;
                    }
                }
                Invalidate();
            };
        }

        /// <summary>
        /// Raised for a click within a few pixels of a marker, before MouseClick.
        /// </summary>
        public event MarkerClick OnMarkerClick;

        public GMapProvider MapProvider
        {
            get { return m_mapProvider; }
            set
            {
                m_mapProvider = value;
                Invalidate();
            }
        }

        public int MinZoom { get; set; }

        public int MaxZoom { get; set; }

        public double Zoom
        {
            get { return m_zoom; }
            set
            {
                m_zoom = Math.Max(MinZoom, Math.Min(MaxZoom, value));
                Invalidate();
            }
        }

        public bool ShowCenter { get; set; }

        public MouseButtons DragButton { get; set; }

        /// <summary>
        /// The position at the control's centre.
        /// </summary>
        public PointLatLng Position
        {
            get { return m_position; }
            set
            {
                m_position = value;
                Invalidate();
            }
        }

        public ObservableCollection<GMapOverlay> Overlays { get; private set; }

        public GPoint FromLatLngToLocal(PointLatLng point)
        {
            MercatorProjection projection = MapProvider.Projection;
            double x = projection.LongitudeToPixel(point.Lng, Zoom) - projection.LongitudeToPixel(Position.Lng, Zoom) + Width / 2.0;
            double y = projection.LatitudeToPixel(point.Lat, Zoom) - projection.LatitudeToPixel(Position.Lat, Zoom) + Height / 2.0;
            return new GPoint((long)Math.Round(x), (long)Math.Round(y));
        }

        public PointLatLng FromLocalToLatLng(int x, int y)
        {
            return FromPixelOffset(x - Width / 2.0, y - Height / 2.0);
        }

        // The point that lies dx, dy projection pixels away from Position.
        private PointLatLng FromPixelOffset(double dx, double dy)
        {
            MercatorProjection projection = MapProvider.Projection;
            double pixelX = projection.LongitudeToPixel(Position.Lng, Zoom) + dx;
            double pixelY = projection.LatitudeToPixel(Position.Lat, Zoom) + dy;
            return new PointLatLng(projection.PixelToLatitude(pixelY, Zoom), projection.PixelToLongitude(pixelX, Zoom));
        }

        public GeoCoderStatusCode SetPositionByKeywords(string keys)
        {
            GeocodingResponse response = GeocodingService.GetResponse(new GeocodingRequest { Address = keys, Sensor = "false" });
            if (response.Status != ServiceResponseStatus.Ok)
            {
                return GeoCoderStatusCode.G_GEO_UNKNOWN_ADDRESS;
            }

            GeographicPosition location = response.Results[0].Geometry.Location;
            Position = new PointLatLng((double)location.Latitude, (double)location.Longitude);
            return GeoCoderStatusCode.G_GEO_SUCCESS;
        }

        /// <summary>
        /// Centres on the rectangle at the largest whole zoom that shows all of it.
        /// </summary>
        public bool SetZoomToFitRect(RectLatLng rect)
        {
            MercatorProjection projection = MapProvider.Projection;
            Position = new PointLatLng(rect.Lat - rect.HeightLat / 2, rect.Lng + rect.WidthLng / 2);

            int zoom = MaxZoom;
            while (zoom > MinZoom
                && (projection.LongitudeToPixel(rect.Lng + rect.WidthLng, zoom) - projection.LongitudeToPixel(rect.Lng, zoom) > Width
                    || projection.LatitudeToPixel(rect.Lat - rect.HeightLat, zoom) - projection.LatitudeToPixel(rect.Lat, zoom) > Height))
            {
                zoom--;
            }

            Zoom = zoom;
            return true;
        }

        public Image ToImage()
        {
            var bitmap = new Bitmap(Width, Height);
            DrawToBitmap(bitmap, new Rectangle(0, 0, Width, Height));
            return bitmap;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;

            foreach (GMapOverlay overlay in Overlays)
            {
                foreach (GMapPolygon polygon in overlay.Polygons.Where(p => p.Points.Count > 1))
                {
                    Point[] points = polygon.Points.Select(p => FromLatLngToLocal(p)).Select(p => new Point((int)p.X, (int)p.Y)).ToArray();
                    if (polygon.Fill != null)
                    {
                        g.FillPolygon(polygon.Fill, points);
                    }
                    g.DrawPolygon(polygon.Stroke, points);
                }

                foreach (GMapMarker marker in overlay.Markers)
                {
                    marker.OnRender(g);
                    // This stub draws every non-empty ToolTipText at all times; GMap.NET shows a
                    // marker's tooltip according to its ToolTipMode, by default only on
                    // mouse-over.
                    if (!string.IsNullOrEmpty(marker.ToolTipText))
                    {
                        Point p = marker.LocalPosition;
                        g.DrawString(marker.ToolTipText, Font, Brushes.Black, p.X + MarkerClickDistance, p.Y - MarkerClickDistance);
                    }
                }
            }

            if (ShowCenter)
            {
                g.DrawLine(Pens.Red, Width / 2 - 5, Height / 2, Width / 2 + 5, Height / 2);
                g.DrawLine(Pens.Red, Width / 2, Height / 2 - 5, Width / 2, Height / 2 + 5);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // This stub takes a marker as clicked when its position lies within eight pixels of
            // the click on both axes; GMap.NET instead tests the marker's own drawn area.
            GMapMarker clicked = Overlays.Reverse().SelectMany(o => o.Markers).FirstOrDefault(m =>
                Math.Abs(m.LocalPosition.X - e.X) <= MarkerClickDistance && Math.Abs(m.LocalPosition.Y - e.Y) <= MarkerClickDistance);
            if (clicked != null && OnMarkerClick != null)
            {
                OnMarkerClick(clicked, e);
            }

            base.OnMouseClick(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            m_dragging = e.Button == DragButton;
            m_dragFrom = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_dragging)
            {
                Position = FromPixelOffset(m_dragFrom.X - e.X, m_dragFrom.Y - e.Y);
                m_dragFrom = e.Location;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            m_dragging = false;
        }
    }
}
