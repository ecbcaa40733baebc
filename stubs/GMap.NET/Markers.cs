// Stand-in for GMap.NET's Google-style markers (namespace GMap.NET.WindowsForms.Markers): a dot
// in the colour that the type names, smaller for the *_small types; the arrow is black.
using System.Drawing;

namespace GMap.NET.WindowsForms.Markers
{
    public enum GMarkerGoogleType
    {
        arrow,
        red_dot,
        yellow_dot,
        pink_dot,
        purple_dot,
        orange_dot,
        purple_small,
        yellow_small,
        blue_small,
        green_small
    }

    public class GMarkerGoogle : GMapMarker
    {
        private readonly GMarkerGoogleType m_type;

        public GMarkerGoogle(PointLatLng position, GMarkerGoogleType type) : base(position)
        {
            m_type = type;
        }

        public override void OnRender(Graphics g)
        {
            string[] nameParts = m_type.ToString().Split('_');
            Color color = m_type == GMarkerGoogleType.arrow ? Color.Black : Color.FromName(nameParts[0]);
            int radius = nameParts[nameParts.Length - 1] == "small" ? 3 : 6;
            Point p = LocalPosition;

            using (var brush = new SolidBrush(color))
            {
                g.FillEllipse(brush, p.X - radius, p.Y - radius, 2 * radius, 2 * radius);
            }
            g.DrawEllipse(Pens.Black, p.X - radius, p.Y - radius, 2 * radius, 2 * radius);
        }
    }
}
