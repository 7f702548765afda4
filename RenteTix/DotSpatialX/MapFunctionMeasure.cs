/*
 * Base map tool that collects clicked map coordinates into a measure, draws a marker at each
 * vertex and sends a text result through ReportMeasure. Left mouse-ups add vertices, and a right
 * click or a double click ends the measure. While a measure is open, mouse moves refresh the live
 * result. Derived classes decide how many vertices a measure needs and how the text is formatted.
 * MapX sets SaveState around a middle-button pan, so activation changes during the pan keep the
 * points.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DotSpatial.Controls;
using DotSpatial.Symbology;
using DotSpatial.Topology;

namespace RenteTix.DotSpatialX
{
    internal abstract class MapFunctionMeasure : MapFunction, IStateful
    {
        public delegate void ReportMeasureDelegate(string text);

        /// <summary>
        /// Vertices in geographic coordinates, in click order; subclasses read this list directly
        /// for lengths, areas and drawing.
        /// </summary>
        protected List<Coordinate> Coordinates;

        protected Point CurrentMousePosition;
        protected Coordinate CurrentMouseGeoPosition;
        protected Color OutlineColor = Color.FromArgb(96, SystemColors.Highlight);
        protected Color FillColor = Color.FromArgb(96, SystemColors.HighlightText);

        public MapFunctionMeasure(IMap map)
            : base(map)
        {
            Coordinates = new List<Coordinate>();
            // Starting as completed makes the first left click clear the list and open a new
            // measure.
            Completed = true;

            YieldStyle = YieldStyles.LeftButton | YieldStyles.RightButton;

            var c = Map as Control;
            if (null != c) c.MouseLeave += map_MouseLeave;
        }

        protected bool Completed { get; set; }

        /// <summary>
        /// Set by a double click so that the left mouse-up following it adds no second vertex at
        /// the same spot.
        /// </summary>
        protected bool LastLeftClickIsDouble { get; set; }

        /// <summary>
        /// While true, activation and deactivation keep the current vertices instead of clearing
        /// them.
        /// </summary>
        protected bool SaveState { get; set; }

        public event ReportMeasureDelegate ReportMeasure;

        public void Clear()
        {
            Coordinates.Clear();
            DoReportMeasure();
            Map.Invalidate();
        }

        /// <summary>
        /// Ends a measure. A result too short to measure is dropped; a finished one stays on the
        /// map and in the report until the next click starts a new one.
        /// </summary>
        private void EndFunction()
        {
            Completed = true;

            // For example, a distance measure with one vertex is dropped here, while one with
            // three vertices stays.
            if (ShouldClearOnComplete()) Coordinates.Clear();
            // Pinning the mouse position to the last vertex makes a distance measure report a
            // current segment of 0 and a total equal to the finished polyline.
            if (Coordinates.Any()) CurrentMouseGeoPosition = Coordinates.Last();
            // The mouse-up that ends every right or double click reports and redraws.
        }

        private void map_MouseLeave(object sender, EventArgs e)
        {
            Map.Invalidate();
        }

        #region Overrides of MapFunction

        protected override void OnActivate()
        {
            if (!SaveState) Clear();
            base.OnActivate();
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            if (!SaveState) Clear();
        }

        protected override void OnUnload()
        {
            base.OnUnload();
            Map.Invalidate();
        }

        protected override void OnMouseUp(GeoMouseArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The flag is checked before adding, so a double click leaves only the vertex from
                // its first click.
                if (!LastLeftClickIsDouble)
                {
                    // A click after a finished measure starts a fresh one instead of extending the
                    // old vertices.
                    if (Completed)
                    {
                        Coordinates.Clear();
                        Completed = false;
                    }

                    Coordinates.Add(e.GeographicLocation);
                }
                else
                {
                    LastLeftClickIsDouble = false;
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                EndFunction();
            }

            Map.Invalidate();

            DoReportMeasure();

            base.OnMouseUp(e);
        }

        protected override void OnMouseDoubleClick(GeoMouseArgs e)
        {
            EndFunction();
            LastLeftClickIsDouble = true;
        }

        protected override void OnMouseMove(GeoMouseArgs e)
        {
            base.OnMouseMove(e);
            CurrentMousePosition = e.Location;
            CurrentMouseGeoPosition = e.GeographicLocation;

            if (!Completed)
            {
                DoReportMeasure();
                Map.Invalidate();
            }
        }

        protected override void OnDraw(MapDrawArgs e)
        {
            // Subclasses call this last, so the vertex markers paint over their lines and fills.
            base.OnDraw(e);

            using (var outlinePen = new Pen(OutlineColor, 3))
            using (var fillPen = new Pen(FillColor, 1))
            {
                foreach (var point in GetPointsFromCoordinates())
                {
                    // Each vertex gets a 5 by 5 ring in the 3-pixel outline pen and a 3 by 3 ring
                    // in the fill pen, both around the same pixel.
                    e.Graphics.DrawEllipse(outlinePen, point.X - 2, point.Y - 2, 5, 5);
                    e.Graphics.DrawEllipse(fillPen, point.X - 1, point.Y - 1, 3, 3);
                }
            }
        }

        #endregion

        protected void DoReportMeasure()
        {
            if (null != ReportMeasure) ReportMeasure(GetMeasure());
        }

        protected Point[] GetPointsFromCoordinates()
        {
            // Vertices are projected to pixels on every call, so the markers follow pans and
            // zooms.
            var points = Coordinates.Select(c => Map.ProjToPixel(c));
            return points.ToArray();
        }

        protected abstract bool ShouldClearOnComplete();

        protected abstract string GetMeasure();

        #region Implementation of IStateful

        void IStateful.SaveState(bool save)
        {
            SaveState = save;
        }

        #endregion
    }
}
