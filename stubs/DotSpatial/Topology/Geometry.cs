// Stand-in for the DotSpatial topology library (not served by any registry here): the geometry
// types that RenteTix builds and draws, written from their callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DotSpatial.Topology
{
    public enum FeatureType
    {
        Unspecified,
        Point,
        MultiPoint,
        Line,
        Polygon
    }

    public class Coordinate
    {
        public double X { get; set; }
        public double Y { get; set; }
        /// <summary>
        /// Z stays 0 unless set in this stub. DotSpatial's Coordinate, like the NTS coordinate,
        /// gives a two-dimensional coordinate a Z of NaN.
        /// </summary>
        public double Z { get; set; }

        public Coordinate()
        {
        }

        public Coordinate(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Takes X, Y and, when present, Z from the array, as OGR's GetPoint fills it.
        /// </summary>
        public Coordinate(double[] values)
        {
            X = values[0];
            Y = values[1];
            if (values.Length > 2) Z = values[2];
        }
    }

    public interface IEnvelope
    {
        double MinX { get; }
        double MinY { get; }
        double MaxX { get; }
        double MaxY { get; }
        bool IsNull { get; }
    }

    public class Envelope : IEnvelope
    {
        public double MinX { get; private set; }
        public double MinY { get; private set; }
        public double MaxX { get; private set; }
        public double MaxY { get; private set; }
        public bool IsNull { get; private set; }

        public Envelope()
        {
            IsNull = true;
        }

        public Envelope(IEnumerable<Coordinate> coordinates) : this()
        {
            foreach (var c in coordinates) ExpandToInclude(c.X, c.Y);
        }

        public void ExpandToInclude(double x, double y)
        {
            if (IsNull)
            {
                MinX = MaxX = x;
                MinY = MaxY = y;
                IsNull = false;
                return;
            }
            MinX = Math.Min(MinX, x);
            MinY = Math.Min(MinY, y);
            MaxX = Math.Max(MaxX, x);
            MaxY = Math.Max(MaxY, y);
        }

        public void ExpandToInclude(IEnvelope other)
        {
            if (other == null || other.IsNull) return;
            ExpandToInclude(other.MinX, other.MinY);
            ExpandToInclude(other.MaxX, other.MaxY);
        }
    }

    /// <summary>
    /// A geometry is a list of parts, each an ordered list of coordinates: one part for a point,
    /// a line or a ring, several for a multi-point, a polygon with holes or a multi-polygon.
    /// </summary>
    public interface IBasicGeometry
    {
        IList<Coordinate> Coordinates { get; }
        IEnumerable<IList<Coordinate>> Parts { get; }
        IEnvelope Envelope { get; }
    }

    public abstract class BasicGeometry : IBasicGeometry
    {
        public abstract IEnumerable<IList<Coordinate>> Parts { get; }

        public IList<Coordinate> Coordinates
        {
            get { return Parts.SelectMany(p => p).ToList(); }
        }

        public IEnvelope Envelope
        {
            get { return new Envelope(Coordinates); }
        }
    }

    public class LineString : BasicGeometry
    {
        protected readonly List<Coordinate> points;

        public LineString(IEnumerable<Coordinate> coordinates)
        {
            points = coordinates.ToList();
        }

        public override IEnumerable<IList<Coordinate>> Parts
        {
            get { yield return points; }
        }
    }

    public interface ILinearRing : IBasicGeometry
    {
    }

    public class LinearRing : LineString, ILinearRing
    {
        public LinearRing(IEnumerable<Coordinate> coordinates) : base(coordinates)
        {
        }
    }

    public class Polygon : BasicGeometry
    {
        public ILinearRing Shell { get; private set; }
        public ILinearRing[] Holes { get; private set; }

        public Polygon(IEnumerable<Coordinate> shell) : this(new LinearRing(shell), new ILinearRing[0])
        {
        }

        public Polygon(ILinearRing shell, ILinearRing[] holes)
        {
            Shell = shell;
            Holes = holes ?? new ILinearRing[0];
        }

        public override IEnumerable<IList<Coordinate>> Parts
        {
            get { return new[] { Shell }.Concat(Holes).SelectMany(r => r.Parts); }
        }
    }

    public class MultiPolygon : BasicGeometry
    {
        public Polygon[] Polygons { get; private set; }

        public MultiPolygon(Polygon[] polygons)
        {
            Polygons = polygons;
        }

        public override IEnumerable<IList<Coordinate>> Parts
        {
            get { return Polygons.SelectMany(p => p.Parts); }
        }
    }

    public class MultiLineString : BasicGeometry
    {
        public LineString[] LineStrings { get; private set; }

        public MultiLineString(LineString[] lineStrings)
        {
            LineStrings = lineStrings;
        }

        public override IEnumerable<IList<Coordinate>> Parts
        {
            get { return LineStrings.SelectMany(l => l.Parts); }
        }
    }

    public class MultiPoint : BasicGeometry
    {
        private readonly List<Coordinate> points;

        public MultiPoint(IEnumerable<Coordinate> coordinates)
        {
            points = coordinates.ToList();
        }

        public override IEnumerable<IList<Coordinate>> Parts
        {
            get { return points.Select(p => new List<Coordinate> { p }); }
        }
    }
}

namespace DotSpatial.Topology.Algorithm
{
    public static class CgAlgorithms
    {
        /// <summary>
        /// The shoelace formula over a closed ring, whose last vertex repeats the first; positive
        /// for a clockwise ring.
        /// </summary>
        public static double SignedArea(IList<Coordinate> ring)
        {
            if (ring.Count < 3) return 0;
            double sum = 0;
            for (int i = 0; i < ring.Count - 1; i++)
            {
                var a = ring[i];
                var b = ring[i + 1];
                sum += a.X * b.Y - b.X * a.Y;
            }
            return -sum / 2.0;
        }
    }
}
