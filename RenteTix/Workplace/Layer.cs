/*
 * A GeoFileItem that also carries its DotSpatial map layer and its EtSymbology. FromGeoFileItem
 * copies the five file fields into a new Layer, leaving MapLayer and EtSymbology null for the
 * caller to set.
 */
using DotSpatial.Controls;

namespace RenteTix.Workplace
{
    internal class Layer : GeoFileItem
    {
        public IMapLayer MapLayer { get; set; }

        public RenteTix.DotSpatialX.Symbology.EtSymbology EtSymbology { get; set; }

        public static Layer FromGeoFileItem(GeoFileItem geoFileItem)
        {
            return new Layer()
            {
                FileType = geoFileItem.FileType,
                FullFileName = geoFileItem.FullFileName,
                GeoType = geoFileItem.GeoType,
                LayerIndex = geoFileItem.LayerIndex,
                LayerName = geoFileItem.LayerName
            };
        }
    }
}
