// Stand-in for the DotSpatial symbology library (not served by any registry here): legend items,
// categories and schemes, written from RenteTix's callers. Each serialized class has a public
// parameterless constructor; computed members are get-only so the serializer skips them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace DotSpatial.Symbology
{
    public abstract class LegendItem
    {
        public string LegendText { get; set; }

        /// <summary>
        /// Paints the item's legend swatch into the rectangle.
        /// </summary>
        public abstract void DrawSwatch(Graphics g, Rectangle target);
    }

    /// <summary>
    /// A numeric interval: the minimum is inclusive and the maximum exclusive unless
    /// MaxIsInclusive is set.
    /// </summary>
    public class CategoryRange
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public bool MaxIsInclusive { get; set; }

        /// <summary>
        /// A filter over the field text as given, with the numbers in the current culture, e.g.
        /// "[val] >= 2.5 AND [val] &lt;= 7".
        /// </summary>
        public string ToExpression(string field)
        {
            return string.Format("{0} >= {1} AND {0} {2} {3}",
                field, Minimum, MaxIsInclusive ? "<=" : "<", Maximum);
        }

        public override string ToString()
        {
            return Minimum + " - " + Maximum;
        }
    }

    public abstract class FeatureCategory : LegendItem
    {
        private readonly CategoryRange range = new CategoryRange();
        private readonly List<ToolStripItem> contextMenuItems = new List<ToolStripItem>();

        /// <summary>
        /// A DataTable.Select filter; empty takes every row no earlier category took.
        /// </summary>
        public string FilterExpression { get; set; }

        public double Minimum { get { return range.Minimum; } set { range.Minimum = value; } }
        public double Maximum { get { return range.Maximum; } set { range.Maximum = value; } }
        public CategoryRange Range { get { return range; } }
        public List<ToolStripItem> ContextMenuItems { get { return contextMenuItems; } }

        public FeatureSymbolizer Symbolizer { get { return GetSymbolizer(); } }

        protected abstract FeatureSymbolizer GetSymbolizer();

        public void SetColor(Color color)
        {
            if (Symbolizer != null) Symbolizer.SetColor(color);
        }

        public override void DrawSwatch(Graphics g, Rectangle target)
        {
            if (Symbolizer != null) Symbolizer.Draw(g, target);
        }
    }

    public class PointCategory : FeatureCategory
    {
        public new IPointSymbolizer Symbolizer { get; set; }

        public PointCategory()
        {
            Symbolizer = new PointSymbolizer();
        }

        protected override FeatureSymbolizer GetSymbolizer() { return Symbolizer as FeatureSymbolizer; }
    }

    public class LineCategory : FeatureCategory
    {
        public new ILineSymbolizer Symbolizer { get; set; }

        public LineCategory()
        {
            Symbolizer = new LineSymbolizer();
        }

        protected override FeatureSymbolizer GetSymbolizer() { return Symbolizer as FeatureSymbolizer; }
    }

    public class PolygonCategory : FeatureCategory
    {
        public new IPolygonSymbolizer Symbolizer { get; set; }

        public PolygonCategory()
        {
            Symbolizer = new PolygonSymbolizer();
        }

        protected override FeatureSymbolizer GetSymbolizer() { return Symbolizer as FeatureSymbolizer; }
    }

    public abstract class Scheme
    {
        public abstract void ClearCategories();

        public abstract IEnumerable<LegendItem> GetLegendItems();
    }

    public abstract class FeatureScheme : Scheme
    {
        private readonly List<FeatureCategory> categories = new List<FeatureCategory>();

        public List<FeatureCategory> Categories { get { return categories; } }

        public IEnumerable<FeatureCategory> GetCategories()
        {
            return categories;
        }

        public override void ClearCategories()
        {
            categories.Clear();
        }

        public override IEnumerable<LegendItem> GetLegendItems()
        {
            return categories;
        }
    }

    public class PointScheme : FeatureScheme
    {
        public PointScheme()
        {
            Categories.Add(new PointCategory());
        }

        public void AddCategory(PointCategory category)
        {
            Categories.Add(category);
        }
    }

    public class LineScheme : FeatureScheme
    {
        public LineScheme()
        {
            Categories.Add(new LineCategory());
        }

        public void AddCategory(LineCategory category)
        {
            Categories.Add(category);
        }
    }

    public class PolygonScheme : FeatureScheme
    {
        public PolygonScheme()
        {
            Categories.Add(new PolygonCategory());
        }

        public void AddCategory(PolygonCategory category)
        {
            Categories.Add(category);
        }
    }

    /// <summary>
    /// Cells from Minimum to Maximum (both inclusive) get a colour blended from LowColor to
    /// HighColor by their place in the range.
    /// </summary>
    public class ColorCategory : LegendItem
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public Color LowColor { get; set; }
        public Color HighColor { get; set; }

        public ColorCategory()
        {
        }

        public ColorCategory(double min, double max, Color low, Color high)
        {
            Minimum = min;
            Maximum = max;
            LowColor = low;
            HighColor = high;
        }

        public bool Contains(double value)
        {
            return value >= Minimum && value <= Maximum;
        }

        public Color GetColor(double value)
        {
            double t = Maximum > Minimum ? (value - Minimum) / (Maximum - Minimum) : 0;
            t = Math.Max(0, Math.Min(1, t));
            Func<int, int, int> mix = (a, b) => (int)Math.Round(a + (b - a) * t);
            return Color.FromArgb(mix(LowColor.A, HighColor.A), mix(LowColor.R, HighColor.R),
                mix(LowColor.G, HighColor.G), mix(LowColor.B, HighColor.B));
        }

        public override void DrawSwatch(Graphics g, Rectangle target)
        {
            var r = Rectangle.Inflate(target, -2, -2);
            using (var brush = new LinearGradientBrush(r, LowColor, HighColor, LinearGradientMode.Vertical))
            {
                g.FillRectangle(brush, r);
            }
        }
    }

    public class ColorScheme : Scheme
    {
        private readonly List<ColorCategory> categories = new List<ColorCategory>();

        public List<ColorCategory> Categories { get { return categories; } }

        public void AddCategory(ColorCategory category)
        {
            categories.Add(category);
        }

        public override void ClearCategories()
        {
            categories.Clear();
        }

        public override IEnumerable<LegendItem> GetLegendItems()
        {
            return categories;
        }

        /// <summary>
        /// The colour of the first category holding the value; false when none does.
        /// </summary>
        public bool TryGetColor(double value, out Color color)
        {
            var category = categories.FirstOrDefault(c => c.Contains(value));
            color = category == null ? Color.Empty : category.GetColor(value);
            return category != null;
        }
    }
}
