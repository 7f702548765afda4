/*
 * Loads one layer of a geodatabase through OgrReader.Open. Attributes are read per DataReadMode,
 * which is AllColumns unless changed, and DataColumn names the field for SingleColumn mode.
 */
using System.Threading;

namespace RenteTix
{
    internal class OgrLoadLayerTask : LoadLayerTask
    {
        public OgrReader.DataReadMode DataReadMode { get; set; }

        public string DataColumn { get; set; }
        private CancellationToken cancellationToken;
        private CancellationTokenSource cts;

        public OgrLoadLayerTask(WaitForm waitForm, GeoFileItem fileItem) : base(waitForm, fileItem)
        {
            ReportsProgress = false;
            cts = new CancellationTokenSource();
            cancellationToken = cts.Token;
            CanCancel = true;
            DataReadMode = OgrReader.DataReadMode.AllColumns;
        }

        public override void Execute()
        {
            // Open returns null when cancelled; the wait form then ends with Cancel.
            LoadedLayer = OgrReader.Open(GeoFileItem.FullFileName, GeoFileItem.LayerIndex, DataReadMode, DataColumn, cancellationToken);
            if (LoadedLayer != null) LoadedLayer.Name = GeoFileItem.LayerName;
        }

        /// <summary>
        /// Besides setting the worker's cancel flag, this cancels the token passed to OgrReader,
        /// whose read loop checks it before each feature.
        /// </summary>
        public override void RequestCancellation()
        {
            base.RequestCancellation();
            cts.Cancel();
        }
    }
}
