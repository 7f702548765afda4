using System.Diagnostics;

namespace Zalbetro.ShapeFile
{
    /// <summary>
    /// Represents a Polyline.
    /// </summary>
    public struct Polyline
    {
        #region Variables Declaration

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Box boundingBox;
        /// <summary>
        /// Point is a struct, so the indexer returns a copy, and changing the copy does not change
        /// the stored point.
        /// </summary>
        private Point[] points;
        /// <summary>
        /// Ascending part start indexes into points, which GetPart depends on.
        /// </summary>
        private PartsCollection parts;

        #endregion

        /// <summary>
        /// Gets or sets the BoundingBox of the Shape.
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
        /// Gets the collection of parts in the Shape.
        /// </summary>
        public PartsCollection Parts { get { return parts; } }
        /// <summary>
        /// Gets or sets the point with the specified index in the Shape.
        /// </summary>
        /// <param name="index">The 0-based index value.</param>
        public Point this[int index] { get { return points[index]; } set { points[index] = value; } }

        #region class constructor

        /// <summary>
        /// Creates a new Polyline structure with the specified number of parts and points.
        /// </summary>
        /// <param name="numParts">The number of parts.</param>
        /// <param name="numPoints">The number of points.</param>
        public Polyline(int numParts, int numPoints)
            : this() {
            // A default-constructed struct leaves points null, so NumPoints and GetPart throw
            // until this constructor has run.
            points = new Point[numPoints];
            parts = new PartsCollection(numParts);
        }

        #endregion

        /// <summary>
        /// Gets the points that form the specified part.
        /// </summary>
        /// <param name="index">The part index.</param>
        /// <returns>Returns an array of points that form the part.</returns>
        public Point[] GetPart(int index) {
            // Start of the requested part; an index outside 0..NumParts-1 throws here.
            int part = Parts[index];
            // The last part runs to the final point.
            int nextpart = points.Length - 1;
            if (index < Parts.Count - 1)
                nextpart = Parts[index + 1] - 1;
            // Returns a new array of copies, so changing it does not change the shape.
            Point[] p = new Point[nextpart - part + 1];
            for (int i = 0; i < p.Length; i++)
                p[i] = this[part + i];
            return p;
        }
    }
}
