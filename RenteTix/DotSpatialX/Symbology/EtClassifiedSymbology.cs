/*
 * Builds a classified symbology whose categories split a value range into classes, each paired
 * with the next colour of the ramp.
 */
using System;
using System.Linq;

namespace RenteTix.DotSpatialX.Symbology
{
    internal class EtClassifiedSymbology : EtSymbology
    {
        public override SymbologyType Type { get { return SymbologyType.Classified; } }

        public EtClassifiedSymbology(double min, double max, int classes, int rampIndex) : base(rampIndex, classes)
        {
            // Zip stops at the shorter sequence, so classes without a ramp colour get no category.
            // These categories carry no Field.
            Categories.AddRange(DataHelper.Classify(min, max, classes)
                .Zip(ActualRamp, (v, c) => new EtClassCategory() {Color = c, Min = v.Min, Max = v.Max}));
        }

        public EtClassifiedSymbology(System.Data.DataTable dataTable, string field, int classes, int rampIndex) : base(rampIndex, classes)
        {
            Field = field;
            Categories.AddRange(DataHelper.Classify(dataTable, field, classes)
                .Zip(ActualRamp, (v, c) => new EtClassCategory() { Color = c, Min = v.Min, Max = v.Max, Field = field }));
        }
    }
}
