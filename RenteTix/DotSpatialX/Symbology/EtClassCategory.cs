/*
 * Category for one numeric class of a field, turned into a DotSpatial range category with a filter
 * expression, and saved to or read from a pipe-separated string.
 */
using System.Drawing;
using System.Globalization;
using DotSpatial.Symbology;

namespace RenteTix.DotSpatialX.Symbology
{
    internal class EtClassCategory : EtCategory
    {
        public string Field { get; set; }

        public double Min { get; set; }

        public double Max { get; set; }

        public override string ToString()
        {
            return string.Format("{0} - {1}", Min.ToString("0"), Max.ToString("0"));
        }

        protected override void PrepareCategory(FeatureCategory cat)
        {
            base.PrepareCategory(cat);

            cat.Minimum = Min;
            cat.Maximum = Max;
            // A value equal to Max falls in this class. In the filter below, group separators are
            // removed first: with "." grouping and "," decimals, 1.234,5 becomes 1234,5 and then
            // 1234.5.
            cat.Range.MaxIsInclusive = true;
            // The filter expression needs an invariant number format. Group separators are removed
            // first, then the culture's decimal separator becomes ".".
            cat.FilterExpression = cat.Range.ToExpression("[" + Field + "]").Replace(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator, "")
            .Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");
            // Replaces the whole-number legend that the base set from ToString.
            cat.LegendText = cat.Range.ToString();
        }

        public override string SaveToString()
        {
            // Min and Max are written with five decimals and parsed back in the current culture,
            // so the saved text follows that culture's number format.
            return "Class|" + Color.ToArgb().ToString() + "|" + Field + "|" + Min.ToString("0.00000") + "|" + Max.ToString("0.00000");
        }

        public static EtClassCategory CreateFromString(string s)
        {
            string[] split = s.Split('|');

            return new EtClassCategory()
                {
                    Color = Color.FromArgb(int.Parse(split[1])),
                    Field = split[2],
                    Min = double.Parse(split[3]),
                    Max = double.Parse(split[4])
                };
        }
    }
}
