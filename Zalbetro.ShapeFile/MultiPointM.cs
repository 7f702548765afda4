namespace Zalbetro.ShapeFile
{
    /// <summary>
    /// Represents a collection of PointM.
    /// </summary>
    public struct MultiPointM
    {
        /// <summary>
        /// PointM is a class, so after copying this struct both copies share the same point objects
        /// and the same array.
        /// </summary>
        private PointM[] points;


        #region Properties

        /// <summary>
        /// Gets or sets the BoundingBox of the Shape.
        /// </summary>
        public Box BoundingBox { get; set; }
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
        /// <param name="index">The 0-based index value.</param>
        /// <returns>Returns a PointM containing the specified point.</returns>
        public PointM this[int index] { get { return points[index]; } set { points[index] = value; } }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new MultiPointM with the specified number of points.
        /// </summary>
        /// <param name="numPoints">The number of points in the Shape.</param>
        public MultiPointM(int numPoints)
            : this() {
            // Without this constructor points stays null and NumPoints throws.
            points = new PointM[numPoints];
        }

        #endregion
    }
}
