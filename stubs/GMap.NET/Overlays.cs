// Stand-in for GMap.NET's overlays, markers and polygons (namespace GMap.NET.WindowsForms): only
// the members that belteFen calls.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;

namespace GMap.NET.WindowsForms
{
    /// <summary>
    /// A layer of markers and polygons; any change repaints the control that holds it.
    /// </summary>
    public class GMapOverlay
    {
        public GMapOverlay() : this(null)
        {
        }

        public GMapOverlay(string id)
        {
            Id = id;
            Markers = new ObservableCollection<GMapMarker>();
            Markers.CollectionChanged += Markers_CollectionChanged;
            Polygons = new ObservableCollection<GMapPolygon>();
            Polygons.CollectionChanged += (sender, e) => Repaint();
        }

        public string Id { get; private set; }

        public ObservableCollection<GMapMarker> Markers { get; private set; }

        public ObservableCollection<GMapPolygon> Polygons { get; private set; }

        public GMapControl Control { get; set; }

        public void Clear()
        {
            Markers.Clear();
            Polygons.Clear();
        }

        private void Markers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (GMapMarker marker in e.NewItems)
                {
                    marker.Overlay = this;
                }
            }
            Repaint();
        }

        internal void Repaint()
        {
            if (Control != null)
            {
                Control.Invalidate();
            }
        }
    }

    public abstract class GMapMarker
    {
        private PointLatLng m_position;

        protected GMapMarker(PointLatLng position)
        {
            m_position = position;
        }

        public PointLatLng Position
        {
            get { return m_position; }
            set
            {
                m_position = value;
                if (Overlay != null)
                {
                    Overlay.Repaint();
                }
            }
        }

        public string ToolTipText { get; set; }

        public GMapOverlay Overlay { get; internal set; }

        /// <summary>
        /// The marker's pixel position on the control that shows its overlay.
        /// </summary>
        public Point LocalPosition
        {
            // This is computed on each read from Overlay.Control, so it fails on a marker with no
            // overlay or control. GMap.NET's control instead stores the position when it lays out
            // markers.
            get
            {
                GPoint local = Overlay.Control.FromLatLngToLocal(Position);
                return new Point((int)local.X, (int)local.Y);
            }
        }

        public virtual void OnRender(Graphics g)
        {
        }
    }

    public class GMapPolygon
    {
        public GMapPolygon(List<PointLatLng> points, string name)
        {
            Points = points;
            Name = name;
            // In this stub, Fill starts null and Stroke is plain black. GMap.NET gives new
            // polygons a translucent default fill and stroke.
            Stroke = Pens.Black;
        }

        public List<PointLatLng> Points { get; private set; }

        public string Name { get; private set; }

        public Brush Fill { get; set; }

        public Pen Stroke { get; set; }
    }
}
