using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RenteTix.Tests
{
    /// <summary>
    /// Layers made at test time from small text inputs, with gdal-bin's tools.
    /// </summary>
    internal static class TestData
    {
        /// <summary>
        /// Three points in UTM 33N with a name, a class number and a height each.
        /// </summary>
        public static string Points(string folder)
        {
            var json = Path.Combine(folder, "wells.geojson");
            File.WriteAllText(json, "{\"type\":\"FeatureCollection\",\"features\":["
                + PointFeature(1000, 2000, "north", 1, 12.5) + ","
                + PointFeature(3000, 2000, "east", 2, 7.25) + ","
                + PointFeature(1000, 5000, "west", 1, 30) + "]}");
            var shp = Path.Combine(folder, "wells.shp");
            TestApp.Gdal("ogr2ogr", "-f \"ESRI Shapefile\" -a_srs EPSG:32633 \"" + shp + "\" \"" + json + "\"");
            return shp;
        }

        private static string PointFeature(double x, double y, string name, int kind, double height)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "{{\"type\":\"Feature\",\"properties\":{{\"name\":\"{2}\",\"kind\":{3},\"height\":{4}}},\"geometry\":{{\"type\":\"Point\",\"coordinates\":[{0},{1}]}}}}",
                x, y, name, kind, height);
        }

        /// <summary>
        /// A 3 x 2 grid, cell size 10, with values 1 to 6 and one no-data cell, as .tif or .img.
        /// </summary>
        public static string Grid(string folder, string extension)
        {
            var asc = Path.Combine(folder, "dem.asc");
            File.WriteAllText(asc, "ncols 3\nnrows 2\nxllcorner 100\nyllcorner 200\ncellsize 10\nNODATA_value -9999\n1 2 3\n4 -9999 6\n");
            var output = Path.Combine(folder, "dem" + extension);
            TestApp.Gdal("gdal_translate", (extension == ".img" ? "-of ENVI" : "-of GTiff") + " -a_srs EPSG:32633 \"" + asc + "\" \"" + output + "\"");
            return output;
        }

        /// <summary>
        /// A file geodatabase with a line layer "roads" whose second feature has no geometry, a
        /// table "owners" without geometry, and a point layer "wells".
        /// </summary>
        public static string Geodatabase(string folder)
        {
            var json = Path.Combine(folder, "roads.geojson");
            File.WriteAllText(json, "{\"type\":\"FeatureCollection\",\"features\":["
                + "{\"type\":\"Feature\",\"properties\":{\"road\":\"A1\"},\"geometry\":{\"type\":\"LineString\",\"coordinates\":[[0,0],[10,10]]}},"
                + "{\"type\":\"Feature\",\"properties\":{\"road\":\"none\"},\"geometry\":null},"
                + "{\"type\":\"Feature\",\"properties\":{\"road\":\"B2\"},\"geometry\":{\"type\":\"LineString\",\"coordinates\":[[10,10],[20,5]]}}]}");
            var gdb = Path.Combine(folder, "survey.gdb");
            TestApp.Gdal("ogr2ogr", "-f OpenFileGDB -a_srs EPSG:32633 -nlt LINESTRING -nln roads \"" + gdb + "\" \"" + json + "\"");
            var csv = Path.Combine(folder, "owners.csv");
            File.WriteAllText(csv, "owner,road\nLind,A1\n");
            TestApp.Gdal("ogr2ogr", "-f OpenFileGDB -update -nln owners \"" + gdb + "\" \"" + csv + "\"");
            TestApp.Gdal("ogr2ogr", "-f OpenFileGDB -update -a_srs EPSG:32633 -nln wells \"" + gdb + "\" \"" + Points(folder) + "\"");
            return gdb;
        }

        /// <summary>
        /// A file geodatabase with a curved multipolygon beside a feature without geometry
        /// ("lakes"), a two-part line ("pipes"), a multipoint ("sites") and, without projection,
        /// an empty layer ("empty").
        /// </summary>
        public static string MultiPartGeodatabase(string folder)
        {
            var gdb = Path.Combine(folder, "parts.gdb");
            var layers = new[]
            {
                new[] { "lakes", "MULTISURFACE", "\"MULTISURFACE(CURVEPOLYGON(CIRCULARSTRING(0 0,1 1,2 0,1 -1,0 0)),((10 10,10 12,12 12,12 10,10 10)))\"\n2," },
                new[] { "pipes", "MULTILINESTRING", "\"MULTILINESTRING((0 0,10 0),(20 0,30 0))\"" },
                new[] { "sites", "MULTIPOINT", "\"MULTIPOINT((1 1),(2 2))\"" },
                new[] { "empty", "POINT", null },
            };
            foreach (var layer in layers)
            {
                var csv = Path.Combine(folder, layer[0] + ".csv");
                File.WriteAllText(csv, "id,WKT\n" + (layer[2] == null ? "" : "1," + layer[2] + "\n"));
                TestApp.Gdal("ogr2ogr", "-f OpenFileGDB " + (Directory.Exists(gdb) ? "-update " : "") + (layer[2] == null ? "" : "-a_srs EPSG:32633 ")
                    + "-nlt " + layer[1] + " -nln " + layer[0] + " \"" + gdb + "\" \"" + csv + "\"");
            }
            return gdb;
        }

        /// <summary>
        /// Points with ids 0 to count - 1 in a row.
        /// </summary>
        public static string ManyPoints(string folder, int count)
        {
            var csv = Path.Combine(folder, "many.csv");
            File.WriteAllLines(csv, new[] { "x,y,id" }.Concat(Enumerable.Range(0, count).Select(i => i + ",0," + i)));
            File.WriteAllText(Path.ChangeExtension(csv, ".csvt"), "Real,Real,Integer\n");
            var shp = Path.Combine(folder, "many.shp");
            TestApp.Gdal("ogr2ogr", "-f \"ESRI Shapefile\" -oo X_POSSIBLE_NAMES=x -oo Y_POSSIBLE_NAMES=y \"" + shp + "\" \"" + csv + "\"");
            return shp;
        }

        /// <summary>
        /// A file geodatabase with one line layer large enough that a cancel lands while it loads.
        /// </summary>
        public static string LargeGeodatabase(string folder)
        {
            var csv = Path.Combine(folder, "big.csv");
            File.WriteAllLines(csv, new[] { "id,WKT" }.Concat(Enumerable.Range(0, 200000).Select(i => i + ",\"LINESTRING (" + i + " 0," + i + " 1)\"")));
            var gdb = Path.Combine(folder, "big.gdb");
            TestApp.Gdal("ogr2ogr", "-f OpenFileGDB -a_srs EPSG:32633 -nlt LINESTRING \"" + gdb + "\" \"" + csv + "\"");
            return gdb;
        }

        /// <summary>
        /// An Esri TIN folder: four data nodes (heights 10, 12.5, 11, 15), three superpoints, two
        /// triangles inside the data area and three that use a superpoint.
        /// </summary>
        public static string Tin(string folder)
        {
            var tin = Path.Combine(folder, "terrain");
            Directory.CreateDirectory(tin);
            var nodes = new[] { new[] { 0.0, 0, 10 }, new[] { 10.0, 0, 12.5 }, new[] { 0.0, 10, 11 }, new[] { 10.0, 10, 15 },
                new[] { -1e6, -1e6, 0 }, new[] { 1e6, -1e6, 0 }, new[] { 0, 1e6, 0.0 } };
            WriteBigEndian(tin, "tnxy.adf", nodes.SelectMany(n => BitConverter.GetBytes(n[0]).AsEnumerable().Reverse().Concat(BitConverter.GetBytes(n[1]).AsEnumerable().Reverse())));
            WriteBigEndian(tin, "tnz.adf", nodes.SelectMany(n => BitConverter.GetBytes((float)n[2]).AsEnumerable().Reverse()));
            WriteBigEndian(tin, "tnod.adf", Ints(1, 2, 3, 2, 4, 3, 1, 5, 2, 2, 6, 4, 3, 4, 7));
            WriteBigEndian(tin, "thul.adf", Ints(5, 6, 7, -1, 1, 2, 4, 3));
            File.WriteAllText(Path.Combine(tin, "prj.adf"), "PROJCS[\"WGS_1984_UTM_Zone_33N\",GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137.0,298.257223563]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",15.0],PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]");
            return tin;
        }

        private static IEnumerable<byte> Ints(params int[] values)
        {
            return values.SelectMany(v => BitConverter.GetBytes(v).AsEnumerable().Reverse());
        }

        private static void WriteBigEndian(string folder, string name, IEnumerable<byte> bytes)
        {
            File.WriteAllBytes(Path.Combine(folder, name), bytes.ToArray());
        }
    }
}
