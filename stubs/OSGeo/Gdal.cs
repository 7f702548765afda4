// Stand-in for GDAL's C# bindings (not served by any registry here): a thin wrapper over Debian's libgdal32 C API.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace OSGeo
{
    internal static class Native
    {
        /// <summary>
        /// Binds straight to this one soname of the C library; GDAL's own C# bindings call through
        /// their SWIG wrapper libraries instead.
        /// </summary>
        public const string Lib = "libgdal.so.32";

        [DllImport(Lib)] public static extern void VSIFree(IntPtr p);
        [DllImport(Lib)] public static extern IntPtr CPLGetLastErrorMsg();

        /// <summary>
        /// Copies a UTF-8 string that GDAL owns.
        /// </summary>
        public static unsafe string Str(IntPtr p)
        {
            if (p == IntPtr.Zero)
                return null;
            sbyte* s = (sbyte*)p;
            int n = 0;
            while (s[n] != 0)
                n++;
            return new string(s, 0, n, Encoding.UTF8);
        }

        /// <summary>
        /// Copies a string that GDAL gave to the caller, then frees it.
        /// </summary>
        public static string Take(IntPtr p)
        {
            string s = Str(p);
            VSIFree(p);
            return s;
        }

        /// <summary>
        /// A char** list for GDAL ends with a NULL entry.
        /// </summary>
        public static string[] List(string[] items)
        {
            return items == null ? null : items.Concat(new string[] { null }).ToArray();
        }
    }
}

namespace OSGeo.GDAL
{
    public enum Access { GA_ReadOnly = 0, GA_Update = 1 }

    public enum CPLErr { CE_None = 0, CE_Debug = 1, CE_Warning = 2, CE_Failure = 3, CE_Fatal = 4 }

    public static class Gdal
    {
        [DllImport(Native.Lib)] static extern void GDALAllRegister();
        [DllImport(Native.Lib)] static extern IntPtr GDALOpen(string path, Access access);

        public static void AllRegister() => GDALAllRegister();

        public static Dataset Open(string path, Access access)
        {
            IntPtr h = GDALOpen(path, access);
            if (h == IntPtr.Zero)
                throw new ApplicationException(Native.Str(Native.CPLGetLastErrorMsg()));
            return new Dataset(h);
        }
    }

    public class Dataset : IDisposable
    {
        [DllImport(Native.Lib)] static extern void GDALClose(IntPtr h);
        [DllImport(Native.Lib)] static extern int GDALGetRasterXSize(IntPtr h);
        [DllImport(Native.Lib)] static extern int GDALGetRasterYSize(IntPtr h);
        [DllImport(Native.Lib)] static extern CPLErr GDALGetGeoTransform(IntPtr h, double[] transform);
        [DllImport(Native.Lib)] static extern IntPtr GDALGetProjectionRef(IntPtr h);
        [DllImport(Native.Lib)] static extern IntPtr GDALGetRasterBand(IntPtr h, int n);

        private IntPtr handle;

        internal Dataset(IntPtr handle)
        {
            this.handle = handle;
        }

        ~Dataset()
        {
            Dispose();
        }

        public int RasterXSize => GDALGetRasterXSize(handle);
        public int RasterYSize => GDALGetRasterYSize(handle);
        public void GetGeoTransform(double[] argout) => GDALGetGeoTransform(handle, argout);
        public string GetProjectionRef() => Native.Str(GDALGetProjectionRef(handle));

        public Band GetRasterBand(int n)
        {
            IntPtr h = GDALGetRasterBand(handle, n);
            // A band number out of range gives null here, where the GDAL bindings raise an
            // ApplicationException for the failure GDAL reports.
            return h == IntPtr.Zero ? null : new Band(h, this);
        }

        public void Dispose()
        {
            if (handle != IntPtr.Zero)
                GDALClose(handle);
            handle = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }
    }

    public class Band
    {
        [DllImport(Native.Lib)] static extern int GDALGetRasterBandXSize(IntPtr h);
        [DllImport(Native.Lib)] static extern int GDALGetRasterBandYSize(IntPtr h);
        [DllImport(Native.Lib)] static extern double GDALGetRasterNoDataValue(IntPtr h, out int hasValue);
        [DllImport(Native.Lib)] static extern CPLErr GDALRasterIO(IntPtr h, int rwFlag, int xOff, int yOff, int xSize, int ySize,
            double[] buffer, int bufXSize, int bufYSize, int dataType, int pixelSpace, int lineSpace);

        private readonly IntPtr handle;
        private readonly Dataset owner;

        internal Band(IntPtr handle, Dataset owner)
        {
            this.handle = handle;
            this.owner = owner;
        }

        public int XSize => GDALGetRasterBandXSize(handle);
        public int YSize => GDALGetRasterBandYSize(handle);

        /// <summary>
        /// Reads cells as doubles (GF_Read = 0, GDT_Float64 = 7); a space of 0 means packed.
        /// </summary>
        public CPLErr ReadRaster(int xOff, int yOff, int xSize, int ySize, double[] buffer, int bufXSize, int bufYSize, int pixelSpace, int lineSpace)
            => GDALRasterIO(handle, 0, xOff, yOff, xSize, ySize, buffer, bufXSize, bufYSize, 7, pixelSpace, lineSpace);

        public void GetNoDataValue(out double val, out int hasval) => val = GDALGetRasterNoDataValue(handle, out hasval);
    }
}
