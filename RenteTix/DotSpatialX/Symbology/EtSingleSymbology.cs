/*
 * Builds a one-category symbology coloured by the first ramp colour or, when asked, a random one.
 */
using System;
using System.Drawing;
using System.Linq;

namespace RenteTix.DotSpatialX.Symbology
{
    internal class EtSingleSymbology : EtSymbology
    {
        public override SymbologyType Type { get { return SymbologyType.Single; } }

        public EtSingleSymbology(int rampIndex, bool random) : base(rampIndex, 1)
        {
            var c = SelectedRamp.First();
            if (random)
            {
                var rd = new Random();
                // Next(Length) picks an index from 0 to Length - 1.
                c = SelectedRamp[rd.Next(SelectedRamp.Length)];
            }

            Categories.Add(new EtSingleCategory() {Color = c});
        }
    }
}
