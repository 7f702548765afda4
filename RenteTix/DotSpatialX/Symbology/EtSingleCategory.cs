/*
 * Single-colour category with an empty legend text, stored as "|" followed by its ARGB value.
 */
using System.Drawing;
using DotSpatial.Symbology;

namespace RenteTix.DotSpatialX.Symbology
{
    internal class EtSingleCategory : EtCategory
    {
        public override string ToString()
        {
            return "";
        }

        public override string SaveToString()
        {
            return ToString() + "|" + Color.ToArgb().ToString();
        }

        public static EtSingleCategory CreateFromString(string s)
        {
            // Index 0 holds the empty ToString part, so the colour is read from index 1.
            string[] split = s.Split('|');

            return new EtSingleCategory()
            {
                Color = Color.FromArgb(int.Parse(split[1]))
            };
        }
    }
}
