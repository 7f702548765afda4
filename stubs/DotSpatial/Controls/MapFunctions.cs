// Stand-in for the DotSpatial controls library (not served by any registry here): map functions
// (mouse tools) and the built-in pan, select and wheel zoom, written from RenteTix's callers.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DotSpatial.Data;
using DotSpatial.Symbology;
using DotSpatial.Topology;

namespace DotSpatial.Controls
{
    [Flags]
    public enum YieldStyles
    {
        None = 0,
        LeftButton = 1,
        RightButton = 2,
        Scroll = 4,
        Keyboard = 8,
        AlwaysOn = 16
    }

    public class GeoMouseArgs : MouseEventArgs
    {
        public GeoMouseArgs(MouseEventArgs e, IMap map) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        {
            GeographicLocation = map.PixelToProj(e.Location);
        }

        public Coordinate GeographicLocation { get; private set; }
    }

    public class MapDrawArgs : EventArgs
    {
        public MapDrawArgs(Graphics graphics)
        {
            Graphics = graphics;
        }

        public Graphics Graphics { get; private set; }
    }

    public interface IMapFunction
    {
        IMap Map { get; }
        YieldStyles YieldStyle { get; }
        bool Enabled { get; }
        void Activate();
        void Deactivate();
        void Unload();
        void DoMouseDown(GeoMouseArgs e);
        void DoMouseUp(GeoMouseArgs e);
        void DoMouseMove(GeoMouseArgs e);
        void DoMouseDoubleClick(GeoMouseArgs e);
        void DoMouseWheel(GeoMouseArgs e);
        void Draw(MapDrawArgs e);
    }

    /// <summary>
    /// A mouse tool. The map passes mouse events and drawing to it while it is enabled.
    /// </summary>
    public class MapFunction : IMapFunction
    {
        public MapFunction(IMap map)
        {
            Map = map;
        }

        public IMap Map { get; private set; }
        public YieldStyles YieldStyle { get; set; }
        public bool Enabled { get; private set; }

        public void Activate()
        {
            Enabled = true;
            OnActivate();
        }

        public void Deactivate()
        {
            Enabled = false;
            OnDeactivate();
        }

        public void Unload()
        {
            OnUnload();
        }

        public void DoMouseDown(GeoMouseArgs e) { OnMouseDown(e); }
        public void DoMouseUp(GeoMouseArgs e) { OnMouseUp(e); }
        public void DoMouseMove(GeoMouseArgs e) { OnMouseMove(e); }
        public void DoMouseDoubleClick(GeoMouseArgs e) { OnMouseDoubleClick(e); }
        public void DoMouseWheel(GeoMouseArgs e) { OnMouseWheel(e); }
        public void Draw(MapDrawArgs e) { OnDraw(e); }

        protected virtual void OnActivate() { }
        protected virtual void OnDeactivate() { }
        protected virtual void OnUnload() { }
        protected virtual void OnMouseDown(GeoMouseArgs e) { }
        protected virtual void OnMouseUp(GeoMouseArgs e) { }
        protected virtual void OnMouseMove(GeoMouseArgs e) { }
        protected virtual void OnMouseDoubleClick(GeoMouseArgs e) { }
        protected virtual void OnMouseWheel(GeoMouseArgs e) { }
        protected virtual void OnDraw(MapDrawArgs e) { }
    }

    /// <summary>
    /// The wheel zooms in (Delta > 0) or out about the mouse, keeping the point under it fixed.
    /// </summary>
    public class MapFunctionZoom : MapFunction
    {
        private const double ZoomFactor = 0.8;

        public MapFunctionZoom(IMap map) : base(map)
        {
            YieldStyle = YieldStyles.Scroll;
        }

        protected override void OnMouseWheel(GeoMouseArgs e)
        {
            var view = Map.ViewExtents;
            if (view == null || e.Delta == 0) return;
            double f = e.Delta > 0 ? ZoomFactor : 1 / ZoomFactor;
            var p = e.GeographicLocation;
            Map.ViewExtents = new Extent(p.X + (view.MinX - p.X) * f, p.Y + (view.MinY - p.Y) * f,
                p.X + (view.MaxX - p.X) * f, p.Y + (view.MaxY - p.Y) * f);
        }
    }

    /// <summary>
    /// A left drag moves the view with the mouse. The drag is tracked from press to release, so
    /// moves with any button held follow it.
    /// </summary>
    internal class MapFunctionPan : MapFunction
    {
        private Point? last;

        public MapFunctionPan(IMap map) : base(map)
        {
            YieldStyle = YieldStyles.LeftButton;
        }

        protected override void OnMouseDown(GeoMouseArgs e)
        {
            if (e.Button == MouseButtons.Left) last = e.Location;
        }

        protected override void OnMouseMove(GeoMouseArgs e)
        {
            if (last == null || Map.ViewExtents == null) return;
            var from = Map.PixelToProj(last.Value);
            var v = Map.ViewExtents;
            double dx = from.X - e.GeographicLocation.X, dy = from.Y - e.GeographicLocation.Y;
            last = e.Location;
            Map.ViewExtents = new Extent(v.MinX + dx, v.MinY + dy, v.MaxX + dx, v.MaxY + dy);
        }

        protected override void OnMouseUp(GeoMouseArgs e)
        {
            if (e.Button == MouseButtons.Left) last = null;
        }

        protected override void OnDeactivate()
        {
            last = null;
        }
    }

    /// <summary>
    /// A left click selects the features within a few pixels of the point, a left drag those
    /// that touch the box; each replaces every feature layer's selection.
    /// </summary>
    internal class MapFunctionSelect : MapFunction
    {
        private const int Tolerance = 3;
        private Point? start;
        private Point current;

        public MapFunctionSelect(IMap map) : base(map)
        {
            YieldStyle = YieldStyles.LeftButton;
        }

        protected override void OnMouseDown(GeoMouseArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            start = current = e.Location;
        }

        protected override void OnMouseMove(GeoMouseArgs e)
        {
            if (start == null) return;
            current = e.Location;
            Map.Invalidate();
        }

        protected override void OnMouseUp(GeoMouseArgs e)
        {
            if (start == null || e.Button != MouseButtons.Left) return;
            var box = DragBox(start.Value, e.Location);
            start = null;
            if (box.Width <= Tolerance && box.Height <= Tolerance) box = Rectangle.Inflate(new Rectangle(e.Location, Size.Empty), Tolerance, Tolerance);
            var a = Map.PixelToProj(new Point(box.Left, box.Bottom));
            var b = Map.PixelToProj(new Point(box.Right, box.Top));
            Select(new Extent(a.X, a.Y, b.X, b.Y));
            Map.Invalidate();
        }

        protected override void OnDeactivate()
        {
            start = null;
        }

        protected override void OnDraw(MapDrawArgs e)
        {
            if (start == null) return;
            using (var pen = new Pen(Color.Black) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash })
            {
                e.Graphics.DrawRectangle(pen, DragBox(start.Value, current));
            }
        }

        private static Rectangle DragBox(Point a, Point b)
        {
            return Rectangle.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
        }

        private void Select(Extent box)
        {
            foreach (var layer in Map.Layers.OfType<FeatureLayer>())
            {
                var features = layer.DataSet.Features;
                bool polygon = layer.DataSet.FeatureType == FeatureType.Polygon;
                layer.Selection.SuspendChanges();
                layer.Selection.Clear();
                for (int i = 0; i < features.Count; i++)
                {
                    if (Touches(features[i].BasicGeometry, polygon, box)) layer.Selection.Add(i);
                }
                layer.Selection.ResumeChanges();
            }
        }

        /// <summary>
        /// True when an edge or point of the geometry lies in the box, or, for a polygon, when
        /// the box centre lies inside it (even-odd over all rings).
        /// </summary>
        private static bool Touches(IBasicGeometry geometry, bool polygon, Extent box)
        {
            bool inside = false;
            var c = box.Center;
            foreach (var part in geometry.Parts)
            {
                int n = part.Count;
                for (int i = 0; i < n; i++)
                {
                    var a = part[i];
                    var b = polygon ? part[(i + 1) % n] : part[Math.Min(i + 1, n - 1)];
                    if (SegmentTouches(a, b, box)) return true;
                    if (polygon && (a.Y > c.Y) != (b.Y > c.Y) && c.X < a.X + (c.Y - a.Y) * (b.X - a.X) / (b.Y - a.Y)) inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>
        /// Liang-Barsky clipping of the segment against the box; a point is a zero-length segment.
        /// </summary>
        private static bool SegmentTouches(Coordinate a, Coordinate b, Extent box)
        {
            double t0 = 0, t1 = 1, dx = b.X - a.X, dy = b.Y - a.Y;
            var p = new[] { -dx, dx, -dy, dy };
            var q = new[] { a.X - box.MinX, box.MaxX - a.X, a.Y - box.MinY, box.MaxY - a.Y };
            for (int i = 0; i < 4; i++)
            {
                if (p[i] == 0)
                {
                    if (q[i] < 0) return false;
                    continue;
                }
                double r = q[i] / p[i];
                if (p[i] < 0)
                {
                    if (r > t1) return false;
                    t0 = Math.Max(t0, r);
                }
                else
                {
                    if (r < t0) return false;
                    t1 = Math.Min(t1, r);
                }
            }
            return true;
        }
    }
}
