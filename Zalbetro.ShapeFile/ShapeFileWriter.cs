using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Zalbetro.ShapeFile
{
    /// <summary>
    /// Represents a writer that provides methods to write data into a Shapefile.
    /// </summary>
    public class ShapeFileWriter : IDisposable
    {
        private Stream outputStream;
        private BinaryWriter binWriter;
        private int internalShapeType;
        private ShapeTypes shapeType;
        /// <summary>
        /// The number of records written, counted from 1 as in the record headers.
        /// </summary>
        private int currentRecord = 0;
        /// <summary>
        /// File length in 16-bit words, counting the 50-word header; also where the next record
        /// starts.
        /// </summary>
        private int totalSize = 50;
        /// <summary>
        /// The bounds are set by the first record written. Z and M stay 0 because only XY shapes
        /// are written.
        /// </summary>
        private double minX, minY, maxX, maxY, minZ = 0, maxZ = 0, minM = 0, maxM = 0;
        private string shapeFileName;
        /// <summary>
        /// Record offsets and content lengths (record header excluded) in 16-bit words, one pair
        /// per record, written to the index file on Close.
        /// </summary>
        private List<int> indexOffset = new List<int>();
        private List<int> indexLength = new List<int>();

        #region Constructors

        /// <summary>
        /// Creates an instance of the Shapefile Writer class for the given shape type and filename.
        /// </summary>
        /// <param name="shapeType">The type of Shape (e.g. Point, Polyline, Polygon, etc.).</param>
        /// <param name="fileName">The Shapefile's filename.</param>
        public ShapeFileWriter(ShapeTypes shapeType, string fileName) {
            internalShapeType = (int)shapeType;
            this.shapeType = shapeType;
            // The 100-byte placeholder header is written at once so that records start at byte
            // 100. The header is rewritten on Close once the bounds are known.
            this.outputStream = new FileStream(fileName, FileMode.Create);
            this.binWriter = new BinaryWriter(this.outputStream);
            this.shapeFileName = fileName;

            WriteEmptyHeader();
        }

        #endregion

        /// <summary>
        /// Closes the Shapefile.
        /// </summary>
        public void Close() {
            // Setting outputStream to null makes a second Close or Dispose do nothing.
            if (this.outputStream != null)
            {
                // The header must be written before the stream closes, and the index file after,
                // so the bounds are final.
                WriteHeader();
                this.outputStream.Close();
                this.outputStream = null;
                CreateIndexFile();
            }
        }

        void IDisposable.Dispose() {
            this.Close();
        }


        private void WriteInt32BigEn(int value) {
            WriteInt32BigEn(this.binWriter, value);
        }

        private void WriteInt32BigEn(BinaryWriter writer, int value) {
            // BitConverter returns the machine's byte order. This reversal gives big-endian output
            // only on little-endian hardware.
            byte[] b = BitConverter.GetBytes(value);
            byte[] sh = new byte[4] { b[3], b[2], b[1], b[0] };
            foreach (byte b1 in sh)
                writer.Write(b1);
        }

        private void WriteEmptyHeader() {
            this.binWriter.Seek(0, SeekOrigin.Begin);
            for (int i = 0; i < 100; i++)
                this.binWriter.Write((byte)0x00);
        }

        /// <summary>
        /// Writes the Shapefile's header.
        /// </summary>
        public void WriteHeader() {
            // Overwrites the placeholder at the start of the file; the writer's position goes back
            // to the end afterwards, so more records follow the last one.
            this.binWriter.Seek(0, SeekOrigin.Begin);
            // Values 9994 and 1000 are the fixed file code and version that the reader expects in
            // the same places.
            WriteInt32BigEn(9994);
            for (int i = 0; i < 20; i++) this.binWriter.Write((byte)0x00);
            WriteInt32BigEn(this.totalSize);
            this.binWriter.Write(1000);
            this.binWriter.Write(this.internalShapeType);
            this.binWriter.Write(minX);
            this.binWriter.Write(minY);
            this.binWriter.Write(maxX);
            this.binWriter.Write(maxY);
            this.binWriter.Write(minZ);
            this.binWriter.Write(maxZ);
            this.binWriter.Write(minM);
            this.binWriter.Write(maxM);
            this.binWriter.Seek(0, SeekOrigin.End);
        }

        /// <summary>
        /// Creates the Shapefile's index file (.SHX).
        /// </summary>
        public void CreateIndexFile() {
            string fileName = Path.ChangeExtension(this.shapeFileName, ".shx");
            FileStream stream = new FileStream(fileName, FileMode.Create);
            BinaryWriter writer = new BinaryWriter(stream);
            try
            {
                // Length in 16-bit words: a 50-word header plus 4 words (8 bytes) per record. For
                // example, 3 records give 50 + 12 = 62.
                int filesize = 50 + this.indexOffset.Count * 4;

                WriteInt32BigEn(writer, 9994);
                for (int i = 0; i < 20; i++) writer.Write((byte)0x00);
                WriteInt32BigEn(writer, filesize);
                writer.Write(1000);
                writer.Write(this.internalShapeType);
                writer.Write(minX);
                writer.Write(minY);
                writer.Write(maxX);
                writer.Write(maxY);
                writer.Write(minZ);
                writer.Write(maxZ);
                writer.Write(minM);
                writer.Write(maxM);

                for (int i = 0; i < this.indexOffset.Count; i++)
                {
                    WriteInt32BigEn(writer, this.indexOffset[i]);
                    WriteInt32BigEn(writer, this.indexLength[i]);
                }

            }
            finally
            {
                writer.Close();
                stream.Close();
            }
        }

        /// <summary>
        /// Writes a single Point.
        /// </summary>
        /// <param name="point">A Point structure representing the single point in the Shape.</param>
        public void WriteSinglePoint(Point point) {
            // Writes the coordinates with no record header, so on its own this does not form a
            // complete record.
            this.binWriter.Write(point.X);
            this.binWriter.Write(point.Y);

        }

        /// <summary>
        /// Writes a single Polyline.
        /// </summary>
        /// <param name="polyline">The Polyline to write.</param>
        public void WritePolyline(Polyline polyline) {
            currentRecord++;
            // Content length in bytes: 4 for the type, 32 for the box and 8 for the two counts,
            // which makes 44, plus 4 per part and 16 per point. The record length field holds it
            // in 16-bit words.
            int conlength = 44 + 4 * polyline.NumParts + 16 * polyline.NumPoints;

            // write record header
            WriteInt32BigEn(currentRecord);
            WriteInt32BigEn(conlength / 2);

            // write shape data
            this.binWriter.Write((Int32)ShapeTypes.Polyline); //shape type always Polyline
            WriteSinglePoint(polyline.BoundingBox.Min);
            WriteSinglePoint(polyline.BoundingBox.Max);
            this.binWriter.Write(polyline.NumParts);
            this.binWriter.Write(polyline.NumPoints);
            for (int i = 0; i < polyline.NumParts; i++)
                this.binWriter.Write(polyline.Parts[i]);
            for (int i = 0; i < polyline.NumPoints; i++)
                WriteSinglePoint(polyline[i]);

            indexOffset.Add(totalSize);
            // Header plus content, halved into 16-bit words. For example, 2 parts and 10 points
            // give (8 + 212) / 2 = 110.
            totalSize += (8 + conlength) / 2;
            if (currentRecord == 1)
            {
                minX = polyline.BoundingBox.Min.X;
                minY = polyline.BoundingBox.Min.Y;
                maxX = polyline.BoundingBox.Max.X;
                maxY = polyline.BoundingBox.Max.Y;
            }
            else
            {
                minX = Math.Min(minX, polyline.BoundingBox.Min.X);
                minY = Math.Min(minY, polyline.BoundingBox.Min.Y);
                maxX = Math.Max(maxX, polyline.BoundingBox.Max.X);
                maxY = Math.Max(maxY, polyline.BoundingBox.Max.Y);
            }
            indexLength.Add(conlength / 2);

        }

        /// <summary>
        /// Writes a single Point.
        /// </summary>
        /// <param name="point">The Point to write.</param>
        public void WritePoint(Point point) {
            currentRecord++;
            // Content size in bytes: a 4-byte shape type plus 16 bytes for X and Y. The record
            // uses (8 + 20) / 2 = 14 words.
            int conlength = 20;

            // write record header
            WriteInt32BigEn(currentRecord);
            WriteInt32BigEn(conlength / 2);


            // write shape data            
            this.binWriter.Write((Int32)ShapeTypes.Point);
            WriteSinglePoint(point);
            indexOffset.Add(totalSize);
            // update shape bounding box
            totalSize += (8 + conlength) / 2;
            if (currentRecord == 1)
            {
                minX = point.X;
                minY = point.Y;
                maxX = point.X;
                maxY = point.Y;
            }
            else
            {
                minX = Math.Min(minX, point.X);
                minY = Math.Min(minY, point.Y);
                maxX = Math.Max(maxX, point.X);
                maxY = Math.Max(maxY, point.Y);
            }
            indexLength.Add(conlength / 2);


        }

    }
}
