namespace Zalbetro.ShapeFile
{
    /// <summary>
    /// Represents a PointM.
    /// </summary>
    public class PointM
    {
        #region Properties

        /// <summary>
        /// Gets or sets the X value of the point.
        /// </summary>
        public double X { get; set; }
        /// <summary>
        /// Gets or sets the Y value of the point.
        /// </summary>
        public double Y { get; set; }
        /// <summary>
        /// Gets or sets the M value of the point.
        /// </summary>
        public double M { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of PointM with the specified X, Y and M values.
        /// </summary>
        /// <param name="x">The X value.</param>
        /// <param name="y">The Y value.</param>
        /// <param name="m">The M value.</param>
        public PointM(double x, double y, double m) {
            // A reference type, so changes made through a shape's indexer reach the stored point.
            this.X = x;
            this.Y = y;
            this.M = m;
        }

        #endregion
    }
}
