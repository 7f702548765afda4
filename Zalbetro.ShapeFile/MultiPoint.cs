namespace Zalbetro.ShapeFile
{
    /// <summary>
    /// Represents a collection of Points.
    /// </summary>
    public struct MultiPoint
    {
        /// <summary>
        /// Point structs; the indexer returns and stores copies.
        /// </summary>
        private Point[] points;

        #region Properties

        /// <summary>
        /// Gets or sets the BoundingBox of the Shape.
        /// </summary>
        public Box BoundingBox { get; set; }
        /// <summary>
        /// Gets the number of points in the Shape.
        /// </summary>
        public int NumPoints { get { return points.Length; } }
        /// <summary>
        /// Gets or sets the point with the specified index in the Shape.
        /// </summary>
        /// <param name="index">The 0-based index value.</param>
        public Point this[int index] { get { return points[index]; } set { points[index] = value; } }

        #endregion
        #region Constructors

        /// <summary>
        /// Creates a new MultiPoint instance with the specified number of points.
        /// </summary>
        /// <param name="numPoints">The number of points in the Shape.</param>
        public MultiPoint(int numPoints)
            : this() {
            // Without this constructor points stays null and NumPoints throws.
            points = new Point[numPoints];
        }
        #endregion

    }
}
