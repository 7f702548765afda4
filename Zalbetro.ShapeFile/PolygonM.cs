using System.Diagnostics;

namespace Zalbetro.ShapeFile
{
    /// <summary>
    /// Represents a PolygonM.
    /// </summary>
    public struct PolygonM
    {
        #region Variables Declaration

        /// <summary>
        /// Hidden from the debugger view; the BoundingBox property exposes the same value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]  
        private Box boundingBox;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]  
        private double m_MinM;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]  
        private double m_MaxM;
        /// <summary>
        /// Holds PointM references, so the reader can create each point first and set its M value
        /// afterwards.
        /// </summary>
        private PointM[] points;
        /// <summary>
        /// Part start indexes into points, read from the file in the same order as the parts.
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
        /// Gets the total number of points in the Shape.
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
        /// Creates a new PolygonM structure with the specified number of parts and points.
        /// </summary>
        /// <param name="numParts">The number of parts to initialize the structure with.</param>
        /// <param name="numPoints">The number of points to initialize the structure with.</param>
        public PolygonM(int numParts, int numPoints)
            : this() {
            // Elements are null until assigned; reading M through the indexer before then throws.
            points = new PointM[numPoints];
            // All part starts are zero until they are set.
            parts = new PartsCollection(numParts);
        }

        #endregion

    }
}
