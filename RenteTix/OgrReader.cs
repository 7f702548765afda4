/*
 * Reads one layer of a file geodatabase through GDAL's OGR into a DotSpatial FeatureSet. Open
 * tries the FileGDB driver and then OpenFileGDB, picks a line, polygon or multipoint set from the
 * layer's geometry type, and builds the attribute columns from the first feature's fields. It then
 * hands ReadFeatures the matching per-feature reader, which turns each OGR geometry into a
 * DotSpatial one, while PopulateDataRow copies the fields. Curved geometry is made linear on the
 * way. The projection comes from the layer's spatial reference, and a cancelled read returns null
 * instead of the set.
 */
using System;
using OSGeo.OGR;
using DotSpatial.Data;
using System.Threading;
using System.Collections.Generic;
using DotSpatial.Topology;
using System.Data;

namespace RenteTix
{
    internal static class OgrReader
    {
        /// <summary>
        /// None copies no attributes, SingleColumn copies one named field and AllColumns copies
        /// every field.
        /// </summary>
        public enum DataReadMode
        {
            None = 0,
            SingleColumn = 1,
            AllColumns = 2,
        }

        /// <summary>
        /// One reader per geometry kind; a null result makes ReadFeatures skip the feature.
        /// </summary>
        private delegate IBasicGeometry ReadFeatureAction(Feature feature, FeatureSet featureSet, ReaderOptions options);

        /// <summary>
        /// Built once per Open call and passed to every reader call.
        /// </summary>
        private class ReaderOptions
        {
            public DataReadMode DataReadMode { get; set; }

            public string DataColumn { get; set; }

            public bool UseLock { get; set; }

            public CancellationToken CancellationToken { get; set; }

            public int FirstFeatureIndex { get; set; }
        }

        /// <summary>
        ///     Map a GDAL data type to a .NET data type (adapter method).
        /// </summary>
        /// <param name="type">GDAL type</param>
        /// <returns>Corresponding .NET type</returns>
        static private Type MapGdalTypeToNet(FieldType type)
        {
            // Column types must match what PopulateDataRow stores: date and time fields become
            // DateTime, integers int or long, and reals double. Binary fields get a string column
            // that PopulateDataRow fills with null. List field types and any other type not listed
            // throw, so opening a layer with such a field fails.
            switch (type)
            {
                case FieldType.OFTDate:
                case FieldType.OFTTime:
                case FieldType.OFTDateTime:
                    return typeof(DateTime);

                case FieldType.OFTInteger:
                    return typeof(int);

                case FieldType.OFTInteger64:
                    return typeof(long);

                case FieldType.OFTReal:
                    return typeof(double);

                case FieldType.OFTString:
                case FieldType.OFTWideString:
                    return typeof(string);

                case FieldType.OFTBinary:
                    return typeof(string);

                default:
                    throw new ArgumentOutOfRangeException(string.Format("Unsupported field type: {0}", type.ToString()));
            }
        }

        /// <summary>
        ///     Configure source and destination data table.
        /// </summary>
        /// <param name="layer">Layer with source schema.</param>
        /// <param name="featureSet">FeatureSet with target schema.</param>
        static private void ConfigureDataTable(Layer layer, FeatureSet featureSet)
        {
            // The schema comes from the first feature's field definitions, so an empty layer gets
            // no columns. Columns are added in field order, which PopulateDataRow depends on since
            // it fills the row by field index.
            Feature feature = layer.GetNextFeature();
            if (feature != null)
            {
                for (int i = 0; i < feature.GetFieldCount(); i++)
                {
                    Type type = MapGdalTypeToNet(feature.GetFieldType(i));
                    DataColumn column = new DataColumn(feature.GetFieldDefnRef(i).GetName(), type);
                    featureSet.DataTable.Columns.Add(column);
                }
            }
            // Rewinds so that ReadFeatures starts again at the first feature instead of the
            // second.
            layer.ResetReading();
        }

        /// <summary>
        ///     Populate a feature's data row with field values of the OGR feature.
        /// </summary>
        /// <param name="row">Data row of FeatureSet feature</param>
        /// <param name="feature">OGR feature</param>
        /// <param name="column">The one field to copy, or null for every field</param>
        static private void PopulateDataRow(DataRow row, Feature feature, object lockObject = null, string column = null)
        {
            int n = feature.GetFieldCount();
            // One slot per field, in column order; fields left out in single-column mode stay null
            // in the array assigned to ItemArray.
            object[] values = new object[n];
            for (int i = 0; i < n; i++)
            {
                if (column != null && feature.GetFieldDefnRef(i).GetName() != column)
                    continue;
                switch (feature.GetFieldType(i))
                {
                    case FieldType.OFTDate:
                    case FieldType.OFTTime:
                    case FieldType.OFTDateTime:
                        {
                            int year, month, day, hour, minute, nTZ;
                            float second;
                            feature.GetFieldAsDateTime(i, out year, out month, out day, out hour, out minute, out second, out nTZ);
                            // A time field has no date parts; its time is kept on 1 January of
                            // year 1.
                            if (feature.GetFieldType(i) == FieldType.OFTTime && feature.IsFieldSetAndNotNull(i))
                                year = month = day = 1;
                            // DateTime rejects impossible parts, e.g. a year, month or day of 0,
                            // or a second that rounds to 60 such as 59.7; the value then becomes
                            // null instead of failing the row.
                            try
                            {
                                values[i] = new DateTime(year, month, day, hour, minute, Convert.ToInt32(second));
                            }
                            catch
                            {
                                values[i] = null;
                            }
                            break;
                        }
                    case FieldType.OFTInteger:
                        {
                            values[i] = feature.GetFieldAsInteger(i);
                            break;
                        }
                    case FieldType.OFTInteger64:
                        {
                            values[i] = feature.GetFieldAsInteger64(i);
                            break;
                        }
                    case FieldType.OFTReal:
                        {
                            values[i] = feature.GetFieldAsDouble(i);
                            break;
                        }
                    case FieldType.OFTString:
                    case FieldType.OFTWideString:
                        {
                            values[i] = feature.GetFieldAsString(i);
                            break;
                        }
                    case FieldType.OFTBinary:
                        {
                            // Binary content isn't copied; the slot stays null.
                            values[i] = null;
                            break;
                        }
                    default:
                        throw new ArgumentOutOfRangeException(string.Format("Unsupported field type: {0}", feature.GetFieldType(i).ToString()));
                }
            }
            // The lock is taken only when a caller passes a lock object; ReadFeatures passes none.
            if (lockObject != null)
            {
                lock (lockObject)
                {
                    row.ItemArray = values;
                }
            }
            else
            {
                row.ItemArray = values;
            }
        }

        static private IEnumerable<Coordinate> GetGeoCoordinates(Geometry geo)
        {
            // A curved geometry is linearised with steps of at most 2 degrees of arc; if the
            // result is a collection, only its first part is read.
            if (geo.HasCurveGeometry(0) == 1)
            {
                geo = geo.GetLinearGeometry(2.0, null);
                if (geo.GetGeometryCount() > 0)
                    geo = geo.GetGeometryRef(0);
            }

            var result = new List<Coordinate>();
            // The buffer is reused for every vertex, and each Coordinate is built from what
            // GetPoint has just written. A geometry with no points of its own, such as a
            // collection, gives an empty list.
            var xyz = new double[5];
            for (int x = 0; x < geo.GetPointCount(); ++x)
            {
                geo.GetPoint(x, xyz);
                result.Add(new Coordinate(xyz));
            }
            return result;
        }


        static private Polygon GetPolygonFromGeo(Geometry geo)
        {
            var geoType = geo.GetGeometryType();
            // Accepts every polygon type and also any geometry that still has curves, so a curve
            // polygon gets through and is linearised ring by ring.
            if (geoType != wkbGeometryType.wkbPolygon && geoType != wkbGeometryType.wkbPolygon25D && geoType != wkbGeometryType.wkbPolygonM && geoType != wkbGeometryType.wkbPolygonZM && geo.HasCurveGeometry(0) == 0)
            {
                throw new System.ArgumentException("Geometry is not a polygon!");
            }

            // Ring 0 is the exterior boundary and every later ring becomes a hole; e.g. 3 rings
            // give an outer ring and 2 holes.
            var exteriorRing = geo.GetGeometryRef(0);
            IEnumerable<Coordinate> coords = GetGeoCoordinates(exteriorRing);
            ILinearRing outer = new LinearRing(coords);

            ILinearRing[] inner = new ILinearRing[geo.GetGeometryCount() - 1];
            for (int i = 1; i < geo.GetGeometryCount(); i++)
            {
                inner[i - 1] = new LinearRing(GetGeoCoordinates(geo.GetGeometryRef(i)));
            }
            return new Polygon(outer, inner);
        }

        static private IBasicGeometry ReadPolygonFeature(Feature sourceFeature, FeatureSet featureSet, ReaderOptions options)
        {
            Geometry ogrGeometry = sourceFeature.GetGeometryRef();
            // A feature without geometry returns null and is skipped by ReadFeatures.
            if (ogrGeometry == null)
                return null;
            // Curved geometry is made linear first, so a curved multipolygon is read as a
            // multipolygon.
            if (ogrGeometry.HasCurveGeometry(0) == 1)
                ogrGeometry = ogrGeometry.GetLinearGeometry(2.0, null);
            var geoType = ogrGeometry.GetGeometryType();
            if (geoType == wkbGeometryType.wkbPolygon || geoType == wkbGeometryType.wkbPolygon25D || geoType == wkbGeometryType.wkbPolygonM || geoType == wkbGeometryType.wkbPolygonZM)
            {
                return GetPolygonFromGeo(ogrGeometry);
            }
            else if (geoType == wkbGeometryType.wkbMultiPolygon || geoType == wkbGeometryType.wkbMultiPolygon25D || geoType == wkbGeometryType.wkbMultiPolygonM || geoType == wkbGeometryType.wkbMultiPolygonZM)
            {
                // Each part goes through GetPolygonFromGeo, which throws for a part that is
                // neither a polygon nor curved.
                var count = ogrGeometry.GetGeometryCount();
                var polys = new Polygon[count];
                for (int i = 0; i < count; i++)
                {
                    polys[i] = GetPolygonFromGeo(ogrGeometry.GetGeometryRef(i));
                }
                return new MultiPolygon(polys);
            }
            else
                throw new Exception("Invalid geometry type");
        }

        static private IBasicGeometry ReadLineFeature(Feature sourceFeature, FeatureSet featureSet, ReaderOptions options)
        {
            if (sourceFeature == null)
                return null;
            Geometry geo = sourceFeature.GetGeometryRef();
            if (geo == null)
                return null;

            if (geo.HasCurveGeometry(0) == 1)
            {
                geo = geo.GetLinearGeometry(2.0, null);
            }
            // After linearising, a multi result has no points of its own; each of its parts
            // becomes a line.
            if (geo.GetPointCount() == 0 && geo.GetGeometryCount() > 0)
            {
                var lines = new LineString[geo.GetGeometryCount()];
                for (int i = 0; i < lines.Length; i++)
                    lines[i] = new LineString(GetGeoCoordinates(geo.GetGeometryRef(i)));
                return new MultiLineString(lines);
            }
            // A single line: its own points form the LineString.
            IEnumerable<Coordinate> coords = GetGeoCoordinates(geo);
            return new LineString(coords);
        }

        static private IBasicGeometry ReadPointFeature(Feature sourceFeature, FeatureSet featureSet, ReaderOptions options)
        {
            Geometry geo = sourceFeature.GetGeometryRef();
            if (geo == null)
                return null;
            // A multipoint has no points of its own, only its parts do.
            var coords = new List<Coordinate>(GetGeoCoordinates(geo));
            for (int i = 0; i < geo.GetGeometryCount(); i++)
                coords.AddRange(GetGeoCoordinates(geo.GetGeometryRef(i)));
            // Even a single point becomes a MultiPoint, which fits the FeatureType.MultiPoint set
            // that Open creates for all point layers.
            return new MultiPoint(coords);
        }

        /// <summary>
        ///     Read features from the source OGR layer.
        /// </summary>
        /// <param name="layer">Source OGR layer</param>
        /// <param name="featureSet">Target FeatureSet</param>
        /// <param name="options">Options</param>
        static private void ReadFeatures(Layer layer, FeatureSet featureSet, ReaderOptions options, ReadFeatureAction featureReader)
        {
            // Cleared here, and PopulateDataRow is called below with no lock object, so rows are
            // filled without locking.
            options.UseLock = false;

            // Cancellation is checked before each feature, so a cancel stops the loop between
            // features and leaves the set partly filled; Open then discards it.
            for (Feature sourceFeature = layer.GetNextFeature(); sourceFeature != null && !options.CancellationToken.IsCancellationRequested; sourceFeature = layer.GetNextFeature())
            {
                IBasicGeometry g = featureReader(sourceFeature, featureSet, options);
                // A feature without geometry is skipped; the features after it are still read.
                if (g == null)
                    continue;
                // The attribute row is filled only after the feature is added, since the row
                // belongs to the added feature.
                var destFeature = featureSet.AddFeature(g);
                if (options.DataReadMode != DataReadMode.None && destFeature != null)
                {
                    // DataReadMode SingleColumn copies only the field named by DataColumn.
                    PopulateDataRow(destFeature.DataRow, sourceFeature, null, options.DataReadMode == DataReadMode.SingleColumn ? options.DataColumn : null);
                }
            }
        }

        /// <summary>
        ///     Read the projection from an OGR layer and set it into a FeatureSet.
        /// </summary>
        static private void SetProjection(FeatureSet featureSet, Layer ogrLayer)
        {
            // A layer without a spatial reference leaves the set's projection unset.
            var spatialRef = ogrLayer.GetSpatialRef();
            if (spatialRef == null)
                return;

            string proj;
            // The reference reaches DotSpatial as a PROJ.4 string.
            spatialRef.ExportToProj4(out proj);
            featureSet.Projection = DotSpatial.Projections.ProjectionInfo.FromProj4String(proj);
        }

        /// <summary>
        ///     Read features with the specified options.
        /// </summary>
        /// <param name="fileName">Name of source file</param>
        /// <param name="layerIndex">Use index 0 for shapefiles or whatever index necessary for the source file</param>
        /// <param name="dataReadMode">How to read attributes</param>
        /// <param name="columnName">Name of the data column to read in case "SingleColumn" was specified for parameter dataReadMode</param>
        /// <param name="cancel">Cancellation token</param>
        /// <returns>FeatureSet with the requested data</returns>
        ///
        public static FeatureSet Open(string fileName, int layerIndex, DataReadMode dataReadMode, string columnName, CancellationToken cancel)
        {
            // If the FileGDB driver can't open the file, the OpenFileGDB driver is tried instead.
            var ogrDriver = Ogr.GetDriverByName("FileGDB");
            DataSource dataSource = ogrDriver.Open(fileName, 0);
            if (dataSource == null)
            {
                ogrDriver = Ogr.GetDriverByName("OpenFileGDB");
                dataSource = ogrDriver.Open(fileName, 0);
            }
            // Closed when Open returns or throws.
            using DataSource openedDataSource = dataSource;
            // layerIndex selects among the source's layers, counting from 0.
            Layer layer = dataSource.GetLayerByIndex(layerIndex);

            FeatureSet fs;
            var options = new ReaderOptions()
            {
                CancellationToken = cancel,
                DataReadMode = dataReadMode,
                DataColumn = columnName
            };

            // Reads the first feature only to record its FID, then rewinds; an empty layer has
            // none and keeps 0.
            var firstFeature = layer.GetNextFeature();
            // GetFID returns a 64-bit id; one beyond the int range makes Convert.ToInt32 throw
            // OverflowException.
            if (firstFeature != null)
                options.FirstFeatureIndex = Convert.ToInt32(firstFeature.GetFID());
            layer.ResetReading();

            // The single and multi forms of a type share one feature set type; any other type,
            // such as wkbUnknown, throws.
            switch (layer.GetGeomType())
            {
                case wkbGeometryType.wkbLineString:
                case wkbGeometryType.wkbLineString25D:
                case wkbGeometryType.wkbLineStringM:
                case wkbGeometryType.wkbLineStringZM:
                case wkbGeometryType.wkbMultiLineString:
                case wkbGeometryType.wkbMultiLineString25D:
                case wkbGeometryType.wkbMultiLineStringM:
                case wkbGeometryType.wkbMultiLineStringZM:
                    {
                        fs = new FeatureSet(FeatureType.Line);
                        // ConfigureDataTable must run before ReadFeatures, because it creates the
                        // columns PopulateDataRow fills and rewinds the layer.
                        ConfigureDataTable(layer, fs);
                        ReadFeatures(layer, fs, options, ReadLineFeature);
                        break;
                    }
                case wkbGeometryType.wkbPolygon:
                case wkbGeometryType.wkbPolygon25D:
                case wkbGeometryType.wkbPolygonM:
                case wkbGeometryType.wkbPolygonZM:
                case wkbGeometryType.wkbMultiPolygon:
                case wkbGeometryType.wkbMultiPolygon25D:
                case wkbGeometryType.wkbMultiPolygonM:
                case wkbGeometryType.wkbMultiPolygonZM:
                    {
                        fs = new FeatureSet(FeatureType.Polygon);
                        ConfigureDataTable(layer, fs);
                        ReadFeatures(layer, fs, options, ReadPolygonFeature);
                        break;
                    }
                case wkbGeometryType.wkbPoint:
                case wkbGeometryType.wkbPoint25D:
                case wkbGeometryType.wkbPointM:
                case wkbGeometryType.wkbPointZM:
                case wkbGeometryType.wkbMultiPoint:
                case wkbGeometryType.wkbMultiPoint25D:
                case wkbGeometryType.wkbMultiPointM:
                case wkbGeometryType.wkbMultiPointZM:
                    {
                        fs = new FeatureSet(FeatureType.MultiPoint);
                        ConfigureDataTable(layer, fs);
                        ReadFeatures(layer, fs, options, ReadPointFeature);
                        break;
                    }
                default:
                    throw new Exception("Unsupported shape type: " + layer.GetGeomType().ToString());
            }
            // The projection is set even for a cancelled read, whose set is then dropped.
            SetProjection(fs, layer);
            // A cancel stops the read at the next feature and gives no result.
            if (cancel.IsCancellationRequested)
                return null;
            return fs;
        }

        /// <summary>
        /// Shortcut that reads the first layer, index 0.
        /// </summary>
        public static FeatureSet Open(string fileName, DataReadMode dataReadMode, string columnName, CancellationToken cancel)
        {
            return Open(fileName, 0, dataReadMode, columnName, cancel);
        }
    }
}
