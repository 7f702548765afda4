/*
 * Reads the records of a .SHP file one by one. The constructor opens the file and reads its
 * 100-byte header into MainHeader. Each MoveNext call then reads a record header and a shape type,
 * checks that type against the header's type, and passes control to the matching Read method,
 * which consumes exactly that record's bytes. The result is stored for Current, and CurrentIndex
 * is advanced. Reset seeks back to the first record. Reaching the end of the stream surfaces as an
 * IOException, which MoveNext turns into false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;


namespace Zalbetro.ShapeFile
{
    /// <summary>
    /// Represents a reader that provides methods to read data from a Shapefile.
    /// </summary>
    public class ShapeFileReader : IEnumerator, IDisposable
    {
        /// <summary>
        /// Gets the Shapefile's main file header.
        /// </summary>
        public MainFileHeader MainHeader { get { return mainFileHeader; } }
        /// <summary>
        /// Gets the index of the current Shape.
        /// </summary>
        public int CurrentIndex { get { return current; } }

        /// <summary>
        /// Filled once by ReadMainHeader in the constructor; ReadNextShape compares every record's
        /// shape type against it.
        /// </summary>
        MainFileHeader mainFileHeader = new MainFileHeader();
        /// <summary>
        /// Starts at -1 so the first successful MoveNext makes it 0; it counts shapes actually
        /// read, not record numbers from the file.
        /// </summary>
        int current = -1;
        /// <summary>
        /// Null before the first MoveNext and also after a NullShape record, so a null Current does
        /// not by itself mean the end was reached.
        /// </summary>
        object currentObj = null;

        /// <summary>
        /// The three names share the directory and base name of the given path; only the .SHP name
        /// is opened in the constructor.
        /// </summary>
        string fileNameSHP;
        string fileNameSHX;
        string fileNameDBF;
        BinaryReader fileReader;

        #region Constructors

        /// <summary>
        /// Creates an instance of the Shapefile Reader class.
        /// </summary>
        /// <param name="filename">The Shapefile's path.</param>
        public ShapeFileReader(string filename) {
            //build required filenames
            string path = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename));
            // The given extension is dropped, so both "roads.shp" and "roads.dbf" lead to
            // "roads.SHP"; on a case-sensitive file system the upper-case extension must match the
            // file on disk.
            fileNameSHP = path + ".SHP";
            fileNameSHX = path + ".SHX";
            fileNameDBF = path + ".DBF";

            FileStream fs = new FileStream(fileNameSHP, FileMode.Open, FileAccess.Read);
            this.fileReader = new BinaryReader(fs);
            //read header
            try
            {
                // If the header cannot be read, the stream is closed before the exception is
                // rethrown, because no reader object is returned to close it later.
                ReadMainHeader();
            }
            catch
            {
                fs.Close();
                throw;
            }
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Assembles four bytes with the most significant byte first, e.g. 00 00 27 0A gives 9994.
        /// In the default unchecked context a first byte of 128 or more wraps around, so FF FF FF
        /// FF gives -1.
        /// </summary>
        private int ReadInt32BigEn(BinaryReader reader) {
            byte[] val = new byte[4];
            for (int i = 0; i < 4; i++)
                val[i] = reader.ReadByte();
            return val[0] * 256 * 256 * 256 + val[1] * 256 * 256 + val[2] * 256 + val[3];
        }

        /// <summary>
        /// Reads a little-endian count and rejects it before any array is allocated if it is
        /// negative or needs more bytes than remain. The cast to long keeps the product from
        /// overflowing, e.g. a count of 200,000,000 with 16-byte items needs 3,200,000,000 bytes.
        /// </summary>
        private int ReadCount(int itemSize) {
            int count = fileReader.ReadInt32();
            long remaining = fileReader.BaseStream.Length - fileReader.BaseStream.Position;
            if (count < 0 || (long)count * itemSize > remaining)
                throw new ShapeFileException("Invalid record size!");
            return count;
        }

        /// <summary>
        /// Consumes exactly 100 bytes: 4 for the file code, 20 skipped, 4 for the length, 4 for the
        /// version, 4 for the type and eight 8-byte doubles. Reset relies on that size when it
        /// seeks to offset 100.
        /// </summary>
        private void ReadMainHeader() {
            this.mainFileHeader.FileCode = ReadInt32BigEn(fileReader);
            // Bytes 4 to 23 of the header are passed over without being stored.
            fileReader.BaseStream.Seek(20, SeekOrigin.Current);
            this.mainFileHeader.FileLength = ReadInt32BigEn(fileReader);
            this.mainFileHeader.Version = fileReader.ReadInt32();
            this.mainFileHeader.InternalShapeType = fileReader.ReadInt32();
            this.mainFileHeader.BoundingBox.Min = new Point(fileReader.ReadDouble(), fileReader.ReadDouble());
            this.mainFileHeader.BoundingBox.Max = new Point(fileReader.ReadDouble(), fileReader.ReadDouble());
            this.mainFileHeader.MinZ = fileReader.ReadDouble();
            this.mainFileHeader.MaxZ = fileReader.ReadDouble();
            this.mainFileHeader.MinM = fileReader.ReadDouble();
            this.mainFileHeader.MaxM = fileReader.ReadDouble();
        }

        /// <summary>
        /// Both fields are big-endian, unlike the shape data that follows. ReadNextShape calls this
        /// only to move past these 8 bytes.
        /// </summary>
        private RecordHeader ReadRecordHeader() {
            RecordHeader header = new RecordHeader();
            header.RecordNumber = ReadInt32BigEn(fileReader);
            header.RecordLength = ReadInt32BigEn(fileReader);
            return header;
        }

        private object ReadNullShape() {
            // A null record holds only the shape type, which ReadNextShape has already read.
            return null;
        }

        /// <summary>
        /// C# evaluates arguments left to right, so the first double read becomes X and the second
        /// becomes Y.
        /// </summary>
        private Point ReadPoint() {
            return new Point(fileReader.ReadDouble(), fileReader.ReadDouble());
        }

        /// <summary>
        /// Layout: a 32-byte box, a point count, then 16 bytes per point. The box is read only so
        /// that the stream moves past it.
        /// </summary>
        private MultiPoint ReadMultiPoint() {
            Box BB = new Box(ReadPoint(), ReadPoint());
            int numpoints = ReadCount(16);
            MultiPoint m = new MultiPoint(numpoints);
            for (int i = 0; i < numpoints; i++)
                m[i] = ReadPoint();
            return m;
        }

        /// <summary>
        /// Layout: box, part count, point count, one 4-byte start index per part, then the points.
        /// ReadCount checks each count against its item size.
        /// </summary>
        private Polyline ReadPolyline() {
            Box BB = new Box(ReadPoint(), ReadPoint());//skip the polyline bounding box
            int numparts = ReadCount(4);
            int numpoints = ReadCount(16);
            Polyline plyln = new Polyline(numparts, numpoints);
            for (int i = 0; i < numparts; i++)
                plyln.Parts[i] = fileReader.ReadInt32();
            for (int i = 0; i < numpoints; i++)
                plyln[i] = ReadPoint();
            return plyln;
        }

        /// <summary>
        /// Polygon records have the same byte layout as polylines, so the steps match ReadPolyline.
        /// </summary>
        private Polygon ReadPolygon() {
            Box BB = new Box(ReadPoint(), ReadPoint()); //skip the polygon bounding box
            int numparts = ReadCount(4);
            int numpoints = ReadCount(16);
            Polygon pol = new Polygon(numparts, numpoints);
            for (int i = 0; i < numparts; i++)
                pol.Parts[i] = fileReader.ReadInt32();
            for (int i = 0; i < numpoints; i++)
                pol[i] = ReadPoint();
            return pol;
        }

        /// <summary>
        /// Reads X, Y and then M, left to right.
        /// </summary>
        private PointM ReadPointM() {
            return new PointM(fileReader.ReadDouble(), fileReader.ReadDouble(), fileReader.ReadDouble());
        }

        /// <summary>
        /// The file stores all XY pairs first, then the M range, then one M per point. Points are
        /// therefore created with M set to 0 and filled in a second pass. The m[i].M assignment
        /// works because PointM is a class and the indexer returns a reference to the stored
        /// object.
        /// </summary>
        private MultiPointM ReadMultiPointM() {
            Box BB = new Box(ReadPoint(), ReadPoint());
            int numpoints = ReadCount(16);
            MultiPointM m = new MultiPointM(numpoints);
            for (int i = 0; i < numpoints; i++)
            {
                Point p = ReadPoint();
                m[i] = new PointM(p.X, p.Y, 0);
            }
            m.MinM = fileReader.ReadDouble();
            m.MaxM = fileReader.ReadDouble();
            for (int i = 0; i < numpoints; i++)
                m[i].M = fileReader.ReadDouble();
            return m;
        }

        /// <summary>
        /// The passes follow the M layout of ReadMultiPointM, after the part indices.
        /// </summary>
        private PolylineM ReadPolylineM() {
            Box BB = new Box(ReadPoint(), ReadPoint()); // skip the polyline bounding box
            int numparts = ReadCount(4);
            int numpoints = ReadCount(16);
            PolylineM plyln = new PolylineM(numparts, numpoints);
            for (int i = 0; i < numparts; i++)
                plyln.Parts[i] = fileReader.ReadInt32();
            for (int i = 0; i < numpoints; i++)
            {
                Point p = ReadPoint();
                plyln[i] = new PointM(p.X, p.Y, 0);
            }
            plyln.MinM = fileReader.ReadDouble();
            plyln.MaxM = fileReader.ReadDouble();
            for (int i = 0; i < numpoints; i++)
                plyln[i].M = fileReader.ReadDouble();

            return plyln;
        }

        private PolygonM ReadPolygonM() {
            Box BB = new Box(ReadPoint(), ReadPoint()); //skip the polygon bounding box
            int numparts = ReadCount(4);
            int numpoints = ReadCount(16);
            PolygonM pol = new PolygonM(numparts, numpoints);
            for (int i = 0; i < numparts; i++)
                pol.Parts[i] = fileReader.ReadInt32();
            for (int i = 0; i < numpoints; i++)
            {
                Point p = ReadPoint();
                pol[i] = new PointM(p.X, p.Y, 0);
            }
            pol.MinM = fileReader.ReadDouble();
            pol.MaxM = fileReader.ReadDouble();
            for (int i = 0; i < numpoints; i++)
                pol[i].M = fileReader.ReadDouble();

            return pol;
        }

        /// <summary>
        /// Reads X, Y, Z and then M, left to right.
        /// </summary>
        private PointZ ReadPointZ() {
            return new PointZ(fileReader.ReadDouble(), fileReader.ReadDouble(), fileReader.ReadDouble(), fileReader.ReadDouble());
        }

        /// <summary>
        /// Three passes follow the file order: XY pairs, then the Z range and Z values, then the M
        /// range and M values. Each pass writes into the same PointZ objects created in the first
        /// pass.
        /// </summary>
        private MultiPointZ ReadMultiPointZ() {
            Box BB = new Box(ReadPoint(), ReadPoint());
            int numpoints = ReadCount(16);
            MultiPointZ m = new MultiPointZ(numpoints);
            for (int i = 0; i < numpoints; i++)
            {
                Point p = ReadPoint();
                m[i] = new PointZ(p.X, p.Y, 0, 0);
            }
            m.MinZ = fileReader.ReadDouble();
            m.MaxZ = fileReader.ReadDouble();
            for (int i = 0; i < numpoints; i++)
                m[i].Z = fileReader.ReadDouble();
            m.MinM = fileReader.ReadDouble();
            m.MaxM = fileReader.ReadDouble();
            for (int i = 0; i < numpoints; i++)
                m[i].M = fileReader.ReadDouble();

            return m;
        }

        private PolylineZ ReadPolylineZ() {
            Box BB = new Box(ReadPoint(), ReadPoint()); // skip the polyline bounding box
            int numparts = ReadCount(4);
            int numpoints = ReadCount(16);
            PolylineZ plyln = new PolylineZ(numparts, numpoints);
            for (int i = 0; i < numparts; i++)
                plyln.Parts[i] = fileReader.ReadInt32();
            for (int i = 0; i < numpoints; i++)
            {
                Point p = ReadPoint();
                plyln[i] = new PointZ(p.X, p.Y, 0, 0);
            }
            plyln.MinZ = fileReader.ReadDouble();
            plyln.MaxZ = fileReader.ReadDouble();
            for (int i = 0; i < numpoints; i++)
                plyln[i].Z = fileReader.ReadDouble();
            plyln.MinM = fileReader.ReadDouble();
            plyln.MaxM = fileReader.ReadDouble();
            for (int i = 0; i < numpoints; i++)
                plyln[i].M = fileReader.ReadDouble();

            return plyln;
        }

        private PolygonZ ReadPolygonZ() {
            Box BB = new Box(ReadPoint(), ReadPoint()); //skip the polygon bounding box
            int numparts = ReadCount(4);
            int numpoints = ReadCount(16);
            PolygonZ pol = new PolygonZ(numparts, numpoints);
            for (int i = 0; i < numparts; i++)
                pol.Parts[i] = fileReader.ReadInt32();
            for (int i = 0; i < numpoints; i++)
            {
                Point p = ReadPoint();
                pol[i] = new PointZ(p.X, p.Y, 0, 0);
            }
            pol.MinZ = fileReader.ReadDouble();
            pol.MaxZ = fileReader.ReadDouble();
            for (int i = 0; i < numpoints; i++)
                pol[i].Z = fileReader.ReadDouble();
            pol.MinM = fileReader.ReadDouble();
            pol.MaxM = fileReader.ReadDouble();
            for (int i = 0; i < numpoints; i++)
                pol[i].M = fileReader.ReadDouble();

            return pol;
        }

        /// <summary>
        /// Each part has a 4-byte start index and a 4-byte type, so the part count is checked with
        /// 8 bytes per item. The start indices come first, then the types, then the XY, Z and M
        /// passes as in ReadPolygonZ.
        /// </summary>
        private Multipatch ReadMultipatch() {
            Box BB = new Box(ReadPoint(), ReadPoint()); //skip the multipatch bounding box
            int numparts = ReadCount(8);
            int numpoints = ReadCount(16);
            Multipatch mp = new Multipatch(numparts, numpoints);
            for (int i = 0; i < numparts; i++)
                mp.Parts[i] = fileReader.ReadInt32();
            for (int i = 0; i < numparts; i++)
                mp.PartTypes[i] = (MultipatchPartTypes)fileReader.ReadInt32();
            for (int i = 0; i < numpoints; i++)
            {
                Point p = ReadPoint();
                mp[i] = new PointZ(p.X, p.Y, 0, 0);
            }
            mp.ZRange1 = fileReader.ReadDouble();
            mp.ZRange2 = fileReader.ReadDouble();
            for (int i = 0; i < numpoints; i++)
                mp[i].Z = fileReader.ReadDouble();
            mp.MRange1 = fileReader.ReadDouble();
            mp.MRange2 = fileReader.ReadDouble();
            for (int i = 0; i < numpoints; i++)
                mp[i].M = fileReader.ReadDouble();

            return mp;
        }

        /// <summary>
        /// Every record must carry the header's shape type. A record of any other type, including a
        /// null record in a file of another type, stops reading with an exception.
        /// </summary>
        private object ReadNextShape() {
            //read record header
            ReadRecordHeader();

            // For example, a header type of 5 with a record type of 0 throws here, before any
            // shape data is read.
            int st = fileReader.ReadInt32();
            if (st != this.mainFileHeader.InternalShapeType)
                throw new ShapeFileException("File contains multiple shape types!");
            switch (this.mainFileHeader.ShapeType)
            {
                case ShapeTypes.NullShape: return ReadNullShape();
                case ShapeTypes.Point: return ReadPoint();
                case ShapeTypes.Polyline: return ReadPolyline();
                case ShapeTypes.Polygon: return ReadPolygon();
                case ShapeTypes.Multipoint: return ReadMultiPoint();
                case ShapeTypes.PointM: return ReadPointM();
                case ShapeTypes.PolylineM: return ReadPolylineM();
                case ShapeTypes.PolygonM: return ReadPolygonM();
                case ShapeTypes.MultipointM: return ReadMultiPointM();
                case ShapeTypes.PointZ: return ReadPointZ();
                case ShapeTypes.PolylineZ: return ReadPolylineZ();
                case ShapeTypes.PolygonZ: return ReadPolygonZ();
                case ShapeTypes.MultipointZ: return ReadMultiPointZ();
                case ShapeTypes.Multipatch: return ReadMultipatch();
                // Reached when the header holds a type that matches none of the cases; the
                // record's bytes after its type are left unread.
                default: throw new ShapeFileException("Invalid Shape Type!");
            }
        }

        #endregion

        #region IEnumerator Members

        /// <summary>
        /// Moves the reader back to the first record.
        /// </summary>
        public void Reset() {
            // Moves past the 100-byte header to the first record header. currentObj is not
            // cleared, so Current keeps the last shape until the next MoveNext.
            this.current = -1;
            this.fileReader.BaseStream.Seek(100, SeekOrigin.Begin);

        }

        /// <summary>
        /// Reads the next Shape.
        /// </summary>
        /// <returns>Returns false when the end of the file has been reached.</returns>
        public bool MoveNext() {
            // current changes only after a whole record has been read, so a failed read leaves
            // CurrentIndex unchanged.
            try
            {
                this.currentObj = ReadNextShape();
                this.current++;
            }
            catch (Exception e)
            {
                // End of file shows up as an IOException (EndOfStreamException derives from it),
                // so a truncated last record also returns false. Exceptions of other types, such
                // as ShapeFileException, reach the caller.
                if (e is IOException)
                    return false;
                throw;
            }
            return true;
        }

        /// <summary>
        /// Gets the current Shape object.
        /// </summary>
        public object Current {
            // Returned as object; the caller casts it to the type that matches MainHeader's shape
            // type, or gets null for null records.
            get { return currentObj; }
        }

        #endregion

        /// <summary>
        /// Closes the Shapefile.
        /// </summary>
        public void Close() {
            // Closing the BinaryReader also closes the FileStream it wraps; MoveNext cannot be
            // used afterwards.
            fileReader.Close();
        }

        /// <summary>
        /// Implemented explicitly, so Dispose is reachable through IDisposable, for example from a
        /// using block, and does the same as Close.
        /// </summary>
        void IDisposable.Dispose() {
            this.Close();
        }
    }
}
