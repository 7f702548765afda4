/*
 * Drives the main form through TestApp to add shapefiles, rasters, file geodatabases and TINs,
 * then checks the resulting workplace layers, their data sets and the colour the map paints. Add
 * starts a new project, runs the command on the UI thread, requires that no message was shown and
 * returns the workplace layers. ColorAt repaints and samples the map buffer, so symbology colours
 * are compared with real pixels. Each test builds its own data in a fresh folder from TestData.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DotSpatial.Controls;
using DotSpatial.Data;
using DotSpatial.Topology;
using RenteTix.DotSpatialX.Symbology;
using Xunit;

namespace RenteTix.Tests
{
    public class LayerTests
    {
        internal static Workplace.Layer[] Add(System.Action<MainForm> command)
        {
            // An empty message list is the success condition: any error the form reports to the
            // user fails the test here.
            Assert.Empty(TestApp.Run(f => { f.NewProject(); command(f); }));
            return TestApp.Ui(f => f.workplace.Layers.ToArray());
        }

        /// <summary>
        /// The colour the map draws at the coordinate, after a repaint.
        /// </summary>
        internal static Color ColorAt(double x, double y)
        {
            return TestApp.Ui(f =>
            {
                // Refresh comes before the lookup so the buffer image holds the current layers;
                // ProjToPixel turns the map coordinate into the buffer pixel to read.
                f.map.Refresh();
                var pixel = f.map.ProjToPixel(new Coordinate(x, y));
                return f.map.MapFrame.BufferImage.GetPixel(pixel.X, pixel.Y);
            });
        }

        [Fact]
        public void AddLayerOpensShapefileWithAttributesInItsSymbologyColour()
        {
            var shp = TestData.Points(TestApp.NewFolder());
            var layer = Add(f => f.AddLayerFiles(new[] { shp })).Single();

            Assert.Equal(GeoFileType.Esri, layer.FileType);
            Assert.IsType<MapPointLayer>(layer.MapLayer);
            var features = (IFeatureSet)layer.MapLayer.DataSet;
            Assert.Equal(new[] { "north", "east", "west" }, features.DataTable.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["name"]));
            Assert.Equal(new[] { 12.5, 7.25, 30 }, features.DataTable.Rows.Cast<System.Data.DataRow>().Select(r => (double)r["height"]));
            // The second point, at (3000, 2000), is the one ColorAt samples at the end of this
            // test.
            Assert.Equal(3000, features.Features[1].BasicGeometry.Coordinates[0].X);
            Assert.False(features.Projection.IsLatLon);
            var symbology = Assert.IsType<EtSingleSymbology>(layer.EtSymbology);
            Assert.Contains(layer.MapLayer, TestApp.Ui(f => f.map.Layers.ToList()));
            // Colours are compared as ARGB integers because Color equality also compares how the
            // colour was named.
            Assert.Equal(symbology.Categories[0].Color.ToArgb(), ColorAt(3000, 2000).ToArgb());
        }

        [Theory]
        [InlineData(".img", GeoFileType.Envi)]
        [InlineData(".tif", GeoFileType.GeoTiff)]
        internal void AddLayerOpensRasterWithStatisticsAndClassifiedColours(string extension, object type)
        {
            var file = TestData.Grid(TestApp.NewFolder(), extension);
            var layer = Add(f => f.AddLayerFiles(new[] { file })).Single();

            Assert.Equal(type, layer.FileType);
            Assert.Equal(GeoType.ElevationGrid, layer.GeoType);
            var raster = (IRaster)layer.MapLayer.DataSet;
            // The statistics are read straight after loading, without any call to compute them, so
            // loading must have filled them in.
            Assert.Equal(new[] { 1.0, 6.0, 3.2 }, new[] { raster.Minimum, raster.Maximum, raster.Mean });
            // Value is indexed by row then column, so this reads row 1, column 0.
            Assert.Equal(4.0, raster.Value[1, 0]);
            var symbology = Assert.IsType<EtClassifiedSymbology>(layer.EtSymbology);
            // The classified categories span the whole value range, from the minimum 1 in the
            // first to the maximum 6 in the last.
            Assert.Equal(1, ((EtClassCategory)symbology.Categories.First()).Min);
            Assert.Equal(6, ((EtClassCategory)symbology.Categories.Last()).Max);
            Assert.Equal(symbology.Categories[0].Color.ToArgb(), ColorAt(105, 215).ToArgb());
        }

        [Fact]
        public void AddFileGeodatabaseLoadsEveryFeatureLayerPassesOverTablesAndKeepsFeaturesAfterOneWithoutGeometry()
        {
            var gdb = TestData.Geodatabase(TestApp.NewFolder());
            var layers = Add(f => f.AddFileGeodatabase(gdb));

            Assert.Equal(new[] { "roads", "wells" }, layers.Select(l => l.LayerName));
            // LayerIndex keeps the position within the geodatabase, so the passed-over table at
            // position 1 leaves a gap between roads at 0 and wells at 2.
            Assert.Equal(new[] { 0, 2 }, layers.Select(l => l.LayerIndex));
            Assert.All(layers, l => Assert.Equal(GeoFileType.FileGdb, l.FileType));
            var roads = (IFeatureSet)layers[0].MapLayer.DataSet;
            Assert.Equal("roads", roads.Name);
            Assert.Equal(new[] { "A1", "B2" }, roads.DataTable.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["road"]));
            Assert.Equal(20, roads.Features[1].BasicGeometry.Coordinates[1].X);
            // wells still has three features, so reading goes on after the one without geometry.
            Assert.Equal(3, ((IFeatureSet)layers[1].MapLayer.DataSet).Features.Count);
        }

        [Fact]
        public void AddFileGeodatabaseReadsEveryPartOfMultiAndCurvedFeaturesAndEmptyLayers()
        {
            var gdb = TestData.MultiPartGeodatabase(TestApp.NewFolder());
            var sets = Add(f => f.AddFileGeodatabase(gdb)).Select(l => (IFeatureSet)l.MapLayer.DataSet).ToArray();

            Assert.Equal(new[] { "lakes", "pipes", "sites", "empty" }, sets.Select(s => s.Name));
            // Both parts of the lake come back as separate polygons, and neither is taken for a
            // hole.
            var lakes = Assert.IsType<MultiPolygon>(sets[0].Features.Single().BasicGeometry);
            Assert.Equal(2, lakes.Polygons.Length);
            Assert.All(lakes.Polygons, p => Assert.Empty(p.Holes));
            // pipes is one feature with two parts of two coordinates each.
            Assert.Equal(new[] { 2, 2 }, sets[1].Features.Single().BasicGeometry.Parts.Select(p => p.Count));
            Assert.Equal(new[] { 1.0, 2 }, sets[2].Features.Single().BasicGeometry.Coordinates.Select(c => c.X));
            // A layer with no features still yields an empty feature set rather than being
            // dropped, which keeps four names above.
            Assert.Empty(sets[3].Features);
        }

        [Fact]
        public void CancelOnTheWaitFormStopsGeodatabaseLoad()
        {
            var gdb = TestData.LargeGeodatabase(TestApp.NewFolder());
            var messages = TestApp.Run<WaitForm>(f => { f.NewProject(); f.AddFileGeodatabase(gdb); },
                waitForm => TestApp.ClickWhenVisible(TestApp.Find<Button>(waitForm, "btnCancel")));
            Assert.Empty(messages);
            // Cancelling is not an error, so no message is shown, and the load adds no layer at
            // all.
            Assert.Empty(TestApp.Ui(f => f.workplace.Layers.ToArray()));
        }

        [Fact]
        public void AddTinLoadsDataAreaTrianglesWithTheirHighestNode()
        {
            var tin = TestData.Tin(TestApp.NewFolder());
            var layer = Add(f => f.AddTin(tin)).Single();

            Assert.Equal(GeoFileType.EsriTin, layer.FileType);
            Assert.IsType<MapPolygonLayer>(layer.MapLayer);
            var triangles = (IFeatureSet)layer.MapLayer.DataSet;
            // Each triangle carries the height of its highest node in the Height field: 12.5 and
            // 15 for the two triangles.
            Assert.Equal(new[] { 12.5, 15 }, triangles.DataTable.Rows.Cast<System.Data.DataRow>().Select(r => (double)r["Height"]));
            Assert.False(triangles.Projection.IsLatLon);
            Assert.Equal(layer.EtSymbology.Categories[0].Color.ToArgb(), ColorAt(3, 3).ToArgb());

            // Without prj.adf the TIN still loads.
            System.IO.File.Delete(System.IO.Path.Combine(tin, "prj.adf"));
            // Add starts a new project, so this counts only the reloaded TIN's two triangles.
            Assert.Equal(2, ((IFeatureSet)Add(f => f.AddTin(tin)).Single().MapLayer.DataSet).Features.Count);
        }

        [Fact]
        public void RemoveLayerTakesTheLegendsLayerOffMapAndWorkplace()
        {
            var folder = TestApp.NewFolder();
            var files = new[] { TestData.Points(folder), TestData.Grid(folder, ".tif") };
            var layers = Add(f => f.AddLayerFiles(files));

            TestApp.Ui(f =>
            {
                // RemoveSelectedLayer acts on the map's selected layer, and both checks run in the
                // same UI call right after the removal.
                f.map.Layers.SelectedLayer = layers[1].MapLayer;
                f.RemoveSelectedLayer();
                Assert.Equal(new[] { layers[0] }, f.workplace.Layers);
                Assert.Equal(new[] { layers[0].MapLayer }, f.map.Layers);
            });
        }

        [Fact]
        public void FileThatIsNoLayerTellsTheUserAndTheWindowStaysUsable()
        {
            var folder = TestApp.NewFolder();
            var bad = System.IO.Path.Combine(folder, "notes.shp");
            System.IO.File.WriteAllText(bad, "not a shapefile");
            // Run is used instead of Add because a message is expected here.
            var messages = TestApp.Run(f => { f.NewProject(); f.AddLayerFiles(new[] { bad }); });
            Assert.Single(messages);
            Assert.Contains("notes", messages[0]);
            Assert.Empty(TestApp.Ui(f => f.workplace.Layers.ToArray()));

            // A good shapefile still loads after the failure, so the form is still usable.
            Assert.Single(Add(f => f.AddLayerFiles(new[] { TestData.Points(folder) })));
        }
    }
}
