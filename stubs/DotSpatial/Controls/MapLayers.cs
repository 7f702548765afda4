// Stand-in for the DotSpatial controls library (not served by any registry here): the map's
// layer types and layer collection, written from RenteTix's callers.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using DotSpatial.Data;
using DotSpatial.Symbology;

namespace DotSpatial.Controls
{
    public interface IMapLayer : ILayer, IDisposable
    {
        IDataSet DataSet { get; }
    }

    public interface IMapFeatureLayer : IMapLayer
    {
        new IFeatureSet DataSet { get; }
    }

    public class MapPointLayer : PointLayer
    {
        public MapPointLayer(IFeatureSet dataSet) : base(dataSet)
        {
        }
    }

    public class MapLineLayer : LineLayer
    {
        public MapLineLayer(IFeatureSet dataSet) : base(dataSet)
        {
        }
    }

    public class MapPolygonLayer : PolygonLayer
    {
        public MapPolygonLayer(IFeatureSet dataSet) : base(dataSet)
        {
        }
    }

    /// <summary>
    /// A raster drawn cell by cell in the colours of its ColorScheme; by default a grey ramp from
    /// the raster's minimum to its maximum.
    /// </summary>
    public class MapRasterLayer : IMapLayer
    {
        private readonly IRaster raster;
        private ColorScheme symbology;
        private string cellKey;
        private int[] cellColors;

        public MapRasterLayer(IRaster raster)
        {
            this.raster = raster;
            LegendText = raster.Name;
            symbology = new ColorScheme();
            symbology.AddCategory(new ColorCategory(raster.Minimum, raster.Maximum, Color.Black, Color.White));
        }

        public event EventHandler ItemChanged;

        public IDataSet DataSet { get { return raster; } }
        public string LegendText { get; set; }
        public Extent Extent { get { return raster.Extent; } }
        public double Minimum { get { return raster.Minimum; } }
        public double Maximum { get { return raster.Maximum; } }

        public ColorScheme Symbology
        {
            get { return symbology; }
            set
            {
                symbology = value;
                if (ItemChanged != null) ItemChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Each cell's ARGB colour, row by row from the top; 0 (transparent) for NoData and for
        /// values outside every category. Rebuilt when the scheme's categories change.
        /// </summary>
        internal int[] GetCellColors()
        {
            string key = string.Join(";", symbology.Categories.Select(c =>
                c.Minimum + "," + c.Maximum + "," + c.LowColor.ToArgb() + "," + c.HighColor.ToArgb()));
            if (cellColors != null && key == cellKey) return cellColors;

            int rows = raster.NumRows, cols = raster.NumColumns;
            var values = raster.Value;
            cellColors = new int[rows * cols];
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    double v = values[r, c];
                    Color color;
                    if (v != raster.NoDataValue && symbology.TryGetColor(v, out color)) cellColors[r * cols + c] = color.ToArgb();
                }
            }
            cellKey = key;
            return cellColors;
        }

        public void Dispose()
        {
            raster.Dispose();
        }
    }

    /// <summary>
    /// The map's layers, first added at the bottom. Changed is raised when a layer is added or
    /// removed, when SelectedLayer changes and when a layer's look changes.
    /// </summary>
    public class MapLayerCollection : Collection<IMapLayer>
    {
        private readonly Map map;
        private IMapLayer selectedLayer;

        internal MapLayerCollection(Map map)
        {
            this.map = map;
        }

        public event EventHandler Changed;

        public IMapLayer SelectedLayer
        {
            get { return selectedLayer; }
            set
            {
                selectedLayer = value;
                OnChanged(this, EventArgs.Empty);
            }
        }

        protected override void InsertItem(int index, IMapLayer item)
        {
            base.InsertItem(index, item);
            item.ItemChanged += OnChanged;
            var featureLayer = item as FeatureLayer;
            if (featureLayer != null) featureLayer.Map = map;
            map.OnLayerAdded(item);
            OnChanged(this, EventArgs.Empty);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            item.ItemChanged -= OnChanged;
            var featureLayer = item as FeatureLayer;
            if (featureLayer != null) featureLayer.Map = null;
            if (item == selectedLayer) selectedLayer = null;
            OnChanged(this, EventArgs.Empty);
        }

        protected override void SetItem(int index, IMapLayer item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            while (Count > 0) RemoveItem(Count - 1);
        }

        private void OnChanged(object sender, EventArgs e)
        {
            if (Changed != null) Changed(this, EventArgs.Empty);
        }
    }
}
