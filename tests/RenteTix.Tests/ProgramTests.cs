/*
 * Checks the main window at start-up, the one-line text form of GeoFileItem, and how WaitForm runs
 * queued tasks, handles Cancel and reports a failing task. A task joins a wait form by being
 * constructed with it. ShowDialog then runs the tasks in the order they were built, and its result
 * tells how the run ended.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using RenteTix.DotSpatialX;
using Xunit;

namespace RenteTix.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void StartShowsMainWindowWithMapLegendAndMenu()
        {
            TestApp.Ui(f =>
            {
                Assert.True(f.Visible);
                // ColorRamp.All is already filled once the application has started.
                Assert.NotNull(ColorRamp.All);
                Assert.Same(f, f.map.FindForm());
                Assert.Same(f, f.legend.FindForm());
                Assert.True(f.map.Visible && f.legend.Visible);
                Assert.Contains(f.MainMenuStrip.Items.Cast<ToolStripItem>(), i => i.Text == "&Layer");
            });
        }

        [Theory]
        [InlineData(GeoFileType.Esri, GeoType.Features, 0, "roads", "C:\\data\\roads.shp")]
        [InlineData(GeoFileType.FileGdb, GeoType.Features, 3, "wells", "/data/survey|2024.gdb")]
        [InlineData(GeoFileType.Envi, GeoType.ElevationGrid, 0, "", "dem.img")]
        internal void GeoFileItemRoundTripsThroughOneLine(object fileType, object kind, int index, string name, string file)
        {
            GeoFileType type = (GeoFileType)fileType;
            GeoType geoType = (GeoType)kind;
            var item = new GeoFileItem() { FileType = type, GeoType = geoType, LayerIndex = index, LayerName = name, FullFileName = file };
            var line = item.ToString();
            // A newline would break the one-line form, so none may appear.
            Assert.DoesNotContain("\n", line);
            var back = GeoFileItem.FromString(line);
            Assert.Equal(new object[] { type, geoType, index, name, file }, new object[] { back.FileType, back.GeoType, back.LayerIndex, back.LayerName, back.FullFileName });
        }

        [Fact]
        public void WaitFormRunsItsTasksInOrderAndEndsOk()
        {
            var order = new List<string>();
            var result = TestApp.Ui(f =>
            {
                var waitForm = new WaitForm();
                // The task objects are not kept: constructing each with waitForm is enough to
                // queue it.
                new SimpleTask(waitForm, "first", () => order.Add("first"));
                new CancellableGenericTask(waitForm, "second", worker => order.Add("second"));
                new SimpleTask(waitForm, "third", () => order.Add("third"));
                // ShowDialog returns only after the tasks have run, so order is complete when the
                // result comes back.
                return waitForm.ShowDialog(f);
            });
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(new[] { "first", "second", "third" }, order);
        }

        [Fact]
        public void WaitFormCancelButtonStopsTheTasks()
        {
            var ran = new List<string>();
            var result = DialogResult.None;
            TestApp.Run<WaitForm>(f =>
            {
                var waitForm = new WaitForm();
                new CancellableGenericTask(waitForm, "long", worker =>
                {
                    while (!worker.CancellationPending) System.Threading.Thread.Sleep(10);
                    ran.Add("long");
                });
                // This task must never run once the first one was cancelled.
                new SimpleTask(waitForm, "after", () => ran.Add("after"));
                result = waitForm.ShowDialog(f);
            }, waitForm => TestApp.ClickWhenVisible(TestApp.Find<Button>(waitForm, "btnCancel")));
            Assert.Equal(DialogResult.Cancel, result);
            Assert.Equal(new[] { "long" }, ran);
        }

        [Fact]
        public void WaitFormTellsTheErrorAndEndsNeitherOkNorCancel()
        {
            var result = DialogResult.None;
            var messages = TestApp.Run(f =>
            {
                var waitForm = new WaitForm();
                // The exception's message is expected to reach the user unchanged and to be the
                // only message.
                new SimpleTask(waitForm, "failing", () => { throw new InvalidOperationException("disk on fire"); });
                result = waitForm.ShowDialog(f);
            });
            Assert.Equal(new[] { "disk on fire" }, messages);
            Assert.NotEqual(DialogResult.OK, result);
            Assert.NotEqual(DialogResult.Cancel, result);
        }
    }
}
