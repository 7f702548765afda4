/*
 * Shows a feature layer's attribute table in a grid and keeps the grid's row selection and the
 * layer's index selection matched in both directions. The constructor maps every attribute row to
 * its feature index. Grid selection changes are written through that map into the layer's
 * IndexSelection, and GetSelectionFromLayer reads the layer's drawn states back into the grid. A
 * toolbar toggle switches between the full table and a rebuilt copy that holds only the selected
 * rows, which has its own row-to-index map. The SuspendSelectionChanged flag is raised around
 * programmatic grid changes so the handler does not rewrite the layer selection in the middle of
 * an update.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DotSpatial.Symbology;
using DotSpatial.Symbology.Forms;


namespace RenteTix.DotSpatialX
{
    public partial class ViewAttributeDataForm : Form
    {
        /// <summary>
        /// {0} receives the layer's selection count and {1} the total row count of allData.
        /// </summary>
        const string StatusBarCountTemplate = "Selected {0} of {1} records.";

        #region Member fields
        private DataTable allData;
        private int featuresCount;
        /// <summary>
        /// Maps each row object of allData to its position in the table, which is used as the
        /// feature index; the third row maps to 2. Sorting the grid reorders only the view, so
        /// these positions stay valid.
        /// </summary>
        private Dictionary<DataRow, int> allDataFeatureIndexMap;

        /// <summary>
        /// Holds copies of the currently selected rows while the selected-only view is shown; it
        /// has the same columns as allData.
        /// </summary>
        private DataTable selectedData = null;
        /// <summary>
        /// Maps each copied row to the feature index of its source row. The copies are new row
        /// objects, so allDataFeatureIndexMap cannot resolve them.
        /// </summary>
        private Dictionary<DataRow, int> selectedDataFeatureIndexMap = null;

        private bool inShowSelectedOnly;
        /// <summary>
        /// When true, dataGridView_SelectionChanged returns at once and leaves the layer selection
        /// untouched.
        /// </summary>
        private bool SuspendSelectionChanged;
        #endregion

        #region Constructors and destructors

        public ViewAttributeDataForm(FeatureLayer featureLayer)
        {
            if (featureLayer == null) 
                throw new ArgumentNullException("featureLayer");

            // Must be first as this is a Windows.Forms function
            InitializeComponent();

            SuspendSelectionChanged = false;

            this.Layer = featureLayer;

            // Assigns a reference to the layer's own table, so the grid shows the layer's data
            // rather than a copy.
            allData = Layer.DataSet.DataTable;
            featuresCount = allData.Rows.Count;

            allDataFeatureIndexMap = new Dictionary<DataRow, int>(featuresCount);
            for (int i = 0; i < featuresCount; i++)
            {
                allDataFeatureIndexMap.Add(allData.Rows[i], i);
            }

            // Clone copies the schema only, so selectedData starts with no rows.
            selectedData = allData.Clone();

            selectedDataFeatureIndexMap = new Dictionary<DataRow, int>(featuresCount);

            // The property setter also updates tsbSelectedOnly, so it can only run after
            // InitializeComponent has created the button.
            this.InShowSelectedOnly = false;

            this.Text = featureLayer.Name + " Attributes";
        }

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            // The grid clears its own selection while it is disposed; the layer keeps its selection.
            SuspendSelectionChanged = true;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #endregion


        #region Event handlers

        /// <summary>
        /// The grid is bound, and its selection loaded from the layer, only when the form is first
        /// shown.
        /// </summary>
        private void ViewAttributeDataForm_Shown(object sender, EventArgs e)
        {
            ShowAllData();
        }

        private void tsbSelectedOnly_Click(object sender, EventArgs e)
        {
            if (this.InShowSelectedOnly)
            {
                this.ShowAllData();
            }
            else
            {
                this.ShowSelectedOnly();
            }
        }

        #region Selection change - update grid view

        /// <summary>
        /// Rebuilds the layer selection from scratch out of the grid's currently selected rows. The
        /// Clear and the Adds are bracketed by SuspendChanges and ResumeChanges.
        /// </summary>
        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            if (SuspendSelectionChanged)
                return;

            IndexSelection selection = this.Layer.Selection as IndexSelection;

            selection.SuspendChanges();

            selection.Clear();
            foreach (DataGridViewRow dataGridViewRow in dataGridView.SelectedRows)
            {
                // In selected-only mode the bound rows are copies in selectedData, so they must be
                // looked up in that view's own map.
                Dictionary<DataRow, int> map = InShowSelectedOnly
                    ? selectedDataFeatureIndexMap : allDataFeatureIndexMap;

                DataRow dataRow = ((DataRowView)dataGridViewRow.DataBoundItem).Row;
                // Every bound row must be a key in the chosen map; otherwise the Dictionary
                // indexer throws KeyNotFoundException.
                int index = map[dataRow];

                selection.Add(index);
            }

            selection.ResumeChanges();

            UpdateCountStatus();
        }

        #endregion


        #region Set Grid view in show all data and show select recoud only

        private void ShowAllData()
        {
            // the layer should show all data rows when change to view all data
            this.InShowSelectedOnly = false;

            // Because update the DataSource on dataGridView will cause SelectionChanged event 
            // be fired, so have to prevent it
            SuspendSelectionChanged = true;

            this.dataGridView.DataSource = allData;
            // GetSelectionFromLayer restores the flag it found, so the flag stays raised here
            // until the next line clears it.
            GetSelectionFromLayer();

            SuspendSelectionChanged = false;

            UpdateCountStatus();
        }

        /// <summary>
        /// Selects each grid row whose feature is selected in the layer. If the grid is sorted so
        /// that grid row 0 shows allData row 5, the method checks DrawnStates[5]. This only works
        /// while allData is bound.
        /// </summary>
        private void GetSelectionFromLayer()
        {
            bool wasSuspended = SuspendSelectionChanged;
            int firstRowSelectedIndex = -1;

            SuspendSelectionChanged = true;

            // Sync the selection from layer; grid row i shows the feature its bound row maps to,
            // which differs from i once the grid is sorted.
            this.dataGridView.ClearSelection();
            for (int i = 0; i < dataGridView.Rows.Count; i++)
            {
                if (Layer.DrawnStates[allDataFeatureIndexMap[((DataRowView)dataGridView.Rows[i].DataBoundItem).Row]].Selected)
                {
                    this.dataGridView.Rows[i].Selected = true;
                    if (firstRowSelectedIndex == -1)
                        firstRowSelectedIndex = i;
                }
            }

            // The grid is scrolled only when at least one row matched; with no matches the scroll
            // position is left as it was.
            if (!(firstRowSelectedIndex < 0))
            {
                // always display the first selected record
                this.dataGridView.FirstDisplayedScrollingRowIndex = firstRowSelectedIndex;
            }

            SuspendSelectionChanged = wasSuspended;
        }

        /// <summary>
        /// Copies every feature that is selected in the layer into selectedData and then binds that
        /// table to the grid.
        /// </summary>
        private void ShowSelectedOnly()
        {
            // Re-generate internal data for show select only 
            this.selectedData.Clear();
            this.selectedDataFeatureIndexMap.Clear();

            for (int i = 0; i < featuresCount; i++)
            {
                // if the recoud are selected
                if (Layer.DrawnStates[i].Selected)
                {
                    // Copy the recore to the show select only data table 
                    DataRow dataRow = selectedData.NewRow();
                    // The values are copied into a new row of selectedData, because a DataRow can
                    // belong to only one table.
                    dataRow.ItemArray = allData.Rows[i].ItemArray;

                    selectedData.Rows.Add(dataRow);
                    // Marks the copy as unchanged, so the copy has no pending added state.
                    dataRow.AcceptChanges();

                    // For example, if features 2 and 7 are selected, grid rows 0 and 1 map back to
                    // features 2 and 7.
                    selectedDataFeatureIndexMap.Add(dataRow, i);
                }
            }

            // When nothing is selected, the mode and binding stay as they were and only the button
            // is unchecked.
            if (selectedData.Rows.Count == 0)
            {
                MessageBox.Show("No selection available.",
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                this.tsbSelectedOnly.Checked = false;
            }
            else
            {
                // the layer will show only selected data rows when change to view select only
                this.InShowSelectedOnly = true;

                this.dataGridView.SuspendLayout();

                // Because update the DataSource wil cause SelectionChanged event 
                // be fired, so have to prevent it
                SuspendSelectionChanged = true;

                // Show only selected data rows
                dataGridView.DataSource = selectedData;

                // Select all of data to sync the selection beacause the layer's selection
                // were changed above when regenerate selected data
                dataGridView.SelectAll();

                // SelectAll ran while the flag was raised, so the layer selection was not
                // rewritten. Every row shown here already stands for a selected feature.
                SuspendSelectionChanged = false;

                this.dataGridView.ResumeLayout();

                UpdateCountStatus();
            }
        }

        #endregion


        #region Controls

        private void tsbZoomToSelected_Click(object sender, EventArgs e)
        {
            this.Layer.ZoomToSelectedFeatures();
        }

        private void tsbFilterSelection_Click(object sender, EventArgs e)
        {
            // The handler is attached only for the modal call, then detached before the dialog is
            // disposed.
            SQLExpressionDialog queryDialog = new SQLExpressionDialog();
            queryDialog.ChangesApplied +=new EventHandler<FilterEventArgs>(QueryDialog_ChangesApplied);
            queryDialog.Table = this.Layer.DataSet.DataTable;
            queryDialog.ShowDialog(this);
            queryDialog.ChangesApplied -= new EventHandler<FilterEventArgs>(QueryDialog_ChangesApplied);
            queryDialog.Dispose();
        }

        private void QueryDialog_ChangesApplied(object sender, EventArgs e)
        {
            string sql = ((SQLExpressionDialog)sender).Expression;

            // A null expression produces the "Could not execute query" message instead.
            if (sql != null)
            {
                // This is slow so change our cursor to an hourglass.
                System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

                try
                {
                    Layer.SelectByAttribute(sql);

                    // store current mode and restore it once completed, because it will be discarded
                    // below
                    bool wasShowingSelectedOnly;

                    // the layer was selected again, so have to reload attribute table
                    wasShowingSelectedOnly = InShowSelectedOnly;
                    // GetSelectionFromLayer maps grid rows to features through allData's rows, so
                    // allData must be bound. The selected-only view is then rebuilt from the new
                    // layer selection.
                    if (InShowSelectedOnly) ShowAllData();
                    
                    // In all-data mode, this call is what copies the new layer selection into the
                    // grid.
                    GetSelectionFromLayer();

                    if (wasShowingSelectedOnly)
                        ShowSelectedOnly();

                    UpdateCountStatus();
                }
                catch (Exception ex)
                {
                    // Any exception from the query or from the reload is shown in a message box.
                    // The finally block still restores the cursor.
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    // restore cursor after everying is completed
                    System.Windows.Forms.Cursor.Current = Cursors.Default;
                }
            }
            else
            {
                MessageBox.Show("Could not execute query.  Perhaps the expression is invalid.");
            }
        }

        private void tsbInvertSelection_Click(object sender, EventArgs e)
        {
            InvertSelection();
        }

        private void tsbClearSelection_Click(object sender, EventArgs e)
        {
            ClearSelection();
        }

        #endregion


        #region Invert and Clear Selection.

        /// <summary>
        /// Flips the selection state of every grid row and rebuilds the layer selection from the
        /// rows that end up selected. With 4 rows where rows 1 and 3 are selected, rows 0 and 2
        /// become selected, and their mapped feature indices are added.
        /// </summary>
        private void InvertSelection()
        {
            // Grid view should be in view all mode for invert the selection
            if (InShowSelectedOnly) ShowAllData();

            int firstRowSelectedIndex = -1;

            // Each per-row Selected change raises SelectionChanged. Without the flag, every change
            // would rebuild the layer selection from a half-flipped grid.
            SuspendSelectionChanged = true;

            IndexSelection selection = this.Layer.Selection as IndexSelection;

            selection.SuspendChanges();

            selection.Clear();
            // Because the selection are synced at all time, so can invert it from grid view.
            // And then regenerate the layer selection.
            for (int i = 0; i < dataGridView.Rows.Count; i++)
            {
                dataGridView.Rows[i].Selected = !dataGridView.Rows[i].Selected;
                if (dataGridView.Rows[i].Selected)
                {
                    if (firstRowSelectedIndex == -1) 
                        firstRowSelectedIndex = i;

                    // The feature is the one the grid row's bound row maps to, as the grid may be
                    // sorted; allData is bound after the switch above.
                    selection.Add(allDataFeatureIndexMap[((DataRowView)dataGridView.Rows[i].DataBoundItem).Row]);
                }
            }

            selection.ResumeChanges();

            if (!(firstRowSelectedIndex < 0))
            {
                // always display the first selected record
                this.dataGridView.FirstDisplayedScrollingRowIndex = firstRowSelectedIndex;
            }

            SuspendSelectionChanged = false;

            UpdateCountStatus();
        }

        /// <summary>
        /// Empties the layer selection first, so the GetSelectionFromLayer call inside ShowAllData
        /// finds no selected features. The grid is then cleared as well.
        /// </summary>
        private void ClearSelection()
        {
            IndexSelection sel = this.Layer.Selection as IndexSelection;

            sel.Clear();

			// Reload grid veiw to show all data and clear selection.
            SuspendSelectionChanged = true;
            
            ShowAllData();
            // ShowAllData lowers the flag before returning. This clear therefore reaches the
            // handler, which finds no selected rows and writes an empty selection to the already
            // empty layer.
            dataGridView.ClearSelection();

            SuspendSelectionChanged = false;

            UpdateCountStatus();
        }

        #endregion
        #endregion

        #region Private functions

        /// <summary>
        /// Counts the layer's selection, not the grid's rows, and always uses the full table as the
        /// total, even in selected-only mode; for example "Selected 3 of 120 records."
        /// </summary>
        private void UpdateCountStatus()
        {
            tsslCount.Text = string.Format(StatusBarCountTemplate,
                Layer.Selection.Count, allData.Rows.Count);
        }

        #region Windows.Forms

        private System.ComponentModel.IContainer components = null;

        #region Designer variables

        private DataGridView dataGridView;
        private ToolStrip toolStrip;
        private ToolStripButton tsbZoomToSelected;
        private ToolStripButton tsbInvertSelection;
        private ToolStripButton tsbClearSelection;
        private ToolStripButton tsbFilterSelection;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel tsslCount;
        private ToolStripButton tsbSelectedOnly;
        #endregion

        /// <summary>
        /// Set once in the constructor and never null afterwards, because the constructor rejects a
        /// null layer.
        /// </summary>
        public FeatureLayer Layer { get; private set; }

        /// <summary>
        /// Keeps the toolbar toggle's checked state equal to the current view mode.
        /// </summary>
        private bool InShowSelectedOnly { 
            get { return inShowSelectedOnly; }
            set {
                inShowSelectedOnly = value;
                tsbSelectedOnly.Checked = value;
            }
        }

        /// <summary>
        /// Builds the grid, toolbar and status bar, and wires SelectionChanged, the five button
        /// clicks and Shown to their handlers. The status label's initial text is replaced by
        /// UpdateCountStatus once the form is shown.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewAttributeDataForm));
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.tsbZoomToSelected = new System.Windows.Forms.ToolStripButton();
            this.tsbSelectedOnly = new System.Windows.Forms.ToolStripButton();
            this.tsbInvertSelection = new System.Windows.Forms.ToolStripButton();
            this.tsbClearSelection = new System.Windows.Forms.ToolStripButton();
            this.tsbFilterSelection = new System.Windows.Forms.ToolStripButton();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tsslCount = new System.Windows.Forms.ToolStripStatusLabel();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.toolStrip.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Location = new System.Drawing.Point(12, 42);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowTemplate.Height = 24;
            this.dataGridView.ShowEditingIcon = false;
            this.dataGridView.Size = new System.Drawing.Size(834, 427);
            this.dataGridView.TabIndex = 0;
            this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
            // 
            // toolStrip
            // 
            this.toolStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbZoomToSelected,
            this.tsbSelectedOnly,
            this.tsbInvertSelection,
            this.tsbClearSelection,
            this.tsbFilterSelection});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(858, 39);
            this.toolStrip.TabIndex = 1;
            this.toolStrip.Text = "toolStrip1";
            // 
            // tsbZoomToSelected
            // 
            this.tsbZoomToSelected.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbZoomToSelected.Image = ((System.Drawing.Image)(resources.GetObject("tsbZoomToSelected.Image")));
            this.tsbZoomToSelected.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbZoomToSelected.Name = "tsbZoomToSelected";
            this.tsbZoomToSelected.Size = new System.Drawing.Size(36, 36);
            this.tsbZoomToSelected.Text = "Zoom to Selected";
            this.tsbZoomToSelected.Click += new System.EventHandler(this.tsbZoomToSelected_Click);
            // 
            // tsbSelectedOnly
            // 
            this.tsbSelectedOnly.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSelectedOnly.Image = ((System.Drawing.Image)(resources.GetObject("tsbSelectedOnly.Image")));
            this.tsbSelectedOnly.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSelectedOnly.Name = "tsbSelectedOnly";
            this.tsbSelectedOnly.Size = new System.Drawing.Size(36, 36);
            this.tsbSelectedOnly.Text = "Show Selected Only";
            this.tsbSelectedOnly.Click += new System.EventHandler(this.tsbSelectedOnly_Click);
            // 
            // tsbInvertSelection
            // 
            this.tsbInvertSelection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbInvertSelection.Image = ((System.Drawing.Image)(resources.GetObject("tsbInvertSelection.Image")));
            this.tsbInvertSelection.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbInvertSelection.Name = "tsbInvertSelection";
            this.tsbInvertSelection.Size = new System.Drawing.Size(36, 36);
            this.tsbInvertSelection.Text = "Invert Selection";
            this.tsbInvertSelection.Click += new System.EventHandler(this.tsbInvertSelection_Click);
            // 
            // tsbClearSelection
            // 
            this.tsbClearSelection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbClearSelection.Image = ((System.Drawing.Image)(resources.GetObject("tsbClearSelection.Image")));
            this.tsbClearSelection.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbClearSelection.Name = "tsbClearSelection";
            this.tsbClearSelection.Size = new System.Drawing.Size(36, 36);
            this.tsbClearSelection.Text = "Clear Selection";
            this.tsbClearSelection.Click += new System.EventHandler(this.tsbClearSelection_Click);
            // 
            // tsbFilterSelection
            // 
            this.tsbFilterSelection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbFilterSelection.Image = ((System.Drawing.Image)(resources.GetObject("tsbFilterSelection.Image")));
            this.tsbFilterSelection.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbFilterSelection.Name = "tsbFilterSelection";
            this.tsbFilterSelection.Size = new System.Drawing.Size(36, 36);
            this.tsbFilterSelection.Text = "Filter Selection";
            this.tsbFilterSelection.Click += new System.EventHandler(this.tsbFilterSelection_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslCount});
            this.statusStrip1.Location = new System.Drawing.Point(0, 472);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(858, 25);
            this.statusStrip1.TabIndex = 2;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // tsslCount
            // 
            this.tsslCount.Name = "tsslCount";
            this.tsslCount.Size = new System.Drawing.Size(190, 20);
            this.tsslCount.Text = "Selected %d of %d records.";
            // 
            // ViewAttributeDataForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(858, 497);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.dataGridView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ViewAttributeDataForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ViewAttributeDataForm";
            this.Shown += new System.EventHandler(this.ViewAttributeDataForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        #endregion
    }
}
