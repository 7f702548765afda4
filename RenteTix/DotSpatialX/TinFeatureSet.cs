/*
 * A feature set fixed to polygon features, with no members of its own.
 */
using DotSpatial.Data;
using DotSpatial.Topology;

namespace RenteTix.DotSpatialX
{
    internal class TinFeatureSet : FeatureSet
    {
        public TinFeatureSet()
            : base(FeatureType.Polygon)
        {
        }
    }
}
