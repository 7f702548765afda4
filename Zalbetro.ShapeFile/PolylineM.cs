using System.Diagnostics;

namespace Zalbetro.ShapeFile
{
    /// <summary>
    /// Represents a PolylineM.
    /// </summary>
    public struct PolylineM
    {

        #region Variables Declaration

        /// <summary>
        /// Hidden from the debugger view; the public BoundingBox property exposes the same value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]  
        private Box boundingBox;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]  
        private double m_MinM;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]  
        private double m_MaxM;
        /// <summary>
        /// Point storage with a fixed length set by the constructor; the indexer throws for an
        /// index outside 0..NumPoints-1.
        /// </summary>
        private PointM[] points;
        /// <summary>
        /// Each entry is the index into points where a part begins, so a part runs up to the next
        /// entry or to the end of the array.
        /// </summary>
        private PartsCollection parts;

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the BoundingBox of the Shape.
        /// </summary>
        public Box BoundingBox { get { return boundingBox; } set { boundingBox = value; } }
        /// <summary>
        /// Gets or sets the minimum value of M.
        /// </summary>
        public double MinM { get { return m_MinM; } set { m_MinM = value; } }
        /// <summary>
        /// Gets or sets the maximum value of M.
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
        /// Gets or sets the point with the specified index in the Shape.
        /// </summary>
        /// <param name="index">The 0-based index value.</param>
        /// <returns>Returns a PointM representing the requested point.</returns>
        public PointM this[int index] { get { return points[index]; } set { points[index] = value; } }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new PolylineM structure with the specified number of parts and points.
        /// </summary>
        /// <param name="numParts">The number of parts.</param>
        /// <param name="numPoints">The number of points.</param>
        public PolylineM(int numParts, int numPoints)
            : this() {
            // A default-constructed struct leaves points null, so NumPoints and the indexer throw
            // until this constructor has run.
            points = new PointM[numPoints];
            parts = new PartsCollection(numParts);
        }

        #endregion
    }
}
