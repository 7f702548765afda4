/*
 * Tests ShapeFileReader and ShapeFileWriter against hand-built files in a per-instance temporary
 * folder that Dispose deletes. MakeShp writes the main header and numbered records around content
 * from Record. Record lays out points for any shape type by a formula, so AssertRecord can check
 * the reader's output from the type and record number alone. The writer test reads its files back
 * and walks the .shx index against the .shp with ShxEntries. Header integers are big-endian and
 * content values little-endian, as the shapefile format lays them out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zalbetro.ShapeFile;

namespace RenteTix.Tests
{
    public class ShapeFileTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "shp-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// BitConverter works in machine order, so reversing its bytes gives big-endian on
        /// little-endian machines.
        /// </summary>
        private static byte[] BigEndian(int value) => BitConverter.GetBytes(value).AsEnumerable().Reverse().ToArray();

        private static int ReadBigEndian(byte[] bytes, int at) => BitConverter.ToInt32(bytes.Skip(at).Take(4).Reverse().ToArray(), 0);

        /// <summary>
        /// Record content: each value little-endian, an int as 4 bytes, a double as 8.
        /// </summary>
        private static byte[] Content(IEnumerable<object> values) =>
            values.SelectMany(v => v is int i ? BitConverter.GetBytes(i) : BitConverter.GetBytes((double)v)).ToArray();

        /// <summary>
        /// Writes a .shp by hand: the 100-byte header (box 1 2 3 4) and numbered records.
        /// </summary>
        private string MakeShp(int headerType, params byte[][] records)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            // After the file code, 20 unused bytes bring the length field to byte 24.
            w.Write(BigEndian(9994));
            w.Write(new byte[20]);
            // The file length counts 16-bit words: 50 for the 100-byte header, plus 4 per record
            // for its 8-byte header and half its content. For example, three Point records of 20
            // bytes give 50 + 3 * 14 = 92.
            w.Write(BigEndian(50 + records.Sum(r => 4 + r.Length / 2)));
            // The version and shape type are written little-endian, unlike the fields before them.
            w.Write(1000);
            w.Write(headerType);
            // The box is 1 2 3 4, and the four zeros fill the Z and M ranges up to 100 bytes.
            w.Write(Content(new object[] { 1.0, 2.0, 3.0, 4.0, 0.0, 0.0, 0.0, 0.0 }));
            for (int i = 0; i < records.Length; i++)
            {
                // Record numbers start at 1, and the content length is given in 16-bit words.
                w.Write(BigEndian(i + 1));
                w.Write(BigEndian(records[i].Length / 2));
                w.Write(records[i]);
            }
            string path = Path.Combine(dir, "hand.shp");
            File.WriteAllBytes(path, ms.ToArray());
            return path;
        }

        /// <summary>
        /// Single-point types are the type numbers ending in 1 below Multipatch.
        /// </summary>
        private static bool IsSingle(int type) => type % 10 == 1 && type < (int)ShapeTypes.Multipatch;
        private static bool HasZ(int type) => type >= 11 && type <= 18 || type == (int)ShapeTypes.Multipatch;
        private static bool HasM(int type) => HasZ(type) || type >= 21;
        /// <summary>
        /// The types ending in 8 hold several points but no parts array.
        /// </summary>
        private static bool HasParts(int type) => !IsSingle(type) && type % 10 != 8;

        /// <summary>
        /// A record of any type whose point i is X = 10 + i + r, Y = 20 + i, Z = 30 + i, M = 40 + i;
        /// the Z range is 1 2, the M range 3 4; parts start at 0 and 1 with types OuterRing, InnerRing.
        /// </summary>
        private static byte[] Record(int type, int r)
        {
            List<object> v = new List<object> { type };
            // A null shape has no points, a single-point type has one, and every other type has
            // three.
            int n = type == (int)ShapeTypes.NullShape ? 0 : IsSingle(type) ? 1 : 3;
            if (!IsSingle(type) && type != (int)ShapeTypes.NullShape)
            {
                // Multi-point types start with a box fixed at 0 0 9 9, which the checks here never
                // read.
                v.AddRange(new object[] { 0.0, 0.0, 9.0, 9.0 });
                if (HasParts(type))
                    v.Add(2);
                v.Add(n);
                if (HasParts(type))
                    v.AddRange(new object[] { 0, 1 });
                if (type == (int)ShapeTypes.Multipatch)
                    v.AddRange(new object[] { (int)MultipatchPartTypes.OuterRing, (int)MultipatchPartTypes.InnerRing });
            }
            for (int i = 0; i < n; i++)
            {
                v.AddRange(new object[] { 10.0 + i + r, 20.0 + i });
                // Single points with Z or M put them right after X and Y; with i = 0 they are 30
                // and 40.
                if (IsSingle(type) && HasZ(type))
                    v.Add(30.0);
                if (IsSingle(type) && HasM(type))
                    v.Add(40.0);
            }
            if (!IsSingle(type) && HasZ(type))
                v.AddRange(new object[] { 1.0, 2.0 }.Concat(Enumerable.Range(0, n).Select(i => (object)(30.0 + i))));
            if (!IsSingle(type) && HasM(type))
                v.AddRange(new object[] { 3.0, 4.0 }.Concat(Enumerable.Range(0, n).Select(i => (object)(40.0 + i))));
            return Content(v);
        }

        /// <summary>
        /// Properties are read by reflection so one check fits every shape class.
        /// </summary>
        private static object Get(object o, string name) => o.GetType().GetProperty(name).GetValue(o);

        private static void AssertRecord(int type, int r, object shape)
        {
            if (type == (int)ShapeTypes.NullShape)
            {
                Assert.Null(shape);
                return;
            }
            int n = IsSingle(type) ? 1 : 3;
            for (int i = 0; i < n; i++)
            {
                // Multi shapes expose their points through their indexer, which reflection names
                // Item.
                object p = IsSingle(type) ? shape : shape.GetType().GetProperty("Item").GetValue(shape, new object[] { i });
                Assert.Equal(10.0 + i + r, Get(p, "X"));
                Assert.Equal(20.0 + i, Get(p, "Y"));
                if (HasZ(type))
                    Assert.Equal(30.0 + i, Get(p, "Z"));
                if (HasM(type))
                    Assert.Equal(40.0 + i, Get(p, "M"));
            }
            if (HasParts(type))
            {
                PartsCollection parts = (PartsCollection)Get(shape, "Parts");
                Assert.Equal(new[] { 0, 1 }, new[] { parts[0], parts[1] });
            }
            if (type == (int)ShapeTypes.Multipatch)
            {
                MultipatchPartsTypeCollection partTypes = ((Multipatch)shape).PartTypes;
                Assert.Equal(new[] { MultipatchPartTypes.OuterRing, MultipatchPartTypes.InnerRing }, new[] { partTypes[0], partTypes[1] });
            }
            if (!IsSingle(type) && HasM(type))
            {
                // Multipatch, Z types and M-only types name their ranges differently.
                string[] names = type == (int)ShapeTypes.Multipatch ? new[] { "ZRange1", "ZRange2", "MRange1", "MRange2" } : HasZ(type) ? new[] { "MinZ", "MaxZ", "MinM", "MaxM" } : new[] { "MinM", "MaxM" };
                // Skip(4 - names.Length) keeps only 3 and 4 for M-only types, which have no Z
                // range.
                Assert.Equal(new object[] { 1.0, 2.0, 3.0, 4.0 }.Skip(4 - names.Length), names.Select(name => Get(shape, name)));
            }
        }

        // Every ShapeTypes value, NullShape and Multipatch included.
        public static IEnumerable<object[]> AllTypes => Enum.GetValues(typeof(ShapeTypes)).Cast<object>().Select(t => new[] { t });

        [Theory]
        [MemberData(nameof(AllTypes))]
        public void ReadsEveryShapeType(ShapeTypes shapeType)
        {
            int type = (int)shapeType;
            // The three records 0, 1 and 2 differ in X, so a reader that repeats or skips a record
            // fails.
            string path = MakeShp(type, Record(type, 0), Record(type, 1), Record(type, 2));
            ShapeFileReader reader = new ShapeFileReader(path);
            Assert.Equal(9994, reader.MainHeader.FileCode);
            // FileLength is reported in 16-bit words, half the byte length.
            Assert.Equal((int)new FileInfo(path).Length / 2, reader.MainHeader.FileLength);
            Assert.Equal(shapeType, reader.MainHeader.ShapeType);
            Assert.Equal(new Box(1, 2, 3, 4), reader.MainHeader.BoundingBox);
            for (int r = 0; r < 3; r++)
            {
                Assert.True(reader.MoveNext());
                Assert.Equal(r, reader.CurrentIndex);
                AssertRecord(type, r, reader.Current);
            }
            Assert.False(reader.MoveNext());
            // Reset goes back before the first record, so the next MoveNext yields record 0 again.
            reader.Reset();
            Assert.True(reader.MoveNext());
            Assert.Equal(0, reader.CurrentIndex);
            AssertRecord(type, 0, reader.Current);
            reader.Close();
        }

        [Theory]
        [InlineData(1, "File contains multiple shape types!", 3)]
        [InlineData(3, "Invalid record size!", 3, 0.0, 0.0, 1.0, 1.0, 1, 1000, 0, 0.0, 0.0)]
        [InlineData(8, "Invalid record size!", 8, 0.0, 0.0, 1.0, 1.0, -1)]
        [InlineData(2, "Invalid Shape Type!", 2)]
        public void RejectsBadRecords(int headerType, string message, params object[] record)
        {
            // Each case breaks one rule: a type-3 record under a type-1 header, a type-3 record
            // claiming 1000 points with one coordinate pair, a type-8 record with -1 points, and
            // type 2, which the reader rejects.
            ShapeFileReader reader = new ShapeFileReader(MakeShp(headerType, Content(record)));
            // The error comes from MoveNext, not from opening the file.
            Assert.Equal(message, Assert.Throws<ShapeFileException>(() => reader.MoveNext()).Message);
            reader.Close();
        }

        [Fact]
        public void WrittenFilesReadBackAndFollowTheFormat()
        {
            string points = Path.Combine(dir, "points.shp");
            ShapeFileWriter writer = new ShapeFileWriter(ShapeTypes.Point, points);
            writer.WritePoint(new Point(1, 2));
            writer.WritePoint(new Point(-3, 5));
            writer.Close();
            string lines = Path.Combine(dir, "lines.shp");
            writer = new ShapeFileWriter(ShapeTypes.Polyline, lines);
            // Point 0 is left at its default, which the read-back expects as (0, 0); part 1 starts
            // at point 2.
            Polyline line = new Polyline(2, 3) { BoundingBox = new Box(0, 0, 4, 6) };
            line.Parts[1] = 2;
            line[1] = new Point(4, 6);
            line[2] = new Point(1, 1);
            writer.WritePolyline(line);
            writer.Close();

            // A bare file name opens in the current folder.
            string cwd = Environment.CurrentDirectory;
            // The current folder is restored in finally even if opening fails, since it is
            // process-wide.
            Environment.CurrentDirectory = dir;
            ShapeFileReader reader;
            try { reader = new ShapeFileReader("points.shp"); }
            finally { Environment.CurrentDirectory = cwd; }
            Assert.Equal(ShapeTypes.Point, reader.MainHeader.ShapeType);
            // The writer derives the box from the points: X from -3 to 1, Y from 2 to 5.
            Assert.Equal(new Box(-3, 2, 1, 5), reader.MainHeader.BoundingBox);
            Assert.True(reader.MoveNext());
            Assert.Equal(new Point(1, 2), reader.Current);
            Assert.True(reader.MoveNext());
            Assert.Equal(new Point(-3, 5), reader.Current);
            Assert.False(reader.MoveNext());
            reader.Close();
            reader = new ShapeFileReader(lines);
            Assert.Equal(new Box(0, 0, 4, 6), reader.MainHeader.BoundingBox);
            Assert.True(reader.MoveNext());
            Polyline read = (Polyline)reader.Current;
            // GetPart splits by the part starts: points 0 and 1, then point 2.
            Assert.Equal(new[] { new Point(0, 0), new Point(4, 6) }, read.GetPart(0));
            Assert.Equal(new[] { new Point(1, 1) }, read.GetPart(1));
            Assert.False(reader.MoveNext());
            reader.Close();

            // Point records of 10 words start at 50 and at 50 + 4 + 10 = 64; the single Polyline
            // record is 50 words long, at 50.
            Assert.Equal(new[] { 50, 10, 64, 10 }, ShxEntries(points));
            Assert.Equal(new[] { 50, 50 }, ShxEntries(lines));
        }

        /// <summary>
        /// Checks both file length fields and that each .shx entry points at the .shp record of
        /// that number and content length; returns the entries (offset, length in 16-bit words).
        /// </summary>
        private static int[] ShxEntries(string shp)
        {
            byte[] s = File.ReadAllBytes(shp), x = File.ReadAllBytes(Path.ChangeExtension(shp, ".shx"));
            // Both length fields at byte 24 are big-endian counts of 16-bit words.
            Assert.Equal(s.Length / 2, ReadBigEndian(s, 24));
            Assert.Equal(x.Length / 2, ReadBigEndian(x, 24));
            // After the 100-byte .shx header, each entry is two big-endian ints: an offset and a
            // length.
            int[] entries = Enumerable.Range(0, (x.Length - 100) / 4).Select(i => ReadBigEndian(x, 100 + 4 * i)).ToArray();
            for (int i = 0; i < entries.Length; i += 2)
            {
                // Each offset, doubled into bytes, must land on record number i / 2 + 1, followed
                // by the content length the entry gives.
                Assert.Equal(i / 2 + 1, ReadBigEndian(s, entries[i] * 2));
                Assert.Equal(entries[i + 1], ReadBigEndian(s, entries[i] * 2 + 4));
            }
            // The last record must end the .shp: its offset plus 4 header words plus its length,
            // doubled, gives the file size.
            Assert.Equal(s.Length, 2 * (entries[entries.Length - 2] + 4 + entries.Last()));
            return entries;
        }
    }
}
