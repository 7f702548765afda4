// Stand-in for the DotSpatial projections library (not served by any registry here): a
// projection's kind and units, read from its text through GDAL's OSR, written from its callers.
using System;
using OSGeo.OSR;

namespace DotSpatial.Projections
{
    public class LinearUnit
    {
        public double Meters { get; internal set; }
    }

    public class AngularUnit
    {
        public double Radians { get; internal set; }
    }

    public class GeographicInfo
    {
        public AngularUnit Unit { get; internal set; }
    }

    public class ProjectionInfo
    {
        /// <summary>
        /// True for a geographic (latitude/longitude) system.
        /// </summary>
        public bool IsLatLon { get; private set; }

        /// <summary>
        /// The linear unit of a projected system (1 metre for a geographic one).
        /// </summary>
        public LinearUnit Unit { get; private set; }

        public GeographicInfo GeographicInfo { get; private set; }

        /// <summary>
        /// Reads Esri WKT, such as a .prj file's text; OSR throws on text it can't read.
        /// </summary>
        public static ProjectionInfo FromEsriString(string esriString)
        {
            using (var srs = new SpatialReference(""))
            {
                srs.ImportFromESRI(esriString.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
                return FromSpatialReference(srs);
            }
        }

        public static ProjectionInfo FromProj4String(string proj4String)
        {
            using (var srs = new SpatialReference(""))
            {
                srs.ImportFromProj4(proj4String);
                return FromSpatialReference(srs);
            }
        }

        internal static ProjectionInfo FromWkt(string wkt)
        {
            using (var srs = new SpatialReference(""))
            {
                srs.ImportFromWkt(ref wkt);
                return FromSpatialReference(srs);
            }
        }

        internal static ProjectionInfo FromSpatialReference(SpatialReference srs)
        {
            return new ProjectionInfo
            {
                IsLatLon = srs.IsGeographic() != 0,
                Unit = new LinearUnit { Meters = srs.GetLinearUnits() },
                GeographicInfo = new GeographicInfo { Unit = new AngularUnit { Radians = srs.GetAngularUnits() } }
            };
        }
    }
}
