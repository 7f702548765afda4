// Stand-in for the DotSpatial symbology library (not served by any registry here): point, line
// and polygon symbolizers that keep a colour and a size, written from RenteTix's callers.
using System;
using System.Drawing;

namespace DotSpatial.Symbology
{
    public enum PointShape
    {
        Rectangle,
        Ellipse
    }

    public interface IPointSymbolizer
    {
        Color Color { get; set; }
        PointShape Shape { get; set; }
        double Size { get; set; }
    }

    public interface ILineSymbolizer
    {
        Color Color { get; set; }
        double Width { get; set; }
    }

    public interface IPolygonSymbolizer
    {
        Color FillColor { get; set; }
        Color OutlineColor { get; set; }
        double OutlineWidth { get; set; }
    }

    public static class ColorExtensions
    {
        /// <summary>
        /// Scales each colour channel down by the fraction; the alpha stays.
        /// </summary>
        public static Color Darker(this Color color, float amount)
        {
            float f = Math.Max(0f, Math.Min(1f, 1f - amount));
            return Color.FromArgb(color.A, (int)(color.R * f), (int)(color.G * f), (int)(color.B * f));
        }
    }

    /// <summary>
    /// Sizes and widths are in screen pixels.
    /// </summary>
    public abstract class FeatureSymbolizer : ICloneable
    {
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Paints a legend swatch into the rectangle.
        /// </summary>
        public abstract void Draw(Graphics g, Rectangle target);

        internal abstract void SetColor(Color color);
    }

    public class PointSymbolizer : FeatureSymbolizer, IPointSymbolizer
    {
        public Color Color { get; set; }
        public PointShape Shape { get; set; }
        public double Size { get; set; }

        public PointSymbolizer() : this(Color.Blue, PointShape.Rectangle, 5)
        {
        }

        public PointSymbolizer(Color color, PointShape shape, double size)
        {
            Color = color;
            Shape = shape;
            Size = size;
        }

        public override void Draw(Graphics g, Rectangle target)
        {
            float s = (float)Math.Min(Size, Math.Min(target.Width, target.Height));
            DrawPoint(g, this, Color, target.X + target.Width / 2f, target.Y + target.Height / 2f, s);
        }

        internal static void DrawPoint(Graphics g, IPointSymbolizer symbolizer, Color color, float x, float y, float size)
        {
            using (var brush = new SolidBrush(color))
            {
                var r = new RectangleF(x - size / 2, y - size / 2, size, size);
                if (symbolizer.Shape == PointShape.Ellipse) g.FillEllipse(brush, r);
                else g.FillRectangle(brush, r);
            }
        }

        internal override void SetColor(Color color)
        {
            Color = color;
        }
    }

    public class LineSymbolizer : FeatureSymbolizer, ILineSymbolizer
    {
        public Color Color { get; set; }
        public double Width { get; set; }

        public LineSymbolizer() : this(Color.Blue, 1)
        {
        }

        public LineSymbolizer(Color color, double width)
        {
            Color = color;
            Width = width;
        }

        public override void Draw(Graphics g, Rectangle target)
        {
            using (var pen = new Pen(Color, (float)Width))
            {
                int y = target.Y + target.Height / 2;
                g.DrawLine(pen, target.Left + 2, y, target.Right - 2, y);
            }
        }

        internal override void SetColor(Color color)
        {
            Color = color;
        }
    }

    public class PolygonSymbolizer : FeatureSymbolizer, IPolygonSymbolizer
    {
        public Color FillColor { get; set; }
        public Color OutlineColor { get; set; }
        public double OutlineWidth { get; set; }

        public PolygonSymbolizer() : this(Color.LightSteelBlue, Color.SteelBlue, 1)
        {
        }

        /// <summary>
        /// A fill with no outline.
        /// </summary>
        public PolygonSymbolizer(Color fillColor) : this(fillColor, Color.Transparent, 0)
        {
        }

        public PolygonSymbolizer(Color fillColor, Color outlineColor, double outlineWidth)
        {
            FillColor = fillColor;
            OutlineColor = outlineColor;
            OutlineWidth = outlineWidth;
        }

        public override void Draw(Graphics g, Rectangle target)
        {
            var r = Rectangle.Inflate(target, -2, -2);
            using (var brush = new SolidBrush(FillColor))
            {
                g.FillRectangle(brush, r);
            }
            if (OutlineWidth <= 0) return;
            using (var pen = new Pen(OutlineColor, (float)OutlineWidth))
            {
                g.DrawRectangle(pen, r);
            }
        }

        internal override void SetColor(Color color)
        {
            FillColor = color;
        }
    }
}
