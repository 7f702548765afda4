/*
 * Drives the main window through TestApp to check that the Symbology dialog rebuilds a layer's
 * EtSymbology and that the map draws each well in its category's colour. It also checks that the
 * attribute table's Filter, Invert and Clear buttons, and closing the table, leave the right
 * records selected on the layer. Every test adds its own layer from a fresh folder, so no test
 * depends on another.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DotSpatial.Data;
using DotSpatial.Symbology;
using DotSpatial.Symbology.Forms;
using DotSpatial.Topology;
using RenteTix.DotSpatialX;
using RenteTix.DotSpatialX.Symbology;
using Xunit;

namespace RenteTix.Tests
{
    public class SymbologyTests
    {
        /// <summary>
        /// Map coordinates of the three wells; AssertWellsDrawnByCategories pairs Wells[i] with
        /// table.Rows[i], so this order must match the order of the layer's records.
        /// </summary>
        private static readonly double[][] Wells = { new[] { 1000.0, 2000 }, new[] { 3000.0, 2000 }, new[] { 1000.0, 5000 } };

        /// <summary>
        /// Opens Symbology... for the legend's layer, picks the type, field and ramp the dialog
        /// offers, and presses OK; returns the messages shown.
        /// </summary>
        internal static System.Collections.Generic.List<string> ApplySymbology(Workplace.Layer layer, int type, string field, int ramp = -1, bool ok = true, int classes = 0)
        {
            // The first lambda acts on the main form and opens the dialog; the second fills in the
            // dialog it opened.
            return TestApp.Run<SymbologyForm>(f =>
            {
                // The command acts on the selected layer, so the layer is selected before the
                // command runs.
                f.map.Layers.SelectedLayer = layer.MapLayer;
                TestApp.Command(f, "&Symbology...");
            }, dialog =>
            {
                TestApp.Find<ComboBox>(dialog, "cbSymbologyType").SelectedIndex = type;
                // A null field leaves the dialog's own field choice untouched.
                if (field != null) TestApp.Find<ComboBox>(dialog, "cbField").SelectedItem = field;
                // A negative ramp keeps the dialog's own ramp choice.
                if (ramp >= 0) TestApp.Find<ComboBox>(dialog, "cbColorRamp").SelectedIndex = ramp;
                // Classify is pressed after the count is set, so the classes are rebuilt with that
                // count before OK.
                if (classes > 0)
                {
                    TestApp.Find<NumericUpDown>(dialog, "nudClasses").Value = classes;
                    TestApp.Find<Button>(dialog, "bClassify").PerformClick();
                }
                // With ok false the dialog is cancelled; the returned messages still show anything
                // reported before that.
                TestApp.Find<Button>(dialog, ok ? "btnOK" : "btnCancel").PerformClick();
            });
        }

        internal static Workplace.Layer AddWells()
        {
            var shp = TestData.Points(TestApp.NewFolder());
            // Single also asserts that adding the file gave exactly one layer.
            return LayerTests.Add(f => f.AddLayerFiles(new[] { shp })).Single();
        }

        /// <summary>
        /// Each well is drawn in the colour of the first category whose filter picks its row.
        /// </summary>
        internal static void AssertWellsDrawnByCategories(Workplace.Layer layer)
        {
            var table = ((IFeatureSet)layer.MapLayer.DataSet).DataTable;
            var categories = ((PointLayer)layer.MapLayer).Symbology.GetCategories().ToList();
            for (int i = 0; i < Wells.Length; i++)
            {
                // A category with an empty filter matches every row, so category order decides the
                // winner, as when the map picks a category.
                var category = categories.First(c => string.IsNullOrEmpty(c.FilterExpression) || table.Select(c.FilterExpression).Contains(table.Rows[i]));
                // The DotSpatial category's index looks up the EtSymbology category, so both lists
                // must have the same length and order.
                var expected = layer.EtSymbology.Categories[categories.IndexOf(category)].Color;
                // ToArgb compares only the colour values; Color equality would also compare
                // whether a colour is named.
                Assert.Equal(expected.ToArgb(), LayerTests.ColorAt(Wells[i][0], Wells[i][1]).ToArgb());
            }
        }

        [Fact]
        public void SingleSymbologyFromTheDialogDrawsWithTheRampsFirstColour()
        {
            var layer = AddWells();
            // Unique values are applied first, so the switch to single symbology below must
            // replace a scheme with several categories; an empty list means no message was shown.
            Assert.Empty(ApplySymbology(layer, 1, "name"));
            Assert.Empty(ApplySymbology(layer, 0, null));
            Assert.IsType<EtSingleSymbology>(layer.EtSymbology);
            // No ramp is chosen, so the expected colour is the first colour of the first ramp.
            Assert.Equal(ColorRamp.All[0][0], layer.EtSymbology.Categories[0].Color);
            AssertWellsDrawnByCategories(layer);
        }

        [Fact]
        public void UniqueValuesFromTheDialogDrawEachNameInItsColour()
        {
            var layer = AddWells();
            Assert.Empty(ApplySymbology(layer, 1, "name"));
            var symbology = Assert.IsType<EtUniqueSymbology>(layer.EtSymbology);
            // Assert.Equal compares sequences in order, so the categories must come out in this
            // order.
            Assert.Equal(new object[] { "north", "east", "west" }, symbology.Categories.Cast<EtUniqueCategory>().Select(c => c.Value));
            Assert.Equal(3, symbology.Categories.Select(c => c.Color).Distinct().Count());
            AssertWellsDrawnByCategories(layer);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("de-DE")]
        public void ClassifiedFromTheDialogDrawsEachHeightInItsClass(string culture)
        {
            var layer = AddWells();
            // The main window's thread runs the command in the test thread's culture.
            var before = Thread.CurrentThread.CurrentCulture;
            // A null culture keeps the current one; de-DE writes decimals with a comma, so the
            // same bounds are expected under both cultures.
            Thread.CurrentThread.CurrentCulture = culture == null ? before : new CultureInfo(culture);
            try
            {
                Assert.Empty(ApplySymbology(layer, 2, "height", -1, true, 7));
            }
            finally
            {
                // Restored in finally so that later tests on this thread keep their culture even
                // if the assertion fails.
                Thread.CurrentThread.CurrentCulture = before;
            }
            var classes = Assert.IsType<EtClassifiedSymbology>(layer.EtSymbology).Categories.Cast<EtClassCategory>().ToList();
            // These are the bounds expected from seven classes over the wells' heights.
            Assert.Equal(7.25, classes.First().Min);
            Assert.Equal(30, classes.Last().Max);
            AssertWellsDrawnByCategories(layer);
            // The three heights fall in three different classes.
            Assert.Equal(3, Wells.Select(w => LayerTests.ColorAt(w[0], w[1])).Distinct().Count());
        }

        [Fact]
        public void ClassifiedOfALayerWithoutRecordsGivesOneClass()
        {
            // A layer with no records must still give one class and no message.
            var layer = LayerTests.Add(f => f.AddLayerFiles(new[] { TestData.ManyPoints(TestApp.NewFolder(), 0) })).Single();
            Assert.Empty(ApplySymbology(layer, 2, "id"));
            Assert.Single(layer.EtSymbology.Categories);
        }

        [Fact]
        public void UniqueValuesOverAHundredOpenAgainInTheDialog()
        {
            var layer = LayerTests.Add(f => f.AddLayerFiles(new[] { TestData.ManyPoints(TestApp.NewFolder(), 101) })).Single();
            Assert.Empty(ApplySymbology(layer, 1, "id"));
            Assert.Equal(101, layer.EtSymbology.Categories.Count);
            // Reopening the dialog and cancelling must work with more than a hundred categories
            // and show no message.
            Assert.Empty(ApplySymbology(layer, 1, "id", -1, false));
        }

        [Fact]
        public void ClassifiedWithoutNumericFieldTellsTheUserAndKeepsTheSymbology()
        {
            var gdb = TestData.Geodatabase(TestApp.NewFolder());
            var roads = LayerTests.Add(f => f.AddFileGeodatabase(gdb)).First();
            var before = roads.EtSymbology;
            // No field is chosen because the layer has none that is numeric; the dialog is then
            // cancelled.
            var messages = ApplySymbology(roads, 2, null, -1, false);
            Assert.Equal(new[] { "Classified symbology requires a numeric data field." }, messages);
            // Same checks that the layer keeps the very same symbology object.
            Assert.Same(before, roads.EtSymbology);
        }

        [Fact]
        public void AttributeTableFilterInvertAndClearDriveTheLayerSelection()
        {
            var layer = AddWells();
            var featureLayer = (FeatureLayer)layer.MapLayer;
            // TestApp.Ui runs the lambda on the window's thread and returns its result.
            var form = TestApp.Ui(f =>
            {
                f.map.Layers.SelectedLayer = layer.MapLayer;
                TestApp.Command(f, "A&ttribute Table...");
                return f.OwnedForms.OfType<ViewAttributeDataForm>().Single();
            });
            // Toolbar buttons are found by their text; Single fails if a text is missing or
            // appears twice.
            Func<string, ToolStripItem> item = text => form.Controls.OfType<ToolStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>()).Single(i => i.Text == text);
            Func<string> status = () => TestApp.Ui(f => form.Controls.OfType<StatusStrip>().Single().Items[0].Text);
            // Sorted by name, the grid shows the wells 1, 0, 2.
            var grid = TestApp.Find<DataGridView>(form, "dataGridView");
            // Sorting makes grid positions differ from record numbers, so the selected grid rows
            // are compared by name.
            TestApp.Ui(f => grid.Sort(grid.Columns["name"], ListSortDirection.Ascending));

            TestApp.Run<SQLExpressionDialog>(f => item("Filter Selection").PerformClick(), dialog =>
            {
                TestApp.Find<TextBox>(dialog, "txtExpression").Text = "[height] > 10";
                TestApp.Find<Button>(dialog, "btnOK").PerformClick();
            });
            // The order is fixed before comparing, since the selection's order is not.
            Assert.Equal(new[] { 0, 2 }, featureLayer.Selection.OrderBy(i => i).ToArray());
            Assert.Equal(new[] { "north", "west" }, TestApp.Ui(f => grid.SelectedRows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["name"].Value).OrderBy(n => n).ToArray()));
            Assert.Equal("Selected 2 of 3 records.", status());

            TestApp.Ui(f => item("Invert Selection").PerformClick());
            // Inverting the selection {0, 2} out of three records leaves {1}.
            Assert.Equal(new[] { 1 }, featureLayer.Selection.ToArray());
            Assert.Equal("Selected 1 of 3 records.", status());

            TestApp.Ui(f => item("Clear Selection").PerformClick());
            Assert.Equal(0, featureLayer.Selection.Count);
            Assert.Equal("Selected 0 of 3 records.", status());
            TestApp.Ui(f => form.Close());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ClosingTheAttributeTableKeepsTheSelectionMadeOnTheMap(bool selectedOnly)
        {
            var layer = AddWells();
            var featureLayer = (FeatureLayer)layer.MapLayer;
            var form = TestApp.Ui(f =>
            {
                TestApp.Command(f, "&Select");
                // The click at (3000, 2000) hits Wells[1], so record 1 is selected before the
                // table opens.
                TestApp.Click(f.map, MouseButtons.Left, f.map.ProjToPixel(new Coordinate(3000, 2000)));
                f.map.Layers.SelectedLayer = layer.MapLayer;
                TestApp.Command(f, "A&ttribute Table...");
                return f.OwnedForms.OfType<ViewAttributeDataForm>().Single();
            });
            TestApp.Ui(f =>
            {
                // With the selected-only view on or off, closing the table must keep the map's
                // selection.
                if (selectedOnly) TestApp.Find<ToolStrip>(form, "toolStrip").Items["tsbSelectedOnly"].PerformClick();
                form.Close();
            });
            Assert.Equal(new[] { 1 }, TestApp.Ui(f => featureLayer.Selection.ToArray()));
        }
    }
}
