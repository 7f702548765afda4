/*
 * Measures the length of a polyline clicked on the map, reporting the segment from the last vertex
 * to the mouse and a running total that includes it. A measure with fewer than two vertices is
 * dropped when it ends. While the measure is open, drawing shows the polyline plus a dashed line
 * to the cursor.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using DotSpatial.Controls;

namespace RenteTix.DotSpatialX
{
    internal class MapFunctionMeasureDistance : MapFunctionMeasure
    {
        private const string DistanceTemplate = "Current: {0:F2}.  Total: {1:F2}";

        public MapFunctionMeasureDistance(IMap map)
            : base(map)
        {
        }

        /// <summary>
        /// Sums only the clicked segments, so zero or one vertex gives 0.
        /// </summary>
        private double ComputeLength()
        {
            double len = 0;

            for (int i = 0; i < Coordinates.Count - 1; i++)
            {
                len += Calculator.Distance(Coordinates[i], Coordinates[i + 1], Map.Projection);
            }

            return len;
        }

        protected override string GetMeasure()
        {
            if (Coordinates.Count > 0)
            {
                // If Calculator.Distance gives 3 for the clicked segment and 4 from the last
                // vertex to the mouse, the text reads "Current: 4.00.  Total: 7.00". After the
                // measure ends, the mouse position is the last vertex, so current becomes 0.
                var current = Calculator.Distance(Coordinates.Last(), CurrentMouseGeoPosition, Map.Projection);
                var total = ComputeLength() + current;
                return string.Format(DistanceTemplate,
                    current, total);
            }
            
            return string.Empty;
        }

        protected override bool ShouldClearOnComplete()
        {
            return Coordinates.Count < 2;
        }

        protected override void OnDraw(MapDrawArgs e)
        {
            var points = GetPointsFromCoordinates();

            if (points.Any())
            {
                using (var outlinePen = new Pen(OutlineColor, 3))
                using (var fillPen = new Pen(FillColor, 1))
                {
                    var smoothing = e.Graphics.SmoothingMode;

                    e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                    if (points.Length > 1)
                    {
                        e.Graphics.DrawLines(outlinePen, points);
                        e.Graphics.DrawLines(fillPen, points);
                    }

                    if (!Completed)
                    {
                        var lastLocation = points.Last();
                        // The dash is set only after the polyline is drawn, so only the line to
                        // the cursor is dashed.
                        outlinePen.DashStyle = DashStyle.Dash;
                        e.Graphics.DrawLine(outlinePen, lastLocation, CurrentMousePosition);
                    }

                    e.Graphics.SmoothingMode = smoothing;
                }
            }
            
            base.OnDraw(e);
        }
    }
}
