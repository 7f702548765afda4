// Stand-in for the DotSpatial data library (not served by any registry here): a shapefile read
// through GDAL's OGR into a FeatureSet, written from its callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DotSpatial.Projections;
using DotSpatial.Topology;
using OSGeo.OGR;

namespace DotSpatial.Data
{
    public class Shapefile : FeatureSet
    {
        private Shapefile(FeatureType featureType) : base(featureType)
        {
        }

        /// <summary>
        /// Reads every shape and its .dbf row; a shape that is null becomes an empty geometry so
        /// that features and rows stay aligned. Unset cells are DBNull.
        /// </summary>
        public static Shapefile OpenFile(string fileName, IProgressHandler progress)
        {
            using (var source = Ogr.Open(fileName, 0))
            {
                if (source == null) throw new IOException("Could not open shapefile: " + fileName);
                var layer = source.GetLayerByIndex(0);
                // This stub always builds a plain Shapefile whose FeatureType comes from OGR's
                // layer geometry type, unlike DotSpatial, whose OpenFile reads the .shp header and
                // returns a typed subclass such as PointShapefile, LineShapefile or
                // PolygonShapefile, so type checks against those subclasses never match here.
                var shapefile = new Shapefile(ToFeatureType(layer.GetGeomType()));
                shapefile.Name = Path.GetFileNameWithoutExtension(fileName);
                var srs = layer.GetSpatialRef();
                if (srs != null) shapefile.Projection = ProjectionInfo.FromSpatialReference(srs);

                var defn = layer.GetLayerDefn();
                var types = new FieldType[defn.GetFieldCount()];
                for (int i = 0; i < types.Length; i++)
                {
                    var field = defn.GetFieldDefn(i);
                    types[i] = field.GetFieldType();
                    shapefile.DataTable.Columns.Add(field.GetName(), ColumnType(types[i]));
                }

                // OGR gives no feature count here, so a first pass counts them for the progress.
                int count = 0;
                for (var f = layer.GetNextFeature(); f != null; f = layer.GetNextFeature())
                {
                    f.Dispose();
                    count++;
                }
                layer.ResetReading();

                for (int n = 0; n < count; n++)
                {
                    using (var feature = layer.GetNextFeature())
                    {
                        var geometry = feature.GetGeometryRef();
                        var row = shapefile.AddFeature(geometry == null ? Empty(shapefile.FeatureType) : ToGeometry(geometry)).DataRow;
                        for (int i = 0; i < types.Length; i++)
                        {
                            if (feature.IsFieldSetAndNotNull(i)) row[i] = Value(feature, i, types[i]);
                        }
                    }
                    int percent = 100 * (n + 1) / count;
                    if (progress != null && percent / 10 != 100 * n / count / 10) progress.Progress(shapefile.Name, percent, "Reading " + shapefile.Name);
                }
                return shapefile;
            }
        }

        private static wkbGeometryType Flat(wkbGeometryType type)
        {
            // Drops the 25D flag and the Z/M/ZM thousands.
            return (wkbGeometryType)(((int)type & 0x7fffffff) % 1000);
        }

        private static FeatureType ToFeatureType(wkbGeometryType type)
        {
            switch (Flat(type))
            {
                case wkbGeometryType.wkbPoint: return FeatureType.Point;
                case wkbGeometryType.wkbMultiPoint: return FeatureType.MultiPoint;
                case wkbGeometryType.wkbLineString:
                case wkbGeometryType.wkbMultiLineString: return FeatureType.Line;
                case wkbGeometryType.wkbPolygon:
                case wkbGeometryType.wkbMultiPolygon: return FeatureType.Polygon;
                default: throw new NotSupportedException("Unsupported shape type: " + type);
            }
        }

        private static Type ColumnType(FieldType type)
        {
            switch (type)
            {
                case FieldType.OFTInteger: return typeof(int);
                case FieldType.OFTInteger64: return typeof(long);
                case FieldType.OFTReal: return typeof(double);
                case FieldType.OFTDate:
                case FieldType.OFTTime:
                case FieldType.OFTDateTime: return typeof(DateTime);
                default: return typeof(string);
            }
        }

        private static object Value(OSGeo.OGR.Feature feature, int i, FieldType type)
        {
            switch (type)
            {
                case FieldType.OFTInteger: return feature.GetFieldAsInteger(i);
                case FieldType.OFTInteger64: return feature.GetFieldAsInteger64(i);
                case FieldType.OFTReal: return feature.GetFieldAsDouble(i);
                case FieldType.OFTDate:
                case FieldType.OFTTime:
                case FieldType.OFTDateTime:
                    int y, mo, d, h, mi, tz;
                    float s;
                    feature.GetFieldAsDateTime(i, out y, out mo, out d, out h, out mi, out s, out tz);
                    return new DateTime(y, mo, d, h, mi, 0).AddSeconds(s);
                default: return feature.GetFieldAsString(i);
            }
        }

        private static IBasicGeometry Empty(FeatureType type)
        {
            if (type == FeatureType.Polygon) return new MultiPolygon(new Polygon[0]);
            if (type == FeatureType.Line) return new MultiLineString(new LineString[0]);
            return new MultiPoint(new Coordinate[0]);
        }

        /// <summary>
        /// A point becomes a MultiPoint of one coordinate, as Topology has no point class.
        /// </summary>
        private static IBasicGeometry ToGeometry(OSGeo.OGR.Geometry g)
        {
            switch (Flat(g.GetGeometryType()))
            {
                case wkbGeometryType.wkbPoint: return new MultiPoint(Points(g));
                case wkbGeometryType.wkbLineString: return new LineString(Points(g));
                case wkbGeometryType.wkbPolygon: return ToPolygon(g);
                case wkbGeometryType.wkbMultiPoint: return new MultiPoint(Children(g).SelectMany(Points));
                case wkbGeometryType.wkbMultiLineString: return new MultiLineString(Children(g).Select(c => new LineString(Points(c))).ToArray());
                case wkbGeometryType.wkbMultiPolygon: return new MultiPolygon(Children(g).Select(ToPolygon).ToArray());
                default: throw new NotSupportedException("Unsupported geometry type: " + g.GetGeometryType());
            }
        }

        private static Polygon ToPolygon(OSGeo.OGR.Geometry g)
        {
            var rings = Children(g).Select(r => (ILinearRing)new LinearRing(Points(r))).ToArray();
            return new Polygon(rings[0], rings.Skip(1).ToArray());
        }

        private static IEnumerable<OSGeo.OGR.Geometry> Children(OSGeo.OGR.Geometry g)
        {
            for (int i = 0; i < g.GetGeometryCount(); i++) yield return g.GetGeometryRef(i);
        }

        private static List<Coordinate> Points(OSGeo.OGR.Geometry g)
        {
            var result = new List<Coordinate>();
            var xyz = new double[3];
            for (int i = 0; i < g.GetPointCount(); i++)
            {
                g.GetPoint(i, xyz);
                result.Add(new Coordinate(xyz));
            }
            return result;
        }
    }
}
