// Stand-in for the DotSpatial data library (not served by any registry here): rasters, the data
// manager's providers and the GDAL raster provider, written from their callers.
using System;
using System.Collections.Generic;
using System.IO;
using DotSpatial.Projections;
using OSGeo.GDAL;

namespace DotSpatial.Data
{
    public interface IDataProvider
    {
        IRaster OpenRaster(string fileName, IProgressHandler progress);
    }

    public class DataManager
    {
        private static readonly DataManager defaultDataManager = new DataManager();

        private DataManager()
        {
            PreferredProviders = new Dictionary<string, IDataProvider>();
        }

        public static DataManager DefaultDataManager { get { return defaultDataManager; } }

        /// <summary>
        /// Providers by file extension, lower case with the dot (".img").
        /// </summary>
        public Dictionary<string, IDataProvider> PreferredProviders { get; private set; }
    }

    public class Raster : IRaster
    {
        internal Raster(double[,] value, double noDataValue, Extent extent)
        {
            Value = value;
            NoDataValue = noDataValue;
            Extent = extent;
        }

        public string Name { get; set; }
        public ProjectionInfo Projection { get; set; }
        public Extent Extent { get; private set; }
        public double[,] Value { get; private set; }
        public double NoDataValue { get; private set; }
        public int NumRows { get { return Value.GetLength(0); } }
        public int NumColumns { get { return Value.GetLength(1); } }
        public double Minimum { get; private set; }
        public double Maximum { get; private set; }
        public double Mean { get; private set; }

        /// <summary>
        /// Opens band 1 through the provider registered for the file's extension, or through GDAL
        /// when none is; the cells are always read into memory, whatever inRam says.
        /// </summary>
        public static IRaster OpenFile(string fileName, bool inRam, IProgressHandler progress)
        {
            IDataProvider provider;
            if (!DataManager.DefaultDataManager.PreferredProviders.TryGetValue(Path.GetExtension(fileName).ToLowerInvariant(), out provider))
            {
                provider = new Rasters.GdalExtension.GdalRasterProvider();
            }
            return provider.OpenRaster(fileName, progress);
        }

        /// <summary>
        /// Minimum, Maximum and Mean of the cells that hold data; they stay 0 when none does.
        /// </summary>
        public void GetStatistics()
        {
            double min = double.MaxValue, max = double.MinValue, sum = 0;
            long count = 0;
            foreach (var v in Value)
            {
                if (v == NoDataValue || double.IsNaN(v)) continue;
                min = Math.Min(min, v);
                max = Math.Max(max, v);
                sum += v;
                count++;
            }
            if (count == 0) return;
            Minimum = min;
            Maximum = max;
            Mean = sum / count;
        }

        public void Dispose()
        {
        }
    }
}

namespace DotSpatial.Data.Rasters.GdalExtension
{
    public class GdalRasterProvider : IDataProvider
    {
        /// <summary>
        /// Reads band 1 row by row (row 0 at the top) and takes the extent from the north-up
        /// geotransform. Without a NoData value in the band, double.MinValue stands for it.
        /// </summary>
        public IRaster OpenRaster(string fileName, IProgressHandler progress)
        {
            using (var dataset = Gdal.Open(fileName, Access.GA_ReadOnly))
            {
                var band = dataset.GetRasterBand(1);
                int rows = band.YSize, columns = band.XSize;
                var value = new double[rows, columns];
                var line = new double[columns];
                string name = Path.GetFileNameWithoutExtension(fileName);
                for (int r = 0; r < rows; r++)
                {
                    if (band.ReadRaster(0, r, columns, 1, line, columns, 1, 0, 0) != CPLErr.CE_None)
                    {
                        throw new IOException("Could not read row " + r + " of " + fileName);
                    }
                    Buffer.BlockCopy(line, 0, value, r * columns * sizeof(double), columns * sizeof(double));
                    int percent = 100 * (r + 1) / rows;
                    if (progress != null && percent / 10 != 100 * r / rows / 10) progress.Progress(name, percent, "Reading " + name);
                }

                double noData;
                int hasNoData;
                band.GetNoDataValue(out noData, out hasNoData);
                var gt = new double[6];
                dataset.GetGeoTransform(gt);
                double bottom = gt[3] + gt[5] * rows;
                var extent = new Extent(gt[0], Math.Min(gt[3], bottom), gt[0] + gt[1] * columns, Math.Max(gt[3], bottom));
                string wkt = dataset.GetProjectionRef();
                return new Raster(value, hasNoData != 0 ? noData : double.MinValue, extent)
                {
                    Name = name,
                    Projection = string.IsNullOrEmpty(wkt) ? null : ProjectionInfo.FromWkt(wkt)
                };
            }
        }
    }
}

namespace DotSpatial.Data.Forms
{
    // EtSymbology imports this namespace; nothing in it is called.
    internal static class NamespacePlaceholder
    {
    }
}
