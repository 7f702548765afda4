/*
 * Hosts the map, its legend, the menus and the toolbar, and keeps the map in step with one
 * Workplace that owns the layers. Adding layers follows one path: a dialog choice becomes
 * GeoFileItems, LoadDataSets loads them all on one wait form, AddLayer wraps each data set in a
 * map layer with an EtSymbology and a scheme, and workplace.AddLayer takes it. The map itself
 * changes only through the workplace's LayerAdded and LayerRemoved handlers. Opening a project
 * feeds saved symbology through the same path, and every file or folder dialog shares one
 * remembered start folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DotSpatial.Controls;
using DotSpatial.Data;
using DotSpatial.Symbology;
using OSGeo.OGR;
using RenteTix.DotSpatialX;
using RenteTix.DotSpatialX.Symbology;

namespace RenteTix
{
    /// <summary>
    /// The main window: the map with its legend, the commands on layers, the map tools and the
    /// project. It owns one Workplace; the map and the legend follow the workplace's layers.
    /// </summary>
    internal class MainForm : Form
    {
        /// <summary>
        /// Configuration key for the folder that every file and folder dialog starts in; each
        /// accepted dialog overwrites it.
        /// </summary>
        private const string LastFolderKey = "LastFolder";
        /// <summary>
        /// Number of classes that a raster's default classified symbology splits its
        /// minimum-to-maximum range into.
        /// </summary>
        private const int DefaultClassCount = 7;
        /// <summary>
        /// The first entry offers all three extensions at once; AddLayerFiles then decides the type
        /// by extension alone.
        /// </summary>
        private const string LayerFilter = "Layers (*.shp;*.img;*.tif)|*.shp;*.img;*.tif|Shapefiles (*.shp)|*.shp|ENVI rasters (*.img)|*.img|GeoTIFF (*.tif)|*.tif";
        private const string ProjectFilter = "RenteTix projects (*.rtx)|*.rtx|All files (*.*)|*.*";

        /// <summary>
        /// Owns the project's layers; the map and legend hold only each layer's MapLayer and follow
        /// this object's events.
        /// </summary>
        internal readonly Workplace.Workplace workplace = new Workplace.Workplace();

        internal MapX map;
        internal LegendX legend;
        internal ToolStripStatusLabel lblStatus;
        internal ToolStripStatusLabel lblScale;
        /// <summary>
        /// Created once, after the map exists, and reused; the Measure commands make one of them
        /// the map's ActiveMapFunction.
        /// </summary>
        private MapFunctionMeasureDistance measureDistance;
        private MapFunctionMeasureArea measureArea;

        public MainForm()
        {
            // EtSymbology reads ColorRamp.All, so the ramps are loaded before any layer is styled.
            ColorRamp.Initialize();
            // Creates map, which the measure functions below take in their constructors and the
            // subscriptions below need.
            InitializeComponent();

            measureDistance = new MapFunctionMeasureDistance(map);
            measureDistance.ReportMeasure += ShowStatus;
            measureArea = new MapFunctionMeasureArea(map);
            measureArea.ReportMeasure += ShowStatus;

            // Rewritten on every view change; N0 gives no decimals and adds group separators, so a
            // scale of 25000.4 shows as "Scale 1:25,000" under an English culture.
            map.ViewExtentsChanged += (sender, e) => lblScale.Text = "Scale 1:" + map.MapScale.ToString("N0");
            workplace.LayerAdded += Workplace_LayerAdded;
            workplace.LayerRemoved += Workplace_LayerRemoved;
            FormClosed += (sender, e) => ColorRamp.SaveRamps();
            UpdateTitle();
        }

        private void ShowStatus(string text)
        {
            lblStatus.Text = text;
        }

        private void UpdateTitle()
        {
            // A project that was never saved or opened shows only the program name; otherwise
            // CurrentName follows a dash.
            Text = string.IsNullOrEmpty(workplace.CurrentFileName) ? "RenteTix" : "RenteTix - " + workplace.CurrentName;
        }

        private Workplace.Layer SelectedLayer
        {
            // Maps the map's selected layer (set by a click in the legend) back to its workplace
            // layer, or gives null when nothing is selected; the layer commands return quietly on
            // null.
            get { return map.Layers.SelectedLayer == null ? null : workplace.GetLayerByMapLayer(map.Layers.SelectedLayer); }
        }

        #region Layers

        private void Workplace_LayerAdded(object sender, Workplace.WorkplaceChangedEventArgs e)
        {
            map.Layers.Add(e.Layer.MapLayer);
            // Only the first layer of an empty map sets the view; later layers are added without
            // moving it.
            if (map.Layers.Count == 1) map.ZoomToLayer(e.Layer.MapLayer);
        }

        private void Workplace_LayerRemoved(object sender, Workplace.WorkplaceChangedEventArgs e)
        {
            map.Layers.Remove(e.Layer.MapLayer);
        }

        /// <summary>
        /// Loads every item on one wait form; nothing is loaded unless all of them loaded.
        /// </summary>
        private List<LoadLayerTask> LoadDataSets(IEnumerable<GeoFileItem> items)
        {
            using (var waitForm = new WaitForm())
            {
                // ToList creates every task, in item order, against the same wait form before the
                // form is shown; OpenProject relies on that order to pair each task with its saved
                // content.
                var tasks = items.Select(item => LoadLayerTask.CreateTask(waitForm, item)).ToList();
                // Any result other than OK yields an empty list, so no layer of the batch is
                // added: with three items and a cancelled dialog, none reach the workplace.
                if (waitForm.ShowDialog(this) != DialogResult.OK) return new List<LoadLayerTask>();
                return tasks;
            }
        }

        private void AddGeoFileItems(IEnumerable<GeoFileItem> items)
        {
            // Null symbology and scheme make AddLayer build the default ones.
            foreach (var task in LoadDataSets(items))
                AddLayer(task.GeoFileItem, task.LoadedLayer, null, null);
        }

        /// <summary>
        /// Without a saved symbology a feature or TIN layer gets a single symbol and a raster a
        /// classified one between its minimum and maximum; a saved scheme is used as it is.
        /// </summary>
        private void AddLayer(GeoFileItem item, IDataSet dataSet, EtSymbology etSymbology, Scheme scheme)
        {
            var layer = Workplace.Layer.FromGeoFileItem(item);
            // Anything that is not an IRaster is taken as an IFeatureSet; the cast further down
            // throws for any other kind of data set.
            var raster = dataSet as IRaster;
            if (raster != null)
            {
                if (etSymbology == null)
                {
                    // For a raster whose values span 100 to 800, this builds DefaultClassCount (7)
                    // classes over that range.
                    etSymbology = new EtClassifiedSymbology(raster.Minimum, raster.Maximum, DefaultClassCount, 0);
                    etSymbology.CreateDefaultRasterSymbolizers();
                }
                layer.MapLayer = new MapRasterLayer(raster);
            }
            else
            {
                if (etSymbology == null)
                {
                    etSymbology = new EtSingleSymbology(0, true);
                    etSymbology.CreateDefaultSymbolizer(dataSet);
                }
                layer.MapLayer = CreateFeatureLayer((IFeatureSet)dataSet);
            }
            // EtSymbology is set before ApplySymbology, which reads it, and the layer is styled
            // before workplace.AddLayer, so the map receives it with its scheme already in place.
            layer.EtSymbology = etSymbology;
            ApplySymbology(layer, scheme);
            workplace.AddLayer(layer);
        }

        private static IMapLayer CreateFeatureLayer(IFeatureSet featureSet)
        {
            switch (featureSet.FeatureType)
            {
                // MultiPoint shares the point layer; every type other than point, multipoint and
                // line ends up in a polygon layer.
                case DotSpatial.Topology.FeatureType.Point:
                case DotSpatial.Topology.FeatureType.MultiPoint:
                    return new MapPointLayer(featureSet);
                case DotSpatial.Topology.FeatureType.Line:
                    return new MapLineLayer(featureSet);
                default:
                    return new MapPolygonLayer(featureSet);
            }
        }

        /// <summary>
        /// Gives the map layer the saved scheme, or the scheme built from the layer's EtSymbology.
        /// </summary>
        private static void ApplySymbology(Workplace.Layer layer, Scheme scheme)
        {
            var symbology = layer.EtSymbology;
            var pointLayer = layer.MapLayer as PointLayer;
            // The as casts make a saved scheme of the wrong kind count as none: a PointScheme
            // given for a line layer is ignored and the line scheme is built from EtSymbology.
            if (pointLayer != null) pointLayer.Symbology = scheme as PointScheme ?? symbology.CreatePointScheme();
            var lineLayer = layer.MapLayer as LineLayer;
            if (lineLayer != null) lineLayer.Symbology = scheme as LineScheme ?? symbology.CreateLineScheme();
            var polygonLayer = layer.MapLayer as PolygonLayer;
            if (polygonLayer != null) polygonLayer.Symbology = scheme as PolygonScheme ?? symbology.CreatePolygonScheme();
            var rasterLayer = layer.MapLayer as MapRasterLayer;
            // Rasters always get a scheme built from EtSymbology; a saved scheme is never used for
            // them.
            if (rasterLayer != null) rasterLayer.Symbology = symbology.CreateColorScheme();
        }

        internal void AddLayerFiles(IEnumerable<string> fileNames)
        {
            AddGeoFileItems(fileNames.Select(fileName =>
            {
                // The layer is named after the file without its folder or extension, so
                // "roads.shp" becomes "roads".
                var item = new GeoFileItem() { FullFileName = fileName, LayerName = Path.GetFileNameWithoutExtension(fileName) };
                // Lower-casing lets ".SHP" match the same case as ".shp".
                switch (Path.GetExtension(fileName).ToLowerInvariant())
                {
                    case ".shp":
                        item.FileType = GeoFileType.Esri;
                        break;
                    case ".img":
                        item.FileType = GeoFileType.Envi;
                        item.GeoType = GeoType.ElevationGrid;
                        break;
                    // Catches .tif and any other extension, so an unrecognised file is loaded as a
                    // GeoTIFF elevation grid.
                    default:
                        item.FileType = GeoFileType.GeoTiff;
                        item.GeoType = GeoType.ElevationGrid;
                        break;
                }
                return item;
            }).ToList());
        }

        /// <summary>
        /// Each layer of the geodatabase that has geometry becomes one item, loaded through OGR; tables are passed over.
        /// </summary>
        internal void AddFileGeodatabase(string folder)
        {
            var items = new List<GeoFileItem>();
            // The second argument 0 opens the geodatabase read-only.
            using (var dataSource = Ogr.Open(folder, 0))
            {
                if (dataSource == null)
                {
                    MessageBox.Show(this, "Could not open the file geodatabase: " + folder, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                for (int i = 0; i < dataSource.GetLayerCount(); i++)
                {
                    var layer = dataSource.GetLayerByIndex(i);
                    // wkbNone marks a layer without geometry, a plain table.
                    if (layer.GetGeomType() != wkbGeometryType.wkbNone)
                        items.Add(new GeoFileItem() { FileType = GeoFileType.FileGdb, FullFileName = folder, LayerIndex = i, LayerName = layer.GetName() });
                }
            }
            // Loading runs after the data source is disposed, so each item's task opens the
            // geodatabase again from the folder and LayerIndex.
            AddGeoFileItems(items);
        }

        internal void AddTin(string folder)
        {
            AddGeoFileItems(new[] { new GeoFileItem() { FileType = GeoFileType.EsriTin, FullFileName = folder, LayerName = Path.GetFileName(folder) } });
        }

        internal void RemoveSelectedLayer()
        {
            var layer = SelectedLayer;
            if (layer != null) workplace.RemoveLayer(layer);
        }

        internal void EditSymbology()
        {
            var layer = SelectedLayer;
            if (layer == null) return;
            using (var dialog = new SymbologyForm(layer))
            {
                // Cancel, or OK without any change in the control, leaves the layer's symbology as
                // it was.
                if (dialog.ShowDialog(this) != DialogResult.OK || !dialog.SymbologyControl.Modified) return;
                layer.EtSymbology = dialog.SymbologyControl.Symbology;
                // The new scheme changes the layer, which redraws the map and the legend.
                ApplySymbology(layer, null);
            }
        }

        internal void ShowAttributeTable()
        {
            var layer = SelectedLayer;
            var featureLayer = layer == null ? null : layer.MapLayer as FeatureLayer;
            // Only feature layers have an attribute table, so with a raster or nothing selected no
            // form opens; the form is modeless and owned by the main window.
            if (featureLayer != null) new ViewAttributeDataForm(featureLayer).Show(this);
        }

        #endregion

        #region Project

        internal void NewProject()
        {
            workplace.Clear();
            // The file name is cleared too, so the next Save goes through Save As.
            workplace.CurrentFileName = null;
            UpdateTitle();
        }

        internal void OpenProject(string fileName)
        {
            Workplace.Workplace.LoadWorkplaceContent[] contents;
            try
            {
                // Only the read is inside the try; a failure there shows the message and keeps the
                // current project, because Clear runs only after a successful read.
                using (var stream = File.OpenRead(fileName))
                    contents = Workplace.Workplace.Load(stream);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            workplace.Clear();
            var tasks = LoadDataSets(contents.Select(c => c.GeoFileItem));
            // tasks[i] pairs with contents[i] because LoadDataSets keeps item order and returns
            // either all tasks or none.
            for (int i = 0; i < tasks.Count; i++)
                AddLayer(tasks[i].GeoFileItem, tasks[i].LoadedLayer, contents[i].EtSymbology, contents[i].Symbology);
            workplace.CurrentFileName = fileName;
            UpdateTitle();
        }

        internal void SaveProject(string fileName)
        {
            // FileMode.Create overwrites an existing file from the start.
            using (var stream = new FileStream(fileName, FileMode.Create))
                workplace.Save(stream);
            workplace.CurrentFileName = fileName;
            UpdateTitle();
        }

        internal void SendToProduct(string productName)
        {
            // Null when the product has no installation path.
            var exe = ExternalProductSupport.GetProductExeFullPath(productName);
            // The display name is looked up before the check, because the message below needs it
            // even when the product is missing.
            var name = ExternalProductSupport.Products[productName].ProductName;
            if (exe == null || !File.Exists(exe))
            {
                MessageBox.Show(this, name + " is not installed.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The workplace's layers are handed to the product as its command line.
            Process.Start(exe, workplace.ToStringCmdLine());
        }

        #endregion

        #region Menu and toolbar handlers

        private string AskFolder(string description)
        {
            using (var dialog = new FolderBrowserDialog() { Description = description, SelectedPath = CustomConfiguration.GetValue(LastFolderKey) })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return null;
                // The parent of the chosen folder is stored, so picking data/roads.gdb makes the
                // next dialog start in data.
                CustomConfiguration.SetValue(LastFolderKey, Path.GetDirectoryName(dialog.SelectedPath));
                return dialog.SelectedPath;
            }
        }

        private string[] AskFiles(FileDialog dialog)
        {
            // The caller hands the dialog over, and it is disposed here.
            using (dialog)
            {
                dialog.InitialDirectory = CustomConfiguration.GetValue(LastFolderKey);
                if (dialog.ShowDialog(this) != DialogResult.OK) return null;
                // FileName is the first of the selected files; its folder becomes the next start
                // folder.
                CustomConfiguration.SetValue(LastFolderKey, Path.GetDirectoryName(dialog.FileName));
                return dialog.FileNames;
            }
        }

        private void AddLayer_Click(object sender, EventArgs e)
        {
            var files = AskFiles(new OpenFileDialog() { Filter = LayerFilter, Multiselect = true, Title = "Add Layer" });
            if (files != null) AddLayerFiles(files);
        }

        private void AddFileGeodatabase_Click(object sender, EventArgs e)
        {
            var folder = AskFolder("Select a file geodatabase (.gdb folder)");
            if (folder != null) AddFileGeodatabase(folder);
        }

        private void AddTin_Click(object sender, EventArgs e)
        {
            var folder = AskFolder("Select an Esri TIN folder");
            if (folder != null) AddTin(folder);
        }

        private void OpenProject_Click(object sender, EventArgs e)
        {
            var files = AskFiles(new OpenFileDialog() { Filter = ProjectFilter, Title = "Open Project" });
            // Only the first chosen file is opened.
            if (files != null) OpenProject(files[0]);
        }

        private void SaveProjectAs_Click(object sender, EventArgs e)
        {
            var files = AskFiles(new SaveFileDialog() { Filter = ProjectFilter, Title = "Save Project As" });
            if (files != null) SaveProject(files[0]);
        }

        private void SaveProject_Click(object sender, EventArgs e)
        {
            // A project without a file name goes through Save As first.
            if (string.IsNullOrEmpty(workplace.CurrentFileName)) SaveProjectAs_Click(sender, e);
            else SaveProject(workplace.CurrentFileName);
        }

        private void SetFunctionMode(FunctionMode mode)
        {
            // The active map function is reset before the mode is set, so a measure tool does not
            // stay chosen alongside pan or select.
            map.ActiveMapFunction = null;
            map.FunctionMode = mode;
        }

        private void ZoomToLayer_Click(object sender, EventArgs e)
        {
            var layer = SelectedLayer;
            if (layer != null) map.ZoomToLayer(layer.MapLayer);
        }

        #endregion

        private ToolStripMenuItem MenuItem(string text, EventHandler click, string image = null)
        {
            var item = new ToolStripMenuItem(text, null, click);
            if (image != null) item.Image = ResourceManager.GetImage(image);
            return item;
        }

        private ToolStripButton ToolButton(string text, string image, EventHandler click)
        {
            return new ToolStripButton(text, ResourceManager.GetImage(image), click) { DisplayStyle = ToolStripItemDisplayStyle.Image };
        }

        /// <summary>
        /// Menu and toolbar share the same handler delegates, so each command behaves alike from
        /// both. The split container is added first and the status strip last because WinForms
        /// docks the last-added control outermost: the status strip takes the bottom edge, the menu
        /// the top, the toolbar sits under the menu and the split fills the rest. SplitterDistance
        /// is set after ClientSize, so the legend panel keeps its 220-pixel width.
        /// </summary>
        private void InitializeComponent()
        {
            map = new MapX() { Dock = DockStyle.Fill, BackColor = Color.White };
            legend = new LegendX() { Dock = DockStyle.Fill };
            map.Legend = legend;

            var split = new SplitContainer() { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1 };
            split.Panel1.Controls.Add(legend);
            split.Panel2.Controls.Add(map);

            lblStatus = new ToolStripStatusLabel() { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
            lblScale = new ToolStripStatusLabel();
            var statusStrip = new StatusStrip();
            statusStrip.Items.AddRange(new ToolStripItem[] { lblStatus, lblScale });

            EventHandler zoomIn = (s, e) => map.Zoom(-4);
            EventHandler zoomOut = (s, e) => map.Zoom(2);
            EventHandler pan = (s, e) => SetFunctionMode(FunctionMode.Pan);
            EventHandler fullExtent = (s, e) => map.ZoomToMaxExtent();
            EventHandler select = (s, e) => SetFunctionMode(FunctionMode.Select);
            EventHandler clearSelection = (s, e) => map.ClearSelectionX();
            EventHandler distance = (s, e) => map.ActiveMapFunction = measureDistance;
            EventHandler area = (s, e) => map.ActiveMapFunction = measureArea;

            var menu = new MenuStrip();
            menu.Items.Add(new ToolStripMenuItem("&File", null,
                MenuItem("&New Project", (s, e) => NewProject()),
                MenuItem("&Open Project...", OpenProject_Click),
                MenuItem("&Save Project", SaveProject_Click),
                MenuItem("Save Project &As...", SaveProjectAs_Click),
                new ToolStripSeparator(),
                MenuItem("E&xit", (s, e) => Close())));
            menu.Items.Add(new ToolStripMenuItem("&Layer", null,
                MenuItem("&Add Layer...", AddLayer_Click, "AddLayer.png"),
                MenuItem("Add File &Geodatabase...", AddFileGeodatabase_Click),
                MenuItem("Add &TIN...", AddTin_Click),
                MenuItem("&Remove Layer", (s, e) => RemoveSelectedLayer()),
                new ToolStripSeparator(),
                MenuItem("&Symbology...", (s, e) => EditSymbology()),
                MenuItem("A&ttribute Table...", (s, e) => ShowAttributeTable())));
            menu.Items.Add(new ToolStripMenuItem("&Map", null,
                MenuItem("Zoom &In", zoomIn, "ZoomIn.png"),
                MenuItem("Zoom &Out", zoomOut, "ZoomOut.png"),
                MenuItem("&Pan", pan, "Pan.png"),
                MenuItem("&Full Extent", fullExtent, "FullExtent.png"),
                MenuItem("Zoom to &Layer", ZoomToLayer_Click, "ZoomToLayer.png"),
                new ToolStripSeparator(),
                MenuItem("&Select", select, "Select.png"),
                MenuItem("&Clear Selection", clearSelection, "ClearSelection.png"),
                new ToolStripSeparator(),
                MenuItem("Measure &Distance", distance, "MeasureDistance.png"),
                MenuItem("Measure &Area", area, "MeasureArea.png")));
            menu.Items.Add(new ToolStripMenuItem("&Tools", null,
                new[] { ExternalProductSupport.EtSurfaceProductName, ExternalProductSupport.EtGeoWizardsProductName }
                    .Select(name => (ToolStripItem)MenuItem("Send to " + ExternalProductSupport.Products[name].ProductName, (s, e) => SendToProduct(name)))
                    .ToArray()));

            var toolStrip = new ToolStrip();
            toolStrip.Items.AddRange(new ToolStripItem[]
            {
                ToolButton("Add Layer", "AddLayer.png", AddLayer_Click),
                new ToolStripSeparator(),
                ToolButton("Zoom In", "ZoomIn.png", zoomIn),
                ToolButton("Zoom Out", "ZoomOut.png", zoomOut),
                ToolButton("Pan", "Pan.png", pan),
                ToolButton("Full Extent", "FullExtent.png", fullExtent),
                ToolButton("Zoom to Layer", "ZoomToLayer.png", ZoomToLayer_Click),
                new ToolStripSeparator(),
                ToolButton("Select", "Select.png", select),
                ToolButton("Clear Selection", "ClearSelection.png", clearSelection),
                new ToolStripSeparator(),
                ToolButton("Measure Distance", "MeasureDistance.png", distance),
                ToolButton("Measure Area", "MeasureArea.png", area)
            });

            Controls.Add(split);
            Controls.Add(toolStrip);
            Controls.Add(menu);
            Controls.Add(statusStrip);
            MainMenuStrip = menu;
            ClientSize = new Size(1000, 700);
            split.SplitterDistance = 220;
            StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
