// Stand-in for the DotSpatial data library (not served by any registry here): data sets, feature
// sets and extents as RenteTix uses them, written from their callers.
using System;
using System.Collections.Generic;
using System.Data;
using DotSpatial.Projections;
using DotSpatial.Topology;

namespace DotSpatial.Data
{
    public interface IProgressHandler
    {
        void Progress(string key, int percent, string message);
    }

    public interface IDataSet : IDisposable
    {
        string Name { get; set; }
        ProjectionInfo Projection { get; set; }
        Extent Extent { get; }
    }

    /// <summary>
    /// One shape of a feature set; its DataRow is row i of the set's DataTable for feature i.
    /// </summary>
    public interface IFeature
    {
        IBasicGeometry BasicGeometry { get; }
        DataRow DataRow { get; }
    }

    public interface IFeatureSet : IDataSet
    {
        FeatureType FeatureType { get; }
        DataTable DataTable { get; }
        IList<IFeature> Features { get; }
        IFeature AddFeature(IBasicGeometry geometry);
    }

    public class FeatureSet : IFeatureSet
    {
        private class FeatureItem : IFeature
        {
            public IBasicGeometry BasicGeometry { get; set; }
            public DataRow DataRow { get; set; }
        }

        private readonly List<IFeature> features = new List<IFeature>();

        public FeatureSet(FeatureType featureType)
        {
            FeatureType = featureType;
            DataTable = new DataTable();
        }

        public string Name { get; set; }
        public ProjectionInfo Projection { get; set; }
        public FeatureType FeatureType { get; protected set; }
        public DataTable DataTable { get; private set; }
        public IList<IFeature> Features { get { return features; } }

        /// <summary>
        /// Adds the geometry and a new row of DataTable for it.
        /// </summary>
        public IFeature AddFeature(IBasicGeometry geometry)
        {
            var row = DataTable.NewRow();
            DataTable.Rows.Add(row);
            var feature = new FeatureItem { BasicGeometry = geometry, DataRow = row };
            features.Add(feature);
            return feature;
        }

        public Extent Extent
        {
            get
            {
                var env = new Envelope();
                foreach (var f in features) env.ExpandToInclude(f.BasicGeometry.Envelope);
                return env.IsNull ? new Extent(0, 0, 0, 0) : new Extent(env.MinX, env.MinY, env.MaxX, env.MaxY);
            }
        }

        public void Dispose()
        {
        }
    }

    public class Extent
    {
        public double MinX { get; set; }
        public double MinY { get; set; }
        public double MaxX { get; set; }
        public double MaxY { get; set; }

        public Extent(double minX, double minY, double maxX, double maxY)
        {
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
        }

        public double Width { get { return MaxX - MinX; } }
        public double Height { get { return MaxY - MinY; } }
        public Coordinate Center { get { return new Coordinate((MinX + MaxX) / 2, (MinY + MaxY) / 2); } }

        public Extent Union(Extent other)
        {
            if (other == null) return this;
            return new Extent(Math.Min(MinX, other.MinX), Math.Min(MinY, other.MinY), Math.Max(MaxX, other.MaxX), Math.Max(MaxY, other.MaxY));
        }
    }

    public class ExtentArgs : EventArgs
    {
        public Extent Extent { get; private set; }

        public ExtentArgs(Extent extent)
        {
            Extent = extent;
        }
    }

    /// <summary>
    /// A grid of cells; row 0 is the top (north) row. Value[row, column] is a cell's value, and
    /// cells equal to NoDataValue hold no data.
    /// </summary>
    public interface IRaster : IDataSet
    {
        int NumRows { get; }
        int NumColumns { get; }
        double NoDataValue { get; }
        double[,] Value { get; }
        double Minimum { get; }
        double Maximum { get; }
        double Mean { get; }
        void GetStatistics();
    }
}
