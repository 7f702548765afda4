/*
 * Measures the area and perimeter of a polygon drawn by clicking vertices. While the measure is
 * open, the mouse position acts as a temporary vertex between the last and the first click. The
 * text needs three vertices, or two plus the mouse, and fewer than three are dropped when the
 * measure ends. Drawing shows a segment, a filled polygon and a hatched triangle for the part the
 * mouse would add.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using DotSpatial.Controls;
using DotSpatial.Topology.Algorithm;

namespace RenteTix.DotSpatialX
{
    internal class MapFunctionMeasureArea : MapFunctionMeasure
    {
        private const string AreaTemplate = "Area: {0:F2}.  Perimeter: {1:F2}";

        public MapFunctionMeasureArea(IMap map) : base(map)
        {
        }

        /// <summary>
        /// Sums consecutive edges and then closes the ring. A finished triangle A, B, C gives AB +
        /// BC + CA; while open, A and B with mouse M give AB + AM + BM.
        /// </summary>
        private double ComputePerimeter()
        {
            double len = 0;

            for (int i = 0; i < Coordinates.Count - 1; i++)
            {
                len += Calculator.Distance(Coordinates[i], Coordinates[i + 1], Map.Projection);
            }

            if (!Completed)
            {
                len += Calculator.Distance(Coordinates.First(), CurrentMouseGeoPosition, Map.Projection);
                len += Calculator.Distance(Coordinates.Last(), CurrentMouseGeoPosition, Map.Projection);
            }
            else
            {
                len += Calculator.Distance(Coordinates.Last(), Coordinates.First(), Map.Projection);
            }

            return len;
        }

        private double ComputeArea()
        {
            // Works on a copy, so adding the mouse point and the closing vertex leaves the stored
            // vertices unchanged.
            var coordinates = Coordinates.ToList();
            if (!Completed)
            {
                coordinates.Add(CurrentMouseGeoPosition);
            }
            // SignedArea takes a closed ring, so the first vertex is repeated at the end.
            coordinates.Add(coordinates.First());

            // The sign of SignedArea follows the ring's winding direction, so taking the absolute
            // value accepts clicks in either direction.
            var value = Math.Abs(CgAlgorithms.SignedArea(coordinates));

            if (Map.Projection != null)
            {
                if (Map.Projection.IsLatLon)
                {
                    value *= 1.239203108025e+10;
                }
                else
                {
                    // A projected unit converts to square meters by its meters value squared; with
                    // a 0.3048 m unit, 100 square units become about 9.29. Without a projection,
                    // the area stays in map units.
                    value *= Map.Projection.Unit.Meters * Map.Projection.Unit.Meters;
                }
            }

            return Math.Abs(value);
        }

        protected override string GetMeasure()
        {
            // Two open vertices plus the mouse already form a triangle worth reporting, but a
            // finished measure needs three stored vertices.
            if (Coordinates.Count > 2 || (Coordinates.Count == 2 && !Completed))
            {
                return string.Format(AreaTemplate, ComputeArea(), ComputePerimeter());
            }

            return string.Empty;
        }

        protected override bool ShouldClearOnComplete()
        {
            return Coordinates.Count < 3;
        }

        protected override void OnDraw(MapDrawArgs e)
        {
            var points = GetPointsFromCoordinates();

            // Two vertices are drawn as a line, outline pen first and fill pen over it,
            // antialiased, and the previous smoothing mode is then put back.
            if (Coordinates.Count == 2)
            {
                using (var outlinePen = new Pen(OutlineColor, 3))
                using (var fillPen = new Pen(FillColor, 1))
                {
                    var smoothing = e.Graphics.SmoothingMode;

                    e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    e.Graphics.DrawLines(outlinePen, points);
                    e.Graphics.DrawLines(fillPen, points);
                    e.Graphics.SmoothingMode = smoothing;
                }
            }

            if (Coordinates.Count > 2)
            {
                using (var path = new GraphicsPath())
                {
                    path.AddLines(points);
                    path.CloseFigure();

                    using (var pen = new Pen(OutlineColor, 3))
                    {
                        e.Graphics.DrawPath(pen, path);

                        using (Brush brush = new SolidBrush(FillColor))
                        {
                            e.Graphics.FillPath(brush, path);
                        }
                    }
                }
            }

            // While the measure is open, one vertex gets a dashed line to the cursor. Two or more
            // vertices get a hatched triangle from the first vertex to the cursor to the last,
            // which is the area the pending point adds.
            if (!Completed)
            {
                if (Coordinates.Count == 1)
                {
                    using (var pen = new Pen(OutlineColor, 3) {DashStyle = DashStyle.Dash})
                    {
                        e.Graphics.DrawLine(pen, points.First(), CurrentMousePosition);
                    }
                }

                if (Coordinates.Count >= 2)
                {
                    using (var path = new GraphicsPath())
                    {
                        path.AddLine(points.First(), CurrentMousePosition);
                        path.AddLine(CurrentMousePosition, points.Last());
                        path.CloseFigure();

                        using (var outlinePen = new Pen(OutlineColor, 3))
                        {
                            e.Graphics.DrawPath(outlinePen, path);

                            using (Brush fillBrush = new HatchBrush(HatchStyle.LightUpwardDiagonal, OutlineColor, FillColor))
                            {
                                e.Graphics.FillPath(fillBrush, path);
                            }
                        }
                    }
                }
            }

            base.OnDraw(e);
        }
    }
}
