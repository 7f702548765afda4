/*
 * Stores a multipatch shape as a mutable struct: a fixed-size array of PointZ values, part and
 * part-type collections sized by the part count, a bounding box, and Z and M ranges. The
 * constructor allocates all three containers. In a default instance the points array is null, so
 * NumPoints and the indexer throw until the constructor has run. Copies of the struct share the
 * same points array.
 */
using System.Diagnostics;

namespace Zalbetro.ShapeFile {
    public struct Multipatch {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Box boundingBox;
        public Box BoundingBox { get { return boundingBox; } set { boundingBox = value; } }
        PointZ[] points;
        PartsCollection parts;
        MultipatchPartsTypeCollection partTypes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        double zRange1;
        public double ZRange1 { get { return zRange1; } set { zRange1 = value; } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        double zRange2;
        public double ZRange2 { get { return zRange2; } set { zRange2 = value; } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        double mRange1;
        public double MRange1 { get { return mRange1; } set { mRange1 = value; } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        double mRange2;
        public double MRange2 { get { return mRange2; } set { mRange2 = value; } }

        public int NumPoints { get { return points.Length; } }
        public int NumParts { get { return parts.Count; } }
        public PartsCollection Parts { get { return parts; } }
        public MultipatchPartsTypeCollection PartTypes { get { return partTypes; } }
        /// <summary>
        /// Writes go into the shared array, so setting a point through a copy also changes the
        /// original.
        /// </summary>
        public PointZ this[int index] { get { return this.points[index]; } set { this.points[index] = value; } }

        public Multipatch(int numParts, int numPoints) {
            // Clears every field to zero or null first, because a struct constructor must assign
            // all fields before it returns.
            this = default(Multipatch);
            this.points = new PointZ[numPoints];
            this.parts = new PartsCollection(numParts);
            this.partTypes = new MultipatchPartsTypeCollection(numParts);
        }
    }
}
