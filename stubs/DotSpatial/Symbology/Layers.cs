// Stand-in for the DotSpatial symbology library (not served by any registry here): feature
// layers with their schemes and selection, written from RenteTix's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DotSpatial.Controls;
using DotSpatial.Data;
using DotSpatial.Topology;

namespace DotSpatial.Symbology
{
    public interface ILayer
    {
        string LegendText { get; set; }
        Extent Extent { get; }

        /// <summary>
        /// Raised when the layer's look changes (scheme, selection), so map and legend repaint.
        /// </summary>
        event EventHandler ItemChanged;
    }

    /// <summary>
    /// The selected feature indices. Changed is raised on each change, or once on ResumeChanges
    /// when changes were made while suspended.
    /// </summary>
    public class IndexSelection : IEnumerable<int>
    {
        private readonly SortedSet<int> indices = new SortedSet<int>();
        private int suspended;
        private bool pending;

        public event EventHandler Changed;

        public int Count { get { return indices.Count; } }

        public bool Contains(int index)
        {
            return indices.Contains(index);
        }

        public void Add(int index)
        {
            if (indices.Add(index)) OnChanged();
        }

        public void Clear()
        {
            if (indices.Count == 0) return;
            indices.Clear();
            OnChanged();
        }

        public void SuspendChanges()
        {
            suspended++;
        }

        public void ResumeChanges()
        {
            if (suspended == 0 || --suspended > 0 || !pending) return;
            pending = false;
            if (Changed != null) Changed(this, EventArgs.Empty);
        }

        private void OnChanged()
        {
            if (suspended > 0) pending = true;
            else if (Changed != null) Changed(this, EventArgs.Empty);
        }

        public IEnumerator<int> GetEnumerator()
        {
            return indices.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class FeatureDrawnState
    {
        public bool Selected { get; set; }
    }

    /// <summary>
    /// The drawn state of each feature, by feature index.
    /// </summary>
    public class FeatureDrawnStates
    {
        private readonly FeatureLayer layer;

        internal FeatureDrawnStates(FeatureLayer layer)
        {
            this.layer = layer;
        }

        public FeatureDrawnState this[int index]
        {
            get { return new FeatureDrawnState { Selected = layer.Selection.Contains(index) }; }
        }
    }

    public abstract class FeatureLayer : IMapFeatureLayer
    {
        private FeatureScheme scheme;
        private string categoryKey;
        private int[] featureCategories;

        protected FeatureLayer(IFeatureSet dataSet, FeatureScheme defaultScheme)
        {
            DataSet = dataSet;
            LegendText = dataSet.Name;
            scheme = defaultScheme;
            Selection = new IndexSelection();
            Selection.Changed += (s, e) => OnItemChanged();
            DrawnStates = new FeatureDrawnStates(this);
        }

        public event EventHandler ItemChanged;

        public IFeatureSet DataSet { get; private set; }
        IDataSet IMapLayer.DataSet { get { return DataSet; } }
        public string LegendText { get; set; }

        /// <summary>
        /// The same text as LegendText.
        /// </summary>
        public string Name { get { return LegendText; } set { LegendText = value; } }

        public IndexSelection Selection { get; private set; }
        public FeatureDrawnStates DrawnStates { get; private set; }
        public Extent Extent { get { return DataSet.Extent; } }

        /// <summary>
        /// The map the layer was added to, set by the map's layer collection.
        /// </summary>
        internal IMap Map { get; set; }

        internal FeatureScheme Scheme { get { return scheme; } }

        protected void SetScheme(FeatureScheme value)
        {
            scheme = value;
            OnItemChanged();
        }

        protected void OnItemChanged()
        {
            if (ItemChanged != null) ItemChanged(this, EventArgs.Empty);
        }

        public void UnSelectAll()
        {
            Selection.Clear();
        }

        /// <summary>
        /// The rows DataTable.Select picks become the selection; an invalid filter throws.
        /// </summary>
        public void SelectByAttribute(string filter)
        {
            var rows = DataSet.DataTable.Select(filter);
            var index = RowIndex();
            Selection.SuspendChanges();
            Selection.Clear();
            foreach (var row in rows) Selection.Add(index[row]);
            Selection.ResumeChanges();
        }

        public void ZoomToSelectedFeatures()
        {
            var env = new Envelope();
            foreach (int i in Selection) env.ExpandToInclude(DataSet.Features[i].BasicGeometry.Envelope);
            if (env.IsNull || Map == null) return;
            var view = Map.ViewExtents;
            if (env.MaxX - env.MinX > 0 || env.MaxY - env.MinY > 0 || view == null)
            {
                Map.ViewExtents = new Extent(env.MinX, env.MinY, env.MaxX, env.MaxY);
                return;
            }
            // A single point keeps the current view size, centred on the point.
            Map.ViewExtents = new Extent(env.MinX - view.Width / 2, env.MinY - view.Height / 2,
                env.MinX + view.Width / 2, env.MinY + view.Height / 2);
        }

        /// <summary>
        /// Each feature's category index (-1 for none): a feature belongs to the first category
        /// whose filter selects its row. Recomputed when the filters or the row count change.
        /// </summary>
        internal int[] GetFeatureCategories()
        {
            var categories = scheme == null ? new List<FeatureCategory>() : scheme.GetCategories().ToList();
            string key = DataSet.Features.Count + "\n" + string.Join("\n", categories.Select(c => c.FilterExpression));
            if (key == categoryKey) return featureCategories;

            var result = Enumerable.Repeat(-1, DataSet.Features.Count).ToArray();
            var index = RowIndex();
            for (int c = 0; c < categories.Count; c++)
            {
                var filter = categories[c].FilterExpression;
                var rows = string.IsNullOrEmpty(filter) ? index.Keys.ToArray() : DataSet.DataTable.Select(filter);
                foreach (var row in rows)
                {
                    int i;
                    if (index.TryGetValue(row, out i) && result[i] < 0) result[i] = c;
                }
            }
            categoryKey = key;
            featureCategories = result;
            return result;
        }

        private Dictionary<DataRow, int> RowIndex()
        {
            var index = new Dictionary<DataRow, int>();
            for (int i = 0; i < DataSet.Features.Count; i++)
            {
                var row = DataSet.Features[i].DataRow;
                if (row != null) index[row] = i;
            }
            return index;
        }

        public void Dispose()
        {
            DataSet.Dispose();
        }
    }

    public class PointLayer : FeatureLayer
    {
        public PointLayer(IFeatureSet dataSet) : base(dataSet, new PointScheme())
        {
        }

        public PointScheme Symbology { get { return (PointScheme)Scheme; } set { SetScheme(value); } }
    }

    public class LineLayer : FeatureLayer
    {
        public LineLayer(IFeatureSet dataSet) : base(dataSet, new LineScheme())
        {
        }

        public LineScheme Symbology { get { return (LineScheme)Scheme; } set { SetScheme(value); } }
    }

    public class PolygonLayer : FeatureLayer
    {
        public PolygonLayer(IFeatureSet dataSet) : base(dataSet, new PolygonScheme())
        {
        }

        public PolygonScheme Symbology { get { return (PolygonScheme)Scheme; } set { SetScheme(value); } }
    }
}
