// Stand-in for the clsTinRead library (not served by any registry here): reads an Esri TIN folder (tnxy, tnz, tnod, thul .adf files).
using System;
using System.Collections.Generic;
using System.IO;

namespace clsTinRead
{
    public class clsVertex
    {
        public double x, y, z;
    }

    public class clsHalfEdge
    {
        public int v2;
        public clsHalfEdge nextHE;
    }

    /// <summary>
    /// he, he.nextHE and he.nextHE.nextHE end at the triangle's three nodes (counted from 1);
    /// inDA is 0 for a triangle that uses a superpoint, so lies outside the data area.
    /// </summary>
    public class clsTriangle
    {
        public int inDA;
        public clsHalfEdge he;
    }

    public class clsTinRead
    {
        public List<clsTriangle> tList = new List<clsTriangle>();
        public List<clsVertex> vList = new List<clsVertex>();

        /// <summary>
        /// Reads the TIN in the folder; false when one of its files is missing.
        /// </summary>
        public bool readTin(string folder)
        {
            string[] names = { "tnxy.adf", "tnz.adf", "tnod.adf", "thul.adf" };
            foreach (string name in names)
            {
                if (!File.Exists(Path.Combine(folder, name)))
                    return false;
            }
            byte[] xy = File.ReadAllBytes(Path.Combine(folder, "tnxy.adf"));
            byte[] z = File.ReadAllBytes(Path.Combine(folder, "tnz.adf"));
            byte[] nod = File.ReadAllBytes(Path.Combine(folder, "tnod.adf"));
            byte[] hul = File.ReadAllBytes(Path.Combine(folder, "thul.adf"));

            tList.Clear();
            vList.Clear();
            for (int i = 0; i < xy.Length / 16; i++)
            {
                vList.Add(new clsVertex { x = ReadDouble(xy, i * 16), y = ReadDouble(xy, i * 16 + 8), z = ReadFloat(z, i * 4) });
            }

            // thul.adf starts with the superpoints' node numbers, ended by -1.
            var superPoints = new HashSet<int>();
            for (int p = 0; p + 4 <= hul.Length && ReadInt(hul, p) != -1; p += 4)
            {
                superPoints.Add(ReadInt(hul, p));
            }

            for (int p = 0; p + 12 <= nod.Length; p += 12)
            {
                var first = new clsHalfEdge { v2 = ReadInt(nod, p) };
                var second = new clsHalfEdge { v2 = ReadInt(nod, p + 4) };
                var third = new clsHalfEdge { v2 = ReadInt(nod, p + 8), nextHE = first };
                first.nextHE = second;
                second.nextHE = third;
                bool outside = superPoints.Contains(first.v2) || superPoints.Contains(second.v2) || superPoints.Contains(third.v2);
                tList.Add(new clsTriangle { inDA = outside ? 0 : 1, he = first });
            }
            return true;
        }

        private static byte[] BigEndian(byte[] data, int offset, int length)
        {
            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return bytes;
        }

        private static double ReadDouble(byte[] data, int offset) => BitConverter.ToDouble(BigEndian(data, offset, 8), 0);
        private static float ReadFloat(byte[] data, int offset) => BitConverter.ToSingle(BigEndian(data, offset, 4), 0);
        private static int ReadInt(byte[] data, int offset) => BitConverter.ToInt32(BigEndian(data, offset, 4), 0);
    }
}
