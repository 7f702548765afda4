/*
 * Holds the fields of a file's main header, including a bounding box and Z and M ranges; setting
 * InternalShapeType also updates the read-only ShapeType.
 */
namespace Zalbetro.ShapeFile {
    public class MainFileHeader {

        #region Fields

        public int FileCode;

        public int FileLength;

        public int Version;
        int internalShapeType;
        ShapeTypes shapeType;
        public Box BoundingBox;
        public double MinZ;
        public double MaxZ;
        public double MinM;
        public double MaxM;
        #endregion

        #region Properties

        /// <summary>
        /// The int is cast straight to ShapeTypes, so a code with no named member is kept as that
        /// raw value.
        /// </summary>
        public int InternalShapeType { get { return internalShapeType; } set { internalShapeType = value; shapeType = (ShapeTypes)value; } }
        public ShapeTypes ShapeType {
            get { return shapeType; }
        }

        #endregion
    }
}
