/*
 * Holds colour ramps for map symbology: a fixed set of built-in ramps and a working list that
 * Initialize loads from a configuration file. The file has one ramp per line, written as
 * comma-separated ARGB integers. When the file is missing or has no lines, Initialize falls back
 * to the built-in ramps, and SaveRamps writes All back in the same format. GetAdjustedRamp
 * resamples a ramp to a requested number of classes, and Paint draws that result as adjacent
 * filled strips.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;

namespace RenteTix.DotSpatialX
{
    static class ColorRamp
    {
        /// <summary>
        /// Each inner array is one ramp, ordered from its first colour to its last, and the ramps
        /// differ in length.
        /// </summary>
        static readonly Color[][] builtInRamps =
            {
                new[]{
                    Color.FromArgb(-3145825),
                    Color.FromArgb(-13656259),
                    Color.FromArgb(-11440335),
                    Color.FromArgb(-2324210),
                    Color.FromArgb(-8372224),
                    Color.FromArgb(-10342144)
                },
               new[]{
                    Color.FromArgb(-5247851),
                    Color.FromArgb(-6494357),
                    Color.FromArgb(-6896049),
                    Color.FromArgb(-2313371),
                    Color.FromArgb(-3775744)
               },
               new[]{
                   Color.FromArgb(-526345),
                   Color.FromArgb(-3881788),
                   Color.FromArgb(-9152724),
                   Color.FromArgb(-10342144),
                   Color.FromArgb(-8372224),
                   Color.FromArgb(-2324210),
                   Color.FromArgb(-11440335),
                   Color.FromArgb(-13656259),
                   Color.FromArgb(-3145825),
                   Color.FromArgb(-4263172),
               },
               new[]{
                    Color.FromArgb(-15790081),
                    Color.FromArgb(-13920769),
                    Color.FromArgb(-8144388),
                    Color.FromArgb(-8519681),
                    Color.FromArgb(-8651329),
                    Color.FromArgb(-1900915),
                    Color.FromArgb(-154),
                    Color.FromArgb(-344251),
                    Color.FromArgb(-32704),
                    Color.FromArgb(-65536),
               }
            };

        /// <summary>
        /// Returns the same array instances that Initialize may place into All, so changing an
        /// element of a ramp in All also changes the matching built-in ramp.
        /// </summary>
        public static IEnumerable<IEnumerable<Color>> Builtin
        {
            get
            {
                return builtInRamps;
            }
        }

        /// <summary>
        /// Stays null until Initialize assigns it, and SaveRamps reads it through All.
        /// </summary>
        private static List<Color[]> ramps;

        public static List<Color[]> All { get { return ramps; } }

        /// <summary>
        /// Joins the ARGB values with commas and no trailing comma, so two colours give "a,b" and
        /// an empty ramp gives an empty string.
        /// </summary>
        static string ColorRampToString(Color[] ramp)
        {
            string str = "";
            for (int i = 0; i < ramp.Length - 1; i++)
            {
                str += ramp[i].ToArgb() + ",";
            }
            if (ramp.Length != 0) str += ramp[ramp.Length - 1].ToArgb();
            return str;
        }

        /// <summary>
        /// Reverses ColorRampToString. Every comma-separated part must parse as an int, or
        /// int.Parse throws.
        /// </summary>
        static Color[] StringToColorRamp(string str)
        {
            var parts = str.Split(new char[] { ',' });
            return parts.Select(s => Color.FromArgb(int.Parse(s))).ToArray();
        }

        public static void SaveRamps()
        {
            // Writes one line per ramp in list order, overwriting the existing file.
            var list = All.Select(ramp => ColorRampToString(ramp));
            File.WriteAllLines(CustomConfiguration.ColorRampConfigFile, list);
        }

        public static void Initialize()
        {
            if (File.Exists(CustomConfiguration.ColorRampConfigFile))
            {
                var strs = File.ReadAllLines(CustomConfiguration.ColorRampConfigFile);
                ramps = strs.Select(str => StringToColorRamp(str)).ToList();
            }
            // This check runs after loading, so a file with no lines also falls back to the
            // built-in ramps.
            if (ramps == null || !ramps.Any())
            {
                ramps = builtInRamps.ToList();
            }
            
        }

        /// <summary>
        /// Blends each channel linearly, so the first entry equals one and the last equals two.
        /// With steps = 100, entry i gives two a weight of i/99. The byte cast truncates fractional
        /// channel values.
        /// </summary>
        static Color[] CreateGradient(Color one, Color two, int steps)
        {
            var colors = new Color[steps];
            // calculate the step sizes per property based on the number of steps
            for (int i = 0; i < steps; i++)
            {
                // percent value to apply the current step to each property
                double stepPer = (double)i / (steps - 1);
                double oneMin = 1 - stepPer;
                // add a portion of the color based on the current step percent
                double a = oneMin * one.A + stepPer * two.A;
                double r = oneMin * one.R + stepPer * two.R;
                double g = oneMin * one.G + stepPer * two.G;
                double b = oneMin * one.B + stepPer * two.B;
                colors[i] = Color.FromArgb((byte)a, (byte)r, (byte)g, (byte)b);
            }
            return colors;
        }

        /// <summary>
        /// Builds a 100-colour gradient between each neighbouring pair of ramp colours,
        /// concatenates the gradients, then picks classCount entries at evenly spaced indices. For
        /// example, a 3-colour ramp gives 200 entries, and 5 classes give a step of 50. The picked
        /// indices are then 0, 50, 100, 150 and 200, and 200 is clamped to 199, the last colour.
        /// </summary>
        public static Color[] GetAdjustedRamp(Color[] ramp, int classCount)
        {
            Color[] newRamp = new Color[classCount];
            int total = 100;
            // A single class takes the first ramp colour directly, which avoids a step computed by
            // dividing by classCount - 1 = 0.
            if (classCount == 1)
            {
                newRamp[0] = ramp[0];
                return newRamp;
            }

            var gradient = new Color[(ramp.Length - 1) * total];
            int k = 0;
            for (int i = 0; i < ramp.Length - 1; i++)
            {
                var grad = CreateGradient(ramp[i], ramp[i + 1], total); //100
                foreach (var c in grad)
                {
                    gradient[k] = c;
                    k++;
                }
            }
            float step = gradient.Length / (float)(classCount - 1);
            k = 0;
            for (; k < classCount; k++)
            {
                int index = Convert.ToInt32(Math.Round(k * step, MidpointRounding.ToEven));
                // For the last class, k × step equals gradient.Length, which is one past the end,
                // so the index is clamped.
                if (index >= gradient.Length) index = gradient.Length - 1;
                newRamp[k] = gradient[index];
            }
            return newRamp;
        }

        /// <summary>
        /// Uses the ramp as it is when its length already matches classCount. The +1 widens each
        /// strip so that integer division leaves no gap at the right edge: a width of 100 with 3
        /// classes gives 34-pixel strips at offsets 0, 34 and 68.
        /// </summary>
        public static void Paint(Color[] ramp, int classCount, Graphics gr, Rectangle rect)
        {
            int width = rect.Width / classCount + 1;
            Color[] currAdjustedRamp;
            if (classCount == ramp.Length)
            {
                currAdjustedRamp = ramp;
            }
            else
            {
                currAdjustedRamp = GetAdjustedRamp(ramp,classCount);
            }
            for (int j = 0; j < classCount; j++)
            {
                SolidBrush brush = new SolidBrush(currAdjustedRamp[j]);

                gr.FillRectangle(brush, rect.X + width * j, rect.Y, width, rect.Height);

                // Each brush is disposed right after its fill, so no brush outlives the strip it
                // painted.
                brush.Dispose();
            }
        }
    }
}
