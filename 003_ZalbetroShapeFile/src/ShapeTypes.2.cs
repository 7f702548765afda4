namespace Zalbetro.ShapeFile {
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
