using System;
using System.Drawing;
using DotSpatial.Symbology;


namespace RenteTix.DotSpatialX.Symbology
{
    class EtUniqueCategory : EtCategory
    {
        public string Field { get; set; }

        public object Value { get; set; }



        public override string ToString()
        {
            return Value.ToString();
        }



        /// <summary>
        /// Builds "Field = value". Floating values use five decimals, so 2.5 gives "Field =
        /// '2.50000'". Anything but an int is quoted, with apostrophes doubled: O'Neil becomes
        /// 'O''Neil'.
        /// </summary>
        public string GetFilterExpression()
        {
            string filter;

            string val = Value.ToString();

            if (Value is double || Value is float)
                val = Convert.ToDouble(Value).ToString("0.00000");

            if (!(Value is int))
                val = "'" + val.Replace("'", "''") + "'";

            filter = String.Format("{0} = {1}", Field, val);

            return filter;
        }


        protected override void PrepareCategory(FeatureCategory cat)
        {
            base.PrepareCategory(cat);

            cat.FilterExpression = GetFilterExpression();
        }


        /// <summary>
        /// Floating values are written with the same five-decimal text as the filter, so a saved
        /// value matches its filter.
        /// </summary>
        public override string SaveToString()
        {
            string val = Value.ToString();
            if (Value is double || Value is float)
                val = Convert.ToDouble(Value).ToString("0.00000");

            string s = "Unique" + "|"
                       + Color.ToArgb().ToString() + "|"
                       + Field + "|"
                       + val;

            return s;
        }

        /// <summary>
        /// Expects "Unique|argb|field|value", as SaveToString writes it.
        /// </summary>
        public static EtUniqueCategory CreateFromString(string s)
        {
            string[] split = s.Split('|');

            var cat = new EtUniqueCategory();
            cat.Color = Color.FromArgb(Convert.ToInt32(split[1]));
            cat.Field = split[2];

            object val;

            // Double is tried first, so any numeric text comes back as a double. The text is kept
            // as a string only when the double parse fails.
            double dblval;
            if (!Double.TryParse(split[3], out dblval))
            {
                int intval;
                if (!Int32.TryParse(split[3], out intval))
                {
                    val = split[3];
                }
                else
                {
                    val = intval;
                }
            }
            else
            {
                val = dblval;
            }

            cat.Value = val;

            return cat;
        }
    }
}
