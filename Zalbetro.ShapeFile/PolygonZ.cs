using System.Diagnostics;

namespace Zalbetro.ShapeFile
{
    /// <summary>
    /// Represents a PolygonZ.
    /// </summary>
    public struct PolygonZ
    {
        #region Variables Declaration

        /// <summary>
        /// Hidden from the debugger view; the BoundingBox property exposes the same value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Box boundingBox;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double m_MinZ;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double m_MaxZ;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double m_MinM;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double m_MaxM;
        /// <summary>
        /// PointZ references, filled first with X and Y and then given Z and M in place.
        /// </summary>
        private PointZ[] points;
        /// <summary>
        /// Start index of each part within points.
        /// </summary>
        private PartsCollection parts;

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the BoundingBox of the Shape.
        /// </summary>
        public Box BoundingBox { get { return boundingBox; } set { boundingBox = value; } }
        /// <summary>
        /// Gets or sets the minimum Z.
        /// </summary>
        public double MinZ { get { return m_MinZ; } set { m_MinZ = value; } }
        /// <summary>
        /// Gets or sets the maximum Z.
        /// </summary>
        public double MaxZ { get { return m_MaxZ; } set { m_MaxZ = value; } }
        /// <summary>
        /// Gets or sets the minimum M.
        /// </summary>
        public double MinM { get { return m_MinM; } set { m_MinM = value; } }
        /// <summary>
        /// Gets or sets the maximum M.
        /// </summary>
        public double MaxM { get { return m_MaxM; } set { m_MaxM = value; } }
        /// <summary>
        /// Gets the number of points in the Shape.
        /// </summary>
        public int NumPoints { get { return points.Length; } }
        /// <summary>
        /// Gets the number of parts in the Shape.
        /// </summary>
        public int NumParts { get { return parts.Count; } }
        /// <summary>
        /// Gets the collection of parts in the Shape.
        /// </summary>
        public PartsCollection Parts { get { return parts; } }
        /// <summary>
        /// Gets or sets the point at the specified index in the Shape.
        /// </summary>
        /// <param name="index">The 0-based index value.</param>
        public PointZ this[int index] { get { return points[index]; } set { points[index] = value; } }

        #endregion
        #region Constructors

        /// <summary>
        /// Creates a new PolygonZ with the specified number of parts and points.
        /// </summary>
        /// <param name="numParts">The number of parts.</param>
        /// <param name="numPoints">The total number of points.</param>
        public PolygonZ(int numParts, int numPoints)
            : this() {
            // Elements stay null until the reader or the caller assigns them.
            points = new PointZ[numPoints];
            // Part starts all begin at 0 until they are set.
            parts = new PartsCollection(numParts);
        }
        #endregion  
    }
}
