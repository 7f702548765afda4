// Stand-in for the DotSpatial controls library (not served by any registry here): a plain map
// control that draws its layers with real coordinates, written from RenteTix's callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DotSpatial.Data;
using DotSpatial.Projections;
using DotSpatial.Symbology;
using DotSpatial.Topology;

namespace DotSpatial.Controls
{
    /// <summary>
    /// The DotSpatial enum has further modes, such as ZoomIn, ZoomOut and Info; this stub keeps
    /// only None, Pan and Select.
    /// </summary>
    public enum FunctionMode
    {
        None,
        Pan,
        Select
    }

    public interface IMap
    {
        MapLayerCollection Layers { get; }
        Extent ViewExtents { get; set; }
        ProjectionInfo Projection { get; set; }
        Point ProjToPixel(Coordinate location);
        Coordinate PixelToProj(Point position);
        void Invalidate();
    }

    /// <summary>
    /// The map's pixel view and its rendered image.
    /// </summary>
    public class MapFrame
    {
        private readonly Map map;

        internal MapFrame(Map map)
        {
            this.map = map;
            View = map.ClientRectangle;
            ResizeBuffer();
        }

        /// <summary>
        /// The visible area in pixels relative to the current view; ResetExtents applies it.
        /// </summary>
        public Rectangle View { get; set; }

        /// <summary>
        /// The last rendered image, of the map's client size.
        /// </summary>
        public Bitmap BufferImage { get; private set; }

        /// <summary>
        /// Makes BufferImage the client size, at the screen's resolution.
        /// </summary>
        internal void ResizeBuffer()
        {
            var size = new Size(Math.Max(1, map.ClientSize.Width), Math.Max(1, map.ClientSize.Height));
            if (BufferImage != null && BufferImage.Size == size) return;
            if (BufferImage != null) BufferImage.Dispose();
            BufferImage = new Bitmap(size.Width, size.Height);
            using (var screen = Graphics.FromHwnd(IntPtr.Zero))
            {
                BufferImage.SetResolution(screen.DpiX, screen.DpiY);
            }
        }

        /// <summary>
        /// Makes the area that View covers the new ViewExtents; View is then the client area again.
        /// </summary>
        public void ResetExtents()
        {
            var v = View;
            var topLeft = map.PixelToProj(v.Left, v.Top);
            var bottomRight = map.PixelToProj(v.Right, v.Bottom);
            map.ViewExtents = new Extent(topLeft.X, bottomRight.Y, bottomRight.X, topLeft.Y);
        }
    }

    /// <summary>
    /// Draws ViewExtents into the client area at one scale for X and Y (the larger of the two
    /// units-per-pixel ratios), centred, Y up; without a view it shows the layers' extent.
    /// </summary>
    public class Map : Control, IMap
    {
        /// <summary>
        /// Selected features are drawn in this one fixed colour here; in DotSpatial, each
        /// category's own selection symbolizer draws them.
        /// </summary>
        private static readonly Color SelectionColor = Color.Cyan;

        private readonly List<IMapFunction> functions = new List<IMapFunction>();
        private readonly MapFunctionPan panFunction;
        private readonly MapFunctionSelect selectFunction;
        private Extent viewExtents;
        private FunctionMode functionMode;
        private Legend legend;

        public Map()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
            Layers = new MapLayerCollection(this);
            Layers.Changed += (s, e) => Invalidate();
            MapFrame = new MapFrame(this);
            panFunction = new MapFunctionPan(this);
            selectFunction = new MapFunctionSelect(this);
        }

        public MapLayerCollection Layers { get; private set; }
        public MapFrame MapFrame { get; private set; }
        public ProjectionInfo Projection { get; set; }
        public bool IsZoomedToMaxExtent { get; set; }

        /// <summary>
        /// The union of all layers' extents.
        /// </summary>
        public Extent Extent
        {
            get
            {
                Extent result = null;
                foreach (var layer in Layers) result = layer.Extent.Union(result);
                return result ?? new Extent(0, 0, 0, 0);
            }
        }

        public Extent ViewExtents
        {
            get { return viewExtents; }
            set
            {
                viewExtents = value;
                IsZoomedToMaxExtent = false;
                MapFrame.View = ClientRectangle;
                Invalidate();
                OnViewExtentsChanged(this, new ExtentArgs(value));
            }
        }

        /// <summary>
        /// Empty in this stub, which has no ViewExtentsChanged event; the DotSpatial map raises
        /// ViewExtentsChanged when its view extents change.
        /// </summary>
        protected virtual void OnViewExtentsChanged(object sender, ExtentArgs args)
        {
        }

        public Legend Legend
        {
            get { return legend; }
            set
            {
                if (legend != null) legend.SetMap(null);
                legend = value;
                if (legend != null) legend.SetMap(this);
            }
        }

        /// <summary>
        /// Deactivates the enabled map functions and, for Pan or Select, enables the built-in one.
        /// </summary>
        public FunctionMode FunctionMode
        {
            get { return functionMode; }
            set
            {
                functionMode = value;
                foreach (var f in functions.Where(f => f.Enabled).ToList()) f.Deactivate();
                if (value == FunctionMode.Pan) ActivateMapFunction(panFunction);
                if (value == FunctionMode.Select) ActivateMapFunction(selectFunction);
            }
        }

        /// <summary>
        /// Adds the function if new, deactivates enabled functions that use the same mouse
        /// buttons or wheel, and activates it.
        /// </summary>
        public void ActivateMapFunction(IMapFunction function)
        {
            if (!functions.Contains(function)) functions.Add(function);
            foreach (var f in functions.Where(f => f != function && f.Enabled && (f.YieldStyle & function.YieldStyle) != 0).ToList()) f.Deactivate();
            function.Activate();
            Invalidate();
        }

        internal void OnLayerAdded(IMapLayer layer)
        {
            if (Projection == null && layer.DataSet != null) Projection = layer.DataSet.Projection;
            if (viewExtents == null) ViewExtents = Extent;
        }

        public void ClearSelection(out IEnvelope affectedArea)
        {
            var env = new Envelope();
            foreach (var layer in Layers.OfType<FeatureLayer>())
            {
                foreach (int i in layer.Selection) env.ExpandToInclude(layer.DataSet.Features[i].BasicGeometry.Envelope);
                layer.Selection.Clear();
            }
            affectedArea = env;
        }

        private double UnitsPerPixel
        {
            get
            {
                var v = viewExtents ?? Extent;
                double s = Math.Max(v.Width / Math.Max(1, ClientSize.Width), v.Height / Math.Max(1, ClientSize.Height));
                return s > 0 ? s : 1;
            }
        }

        public Point ProjToPixel(Coordinate location)
        {
            var p = ProjToPixelF(location, UnitsPerPixel);
            return new Point((int)Math.Round(p.X), (int)Math.Round(p.Y));
        }

        private PointF ProjToPixelF(Coordinate location, double scale)
        {
            var c = (viewExtents ?? Extent).Center;
            return new PointF((float)(ClientSize.Width / 2.0 + (location.X - c.X) / scale),
                (float)(ClientSize.Height / 2.0 - (location.Y - c.Y) / scale));
        }

        public Coordinate PixelToProj(Point position)
        {
            return PixelToProj(position.X, position.Y);
        }

        internal Coordinate PixelToProj(double x, double y)
        {
            var c = (viewExtents ?? Extent).Center;
            double s = UnitsPerPixel;
            return new Coordinate(c.X + (x - ClientSize.Width / 2.0) * s, c.Y - (y - ClientSize.Height / 2.0) * s);
        }

        #region Mouse

        private void ToFunctions(MouseEventArgs e, Action<IMapFunction, GeoMouseArgs> action)
        {
            var args = new GeoMouseArgs(e, this);
            foreach (var f in functions.Where(f => f.Enabled).ToList()) action(f, args);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            base.OnMouseDown(e);
            ToFunctions(e, (f, a) => f.DoMouseDown(a));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            ToFunctions(e, (f, a) => f.DoMouseUp(a));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            ToFunctions(e, (f, a) => f.DoMouseMove(a));
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            ToFunctions(e, (f, a) => f.DoMouseDoubleClick(a));
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            ToFunctions(e, (f, a) => f.DoMouseWheel(a));
        }

        #endregion

        #region Drawing

        protected override void OnResize(EventArgs e)
        {
            MapFrame.View = ClientRectangle;
            MapFrame.ResizeBuffer();
            base.OnResize(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Render();
            e.Graphics.DrawImage(MapFrame.BufferImage, new Rectangle(Point.Empty, MapFrame.BufferImage.Size));
            base.OnPaint(e);
        }

        /// <summary>
        /// Draws the layers (first added at the bottom) and then the enabled map functions into
        /// MapFrame.BufferImage.
        /// </summary>
        public void Render()
        {
            MapFrame.ResizeBuffer();
            using (var g = Graphics.FromImage(MapFrame.BufferImage))
            {
                g.Clear(BackColor);
                double scale = UnitsPerPixel;
                foreach (var layer in Layers)
                {
                    var rasterLayer = layer as MapRasterLayer;
                    if (rasterLayer != null) DrawRaster(g, rasterLayer);
                    var featureLayer = layer as FeatureLayer;
                    if (featureLayer != null) DrawFeatures(g, featureLayer, scale);
                }
                foreach (var f in functions.Where(f => f.Enabled).ToList()) f.Draw(new MapDrawArgs(g));
            }
        }

        /// <summary>
        /// Gives each client pixel the colour of the cell under its centre.
        /// </summary>
        private void DrawRaster(Graphics g, MapRasterLayer layer)
        {
            var raster = (IRaster)layer.DataSet;
            var cells = layer.GetCellColors();
            var e = raster.Extent;
            int rows = raster.NumRows, cols = raster.NumColumns, w = ClientSize.Width, h = ClientSize.Height;
            if (rows == 0 || cols == 0 || w <= 0 || h <= 0) return;
            var column = new int[w];
            for (int x = 0; x < w; x++)
            {
                double c = Math.Floor((PixelToProj(x + 0.5, 0).X - e.MinX) / e.Width * cols);
                column[x] = c >= 0 && c < cols ? (int)c : -1;
            }
            var pixels = new int[w * h];
            for (int y = 0; y < h; y++)
            {
                double r = Math.Floor((e.MaxY - PixelToProj(0, y + 0.5).Y) / e.Height * rows);
                if (r < 0 || r >= rows) continue;
                for (int x = 0; x < w; x++)
                {
                    if (column[x] >= 0) pixels[y * w + x] = cells[(int)r * cols + column[x]];
                }
            }
            using (var image = new Bitmap(w, h, PixelFormat.Format32bppArgb))
            {
                var data = image.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                for (int y = 0; y < h; y++) Marshal.Copy(pixels, y * w, data.Scan0 + y * data.Stride, w);
                image.UnlockBits(data);
                g.DrawImage(image, new Rectangle(0, 0, w, h));
            }
        }

        /// <summary>
        /// Draws each feature in its category's symbolizer, or in the selection colour.
        /// </summary>
        private void DrawFeatures(Graphics g, FeatureLayer layer, double scale)
        {
            var categories = layer.Scheme.GetCategories().ToList();
            var featureCategories = layer.GetFeatureCategories();
            var features = layer.DataSet.Features;
            for (int i = 0; i < features.Count; i++)
            {
                int c = featureCategories[i];
                var symbolizer = c < 0 || c >= categories.Count ? null : categories[c].Symbolizer;
                if (symbolizer == null) continue;
                bool selected = layer.Selection.Contains(i);
                var parts = features[i].BasicGeometry.Parts.Select(p => p.Select(x => ProjToPixelF(x, scale)).ToArray()).ToList();

                var point = symbolizer as PointSymbolizer;
                if (point != null)
                {
                    foreach (var p in parts.SelectMany(p => p))
                    {
                        PointSymbolizer.DrawPoint(g, point, selected ? SelectionColor : point.Color, p.X, p.Y, (float)point.Size);
                    }
                }
                var line = symbolizer as LineSymbolizer;
                if (line != null)
                {
                    using (var pen = new Pen(selected ? SelectionColor : line.Color, (float)line.Width))
                    {
                        foreach (var p in parts.Where(p => p.Length > 1)) g.DrawLines(pen, p);
                    }
                }
                var polygon = symbolizer as PolygonSymbolizer;
                if (polygon != null)
                {
                    using (var path = new GraphicsPath(FillMode.Alternate))
                    using (var brush = new SolidBrush(selected ? SelectionColor : polygon.FillColor))
                    {
                        foreach (var p in parts.Where(p => p.Length > 2)) path.AddPolygon(p);
                        g.FillPath(brush, path);
                        if (polygon.OutlineWidth <= 0) continue;
                        using (var pen = new Pen(polygon.OutlineColor, (float)polygon.OutlineWidth))
                        {
                            g.DrawPath(pen, path);
                        }
                    }
                }
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var f in functions) f.Unload();
                MapFrame.BufferImage.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
