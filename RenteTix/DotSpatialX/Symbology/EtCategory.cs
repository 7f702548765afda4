/*
 * Base for a legend category that turns its colour and symbolizer into a DotSpatial point, line or
 * polygon category; subclasses save it as text.
 */
using System.Drawing;
using DotSpatial.Symbology;

namespace RenteTix.DotSpatialX.Symbology
{
    internal abstract class EtCategory
    {
        public Color Color { get; set; }

        public FeatureSymbolizer Symbolizer { get; set; }

        protected virtual void PrepareCategory(FeatureCategory cat)
        {
            cat.SetColor(Color);
            cat.LegendText = ToString();
            cat.ContextMenuItems.Clear();
        }

        public PointCategory CreatePointCategory()
        {
            var cat = new PointCategory();
            PrepareCategory(cat);
            // The as cast gives a null Symbolizer when the stored one is not a point symbolizer;
            // the line and polygon variants work the same way.
            cat.Symbolizer = Symbolizer as IPointSymbolizer;
            return cat;
        }

        public LineCategory CreateLineCategory()
        {
            var cat = new LineCategory();
            PrepareCategory(cat);
            cat.Symbolizer = Symbolizer as ILineSymbolizer;
            return cat;
        }

        public PolygonCategory CreatePolygonCategory()
        {
            var cat = new PolygonCategory();
            PrepareCategory(cat);
            cat.Symbolizer = Symbolizer as IPolygonSymbolizer;
            return cat;
        }

        public abstract string SaveToString();
    }
}
