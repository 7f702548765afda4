using System.Diagnostics;

namespace Zalbetro.ShapeFile
{
    /// <summary>
    /// Represents a Polygon Shape.
    /// </summary>
    public struct Polygon
    {
        #region Variables Declaration

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Box boundingBox;
        /// <summary>
        /// Point structs, so the indexer returns copies.
        /// </summary>
        private Point[] points;
        /// <summary>
        /// Start index of each ring within points.
        /// </summary>
        private PartsCollection parts;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the bounding box of the Shape.
        /// </summary>
        public Box BoundingBox { get { return this.boundingBox; } set { this.boundingBox = value; } }
        /// <summary>
        /// Gets the number of points in the Shape.
        /// </summary>
        public int NumPoints { get { return points.Length; } }
        /// <summary>
        /// Gets the number of parts in the Shape.
        /// </summary>
        public int NumParts { get { return parts.Count; } }
        /// <summary>
        /// Gets the parts collection of the Shape.
        /// </summary>
        public PartsCollection Parts { get { return parts; } }
        /// <summary>
        /// Gets or sets the point at the specified index in the Shape.
        /// </summary>
        /// <param name="index">The 0-based index value.</param>
        public Point this[int index] { get { return points[index]; } set { points[index] = value; } }

        #endregion

        #region class constructor

        /// <summary>
        /// Initializes a new instance of Polygon struct.
        /// </summary>
        /// <param name="numParts">The number of parts.</param>
        /// <param name="numPoints">The number of points.</param>
        public Polygon(int numParts, int numPoints)
            : this() {
            // Without this constructor points and parts stay null.
            points = new Point[numPoints];
            parts = new PartsCollection(numParts);
        }

        #endregion
    }
}
