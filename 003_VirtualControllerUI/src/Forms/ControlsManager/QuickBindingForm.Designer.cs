namespace VirtualControllerUI.Forms.ControlsManager
{
    partial class QuickBindingForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.idgv_IOTable = new System.Windows.Forms.DataGridView();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.itscb_OutputDevices = new System.Windows.Forms.ToolStripComboBox();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewButtonColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewButtonColumn();
            ((System.ComponentModel.ISupportInitialize)(this.idgv_IOTable)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // idgv_IOTable
            // 
            this.idgv_IOTable.AllowUserToAddRows = false;
            this.idgv_IOTable.AllowUserToDeleteRows = false;
            this.idgv_IOTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.idgv_IOTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.idgv_IOTable.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4});
            this.idgv_IOTable.Location = new System.Drawing.Point(12, 28);
            this.idgv_IOTable.Name = "idgv_IOTable";
            this.idgv_IOTable.ReadOnly = true;
            this.idgv_IOTable.RowHeadersVisible = false;
            this.idgv_IOTable.Size = new System.Drawing.Size(727, 402);
            this.idgv_IOTable.TabIndex = 0;
            this.idgv_IOTable.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.idgv_IOTable_CellContentClick);
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.itscb_OutputDevices});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(751, 25);
            this.toolStrip1.TabIndex = 2;
            this.toolStrip1.Text = "Tools";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(83, 22);
            this.toolStripLabel1.Text = "Output Device";
            // 
            // itscb_OutputDevices
            // 
            this.itscb_OutputDevices.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.itscb_OutputDevices.Name = "itscb_OutputDevices";
            this.itscb_OutputDevices.Size = new System.Drawing.Size(121, 25);
            this.itscb_OutputDevices.SelectedIndexChanged += new System.EventHandler(this.itscb_OutputDevices_SelectedIndexChanged);
            // 
            // Column1
            // 
            this.Column1.HeaderText = "Output";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Column1.Width = 150;
            // 
            // Column2
            // 
            this.Column2.HeaderText = "Input";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Column2.Width = 320;
            // 
            // Column3
            // 
            this.Column3.HeaderText = "";
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // Column4
            // 
            this.Column4.HeaderText = "";
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            this.Column4.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // QuickBindingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(751, 442);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.idgv_IOTable);
            this.MinimizeBox = false;
            this.Name = "QuickBindingForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Quick Binding";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QuickBindingForm_FormClosing);
            this.Shown += new System.EventHandler(this.QuickBindingForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.idgv_IOTable)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DataGridView idgv_IOTable;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripComboBox itscb_OutputDevices;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewButtonColumn Column3;
        private System.Windows.Forms.DataGridViewButtonColumn Column4;
    }
}
