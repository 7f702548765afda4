/*
 * Exercises the shapefile library end to end: it writes two files through ShapeFileWriter and then
 * reads them back with ShapeFileReader. Each writer must be closed before its file is read.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Zalbetro.ShapeFile;

namespace ShapeFileExample
{
    /// <summary>
    /// Writes points.shp and lines.shp (with their .shx, no .dbf) into the folder given on the
    /// command line, then reads each back and prints its header and records.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: ShapeFileExample.exe OUTPUT_FOLDER");
                return 1;
            }
            // The invariant culture makes the printed coordinates use a dot, so values print as
            // 4.5 and 7.25.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // Does nothing if the folder already exists.
            Directory.CreateDirectory(args[0]);
            string points = Path.Combine(args[0], "points.shp");
            string lines = Path.Combine(args[0], "lines.shp");

            ShapeFileWriter writer = new ShapeFileWriter(ShapeTypes.Point, points);
            writer.WritePoint(new Point(1, 2));
            writer.WritePoint(new Point(4.5, -1));
            writer.WritePoint(new Point(3, 7.25));
            writer.Close();

            writer = new ShapeFileWriter(ShapeTypes.Polyline, lines);
            writer.WritePolyline(MakePolyline(new Box(0, 0, 10, 5), new[] { 0 }, new Point(0, 0), new Point(10, 5)));
            // The parts array holds each part's first point index: {0, 2} over five points gives
            // part 0 as points 0 and 1 and part 1 as points 2 to 4. The box (1,1)-(8,5) matches
            // those points.
            writer.WritePolyline(MakePolyline(new Box(1, 1, 8, 5), new[] { 0, 2 }, new Point(1, 1), new Point(2, 3), new Point(5, 5), new Point(6, 2), new Point(8, 4)));
            writer.Close();

            Print(points);
            Print(lines);
            return 0;
        }

        private static Polyline MakePolyline(Box box, int[] parts, params Point[] points)
        {
            // The polyline is sized for its part count and point count up front, then filled by
            // index.
            Polyline line = new Polyline(parts.Length, points.Length) { BoundingBox = box };
            for (int i = 0; i < parts.Length; i++)
                line.Parts[i] = parts[i];
            for (int i = 0; i < points.Length; i++)
                line[i] = points[i];
            return line;
        }

        private static void Print(string fileName)
        {
            ShapeFileReader reader = new ShapeFileReader(fileName);
            Box box = reader.MainHeader.BoundingBox;
            Console.WriteLine("{0}: {1}, box ({2} {3}) - ({4} {5})", Path.GetFileName(fileName), reader.MainHeader.ShapeType, box.Min.X, box.Min.Y, box.Max.X, box.Max.Y);
            // MoveNext advances one record at a time, with CurrentIndex numbering them.
            while (reader.MoveNext())
            {
                if (reader.Current is Point p)
                    Console.WriteLine("  {0}: {1} {2}", reader.CurrentIndex, p.X, p.Y);
                else if (reader.Current is Polyline line)
                {
                    Console.Write("  {0}: {1} part(s)", reader.CurrentIndex, line.NumParts);
                    for (int i = 0; i < line.NumParts; i++)
                        Console.Write(" [{0}]", string.Join(", ", Array.ConvertAll(line.GetPart(i), q => q.X + " " + q.Y)));
                    Console.WriteLine();
                }
            }
            reader.Close();
        }
    }
}
