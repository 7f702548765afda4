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
            string val = Value.ToString();

            if (Value is double || Value is float)
                val = Convert.ToDouble(Value).ToString("0.00000");

            if (!(Value is int))
                val = "'" + val.Replace("'", "''") + "'";

            return String.Format("{0} = {1}", Field, val);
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

            return "Unique" + "|"
                   + Color.ToArgb().ToString() + "|"
                   + Field + "|"
                   + val;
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
            // The value is the rest of the line, so a '|' in it is kept.
            string text = string.Join("|", split, 3, split.Length - 3);

            // Only the five-decimal text that SaveToString writes for a double comes back as a
            // double. Any other text, an int's too, is kept as saved; quoted in the filter, it
            // matches an integer field and a text field alike.
            double dblval;
            if (Double.TryParse(text, out dblval) && dblval.ToString("0.00000") == text)
            {
                val = dblval;
            }
            else
            {
                val = text;
            }

            cat.Value = val;

            return cat;
        }
    }
}
