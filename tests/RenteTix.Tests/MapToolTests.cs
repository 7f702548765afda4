/*
 * Exercises the map tools through simulated menu commands and mouse events: measuring distance and
 * area, zooming, the wheel, panning, middle-button panning and selection. Every test first loads
 * the three sample points so the map has an extent, then works inside TestApp.Ui on the form's map
 * and its status and scale labels. Measure clicks the fixed Clicks triangle, converts those pixels
 * to map coordinates in the map's own projection and returns the status text. Expected values are
 * therefore computed from those coordinates rather than fixed numbers.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DotSpatial.Data;
using DotSpatial.Projections;
using DotSpatial.Symbology;
using DotSpatial.Topology;
using Xunit;

namespace RenteTix.Tests
{
    public class MapToolTests
    {
        /// <summary>
        /// The three pixels form a right angle at (400, 100): a 300-pixel horizontal leg, then a
        /// 200-pixel vertical one. The distance and area formulas below rely on this.
        /// </summary>
        private static readonly Point[] Clicks = { new Point(100, 100), new Point(400, 100), new Point(400, 300) };

        private static void AddPoints()
        {
            var shp = TestData.Points(TestApp.NewFolder());
            LayerTests.Add(f => f.AddLayerFiles(new[] { shp }));
        }

        /// <summary>
        /// Clicks the points with the measure tool on, the mouse resting on the last one, and
        /// returns the status text and the clicked map coordinates.
        /// </summary>
        private static string Measure(string command, string proj4, out Coordinate[] at)
        {
            // The coordinates go through a local because an out parameter cannot be used inside
            // the lambda.
            Coordinate[] clicked = null;
            var text = TestApp.Ui(f =>
            {
                // A null proj4 leaves the map without a projection; otherwise the string sets it
                // before the tool starts, so the measurement uses those units.
                f.map.Projection = proj4 == null ? null : ProjectionInfo.FromProj4String(proj4);
                TestApp.Command(f, command);
                foreach (var p in Clicks) TestApp.Click(f.map, MouseButtons.Left, p);
                // The coordinates are read from the same map state right after the clicks, so they
                // match what the tool measured.
                clicked = Clicks.Select(p => f.map.PixelToProj(p)).ToArray();
                var drawn = f.lblStatus.Text;
                // A right click finishes the measure, which stays.
                TestApp.Click(f.map, MouseButtons.Right, Clicks.Last());
                Assert.Equal(drawn, f.lblStatus.Text);
                return drawn;
            });
            at = clicked;
            return text;
        }

        private static string F2(double value)
        {
            // Formats the same way the status text is expected to, with two decimals in the
            // current culture.
            return value.ToString("F2");
        }

        [Theory]
        [InlineData(null)]
        [InlineData("+proj=longlat +datum=WGS84 +no_defs")]
        public void MeasureDistanceShowsThePathLengthInTheStatus(string proj4)
        {
            AddPoints();
            Coordinate[] c;
            var text = Measure("Measure &Distance", proj4, out c);
            Func<Coordinate, Coordinate, double> d = (a, b) => Math.Sqrt(Math.Pow(b.X - a.X, 2) + Math.Pow(b.Y - a.Y, 2));
            // Without a projection the expected total is the plain Euclidean length of both legs.
            var total = d(c[0], c[1]) + d(c[1], c[2]);
            if (proj4 != null)
            {
                // Degrees along a parallel shrink by the cosine of the latitude.
                var east = (c[1].X - c[0].X) * Math.Cos(c[0].Y * Math.PI / 180);
                // The legs are taken separately, the eastward one scaled at the first click's
                // latitude, and their sum is multiplied by 111319.5.
                total = (Math.Abs(east) + Math.Abs(c[2].Y - c[1].Y)) * 111319.5;
            }
            // Current is 0.00 because the mouse rests on the last clicked point.
            Assert.Equal("Current: 0.00.  Total: " + F2(total), text);
        }

        [Theory]
        [InlineData(null, 1.0)]
        [InlineData("+proj=utm +zone=33 +datum=WGS84 +units=ft +no_defs", 0.3048 * 0.3048)]
        [InlineData("+proj=longlat +datum=WGS84 +no_defs", 1.239203108025e+10)]
        public void MeasureAreaShowsTheAreaInTheStatus(string proj4, double squareMetresPerUnit)
        {
            AddPoints();
            Coordinate[] c;
            var text = Measure("Measure &Area", proj4, out c);
            // The clicks span a right triangle, so its area is half the product of the legs, times
            // the case's square-metre factor, for example 0.3048 * 0.3048 for feet.
            var area = Math.Abs((c[1].X - c[0].X) * (c[2].Y - c[1].Y)) / 2 * squareMetresPerUnit;
            // The number lies between the first six characters of the status and ".  Perimeter: ".
            var shown = double.Parse(text.Substring(6, text.IndexOf(".  Perimeter: ") - 6));
            // The range allows a relative error of 1e-12 plus 0.01 for rounding to two decimals.
            Assert.InRange(shown, area * (1 - 1e-12) - 0.01, area * (1 + 1e-12) + 0.01);
        }

        [Fact]
        public void ZoomFullExtentWheelAndPanMoveTheViewAndShowTheScale()
        {
            AddPoints();
            TestApp.Ui(f =>
            {
                TestApp.Command(f, "&Full Extent");
                // Points from (1000, 2000) to (3000, 5000): 5% of the shorter side pads each side.
                var full = f.map.ViewExtents;
                Assert.Equal(new[] { 900.0, 1900, 3100, 5100 }, new[] { full.MinX, full.MinY, full.MaxX, full.MaxY });
                Assert.True(f.map.IsZoomedToMaxExtent);

                // before is the map width of half the view, so zooming in by two should make the
                // whole view that wide.
                var before = f.map.PixelToProj(new Point(f.map.Width / 2, 0)).X - f.map.PixelToProj(new Point(0, 0)).X;
                var centre = f.map.PixelToProj(new Point(f.map.Width / 2, f.map.Height / 2));
                TestApp.Command(f, "Zoom &In");
                var view = f.map.ViewExtents;
                // Zoom In halves the width around the old centre; the last argument 0 is the
                // decimal precision of the comparison.
                Assert.Equal(before, view.Width, 0);
                Assert.Equal(centre.X, view.Center.X, 0);
                // The scale label is updated after the zoom with the map scale in
                // thousands-separated form.
                Assert.Equal("Scale 1:" + f.map.MapScale.ToString("N0"), f.lblScale.Text);
                TestApp.Command(f, "Zoom &Out");
                // Zoom Out brings back double the zoomed width.
                Assert.Equal(2 * before, f.map.ViewExtents.Width, 0);

                var under = f.map.PixelToProj(new Point(50, 60));
                // A wheel delta of 120 is one notch forward; the view must narrow while the map
                // point under the cursor stays under it.
                TestApp.Mouse(f.map, "Wheel", MouseButtons.None, new Point(50, 60), 120);
                Assert.True(f.map.ViewExtents.Width < 2 * before);
                Assert.Equal(under.X, f.map.PixelToProj(new Point(50, 60)).X, 0);

                TestApp.Command(f, "&Pan");
                var left = f.map.ViewExtents.MinX;
                // perPixel is the map width of one pixel, taken before the drag.
                var perPixel = f.map.PixelToProj(new Point(1, 0)).X - f.map.PixelToProj(new Point(0, 0)).X;
                TestApp.Mouse(f.map, "Down", MouseButtons.Left, new Point(200, 200));
                TestApp.Mouse(f.map, "Move", MouseButtons.Left, new Point(250, 200));
                TestApp.Mouse(f.map, "Up", MouseButtons.Left, new Point(250, 200));
                // Dragging the map 50 pixels right shifts the view left by 50 pixels' worth,
                // checked to 3 decimals.
                Assert.Equal(left - 50 * perPixel, f.map.ViewExtents.MinX, 3);
            });
        }

        [Fact]
        public void MiddleButtonPansWhileMeasuringAndKeepsThePoints()
        {
            AddPoints();
            var text = TestApp.Ui(f =>
            {
                TestApp.Command(f, "Measure &Distance");
                TestApp.Click(f.map, MouseButtons.Left, Clicks[0]);
                TestApp.Click(f.map, MouseButtons.Left, Clicks[1]);
                // left is taken after the two clicks, so the middle drag is the only thing that
                // moves the view.
                var left = f.map.ViewExtents.MinX;
                TestApp.Mouse(f.map, "Down", MouseButtons.Middle, new Point(200, 200));
                TestApp.Mouse(f.map, "Move", MouseButtons.Middle, new Point(300, 200));
                TestApp.Mouse(f.map, "Up", MouseButtons.Middle, new Point(300, 200));
                // Dragging right with the middle button moves the view toward smaller X, so it
                // panned while the measure tool stayed on.
                Assert.True(f.map.ViewExtents.MinX < left);
                // Moving with no button adds a current segment from the last point.
                TestApp.Mouse(f.map, "Move", MouseButtons.None, new Point(500, 100));
                return f.lblStatus.Text;
            });
            // The two points survive the pan, so the path still has its first segment.
            Assert.StartsWith("Current: ", text);
            Assert.DoesNotContain("Total: 0.00", text);
        }

        [Fact]
        public void SelectClickSelectsTheFeatureAndClearSelectionClearsIt()
        {
            AddPoints();
            TestApp.Ui(f =>
            {
                // The layer's Selection lists the indices of the selected features.
                var layer = (FeatureLayer)f.workplace.Layers.Single().MapLayer;
                TestApp.Command(f, "&Select");
                // A middle-button pan gives the map back in Select mode.
                TestApp.Mouse(f.map, "Down", MouseButtons.Middle, new Point(200, 200));
                TestApp.Mouse(f.map, "Move", MouseButtons.Middle, new Point(210, 200));
                TestApp.Mouse(f.map, "Up", MouseButtons.Middle, new Point(210, 200));
                // Clicking at (3000, 2000) hits the second point, index 1.
                TestApp.Click(f.map, MouseButtons.Left, f.map.ProjToPixel(new Coordinate(3000, 2000)));
                Assert.Equal(new[] { 1 }, layer.Selection.ToArray());
                TestApp.Command(f, "&Clear Selection");
                Assert.Equal(0, layer.Selection.Count);
            });
        }
    }
}
