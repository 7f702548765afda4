using System;

namespace RenteTix
{
    /// <summary>
    /// The format of a layer's source; LoadLayerTask.CreateTask picks the loader by it.
    /// </summary>
    internal enum GeoFileType
    {
        Esri,
        Envi,
        GeoTiff,
        FileGdb,
        EsriTin
    }

    /// <summary>
    /// The kind of data a layer holds: features, or an elevation grid (a raster).
    /// </summary>
    internal enum GeoType
    {
        Features,
        ElevationGrid
    }

    /// <summary>
    /// Describes one layer of a file: which file, its format and kind, and for multi-layer sources
    /// such as a file geodatabase the layer's index and name.
    /// </summary>
    internal class GeoFileItem
    {
        public GeoFileType FileType { get; set; }

        public string FullFileName { get; set; }

        public GeoType GeoType { get; set; }

        public int LayerIndex { get; set; }

        public string LayerName { get; set; }

        /// <summary>
        /// One line, "FileType|GeoType|LayerIndex|LayerName|FullFileName"; the file name comes last,
        /// so FromString keeps everything after the fourth '|' as the file name.
        /// </summary>
        public override string ToString()
        {
            return FileType + "|" + GeoType + "|" + LayerIndex + "|" + LayerName + "|" + FullFileName;
        }

        public static GeoFileItem FromString(string s)
        {
            string[] split = s.Split(new[] { '|' }, 5);
            if (split.Length < 5) throw new FormatException("Invalid layer line: " + s);

            return new GeoFileItem()
            {
                FileType = (GeoFileType)Enum.Parse(typeof(GeoFileType), split[0]),
                GeoType = (GeoType)Enum.Parse(typeof(GeoType), split[1]),
                LayerIndex = int.Parse(split[2]),
                LayerName = split[3],
                FullFileName = split[4]
            };
        }
    }
}
