// Stand-in for GDAL's C# bindings (not served by any registry here): OSR spatial references over Debian's libgdal32 C API.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace OSGeo.OSR
{
    /// <summary>
    /// A reference made here is destroyed by Dispose; one got from a layer belongs to the layer
    /// (kept alive as owner) and is left alone.
    /// </summary>
    public class SpatialReference : IDisposable
    {
        [DllImport(Native.Lib)] static extern IntPtr OSRNewSpatialReference(string wkt);
        [DllImport(Native.Lib)] static extern void OSRDestroySpatialReference(IntPtr h);
        [DllImport(Native.Lib)] static extern int OSRImportFromProj4(IntPtr h, string proj4);
        [DllImport(Native.Lib)] static extern unsafe int OSRImportFromWkt(IntPtr h, byte** wkt);
        [DllImport(Native.Lib)] static extern int OSRImportFromESRI(IntPtr h, string[] lines);
        [DllImport(Native.Lib)] static extern int OSRExportToProj4(IntPtr h, out IntPtr proj4);
        [DllImport(Native.Lib)] static extern int OSRIsGeographic(IntPtr h);
        [DllImport(Native.Lib)] static extern double OSRGetLinearUnits(IntPtr h, IntPtr name);
        [DllImport(Native.Lib)] static extern double OSRGetAngularUnits(IntPtr h, IntPtr name);

        private IntPtr handle;
        private readonly object owner;

        public SpatialReference(string wkt)
        {
            handle = OSRNewSpatialReference(wkt);
            if (handle == IntPtr.Zero)
                throw new ApplicationException(Native.Str(Native.CPLGetLastErrorMsg()));
        }

        internal SpatialReference(IntPtr handle, object owner)
        {
            this.handle = handle;
            this.owner = owner;
        }

        ~SpatialReference()
        {
            Dispose();
        }

        private static int Check(int err)
        {
            if (err != 0)
                throw new ApplicationException("OGR error " + err + ": " + Native.Str(Native.CPLGetLastErrorMsg()));
            return err;
        }

        public int ImportFromProj4(string proj4) => Check(OSRImportFromProj4(handle, proj4));
        public int ImportFromESRI(string[] lines) => Check(OSRImportFromESRI(handle, Native.List(lines)));

        public unsafe int ImportFromWkt(ref string wkt)
        {
            fixed (byte* text = Encoding.UTF8.GetBytes(wkt + "\0"))
            {
                byte* p = text;
                return Check(OSRImportFromWkt(handle, &p));
            }
        }

        public int ExportToProj4(out string proj4)
        {
            // Unlike the imports here, a non-zero error code is returned without an exception; the
            // GDAL bindings throw for any non-zero OGR error.
            int err = OSRExportToProj4(handle, out IntPtr p);
            proj4 = Native.Take(p);
            return err;
        }

        public int IsGeographic() => OSRIsGeographic(handle);
        public double GetLinearUnits() => OSRGetLinearUnits(handle, IntPtr.Zero);
        public double GetAngularUnits() => OSRGetAngularUnits(handle, IntPtr.Zero);

        public void Dispose()
        {
            if (owner == null && handle != IntPtr.Zero)
                OSRDestroySpatialReference(handle);
            handle = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }
    }
}
