/*
 * Registers a single GDAL raster provider as the preferred reader for four file extensions in
 * DotSpatial's default data manager, so InitGdal needs to run before files with those extensions
 * are opened.
 */
using DotSpatial.Data;
using DotSpatial.Data.Rasters.GdalExtension;

namespace RenteTix
{
    internal static class DotSpatialBoot
    {
        public static void InitGdal()
        {
            // Register raster provider to read grid format
            var gdalDataProvider = new GdalRasterProvider();

            // The same provider instance serves all four extensions.
            DataManager.DefaultDataManager.PreferredProviders.Add(".txt", gdalDataProvider);
            DataManager.DefaultDataManager.PreferredProviders.Add(".asc", gdalDataProvider);
            DataManager.DefaultDataManager.PreferredProviders.Add(".jpg", gdalDataProvider);            
            DataManager.DefaultDataManager.PreferredProviders.Add(".img", gdalDataProvider);
        }

    }
}
