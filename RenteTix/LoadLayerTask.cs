/*
 * Base for tasks that load a GeoFileItem into a DotSpatial IDataSet inside a WaitForm; subclasses
 * implement Execute and set LoadedLayer. CreateTask picks the loader by file type: DotSpatial for
 * Esri, ENVI and GeoTIFF, OGR for file geodatabases, and a separate loader for Esri TIN.
 */
using System;
using DotSpatial.Data;

namespace RenteTix
{
    internal abstract class LoadLayerTask : WaitFormTask
    {
        public IDataSet LoadedLayer { get; protected set; }

        public GeoFileItem GeoFileItem { get; private set; }

        public LoadLayerTask(WaitForm waitForm, GeoFileItem fileItem)
            : base(waitForm)
        {
            // A subclass constructor runs after this and may switch it off again, as
            // DotSpatialLoadLayerTask does.
            ReportsProgress = true;
            GeoFileItem = fileItem;
            WorkName = "Loading layer...  Please wait.";
        }

        public static LoadLayerTask CreateTask(WaitForm waitForm, GeoFileItem fileItem)
        {
            switch (fileItem.FileType)
            {
                case GeoFileType.Esri:
                case GeoFileType.Envi:
                case GeoFileType.GeoTiff:
                    return new DotSpatialLoadLayerTask(waitForm, fileItem);

                case GeoFileType.FileGdb:
                    return new OgrLoadLayerTask(waitForm, fileItem);

                case GeoFileType.EsriTin:
                    return new EsriTinLoadLayerTask(waitForm, fileItem);

                default:
                    throw new ArgumentOutOfRangeException("Not supported");
            }
        }
    }
}
