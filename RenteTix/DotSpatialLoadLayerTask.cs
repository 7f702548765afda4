/*
 * Loads Esri shapefiles and ENVI or GeoTIFF rasters through DotSpatial, passing itself as the
 * progress handler so library progress reaches ReportProgress. The constructor turns off
 * cancellation and progress reporting after the base LoadLayerTask constructor has turned progress
 * on.
 */
using DotSpatial.Data;
using System;

namespace RenteTix
{
    internal class DotSpatialLoadLayerTask: LoadLayerTask, IProgressHandler
    {

        public DotSpatialLoadLayerTask(WaitForm waitForm, GeoFileItem fileItem)
            : base(waitForm, fileItem)
        {
            this.CanCancel = false;
            this.ReportsProgress = false;
        }

        #region IProgressHandler Members

        void IProgressHandler.Progress(string key, int percent, string message)
        {
            ReportProgress(percent);
        }

        #endregion

        public override void Execute()
        {
            switch (GeoFileItem.FileType)
            {
                case GeoFileType.Esri:
                    {
                        LoadedLayer = Shapefile.OpenFile(GeoFileItem.FullFileName, this);
                        break;
                    }
                case GeoFileType.Envi:
                case GeoFileType.GeoTiff:
                    LoadedLayer = Raster.OpenFile(GeoFileItem.FullFileName, true, this);

                    // calculate statistic
                    var raster = LoadedLayer as IRaster;
                    // A Maximum of 0 is taken to mean statistics were not computed yet, so
                    // GetStatistics runs only then; a raster whose real maximum is 0 recomputes on
                    // every load.
                    if (raster != null && raster.Maximum == 0) raster.GetStatistics();
                    break;

                default:
                    // File geodatabases and TINs are not handled here; CreateTask sends them to
                    // other loaders.
                    throw new ArgumentException("Not supported: " + GeoFileItem.FileType.ToString());

            }
        }
    }
}
