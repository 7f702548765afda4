// Stand-in for the DotSpatial controls library (not served by any registry here): a plain legend
// that lists the map's layers and their categories, written from RenteTix's callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DotSpatial.Symbology;

namespace DotSpatial.Controls
{
    /// <summary>
    /// One line per layer, top layer first, each followed by a line per category with its
    /// swatch. A click on a line makes its layer the map's selected layer.
    /// </summary>
    public class Legend : ScrollableControl
    {
        private const int RowHeight = 20;
        private const int Indent = 16;
        private Map map;

        public Legend()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
            AutoScroll = true;
        }

        internal void SetMap(Map value)
        {
            if (map != null) map.Layers.Changed -= Layers_Changed;
            map = value;
            if (map != null) map.Layers.Changed += Layers_Changed;
            Layers_Changed(this, EventArgs.Empty);
        }

        private void Layers_Changed(object sender, EventArgs e)
        {
            AutoScrollMinSize = new Size(0, Rows().Count * RowHeight);
            Invalidate();
        }

        /// <summary>
        /// The legend's lines in order: a layer line has a null item.
        /// </summary>
        private List<KeyValuePair<IMapLayer, LegendItem>> Rows()
        {
            var rows = new List<KeyValuePair<IMapLayer, LegendItem>>();
            if (map == null) return rows;
            foreach (var layer in map.Layers.Reverse())
            {
                rows.Add(new KeyValuePair<IMapLayer, LegendItem>(layer, null));
                var featureLayer = layer as FeatureLayer;
                var rasterLayer = layer as MapRasterLayer;
                Scheme scheme = featureLayer != null ? (Scheme)featureLayer.Scheme : rasterLayer != null ? rasterLayer.Symbology : null;
                if (scheme == null) continue;
                rows.AddRange(scheme.GetLegendItems().Select(item => new KeyValuePair<IMapLayer, LegendItem>(layer, item)));
            }
            return rows;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            g.Clear(BackColor);
            int y = AutoScrollPosition.Y;
            foreach (var row in Rows())
            {
                var layer = row.Key;
                if (y + RowHeight < 0 || y > ClientSize.Height)
                {
                    y += RowHeight;
                    continue;
                }
                if (row.Value == null)
                {
                    var bounds = new Rectangle(0, y, ClientSize.Width, RowHeight);
                    bool selected = map.Layers.SelectedLayer == layer;
                    if (selected) g.FillRectangle(SystemBrushes.Highlight, bounds);
                    TextRenderer.DrawText(g, layer.LegendText, Font, bounds, selected ? SystemColors.HighlightText : ForeColor,
                        TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                }
                else
                {
                    row.Value.DrawSwatch(g, new Rectangle(Indent, y + 2, RowHeight - 4, RowHeight - 4));
                    TextRenderer.DrawText(g, row.Value.LegendText, Font, new Rectangle(Indent + RowHeight, y, Math.Max(0, ClientSize.Width - Indent - RowHeight), RowHeight),
                        ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                }
                y += RowHeight;
            }
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            var rows = Rows();
            int index = (e.Y - AutoScrollPosition.Y) / RowHeight;
            // A click here only selects the layer; the DotSpatial legend also draws check boxes
            // that switch layer visibility, and lets its nodes expand and collapse.
            if (map != null && index >= 0 && index < rows.Count) map.Layers.SelectedLayer = rows[index].Key;
        }
    }
}
