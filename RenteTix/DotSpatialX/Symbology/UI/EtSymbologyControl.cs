/*
 * Edits the symbology of one map layer. Initialize copies the layer's map layer and EtSymbology
 * into fields, fills the type, field, class-count and color-ramp controls from them, and lists the
 * categories in the legend. After that, each user change of type, field or ramp, or a click on
 * Classify, runs RecreateSymbology: it validates the choices, builds a new EtSingleSymbology,
 * EtUniqueSymbology or EtClassifiedSymbology, redraws the legend and sets Modified. The
 * inInitPhase flag stops the selection handlers from rebuilding while code fills the controls.
 * Initialize must run before any handler fires, because the handlers read the fields it sets.
 */
using RenteTix.Workplace;
using DotSpatial.Controls;
using DotSpatial.Data;
using DotSpatial.Symbology;
using DotSpatial.Symbology.Forms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace RenteTix.DotSpatialX.Symbology.UI
{
    internal partial class EtSymbologyControl : UserControl
    {
        #region Fields

        private Layer workplaceLayer;

        /// <summary>
        /// The symbology being edited. It starts as the layer's own EtSymbology and is replaced by
        /// a new object on each rebuild, and callers read it back through Symbology.
        /// </summary>
        private EtSymbology symbology;
        private IMapLayer mapLayer;
        /// <summary>
        /// Set by as-casts in Initialize, so each is null when the layer is not of that kind; the
        /// code tests mapRasterLayer for null to choose between the raster and feature paths.
        /// </summary>
        private MapRasterLayer mapRasterLayer;
        private IMapFeatureLayer mapFeatureLayer;
        /// <summary>
        /// Attribute table of the layer's FeatureSet. It is set, together with hasData, only when
        /// the data set is a FeatureSet.
        /// </summary>
        private DataTable dataTable;

        /// <summary>
        /// Distinct values of the current field. IsValidSymbology fills it and
        /// CreateUniqueSymbology consumes it, so validation must run first.
        /// </summary>
        private IEnumerable<object> uniqueValues;

        private bool hasData;
        /// <summary>
        /// Upper limit on distinct values for unique-value symbology. With 20001 values validation
        /// refuses; with 20000 it passes.
        /// </summary>
        private const int MaxUniqueValues = 20000;
        /// <summary>
        /// Class count the spinner is reset to whenever the symbology type changes.
        /// </summary>
        private const int DefaultClassCount = 7;

        #endregion Fields

        #region Properties

        public EtSymbology Symbology { get { return symbology; } }
        /// <summary>
        /// Becomes true once a rebuild or an accepted symbol edit has changed the symbology;
        /// Initialize clears it.
        /// </summary>
        public bool Modified { get; private set; }

        /// <summary>
        /// The combo index and SymbologyType are converted both ways by plain casts, here and in
        /// InitType, so the designer's item order must match the enum's values.
        /// </summary>
        private SymbologyType CurrentType { get { return (SymbologyType)cbSymbologyType.SelectedIndex; } }
        /// <summary>
        /// Null when no field is selected; validation tests this.
        /// </summary>
        private string CurrentField { get { return cbField.SelectedItem?.ToString(); } }
        private int CurrentClassCount { get { return Convert.ToInt32(nudClasses.Value); } }
        /// <summary>
        /// Maps the combo index to the ramp at the same position in ColorRamp.All, which relies on
        /// InitColorRamps adding the ramps in that order. An index of -1 yields null.
        /// </summary>
        private Color[] CurrentRamp { get { if (cbColorRamp.SelectedIndex == -1) return null; else return ColorRamp.All.ElementAt(cbColorRamp.SelectedIndex); } }
        private int CurrentRampIndex { get { return cbColorRamp.SelectedIndex; } }

        #endregion Properties

        #region Constructors

        public EtSymbologyControl()
        {
            InitializeComponent();
        }
        #endregion Constructors

        #region Methods

        #region Initialize

        /// <summary>
        /// Raised while code sets control selections, so the SelectedIndexChanged handlers return
        /// at once instead of rebuilding the symbology.
        /// </summary>
        private bool inInitPhase = false;

        public void Initialize(Layer layer)
        {
            // Set before any control is touched, because the SelectedIndex assignments below raise
            // the change handlers.
            inInitPhase = true;

            workplaceLayer = layer;

            mapLayer = layer.MapLayer;
            mapRasterLayer = mapLayer as MapRasterLayer;
            mapFeatureLayer = mapLayer as IMapFeatureLayer;
            symbology = layer.EtSymbology;

            // symbology type
            InitType();

            // data and fields..
            FeatureSet fs = layer.MapLayer.DataSet as FeatureSet;
            // Other data sets, such as rasters, leave hasData false and cbField empty, so the
            // field panel stays hidden.
            if (fs != null)	// FeatureSet!
            {
                hasData = true;
                dataTable = fs.DataTable;
                InitDataFields();
            }

            // number of classes
            InitClasses();

            // colors
            InitColorRamps();

            // map symbols
            GenerateLegend();

            // ui
            UpdateUI();

            inInitPhase = false;

            // Cleared last, so filling the controls is never counted as an edit, even on a
            // repeated Initialize.
            Modified = false;
        }

        private void UpdateUI()
        {
            // For example, a feature layer with data set to Classified shows the field, classes
            // and colors panels, while Single shows none of them.
            pType.Visible = mapRasterLayer == null;
            pField.Visible = hasData && (CurrentType != SymbologyType.Single);

            pClasses.Visible = CurrentType == SymbologyType.Classified;
            pRamp.Visible = CurrentType == SymbologyType.UniqueValues || CurrentType == SymbologyType.Classified;
        }

        /// <summary>
        /// Determines the symbology type
        /// </summary>
        private void InitType()
        {
            // The stored type becomes the combo index; with inInitPhase set, this raises no
            // rebuild.
            cbSymbologyType.SelectedIndex = (int)symbology.Type;
        }

        /// <summary>
        /// Retrieves all attribute field names usable for the current symbology type
        /// </summary>

        private void InitDataFields()
        {
            if (!hasData) return;

            // Rebuilt for each type: unique values accept string, integer or real columns,
            // classified accepts only numeric ones, and Single adds none.
            cbField.Items.Clear();
            foreach (DataColumn col in dataTable.Columns)
            {
                if (CurrentType == SymbologyType.UniqueValues && (DataHelper.IsStringColumn(col) || DataHelper.IsIntegerNumberColumn(col) || DataHelper.IsRealNumberColumn(col))
                    ||
                    CurrentType == SymbologyType.Classified && (DataHelper.IsRealNumberColumn(col) || DataHelper.IsIntegerNumberColumn(col)))
                {
                    cbField.Items.Add(col.ColumnName);
                }
            }

            // With no usable column the selection stays at -1, CurrentField is null, and
            // validation later rejects unique and classified symbology.
            if (cbField.Items.Count == 0)
                return;

            // If the stored field is not in the filtered list, the next check falls back to the
            // first column.
            if (!string.IsNullOrEmpty(symbology.Field))
            {
                cbField.SelectedItem = symbology.Field;
            }
            if (cbField.SelectedIndex == -1)
            {
                cbField.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Sets number of classes
        /// </summary>
        private void InitClasses()
        {
            // The designer sets the spinner's Minimum to 1 and leaves Maximum at the default 100;
            // NumericUpDown throws for a Value outside that range, so a larger category count, as
            // unique values may have, shows as 100.
            nudClasses.Value = Math.Min(symbology.Categories.Count, nudClasses.Maximum);
        }

        /// <summary>
        /// Creates all possible color ramps and selects the current one
        /// </summary>
        private void InitColorRamps()
        {
            foreach (Color[] paintArray in ColorRamp.All)
            {
                // The order here must stay the order of ColorRamp.All, because CurrentRamp and the
                // draw handler index that collection by combo position.
                cbColorRamp.Items.Add(paintArray);
            }

            // select current idx..
            int idx = symbology.SelectedRampIndex;
            // A stored index greater than the item count falls back to the first ramp.
            if (idx > cbColorRamp.Items.Count)
                idx = 0;
            cbColorRamp.SelectedIndex = idx;
        }
        #endregion Initialize

        #region ListView definition

        /// <summary>
        /// Create symbol images for listview legend items..
        /// </summary>
        private void GenerateListViewImages(IEnumerable<EtCategory> categories)
        {
            // Each call builds a new image list, so the previous one is disposed before it is
            // replaced.
            if (lvLegend.SmallImageList != null)
                lvLegend.SmallImageList.Dispose();

            // 24 by 24 pixels at 32-bit depth, with an alpha channel for the symbol images.
            ImageList il = new ImageList
            {
                ImageSize = new Size(24, 24),
                ColorDepth = ColorDepth.Depth32Bit
            };
            int i = 0;
            // One image per category in enumeration order, so image i belongs to the i-th legend
            // item that GenerateLegend creates.
            foreach (EtCategory c in categories)
            {
                Bitmap bm = new Bitmap(il.ImageSize.Width, il.ImageSize.Height, PixelFormat.Format32bppArgb);
                using (Graphics gr = Graphics.FromImage(bm))
                {
                    // A category without a symbolizer is shown as a solid square of its Color.
                    if (c.Symbolizer != null)
                    {
                        c.Symbolizer.Draw(gr, new Rectangle(il.ImageSize.Width * i, 0, il.ImageSize.Width, il.ImageSize.Height));
                    }
                    else
                    {
                        SolidBrush sb = new SolidBrush(c.Color);
                        gr.FillRectangle(sb, new Rectangle(il.ImageSize.Width * i, 0, il.ImageSize.Width, il.ImageSize.Height));
                        sb.Dispose();
                    }
                    il.Images.Add(bm);
                }
            }
            lvLegend.SmallImageList = il;
        }

        /// <summary>
        /// Generate legend items in the listView...
        /// </summary>
        private void GenerateLegend()
        {
            // The finally block restores the cursor even if drawing a symbol throws.
            try
            {
                Cursor = Cursors.WaitCursor;
                lvLegend.BeginUpdate();
                lvLegend.Items.Clear();
                GenerateListViewImages(symbology.Categories);
                int imgIdx = 0;
                // ImageIndex counts up in the same order GenerateListViewImages used, and Tag
                // holds the category so a double-click can edit it.
                foreach (EtCategory cat in symbology.Categories)
                {
                    ListViewItem lvi = new ListViewItem
                    {
                        ImageIndex = imgIdx++,
                        Text = cat.ToString(),
                        Tag = cat
                    };
                    lvLegend.Items.Add(lvi);
                }
                lvLegend.EndUpdate();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
        #endregion ListView definition

        #region Current symbology methods

        /// <summary>
        /// Determines if the selected options are enough to build a symbology
        /// </summary>
        public bool IsValidSymbology()
        {
            // check at least color ramp - always required
            if (CurrentRamp == null)
            {
                // Each failing check shows a message and returns false at once, so only the first
                // problem is reported.
                MessageBox.Show("Please select a color ramp.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            // for unique and classified - field must be selected
            if (CurrentType == SymbologyType.UniqueValues)
            {
                if (CurrentField == null)
                {
                    MessageBox.Show("Unique-value categorization requires a string or numeric data field.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }

                // Computed here rather than at creation so that the count can be checked first;
                // CreateUniqueSymbology then reuses this result.
                uniqueValues = mapFeatureLayer.DataSet.DataTable.GetUniqueValues(CurrentField);
                if (uniqueValues.Count() > MaxUniqueValues)
                {
                    MessageBox.Show("Too many unique values!", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
            }
            if (CurrentType == SymbologyType.Classified)
            {
                // need field only for feature layers..
                // rasterlayer will return min/max value..
                if (mapRasterLayer == null && CurrentField == null)
                {
                    // Raster layers skip this check because CreateClassifiedSymbology takes their
                    // range from the layer's minimum and maximum.
                    MessageBox.Show("Classified symbology requires a numeric data field.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Create single symbol item..
        /// </summary>
        private void CreateSingleSymbology()
        {
            // Single symbology takes only the ramp index; the field is still copied and may be
            // null while the field panel is hidden.
            symbology = new EtSingleSymbology(CurrentRampIndex, false);
            symbology.Field = CurrentField;
            symbology.CreateDefaultSymbolizer(mapLayer.DataSet);
        }

        /// <summary>
        /// Create unique symbology items...
        /// </summary>
        private void CreateUniqueSymbology()
        {
            // Uses the values gathered by the preceding IsValidSymbology call.
            symbology = new EtUniqueSymbology(CurrentField, uniqueValues.ToArray(), CurrentRampIndex);
            symbology.Field = CurrentField;
            symbology.CreateDefaultSymbolizer(mapLayer.DataSet);
        }

        /// <summary>
        /// Create classified symbology
        /// </summary>
        private void CreateClassifiedSymbology()
        {
            int cats = CurrentClassCount;

            if (mapRasterLayer != null)
            {
                // Raster classes span the layer's minimum to maximum; feature classes come from
                // the chosen table column.
                symbology = new EtClassifiedSymbology(mapRasterLayer.Minimum, mapRasterLayer.Maximum, cats, CurrentRampIndex);
            }
            else
            {
                symbology = new EtClassifiedSymbology(mapFeatureLayer.DataSet.DataTable, CurrentField, cats, CurrentRampIndex);
            }
            symbology.Field = CurrentField;
            // Writes back the number of categories actually built; no ValueChanged handler is
            // wired, so this triggers nothing.
            nudClasses.Value = symbology.Categories.Count;
            symbology.CreateDefaultSymbolizer(mapLayer.DataSet);
        }

        /// <summary>
        /// Create current symbology ..
        /// </summary>
        private void RecreateSymbology()
        {
            // Invalid choices keep the previous symbology and legend and leave Modified as it was.
            if (!IsValidSymbology())
                return;

            switch (CurrentType)
            {
                case SymbologyType.Single:
                    CreateSingleSymbology();
                    break;

                case SymbologyType.UniqueValues:
                    CreateUniqueSymbology();
                    break;

                case SymbologyType.Classified:
                    CreateClassifiedSymbology();
                    break;

                default:
                    throw new NotImplementedException();
            }

            GenerateLegend();
            Modified = true;
        }
        #endregion Current symbology methods
        #endregion Methods

        #region Event handlers

        private void cbSymbologyType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (inInitPhase) return;
            // The handler raises the flag itself, so the field selection that InitDataFields
            // makes, and the resets below, do not trigger other handlers' rebuilds.
            inInitPhase = true;
            // An early return inside the try, when the type is unchanged, still runs the finally
            // block: the panels update but no rebuild happens.
            try
            {
                // re-create data fields
                InitDataFields();

                // if symbology type is the same - don't reset the nud & class combo
                if (symbology != null && symbology.Type == CurrentType)
                    return;
                nudClasses.Value = DefaultClassCount;
                cbColorRamp.SelectedIndex = 0;
            }
            finally
            {
                inInitPhase = false;
                UpdateUI();
            }
            // A single rebuild, after the flag is cleared, instead of one per control that was
            // reset.
            RecreateSymbology();
        }

        private void cbField_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (inInitPhase) return;

            RecreateSymbology();
        }

        private void bClassify_Click(object sender, EventArgs e)
        {
            // Has no inInitPhase check, since only a user click raises it.
            RecreateSymbology();
        }

        private void cbColorRamp_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (inInitPhase) return;

            RecreateSymbology();
        }

        private void cbColorRamp_DrawItem(object sender, DrawItemEventArgs e)
        {
            // The background is drawn before the -1 check, so an empty edit area is still cleared.
            e.DrawBackground();
            if (e.Index == -1) return;

            Rectangle outline = e.Bounds;
            outline.Inflate(-2, -2);
            // Paints the ramp at this index of ColorRamp.All inside a rectangle inset by 2 pixels,
            // then outlines it in black.
            ColorRamp.Paint(ColorRamp.All[e.Index], 80, e.Graphics, outline);
            e.Graphics.DrawRectangle(Pens.Black, outline);
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Edit selected category via double click...
        /// </summary>
        private void lvLegend_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Null when the click is not on an item.
                ListViewItem item = lvLegend.GetItemAt(e.X, e.Y);
                if (item == null)
                    return;
                EtCategory category = item.Tag as EtCategory;

                if (mapFeatureLayer != null)
                {
                    // The dialog works on a clone, so a cancelled dialog leaves the category's
                    // symbolizer untouched.
                    object edit = ((ICloneable)category.Symbolizer).Clone();
                    var before = category.Symbolizer;
                    // The kind of feature layer picks the point, line or polygon dialog, and an
                    // accepted result is stored as a FeatureSymbolizer.
                    if (mapFeatureLayer is MapPointLayer)
                    {
                        DetailedPointSymbolDialog dlgPointSymbol = new DetailedPointSymbolDialog(edit as IPointSymbolizer);
                        if (dlgPointSymbol.ShowDialog() == DialogResult.OK)
                        {
                            category.Symbolizer = dlgPointSymbol.Symbolizer as FeatureSymbolizer;
                        }
                        dlgPointSymbol.Dispose();
                    }
                    if (mapFeatureLayer is MapLineLayer)
                    {
                        DetailedLineSymbolDialog dlgLineSymbol = new DetailedLineSymbolDialog(edit as ILineSymbolizer);
                        if (dlgLineSymbol.ShowDialog() == DialogResult.OK)
                        {
                            category.Symbolizer = dlgLineSymbol.Symbolizer as FeatureSymbolizer;
                        }
                        dlgLineSymbol.Dispose();
                    }
                    if (mapFeatureLayer is MapPolygonLayer)
                    {
                        DetailedPolygonSymbolDialog dlgPolygonSymbol = new DetailedPolygonSymbolDialog(edit as IPolygonSymbolizer);
                        if (dlgPolygonSymbol.ShowDialog() == DialogResult.OK)
                        {
                            category.Symbolizer = dlgPolygonSymbol.Symbolizer as FeatureSymbolizer;
                        }
                        dlgPolygonSymbol.Dispose();
                    }
                    // The legend is redrawn whether or not the dialog was accepted, so an accepted
                    // symbol shows at once.
                    GenerateLegend();
                    // A cancelled dialog leaves the symbolizer, and Modified, as they were.
                    if (category.Symbolizer != before) Modified = true;
                }
            }
        }
        #endregion Event handlers
    }
}
