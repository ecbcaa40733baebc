using System.Drawing;
using GMap.NET;
using GMap.NET.WindowsForms;

namespace belteFen.Views
{
    /// <summary>
    /// A circle of Radius metres around its position, drawn to scale at the map's zoom.
    /// </summary>
    public class GMapMarkerCircle : GMapMarker
    {
        public GMapMarkerCircle(PointLatLng position) : base(position)
        {
        }

        /// <summary>
        /// The radius in metres.
        /// </summary>
        public int Radius { get; set; }

        public Pen Stroke { get; set; }

        public Brush Fill { get; set; }

        public override void OnRender(Graphics g)
        {
            GMapControl control = Overlay.Control;
            int radius = (int)(Radius / control.MapProvider.Projection.GetGroundResolution((int)control.Zoom, Position.Lat));
            var bounds = new Rectangle(LocalPosition.X - radius, LocalPosition.Y - radius, 2 * radius, 2 * radius);

            g.FillEllipse(Fill, bounds);
            g.DrawEllipse(Stroke, bounds);
        }
    }
}
