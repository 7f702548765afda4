using System.Diagnostics;

namespace Zalbetro.ShapeFile {
    /// <summary>
    /// Value type: copying a PolygonZ copies the array references, so copies share the same points
    /// and parts.
    /// </summary>
    public struct PolygonZ {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Box boundingBox;
        public Box BoundingBox { get { return boundingBox; } set { boundingBox = value; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        double minZ;
        public double MinZ { get { return minZ; } set { minZ = value; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        double maxZ;
        public double MaxZ { get { return maxZ; } set { maxZ = value; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        double minM;
        public double MinM { get { return minM; } set { minM = value; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        double maxM;
        public double MaxM { get { return maxM; } set { maxM = value; } }

        PointZ[] points;
        /// <summary>
        /// Throws NullReferenceException on a default-constructed instance, since points is only
        /// allocated by the sized constructor.
        /// </summary>
        public int NumPoints { get { return points.Length; } }
        PartsCollection parts;
        public int NumParts { get { return parts.Count; } }
        public PartsCollection Parts { get { return parts; } }

        /// <summary>
        /// Indexes the flat point array across all parts; range is 0 to NumPoints - 1.
        /// </summary>
        public PointZ this[int index] { get { return this.points[index]; } set { this.points[index] = value; } }

        public PolygonZ(int numParts, int numPoints) {
            // Struct constructors must assign every field before use; this zeroes the box and
            // ranges first.
            this = default(PolygonZ);
            this.points = new PointZ[numPoints];
            this.parts = new PartsCollection(numParts);
        }
    }
}
