/*
 * Builds a unique-values symbology with one category per value, each holding the value, the field
 * and the matching colour of the adjusted ramp. Zip stops at whichever of the values and the ramp
 * is shorter.
 */
using System.Drawing;
using System.Linq;


namespace RenteTix.DotSpatialX.Symbology
{
    class EtUniqueSymbology : EtSymbology
    {
        public override SymbologyType Type { get { return SymbologyType.UniqueValues; } }


        public EtUniqueSymbology(string field, object[] uniqueValues, int rampIndex)
            : base(rampIndex, uniqueValues.Length)
        {
            Field = field;
            Categories.AddRange(uniqueValues.Zip(ActualRamp, (v, c) => new EtUniqueCategory()
                {
                    Color = c,
                    Value = v,
                    Field = field
                }));
        }
    }
}
