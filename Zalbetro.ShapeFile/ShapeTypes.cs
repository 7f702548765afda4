namespace Zalbetro.ShapeFile
{
    /// <summary>
    /// Represents the header of a record.
    /// </summary>
    public struct RecordHeader
    {
        /// <summary>
        /// Gets or sets the Record Number value.
        /// </summary>
        public int RecordNumber { get; set; }
        /// <summary>
        /// Gets or sets the Record Length value.
        /// </summary>
        public int RecordLength { get; set; }
    }

    /// <summary>
    /// Represents a XY point.
    /// </summary>
    public struct Point
    {
        /// <summary>
        /// Gets or sets the X value.
        /// </summary>
        public double X { get; set; }
        /// <summary>
        /// Gets or sets the Y value.
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// Creates an instance of Point structure with the specified initial values.
        /// </summary>
        /// <param name="x">The initial X value.</param>
        /// <param name="y">The initial Y value.</param>
        public Point(double x, double y)
            : this() {
            this.X = x;
            this.Y = y;
        }
    }

    /// <summary>
    /// Represents a box limited by two points.
    /// </summary>
    public struct Box
    {
        /// <summary>
        /// Gets or sets the point holding the minimum X and Y values of the box.
        /// </summary>
        public Point Min { get; set; }
        /// <summary>
        /// Gets or sets the point holding the maximum X and Y values of the box.
        /// </summary>
        public Point Max { get; set; }

        /// <summary>
        /// Creates a new instance of the structure with the specified boundaries.
        /// </summary>
        /// <param name="minX">The minimum X value.</param>
        /// <param name="minY">The minimum Y value.</param>
        /// <param name="maxX">The maximum X value.</param>
        /// <param name="maxY">The maximum Y value.</param>
        public Box(double minX, double minY, double maxX, double maxY)
            : this() {
            this.Min = new Point(minX, minY);
            this.Max = new Point(maxX, maxY);
        }

        /// <summary>
        /// Creates this instance of the Box with the specified boundary points.
        /// </summary>
        /// <param name="min">The minimum boundary values.</param>
        /// <param name="max">The maximum boundary values.</param>
        public Box(Point min, Point max)
            : this() {
            this.Min = min;
            this.Max = max;
        }
    }

    /// <summary>
    /// Represents a collection of parts.
    /// </summary>
    public class PartsCollection
    {
        /// <summary>
        /// Part start indexes, with the length fixed when the collection is created.
        /// </summary>
        int[] parts;

        /// <summary>
        /// Creates a new PartsCollection with the specified number of parts.
        /// </summary>
        /// <param name="numParts">The number of Parts.</param>
        public PartsCollection(int numParts) {
            this.parts = new int[numParts];
        }

        /// <summary>
        /// Gets or sets a value in the specified index.
        /// </summary>
        /// <param name="index">The 0-based index value.</param>
        public int this[int index] { get { return this.parts[index]; } set { parts[index] = value; } }

        /// <summary>
        /// Gets the total number of parts.
        /// </summary>
        public int Count { get { return parts.Length; } }
    }

    /// <summary>
    /// Represents a collection of multipatch part types.
    /// </summary>
    public class MultipatchPartsTypeCollection
    {
        /// <summary>
        /// One type per part, in the same order as the part start indexes.
        /// </summary>
        MultipatchPartTypes[] parts;

        /// <summary>
        /// Creates a new MultipatchPartsTypeCollection instance with the specified number of parts.
        /// </summary>
        /// <param name="numParts">The number of parts.</param>
        public MultipatchPartsTypeCollection(int numParts) {
            this.parts = new MultipatchPartTypes[numParts];
        }

        /// <summary>
        /// Gets or sets the part at the specified index.
        /// </summary>
        /// <param name="index">The 0-based index value.</param>
        public MultipatchPartTypes this[int index] { get { return this.parts[index]; } set { parts[index] = value; } }

        /// <summary>
        /// Gets the total number of parts.
        /// </summary>
        public int Count { get { return parts.Length; } }
    }

    /// <summary>
    /// The gaps in the numbering are intentional; each value is the integer code stored in the
    /// file, so members must keep these exact numbers.
    /// </summary>
    public enum ShapeTypes : int {
        NullShape = 0,
        Point = 1,
        Polyline = 3,
        Polygon = 5,
        Multipoint = 8,
        PointZ = 11,
        PolylineZ = 13,
        PolygonZ = 15,
        MultipointZ = 18,
        PointM = 21,
        PolylineM = 23,
        PolygonM = 25,
        MultipointM = 28,
        Multipatch = 31
    }
}
