/*
 * Saves and reopens projects, rejects a file that is not a project, and sends layers to external
 * products found through the current user's registry. Describe condenses a layer, its saved
 * symbology and each category's ARGB colour into one string, so layers before saving and after
 * opening compare as plain text. RegistryRestorer wraps the tests that write registry keys. The
 * send test launches an executable with mono and waits for the file it writes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DotSpatial.Controls;
using DotSpatial.Symbology;
using Microsoft.Win32;
using RenteTix.DotSpatialX.Symbology;
using Xunit;

namespace RenteTix.Tests
{
    public class ProjectTests
    {
        /// <summary>
        /// The folder is resolved five levels above the test output folder, so the test depends on
        /// that layout.
        /// </summary>
        private static readonly string StandInFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/ExternalProduct/bin/Debug/net48"));

        private static string Describe(Workplace.Layer layer)
        {
            // Each category adds its ARGB value and its text, so a colour change shows even when
            // the names match.
            var colours = layer.EtSymbology.Categories.Select(c => c.Color.ToArgb() + "=" + c);
            return layer + " " + layer.EtSymbology.SaveAsString() + string.Join(",", colours);
        }

        [Fact]
        public void SavedProjectOpensWithTheSameLayersCategoriesAndColours()
        {
            var folder = TestApp.NewFolder();
            var wells = SymbologyTests.AddWells();
            Assert.Empty(SymbologyTests.ApplySymbology(wells, 1, "kind"));
            Assert.Empty(TestApp.Run(f => f.AddLayerFiles(new[] { TestData.Grid(folder, ".tif") })));
            var project = Path.Combine(folder, "survey.rtx");
            var before = TestApp.Ui(f =>
            {
                // Describe runs in the same UI call right after saving, so the captured state is
                // what was written.
                f.SaveProject(project);
                return f.workplace.Layers.Select(Describe).ToArray();
            });
            // Raster colours are read separately from the map layer's own symbology, because
            // Describe covers only the layer's EtSymbology.
            var rasterColours = TestApp.Ui(f => ((MapRasterLayer)f.workplace.Layers.Last().MapLayer).Symbology.Categories.Select(c => c.LowColor.ToArgb()).ToArray());

            // NewProject clears the layers first, so everything checked afterwards comes from the
            // file.
            Assert.Empty(TestApp.Run(f => { f.NewProject(); f.OpenProject(project); }));
            TestApp.Ui(f =>
            {
                Assert.Equal(before, f.workplace.Layers.Select(Describe));
                // The window title carries the project file name without its extension.
                Assert.Equal("RenteTix - survey", f.Text);
                Assert.Equal(rasterColours, ((MapRasterLayer)f.workplace.Layers.Last().MapLayer).Symbology.Categories.Select(c => c.LowColor.ToArgb()));
            });
            var reopened = TestApp.Ui(f => f.workplace.Layers.First());
            Assert.IsType<EtUniqueSymbology>(reopened.EtSymbology);
            SymbologyTests.AssertWellsDrawnByCategories(reopened);
            // The reopened categories of the integer field still pick their wells.
            var table = ((DotSpatial.Data.IFeatureSet)reopened.MapLayer.DataSet).DataTable;
            // DataTable.Select with each category's filter must find at least one row, so the
            // reopened values still match the integer field.
            Assert.All(reopened.EtSymbology.Categories.Cast<EtUniqueCategory>(), c => Assert.NotEmpty(table.Select(c.GetFilterExpression())));
        }

        [Fact]
        public void FileThatIsNoProjectTellsTheUserAndKeepsTheLayers()
        {
            var wells = SymbologyTests.AddWells();
            var notes = Path.Combine(TestApp.NewFolder(), "notes.txt");
            File.WriteAllText(notes, "shopping list\nmilk\n");
            var messages = TestApp.Run(f => f.OpenProject(notes));
            // The failed open must leave the existing wells layer as the only layer.
            Assert.Equal(new[] { "Invalid project file!" }, messages);
            Assert.Equal(new[] { wells }, TestApp.Ui(f => f.workplace.Layers.ToArray()));
        }

        [Fact]
        public void SendToProductRunsTheRegisteredProductWithTheLayersLine()
        {
            var wells = SymbologyTests.AddWells();
            using (new RegistryRestorer(@"Software\PrivaLinTechniques\ETSurface"))
            {
                // Running the executable with --register writes its registry entry, and
                // WaitForExit ensures the entry exists before sending.
                using (var register = Process.Start("mono", "\"" + Path.Combine(StandInFolder, "EtSurfaceWin.exe") + "\" --register ETSurface"))
                    register.WaitForExit();
                var received = Path.Combine(StandInFolder, "received.txt");
                // The old file is deleted so that only a new run can satisfy the wait.
                File.Delete(received);

                Assert.Empty(TestApp.Run(f => f.SendToProduct(ExternalProductSupport.EtSurfaceProductName)));
                // The product writes on its own process, so WaitFor polls until the file exists
                // and is not empty.
                TestApp.WaitFor(() => File.Exists(received) && new FileInfo(received).Length > 0 ? received : null);
                // The product receives the layer's one-line text.
                Assert.Equal(wells.ToString(), File.ReadAllText(received));
            }
        }

        [Fact]
        public void SendToProductThatIsNotInstalledTellsTheUser()
        {
            using (new RegistryRestorer(@"Software\PrivaLinTechniques\ETGeoWizards"))
            {
                using (var key = Registry.CurrentUser.CreateSubKey(@"Software\PrivaLinTechniques\ETGeoWizards"))
                    key.SetValue("InstallPath", TestApp.NewFolder());
                var messages = TestApp.Run(f => f.SendToProduct(ExternalProductSupport.EtGeoWizardsProductName));
                Assert.Equal(new[] { "Et GeoWizards is not installed." }, messages);
            }
        }

        /// <summary>
        /// Puts the user's InstallPath of a product back as it was, or deletes the keys that the test made.
        /// </summary>
        private sealed class RegistryRestorer : IDisposable
        {
            private readonly string path, created;
            private readonly object installPath;

            public RegistryRestorer(string path)
            {
                this.path = path;
                // created is the first key in the chain that did not exist yet, checked from the
                // parent down; it is null when both existed.
                created = new[] { @"Software\PrivaLinTechniques", path }.FirstOrDefault(k =>
                {
                    using (var key = Registry.CurrentUser.OpenSubKey(k)) return key == null;
                });
                // A missing key or value leaves installPath null, which Dispose reads as no value
                // before the test.
                using (var key = Registry.CurrentUser.OpenSubKey(path)) installPath = key?.GetValue("InstallPath");
            }

            public void Dispose()
            {
                // Deleting created removes every key the test made, and false keeps the call quiet
                // if it is already gone; otherwise the old value is written back or the new one
                // removed.
                if (created != null) Registry.CurrentUser.DeleteSubKeyTree(created, false);
                else using (var key = Registry.CurrentUser.CreateSubKey(path))
                    if (installPath == null) key.DeleteValue("InstallPath", false);
                    else key.SetValue("InstallPath", installPath);
            }
        }
    }
}
