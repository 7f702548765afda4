// Stand-in for GDAL's C# bindings (not served by any registry here): OGR vector access over Debian's libgdal32 C API.
using System;
using System.Runtime.InteropServices;
using OSGeo.OSR;

namespace OSGeo.OGR
{
    /// <summary>
    /// Only some OGR geometry codes are named here. GDAL's own enum also names the curve types from
    /// wkbCircularString (8) to wkbCurvePolygon (10) and beyond, the 1000-range Z types and
    /// wkbLinearRing (101). Such a value read from GDAL still arrives here, but as an unnamed
    /// number.
    /// </summary>
    public enum wkbGeometryType : int
    {
        wkbUnknown = 0, wkbPoint = 1, wkbLineString = 2, wkbPolygon = 3, wkbMultiPoint = 4, wkbMultiLineString = 5,
        wkbMultiPolygon = 6, wkbGeometryCollection = 7, wkbNone = 100,
        wkbPointM = 2001, wkbLineStringM = 2002, wkbPolygonM = 2003, wkbMultiPointM = 2004, wkbMultiLineStringM = 2005,
        wkbMultiPolygonM = 2006, wkbGeometryCollectionM = 2007,
        wkbPointZM = 3001, wkbLineStringZM = 3002, wkbPolygonZM = 3003, wkbMultiPointZM = 3004, wkbMultiLineStringZM = 3005,
        wkbMultiPolygonZM = 3006, wkbGeometryCollectionZM = 3007,
        wkbPoint25D = -2147483647, wkbLineString25D = -2147483646, wkbPolygon25D = -2147483645, wkbMultiPoint25D = -2147483644,
        wkbMultiLineString25D = -2147483643, wkbMultiPolygon25D = -2147483642, wkbGeometryCollection25D = -2147483641
    }

    public enum FieldType
    {
        OFTInteger = 0, OFTIntegerList = 1, OFTReal = 2, OFTRealList = 3, OFTString = 4, OFTStringList = 5, OFTWideString = 6,
        OFTWideStringList = 7, OFTBinary = 8, OFTDate = 9, OFTTime = 10, OFTDateTime = 11, OFTInteger64 = 12, OFTInteger64List = 13
    }

    public static class Ogr
    {
        [DllImport(Native.Lib)] static extern void OGRRegisterAll();
        [DllImport(Native.Lib)] static extern IntPtr OGRGetDriverByName(string name);
        [DllImport(Native.Lib)] static extern IntPtr OGROpen(string path, int update, IntPtr driver);

        public static void RegisterAll() => OGRRegisterAll();
        /// <summary>
        /// In this stub, an unknown driver name gives a Driver with a zero handle, and its Open
        /// then returns null. GDAL's bindings instead return null from GetDriverByName itself.
        /// </summary>
        public static Driver GetDriverByName(string name) => new Driver(OGRGetDriverByName(name));
        public static DataSource Open(string path, int update) => DataSource.Wrap(OGROpen(path, update, IntPtr.Zero));
    }

    /// <summary>
    /// A driver that GDAL lacks has a zero handle and opens nothing.
    /// </summary>
    public class Driver
    {
        [DllImport(Native.Lib)] static extern IntPtr OGR_Dr_Open(IntPtr h, string path, int update);

        private readonly IntPtr handle;

        internal Driver(IntPtr handle)
        {
            this.handle = handle;
        }

        public DataSource Open(string path, int update) => handle == IntPtr.Zero ? null : DataSource.Wrap(OGR_Dr_Open(handle, path, update));
    }

    public class DataSource : IDisposable
    {
        [DllImport(Native.Lib)] static extern void OGR_DS_Destroy(IntPtr h);
        [DllImport(Native.Lib)] static extern int OGR_DS_GetLayerCount(IntPtr h);
        [DllImport(Native.Lib)] static extern IntPtr OGR_DS_GetLayer(IntPtr h, int i);

        private IntPtr handle;

        private DataSource(IntPtr handle)
        {
            this.handle = handle;
        }

        ~DataSource()
        {
            Dispose();
        }

        internal static DataSource Wrap(IntPtr h) => h == IntPtr.Zero ? null : new DataSource(h);

        public int GetLayerCount() => OGR_DS_GetLayerCount(handle);

        public Layer GetLayerByIndex(int i)
        {
            IntPtr h = OGR_DS_GetLayer(handle, i);
            return h == IntPtr.Zero ? null : new Layer(h, this);
        }

        public void Dispose()
        {
            if (handle != IntPtr.Zero)
                OGR_DS_Destroy(handle);
            handle = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }
    }

    public class Layer
    {
        [DllImport(Native.Lib)] static extern IntPtr OGR_L_GetNextFeature(IntPtr h);
        [DllImport(Native.Lib)] static extern void OGR_L_ResetReading(IntPtr h);
        [DllImport(Native.Lib)] static extern wkbGeometryType OGR_L_GetGeomType(IntPtr h);
        [DllImport(Native.Lib)] static extern IntPtr OGR_L_GetSpatialRef(IntPtr h);
        [DllImport(Native.Lib)] static extern IntPtr OGR_L_GetName(IntPtr h);
        [DllImport(Native.Lib)] static extern IntPtr OGR_L_GetLayerDefn(IntPtr h);

        private readonly IntPtr handle;
        private readonly DataSource owner;

        internal Layer(IntPtr handle, DataSource owner)
        {
            this.handle = handle;
            this.owner = owner;
        }

        public void ResetReading() => OGR_L_ResetReading(handle);
        public wkbGeometryType GetGeomType() => OGR_L_GetGeomType(handle);
        public string GetName() => Native.Str(OGR_L_GetName(handle));
        public FeatureDefn GetLayerDefn() => new FeatureDefn(OGR_L_GetLayerDefn(handle), this);

        public Feature GetNextFeature()
        {
            IntPtr h = OGR_L_GetNextFeature(handle);
            return h == IntPtr.Zero ? null : new Feature(h);
        }

        public SpatialReference GetSpatialRef()
        {
            IntPtr h = OGR_L_GetSpatialRef(handle);
            return h == IntPtr.Zero ? null : new SpatialReference(h, this);
        }
    }

    public class FeatureDefn
    {
        [DllImport(Native.Lib)] static extern int OGR_FD_GetFieldCount(IntPtr h);
        [DllImport(Native.Lib)] static extern IntPtr OGR_FD_GetFieldDefn(IntPtr h, int i);

        private readonly IntPtr handle;
        private readonly object owner;

        internal FeatureDefn(IntPtr handle, object owner)
        {
            this.handle = handle;
            this.owner = owner;
        }

        public int GetFieldCount() => OGR_FD_GetFieldCount(handle);
        public FieldDefn GetFieldDefn(int i) => new FieldDefn(OGR_FD_GetFieldDefn(handle, i), owner);
    }

    public class FieldDefn
    {
        [DllImport(Native.Lib)] static extern IntPtr OGR_Fld_GetNameRef(IntPtr h);
        [DllImport(Native.Lib)] static extern FieldType OGR_Fld_GetType(IntPtr h);

        private readonly IntPtr handle;
        private readonly object owner;

        internal FieldDefn(IntPtr handle, object owner)
        {
            this.handle = handle;
            this.owner = owner;
        }

        public string GetName() => Native.Str(OGR_Fld_GetNameRef(handle));
        public FieldType GetFieldType() => OGR_Fld_GetType(handle);
    }

    public class Feature : IDisposable
    {
        [DllImport(Native.Lib)] static extern void OGR_F_Destroy(IntPtr h);
        [DllImport(Native.Lib)] static extern int OGR_F_GetFieldCount(IntPtr h);
        [DllImport(Native.Lib)] static extern IntPtr OGR_F_GetFieldDefnRef(IntPtr h, int i);
        [DllImport(Native.Lib)] static extern int OGR_F_GetFieldAsDateTimeEx(IntPtr h, int i, ref int year, ref int month, ref int day,
            ref int hour, ref int minute, ref float second, ref int tzFlag);
        [DllImport(Native.Lib)] static extern int OGR_F_GetFieldAsInteger(IntPtr h, int i);
        [DllImport(Native.Lib)] static extern long OGR_F_GetFieldAsInteger64(IntPtr h, int i);
        [DllImport(Native.Lib)] static extern double OGR_F_GetFieldAsDouble(IntPtr h, int i);
        [DllImport(Native.Lib)] static extern IntPtr OGR_F_GetFieldAsString(IntPtr h, int i);
        [DllImport(Native.Lib)] static extern int OGR_F_IsFieldSetAndNotNull(IntPtr h, int i);
        [DllImport(Native.Lib)] static extern long OGR_F_GetFID(IntPtr h);
        [DllImport(Native.Lib)] static extern IntPtr OGR_F_GetGeometryRef(IntPtr h);

        private IntPtr handle;

        internal Feature(IntPtr handle)
        {
            this.handle = handle;
        }

        ~Feature()
        {
            Dispose();
        }

        public int GetFieldCount() => OGR_F_GetFieldCount(handle);
        public FieldDefn GetFieldDefnRef(int i) => new FieldDefn(OGR_F_GetFieldDefnRef(handle, i), this);
        public FieldType GetFieldType(int i) => GetFieldDefnRef(i).GetFieldType();
        public int GetFieldAsInteger(int i) => OGR_F_GetFieldAsInteger(handle, i);
        public long GetFieldAsInteger64(int i) => OGR_F_GetFieldAsInteger64(handle, i);
        public double GetFieldAsDouble(int i) => OGR_F_GetFieldAsDouble(handle, i);
        public string GetFieldAsString(int i) => Native.Str(OGR_F_GetFieldAsString(handle, i));
        public bool IsFieldSetAndNotNull(int i) => OGR_F_IsFieldSetAndNotNull(handle, i) != 0;
        public long GetFID() => OGR_F_GetFID(handle);

        /// <summary>
        /// An unset or unreadable date gives zeros (year 0).
        /// </summary>
        public void GetFieldAsDateTime(int i, out int year, out int month, out int day, out int hour, out int minute, out float second, out int tzFlag)
        {
            year = month = day = hour = minute = tzFlag = 0;
            second = 0;
            OGR_F_GetFieldAsDateTimeEx(handle, i, ref year, ref month, ref day, ref hour, ref minute, ref second, ref tzFlag);
        }

        public Geometry GetGeometryRef()
        {
            IntPtr h = OGR_F_GetGeometryRef(handle);
            return h == IntPtr.Zero ? null : new Geometry(h, this);
        }

        public void Dispose()
        {
            if (handle != IntPtr.Zero)
                OGR_F_Destroy(handle);
            handle = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// A geometry either belongs to its owner (a feature or a parent geometry, kept alive here) or,
    /// when owner is null, to this object, which destroys it when collected.
    /// </summary>
    public class Geometry
    {
        [DllImport(Native.Lib)] static extern void OGR_G_DestroyGeometry(IntPtr h);
        [DllImport(Native.Lib)] static extern wkbGeometryType OGR_G_GetGeometryType(IntPtr h);
        [DllImport(Native.Lib)] static extern int OGR_G_HasCurveGeometry(IntPtr h, int lookForNonLinear);
        [DllImport(Native.Lib)] static extern IntPtr OGR_G_GetLinearGeometry(IntPtr h, double maxAngleStepSizeDegrees, string[] options);
        [DllImport(Native.Lib)] static extern int OGR_G_GetGeometryCount(IntPtr h);
        [DllImport(Native.Lib)] static extern IntPtr OGR_G_GetGeometryRef(IntPtr h, int i);
        [DllImport(Native.Lib)] static extern int OGR_G_GetPointCount(IntPtr h);
        [DllImport(Native.Lib)] static extern void OGR_G_GetPoint(IntPtr h, int i, out double x, out double y, out double z);

        private readonly IntPtr handle;
        private readonly object owner;

        internal Geometry(IntPtr handle, object owner)
        {
            this.handle = handle;
            this.owner = owner;
            if (owner != null)
                GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This stub's Geometry has no Dispose, unlike GDAL's bindings, where Geometry is
        /// IDisposable. A geometry this object owns, such as one from GetLinearGeometry, is freed
        /// only when this finalizer runs.
        /// </summary>
        ~Geometry()
        {
            OGR_G_DestroyGeometry(handle);
        }

        public wkbGeometryType GetGeometryType() => OGR_G_GetGeometryType(handle);
        public int HasCurveGeometry(int lookForNonLinear) => OGR_G_HasCurveGeometry(handle, lookForNonLinear);
        public int GetGeometryCount() => OGR_G_GetGeometryCount(handle);
        public int GetPointCount() => OGR_G_GetPointCount(handle);

        public Geometry GetLinearGeometry(double maxAngleStepSizeDegrees, string[] options)
        {
            IntPtr h = OGR_G_GetLinearGeometry(handle, maxAngleStepSizeDegrees, Native.List(options));
            return h == IntPtr.Zero ? null : new Geometry(h, null);
        }

        public Geometry GetGeometryRef(int i)
        {
            IntPtr h = OGR_G_GetGeometryRef(handle, i);
            return h == IntPtr.Zero ? null : new Geometry(h, this);
        }

        public void GetPoint(int i, double[] argout)
        {
            OGR_G_GetPoint(handle, i, out double x, out double y, out double z);
            argout[0] = x;
            argout[1] = y;
            argout[2] = z;
        }
    }
}
