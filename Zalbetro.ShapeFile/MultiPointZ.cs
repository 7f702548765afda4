namespace Zalbetro.ShapeFile
{
    /// <summary>
    /// Represents a collection of PointZ.
    /// </summary>
    public struct MultiPointZ
    {
        /// <summary>
        /// Shared array of PointZ references; copying the struct does not copy the points.
        /// </summary>
        private PointZ[] points;

        #region Properties

        /// <summary>
        /// Gets or sets the BoundingBox of the Shape.
        /// </summary>
        public Box BoundingBox { get; set; }
        /// <summary>
        /// Gets or sets the minimum value of Z.
        /// </summary>
        public double MinZ { get; set; }
        /// <summary>
        /// Gets or sets the maximum value of Z.
        /// </summary>
        public double MaxZ { get; set; }
        /// <summary>
        /// Gets or sets the minimum value of M.
        /// </summary>
        public double MinM { get; set; }
        /// <summary>
        /// Gets or sets the maximum value of M.
        /// </summary>
        public double MaxM { get; set; }
        /// <summary>
        /// Gets the number of points in the Shape.
        /// </summary>
        public int NumPoints { get { return points.Length; } }
        /// <summary>
        /// Gets or sets the point at the specified index in the Shape.
        /// </summary>
        /// <param name="index">The 0-based index of the point.</param>
        /// <returns>A PointZ containing the specified point.</returns>
        public PointZ this[int index] { get { return points[index]; } set { points[index] = value; } }

        #endregion
        #region Constructors

        /// <summary>
        /// Creates an instance of MultiPointZ with the specified number of points.
        /// </summary>
        /// <param name="numPoints">The number of points.</param>
        public MultiPointZ(int numPoints)
            : this() {
            // Elements stay null until each point is assigned through the indexer.
            points = new PointZ[numPoints];
        }

        #endregion
    }
}
