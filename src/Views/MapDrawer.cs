/*
 * Redraws emission sources onto a GMap.NET map control. DrawSources first empties the shared
 * marker overlay, then detaches and forgets every per-source overlay from the caller's two lists
 * before rebuilding everything. Each source gets a marker coloured by its type, or yellow when it
 * is the selected one. Area and line sources also get a fresh overlay, which is added to both the
 * caller's list and the control so the next call can remove it. Area sources are drawn as a filled
 * polygon with corner markers or as a circle, and line sources as a two-point polygon. The private
 * helpers only add shapes, so clearing depends on going through DrawSources.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DataModel;
using GMap.NET;
using GMap.NET.WindowsForms;
using GMap.NET.WindowsForms.Markers;

namespace belteFen.Views
{
    public static class MapDrawer
    {
        public static void DrawSources(GMapControl gmapControl, IEnumerable<Source> sources,
            Source selectedSource, GMapOverlay sourceMarkersOverlay, List<GMapOverlay> areaSourcesPolygonOverlays,
            List<GMapOverlay> lineSourcesPolygonOverlays, Coordinate selectedAreaSourceCorner = null,
            Coordinate lastLineSourceCoordinate = null)
        {
            // The marker overlay stays attached to the control and is reused, so only its contents
            // are cleared.
            sourceMarkersOverlay.Clear();
            // Each previous overlay must be taken off the control before the list is cleared, or
            // its shapes would stay drawn with no reference left to remove them.
            foreach (var overlay in areaSourcesPolygonOverlays)
            {
                gmapControl.Overlays.Remove(overlay);
            }
            areaSourcesPolygonOverlays.Clear();
            foreach (var overlay in lineSourcesPolygonOverlays)
            {
                gmapControl.Overlays.Remove(overlay);
            }
            lineSourcesPolygonOverlays.Clear();

            // Marks the last coordinate entered for a line source with a red dot and no tooltip,
            // drawn even when sources is null.
            if (lastLineSourceCoordinate != null)
            {
                PointLatLng pos = new PointLatLng(lastLineSourceCoordinate.Latitude, lastLineSourceCoordinate.Longitude);
                GPoint p = gmapControl.FromLatLngToLocal(pos);
                GMarkerGoogle m = new GMarkerGoogle(new PointLatLng(p.X, p.Y), GMarkerGoogleType.red_dot);
                // Setting Position places the marker at the geographic point, replacing the local
                // pixel values passed to the constructor.
                m.Position = pos;
                sourceMarkersOverlay.Markers.Add(m);
            }
            // With null sources, only the optional line-coordinate marker above is drawn.
            if (sources != null)
                foreach (var source in sources)
                {
                    GMarkerGoogleType markerType;
                    switch (source.SourceType)
                    {
                        case SourceType.Point:
                            markerType = GMarkerGoogleType.pink_dot;
                            break;
                        case SourceType.Area:
                            markerType = GMarkerGoogleType.purple_dot;
                            break;
                        case SourceType.MCS:
                            markerType = GMarkerGoogleType.orange_dot;
                            break;
                        case SourceType.Line:
                            markerType = GMarkerGoogleType.red_dot;
                            break;
                        default:
                            // An unknown type throws after the old overlays are already cleared,
                            // so the map is left partly redrawn.
                            throw new ArgumentOutOfRangeException();
                    }
                    // Selection is matched by reference and overrides the type colour.
                    if (source == selectedSource)
                        markerType = GMarkerGoogleType.yellow_dot;

                    AddSourceMarker(gmapControl, markerType, source, sourceMarkersOverlay);

                    if (source.SourceType == SourceType.Area)
                    {
                        var areaSource = (AreaSource)source;
                        // Each overlay is named after its source's ID and is owned through the
                        // caller's list until the next redraw.
                        var overlay = new GMapOverlay(source.ID);
                        areaSourcesPolygonOverlays.Add(overlay);
                        gmapControl.Overlays.Add(overlay);

                        bool isSelected = selectedSource == source;
                        DrawAreaSource(gmapControl, areaSource, overlay, isSelected, selectedAreaSourceCorner);
                    }
                    if (source.SourceType == SourceType.Line)
                    {
                        var lineSource = (LineSource)source;
                        var overlay = new GMapOverlay(lineSource.ID);
                        lineSourcesPolygonOverlays.Add(overlay);
                        gmapControl.Overlays.Add(overlay);

                        DrawLineSource(gmapControl, lineSource, overlay);
                    }
                }
        }

        private static void DrawAreaSource(GMapControl gmapControl, AreaSource areaSource, GMapOverlay areaSourcePolygonOverlay, bool isSelected, Coordinate selectedAreaSourceCorner)
        {
            // Polygon-type area sources are drawn from their corners, and every other area type is
            // drawn as a circle around the source coordinate.
            if (areaSource.AreaSourceType == AreaSourceType.Polygon)
            {
                var points = new List<PointLatLng>();
                foreach (var coordinate in areaSource.PolygonCorners.Coordinates)
                {
                    var markerType = GMarkerGoogleType.purple_small;
                    // The highlighted corner is found by reference, so only the exact Coordinate
                    // object passed in turns yellow.
                    if (coordinate == selectedAreaSourceCorner)
                        markerType = GMarkerGoogleType.yellow_small;

                    // A corner equal to the source's own coordinate gets no small marker because
                    // AddSourceMarker already marks that point, but it still counts as a polygon
                    // vertex.
                    if (coordinate != areaSource.Coordinate)
                    {
                        AddCoordinateMarker(gmapControl, markerType, coordinate, areaSourcePolygonOverlay);
                    }

                    points.Add(new PointLatLng(coordinate.Latitude, coordinate.Longitude));
                }
                // At least three points are needed for a shape; an area with two corners shows
                // only corner markers.
                if (areaSourcePolygonOverlay != null && points.Count>2)
                {
                    var polygon = new GMapPolygon(points, "");
                    // An alpha of 50 out of 255 gives a translucent fill, so the map stays visible
                    // beneath it.
                    polygon.Fill = new SolidBrush(Color.FromArgb(50, Color.Purple));
                    polygon.Stroke = new Pen(Color.Purple, 3);
                    areaSourcePolygonOverlay.Polygons.Add(polygon);
                }
                
            }
            else
            {
                var circle = new GMapMarkerCircle(new PointLatLng(areaSource.Coordinate.Latitude, areaSource.Coordinate.Longitude));
                // The cast truncates the radius, so 12.7 becomes 12.
                circle.Radius = (int)areaSource.CircleRadius;
                circle.Stroke = new Pen(Color.Purple, 3);
                circle.Fill = new SolidBrush(Color.FromArgb(50, Color.Purple));
                areaSourcePolygonOverlay.Markers.Add(circle);
            }
        }

        private static void DrawLineSource(GMapControl gmapControl, LineSource lineSource, GMapOverlay lineSourcePolygonOverlay)
        {
            // With only two vertices, the polygon renders as a segment from Coordinate to
            // Coordinate2.
            var polygon = new GMapPolygon(new List<PointLatLng>()
            {
                new PointLatLng(lineSource.Coordinate.Latitude, lineSource.Coordinate.Longitude),
                new PointLatLng(lineSource.Coordinate2.Latitude, lineSource.Coordinate2.Longitude),
            }, "");
            polygon.Fill = new SolidBrush(Color.FromArgb(50, Color.Red));
            polygon.Stroke = new Pen(Color.Red, 3);
            lineSourcePolygonOverlay.Polygons.Add(polygon);
        }

        private static void AddSourceMarker(GMapControl gmapControl, GMarkerGoogleType markerType, Source source,
            GMapOverlay overlay)
        {
            PointLatLng pos = new PointLatLng(source.Coordinate.Latitude, source.Coordinate.Longitude);
            GPoint p = gmapControl.FromLatLngToLocal(pos);
            GMarkerGoogle m = new GMarkerGoogle(new PointLatLng(p.X, p.Y), markerType);
            // The tooltip joins the ID and the type, so a point source with ID S1 shows
            // "S1(Point)".
            m.ToolTipText = source.ID + "(" + source.SourceType + ")";
            m.Position = pos;
            overlay.Markers.Add(m);
        }

        /// <summary>
        /// Works like AddSourceMarker but takes a bare coordinate and sets no tooltip; it is used
        /// for polygon corners.
        /// </summary>
        private static void AddCoordinateMarker(GMapControl gmapControl, GMarkerGoogleType markerType, Coordinate coordinate,
            GMapOverlay overlay)
        {
            PointLatLng pos = new PointLatLng(coordinate.Latitude, coordinate.Longitude);
            GPoint p = gmapControl.FromLatLngToLocal(pos);
            GMarkerGoogle m = new GMarkerGoogle(new PointLatLng(p.X, p.Y), markerType);
            m.Position = pos;
            overlay.Markers.Add(m);
        }
    }
}
