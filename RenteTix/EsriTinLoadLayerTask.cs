/*
 * Builds a polygon layer from a TIN read by clsTinRead. Execute reads the folder named by the file
 * item and turns each kept triangle into a three-vertex polygon, with its highest Z in a Height
 * column. It then stores the layer in LoadedLayer and attaches the projection from GetProjection
 * when one can be read. The task reports no progress and can't be cancelled.
 */
using DotSpatial.Data;
using DotSpatial.Projections;
using DotSpatial.Topology;
using RenteTix.DotSpatialX;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace RenteTix
{
    internal class EsriTinLoadLayerTask : LoadLayerTask
    {
        private Coordinate CoordinateFromClsVertex(clsTinRead.clsVertex vertex)
        {
            return new Coordinate() { X = vertex.x, Y = vertex.y, Z = vertex.z };
        }

        /// <summary>
        /// location is the TIN folder itself, so the file path is that folder plus prj.adf.
        /// </summary>
        public ProjectionInfo GetProjection(string location)
        {
            // The projection is stored in prj.adf inside the TIN folder; a missing file, like a bad
            // projection string, gives no projection.
            var projFile = location + "\\prj.adf";

            try
            {
                var txt = File.ReadAllText(projFile);
                return ProjectionInfo.FromEsriString(txt);
            }
            catch
            {
                return null;
            }
        }

        public EsriTinLoadLayerTask(WaitForm waitForm, GeoFileItem fileItem) : base(waitForm, fileItem)
        {
            ReportsProgress = false;
            CanCancel = false;
        }

        public override void Execute()
        {
            var layer = new TinFeatureSet();
            layer.Name = this.GeoFileItem.LayerName;
            var heightColumn = new DataColumn("Height", typeof(double));
            layer.DataTable.Columns.Add(heightColumn);
            var tin = new clsTinRead.clsTinRead();
            // A failed read stops the task with an exception naming the file, before any layer is
            // stored.
            if (!tin.readTin(GeoFileItem.FullFileName))
            {
                throw new Exception("Could not load layer: " + this.GeoFileItem.FullFileName);
            }

            foreach (var tri in tin.tList)
            {
                // Triangles whose inDA is 0 give no feature.
                if (tri.inDA == 0)
                    continue;
                // vList is indexed from 0 while v2 counts from 1, hence the minus 1; the three
                // vertices come from tri.he and the next two links reached through nextHE.
                var pnt1 = tin.vList[tri.he.v2 - 1];
                var pnt2 = tin.vList[tri.he.nextHE.v2 - 1];
                var pnt3 = tin.vList[tri.he.nextHE.nextHE.v2 - 1];
                var pnts = new List<Coordinate>()
                {
                    CoordinateFromClsVertex(pnt1),
                    CoordinateFromClsVertex(pnt2),
                    CoordinateFromClsVertex(pnt3)
                };
                var feature = layer.AddFeature(new Polygon(pnts));
                // Height is the largest of the three Z values, e.g. 3, 7 and 5 give 7; DataRow[0]
                // is the Height column as long as it is the table's first column.
                double maxZ = pnt1.z;
                if (pnt2.z > maxZ)
                    maxZ = pnt2.z;
                if (pnt3.z > maxZ)
                    maxZ = pnt3.z;
                feature.DataRow[0] = maxZ;
            }
            this.LoadedLayer = layer;

            var proj = this.GetProjection(GeoFileItem.FullFileName);
            if (proj != null)
                this.LoadedLayer.Projection = proj;
        }
    }
}
