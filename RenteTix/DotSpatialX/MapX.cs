/*
 * Map control that adds padded zooming to extents, a scale value, full selection clearing and a
 * tracked active map function. A middle-button drag switches to panning for a while by being
 * passed on as a left drag. Afterwards it restores the previous mode and function, and tells a
 * stateful function to keep its data in between. A plain mouse wheel goes to a private zoom
 * function instead of the active one.
 */
using System;
using System.Windows.Forms;
using RenteTix.DotSpatialX.Symbology;
using DotSpatial.Controls;
using DotSpatial.Data;
using DotSpatial.Symbology;
using DotSpatial.Topology;

namespace RenteTix.DotSpatialX
{
    public class MapX : Map
    {
        private const double MaxZoomOutFactor = 0.4;
        private const double ZoomToLayerPadFactor = 0.05;

        private MapFunctionZoom dotSpatialMapFunctionZoom;
        private FunctionMode currentMode;
        private IMapFunction currentFunction;
        private IMapFunction activeMapFunction;

        public MapX()
        {
            dotSpatialMapFunctionZoom = new MapFunctionZoom(this); 
        }

        public event EventHandler<ExtentArgs> ViewExtentsChanged;

        protected override void OnViewExtentsChanged(object sender, ExtentArgs args)
        {
            if (ViewExtentsChanged != null) ViewExtentsChanged(sender, args);
        }

        public void ZoomToMaxExtent()
        {
            ZoomToExtent(Extent);
            IsZoomedToMaxExtent = true;
        }

        public void ZoomToExtent(Extent x)
        {
            // A single point has zero width and height, so the relative padding below would be
            // zero. Instead, it is widened by 1e-07 on each side.
            if (x.Width < 1e-07 || x.Height < 1e-07)
            {
                ViewExtents = new Extent(x.MinX - 1e-07, x.MinY - 1e-07, x.MaxX + 1e-07, x.MaxY + 1e-07);
                return;
            }

            var width = x.Width;
            var height = x.Height;
            var shorterSide = Math.Abs(width < height ? width : height);

            // Pads every side by 5% of the shorter side. For example, a 100 by 40 extent gets 2
            // added all round, giving 104 by 44.
            var len = shorterSide * ZoomToLayerPadFactor;
            ViewExtents = new Extent(x.MinX - len, x.MinY - len, x.MaxX + len, x.MaxY + len);
        }

        public void ZoomToLayer(IMapLayer layer)
        {
            ZoomToExtent(layer.Extent);
        }

        public void Zoom(float power)
        {
            var rectangle = MapFrame.View;
            // Inflate grows each side by the amount, so the width becomes width × (1 + 2/power):
            // 800 px with power 4 becomes 1200, and a negative power shrinks the view. A power of
            // 0 divides to infinity, which Convert.ToInt32 rejects.
            rectangle.Inflate(Convert.ToInt32(rectangle.Width / power), Convert.ToInt32(rectangle.Height / power));
            MapFrame.View = rectangle;
            MapFrame.ResetExtents();
        }

        #region Overrides of Map

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Middle)
            {
                currentMode = FunctionMode;
                currentFunction = ActiveMapFunction;
                var sfun = currentFunction as IStateful;
                // Set before the mode change so that a measure function keeps its vertices while
                // it is swapped out.
                if (null != sfun) sfun.SaveState(true);
                FunctionMode = FunctionMode.Pan;
                // Passed on as a left-button press so that the pan mode sees an ordinary drag.
                e = new MouseEventArgs(MouseButtons.Left, e.Clicks, e.X, e.Y, e.Delta);
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Middle)
            {
                e = new MouseEventArgs(MouseButtons.Left, e.Clicks, e.X, e.Y, e.Delta);
                // The pan receives its left release before the mode is switched back.
                base.OnMouseUp(e);
                FunctionMode = currentMode;
                // Setting a function clears the mode, so a built-in mode with no function stays.
                if (currentFunction != null) ActiveMapFunction = currentFunction;
                var sfun = currentFunction as IStateful;
                // Cleared only after reactivation, so that activation still saw SaveState set and
                // kept the data.
                if (null != sfun) sfun.SaveState(false);
            }
            else base.OnMouseUp(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.None)
            {
                dotSpatialMapFunctionZoom.DoMouseWheel(new GeoMouseArgs(e, this));
            }
            else
            {
                base.OnMouseWheel(e); // use the default functionality.
            }
        }

        #endregion



        public IMapFunction ActiveMapFunction
        {
            get
            {
                return activeMapFunction;
            }
            set
            {
                var oldFunction = activeMapFunction;
                activeMapFunction = value;
                // Setting a function resets FunctionMode. FunctionChanged fires with the old and
                // new function even when the value is null or unchanged.
                FunctionMode = FunctionMode.None;

                if (value != null)
                    ActivateMapFunction(value);

                if (FunctionChanged != null) FunctionChanged(this, new MapFunctionChangedArgs() { OldFunction = oldFunction, NewFunction = value });
            }
        }

        public event MapFunctionChanged FunctionChanged;

        private double ComputeMapScale()
        {
            if (Projection == null) return 0;

            double widthInMeters;
            if (Projection.IsLatLon)
            {
                // For lat/lon, the width and centre latitude are turned into degrees (57.2957
                // degrees per radian) and measured in meters along the centre's parallel.
                var widthInRadians = ViewExtents.Width * Projection.GeographicInfo.Unit.Radians;
                var widthInDegrees = widthInRadians * 57.2957;
                var vertInRadians = ViewExtents.Center.Y * Projection.GeographicInfo.Unit.Radians;
                var vertInDegrees = vertInRadians * 57.2957;
                widthInMeters = Calculator.MetersFromDecimalDegreesPoints(0, vertInDegrees, widthInDegrees, vertInDegrees);
            }
            else widthInMeters = ViewExtents.Width * Projection.Unit.Meters;

            // Buffer pixels divided by pixels per inch give inches, and 39.37 inches per meter
            // give the screen width in meters. The scale is ground meters per screen meter, so
            // 1000 m shown on 0.25 m gives 4000.
            var mapScreenWidthInMeter = Convert.ToDouble(MapFrame.BufferImage.Width) / MapFrame.BufferImage.HorizontalResolution / 39.3700787401575;
            return widthInMeters / mapScreenWidthInMeter;
        }


        public double MapScale
        {
            get
            {
                return ComputeMapScale();
            }
        }

        public void ClearSelectionX()
        {
            IEnvelope env;
            // The out envelope is discarded. Each FeatureLayer is then also unselected, and other
            // layers are skipped.
            ClearSelection(out env);

            foreach (var layer in Layers)
            {
                var fl = layer as FeatureLayer;
                if (null == fl) continue;

                fl.UnSelectAll();
            }
        }
    }

    public class MapFunctionChangedArgs : EventArgs
    {
        public IMapFunction OldFunction { get; set; }

        public IMapFunction NewFunction { get; set; }
    }
}
