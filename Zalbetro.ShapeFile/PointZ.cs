namespace Zalbetro.ShapeFile
{
    /// <summary>
    /// Represents a PointZ.
    /// </summary>
    public class PointZ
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
        /// Gets or sets the Z value of the point.
        /// </summary>
        public double Z { get; set; }
        /// <summary>
        /// Gets or sets the M value of the point.
        /// </summary>
        public double M { get; set; }

        #endregion
        #region Constructors

        /// <summary>
        /// Creates an instance of PointZ with the specified X, Y, Z and M values.
        /// </summary>
        /// <param name="x">The X value.</param>
        /// <param name="y">The Y value.</param>
        /// <param name="z">The Z value.</param>
        /// <param name="m">The M value.</param>
        public PointZ(double x, double y, double z, double m) {
            // A reference type; the reader sets Z and M on an existing instance after creating it
            // with X and Y.
            this.X = x;
            this.Y = y;
            this.Z = z;
            this.M = m;
        }
        #endregion 
    }
}
