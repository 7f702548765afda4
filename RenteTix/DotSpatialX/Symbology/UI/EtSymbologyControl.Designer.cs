namespace RenteTix.DotSpatialX.Symbology.UI
{
    partial class EtSymbologyControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.ListViewGroup lvLegendHintGroup = new System.Windows.Forms.ListViewGroup("Double-click an item to change its symbol", System.Windows.Forms.HorizontalAlignment.Left);
            this.pField = new System.Windows.Forms.Panel();
            this.cbField = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.pClasses = new System.Windows.Forms.Panel();
            this.bClassify = new System.Windows.Forms.Button();
            this.nudClasses = new System.Windows.Forms.NumericUpDown();
            this.lClasses = new System.Windows.Forms.Label();
            this.pRamp = new System.Windows.Forms.Panel();
            this.cbColorRamp = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.pType = new System.Windows.Forms.Panel();
            this.cbSymbologyType = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.lvLegend = new System.Windows.Forms.ListView();
            this.pField.SuspendLayout();
            this.pClasses.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudClasses)).BeginInit();
            this.pRamp.SuspendLayout();
            this.pType.SuspendLayout();
            this.flowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // pField
            // 
            this.pField.Controls.Add(this.cbField);
            this.pField.Controls.Add(this.label3);
            this.pField.Location = new System.Drawing.Point(3, 37);
            this.pField.Name = "pField";
            this.pField.Size = new System.Drawing.Size(566, 28);
            this.pField.TabIndex = 9;
            // 
            // cbField
            // 
            this.cbField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbField.FormattingEnabled = true;
            this.cbField.Location = new System.Drawing.Point(80, 0);
            this.cbField.Name = "cbField";
            this.cbField.Size = new System.Drawing.Size(217, 24);
            this.cbField.TabIndex = 1;
            this.cbField.SelectedIndexChanged += new System.EventHandler(this.cbField_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 3);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(38, 17);
            this.label3.TabIndex = 0;
            this.label3.Text = "Field";
            // 
            // pClasses
            // 
            this.pClasses.Controls.Add(this.bClassify);
            this.pClasses.Controls.Add(this.nudClasses);
            this.pClasses.Controls.Add(this.lClasses);
            this.pClasses.Location = new System.Drawing.Point(3, 71);
            this.pClasses.Name = "pClasses";
            this.pClasses.Size = new System.Drawing.Size(566, 28);
            this.pClasses.TabIndex = 10;
            // 
            // bClassify
            // 
            this.bClassify.Location = new System.Drawing.Point(159, 0);
            this.bClassify.Name = "bClassify";
            this.bClassify.Size = new System.Drawing.Size(138, 23);
            this.bClassify.TabIndex = 2;
            this.bClassify.Text = "Classify";
            this.bClassify.UseVisualStyleBackColor = true;
            this.bClassify.Click += new System.EventHandler(this.bClassify_Click);
            // 
            // nudClasses
            // 
            this.nudClasses.Location = new System.Drawing.Point(80, 1);
            this.nudClasses.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudClasses.Name = "nudClasses";
            this.nudClasses.Size = new System.Drawing.Size(73, 22);
            this.nudClasses.TabIndex = 1;
            this.nudClasses.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lClasses
            // 
            this.lClasses.AutoSize = true;
            this.lClasses.Location = new System.Drawing.Point(3, 3);
            this.lClasses.Name = "lClasses";
            this.lClasses.Size = new System.Drawing.Size(57, 17);
            this.lClasses.TabIndex = 0;
            this.lClasses.Text = "Classes";
            // 
            // pRamp
            // 
            this.pRamp.Controls.Add(this.cbColorRamp);
            this.pRamp.Controls.Add(this.label2);
            this.pRamp.Location = new System.Drawing.Point(3, 105);
            this.pRamp.Name = "pRamp";
            this.pRamp.Size = new System.Drawing.Size(566, 28);
            this.pRamp.TabIndex = 11;
            // 
            // cbColorRamp
            // 
            this.cbColorRamp.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbColorRamp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbColorRamp.FormattingEnabled = true;
            this.cbColorRamp.Location = new System.Drawing.Point(80, 0);
            this.cbColorRamp.Name = "cbColorRamp";
            this.cbColorRamp.Size = new System.Drawing.Size(217, 23);
            this.cbColorRamp.TabIndex = 1;
            this.cbColorRamp.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cbColorRamp_DrawItem);
            this.cbColorRamp.SelectedIndexChanged += new System.EventHandler(this.cbColorRamp_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 17);
            this.label2.TabIndex = 0;
            this.label2.Text = "Colors";
            // 
            // pType
            // 
            this.pType.Controls.Add(this.cbSymbologyType);
            this.pType.Controls.Add(this.label1);
            this.pType.Location = new System.Drawing.Point(3, 3);
            this.pType.Name = "pType";
            this.pType.Size = new System.Drawing.Size(566, 28);
            this.pType.TabIndex = 14;
            // 
            // cbSymbologyType
            // 
            this.cbSymbologyType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSymbologyType.FormattingEnabled = true;
            this.cbSymbologyType.Items.AddRange(new object[] {
            "Single",
            "Unique values",
            "Classified"});
            this.cbSymbologyType.Location = new System.Drawing.Point(80, 0);
            this.cbSymbologyType.Name = "cbSymbologyType";
            this.cbSymbologyType.Size = new System.Drawing.Size(217, 24);
            this.cbSymbologyType.TabIndex = 1;
            this.cbSymbologyType.SelectedIndexChanged += new System.EventHandler(this.cbSymbologyType_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "Type";
            // 
            // flowLayoutPanel
            // 
            this.flowLayoutPanel.AutoSize = true;
            this.flowLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel.Controls.Add(this.pType);
            this.flowLayoutPanel.Controls.Add(this.pField);
            this.flowLayoutPanel.Controls.Add(this.pClasses);
            this.flowLayoutPanel.Controls.Add(this.pRamp);
            this.flowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            this.flowLayoutPanel.Size = new System.Drawing.Size(566, 136);
            this.flowLayoutPanel.TabIndex = 15;
            // 
            // lvLegend
            // 
            this.lvLegend.Dock = System.Windows.Forms.DockStyle.Fill;
            lvLegendHintGroup.Header = "Double-click an item to change its symbol";
            lvLegendHintGroup.Name = "lvLegendHintGroup";
            this.lvLegend.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            lvLegendHintGroup});
            this.lvLegend.Location = new System.Drawing.Point(0, 136);
            this.lvLegend.MultiSelect = false;
            this.lvLegend.Name = "lvLegend";
            this.lvLegend.Size = new System.Drawing.Size(566, 460);
            this.lvLegend.TabIndex = 16;
            this.lvLegend.UseCompatibleStateImageBehavior = false;
            this.lvLegend.View = System.Windows.Forms.View.List;
            this.lvLegend.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lvLegend_MouseDoubleClick);
            // 
            // EtSymbologyControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lvLegend);
            this.Controls.Add(this.flowLayoutPanel);
            this.Name = "EtSymbologyControl";
            this.Size = new System.Drawing.Size(566, 596);
            this.pField.ResumeLayout(false);
            this.pField.PerformLayout();
            this.pClasses.ResumeLayout(false);
            this.pClasses.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudClasses)).EndInit();
            this.pRamp.ResumeLayout(false);
            this.pRamp.PerformLayout();
            this.pType.ResumeLayout(false);
            this.pType.PerformLayout();
            this.flowLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cbSymbologyType;
        private System.Windows.Forms.Panel pType;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cbColorRamp;
        private System.Windows.Forms.Panel pRamp;
        private System.Windows.Forms.Label lClasses;
        private System.Windows.Forms.NumericUpDown nudClasses;
        private System.Windows.Forms.Button bClassify;
        private System.Windows.Forms.Panel pClasses;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cbField;
        private System.Windows.Forms.Panel pField;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel;
        private System.Windows.Forms.ListView lvLegend;
    }
}
