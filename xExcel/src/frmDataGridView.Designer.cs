namespace xExcel
{
    partial class frmDataGridView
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
            this.DGV = new System.Windows.Forms.DataGridView();
            this.TSC = new System.Windows.Forms.ToolStripContainer();
            this.TS_ShowDialog = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.TS_BtnCancel = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.TS_BtnOk = new System.Windows.Forms.ToolStripButton();
            this.SC = new System.Windows.Forms.SplitContainer();
            this.DGV_TableInfo = new System.Windows.Forms.DataGridView();
            this.TS_Show = new System.Windows.Forms.ToolStrip();
            this.TS_BtnExportExcel = new System.Windows.Forms.ToolStripButton();
            this.TS_ShowDTCount = new System.Windows.Forms.ToolStripLabel();
            this.TS_ShowDialogDTCount = new System.Windows.Forms.ToolStripLabel();
            ((System.ComponentModel.ISupportInitialize)(this.DGV)).BeginInit();
            this.TSC.BottomToolStripPanel.SuspendLayout();
            this.TSC.ContentPanel.SuspendLayout();
            this.TSC.TopToolStripPanel.SuspendLayout();
            this.TSC.SuspendLayout();
            this.TS_ShowDialog.SuspendLayout();
            this.SC.Panel1.SuspendLayout();
            this.SC.Panel2.SuspendLayout();
            this.SC.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DGV_TableInfo)).BeginInit();
            this.TS_Show.SuspendLayout();
            this.SuspendLayout();
            // 
            // DGV
            // 
            this.DGV.AllowUserToAddRows = false;
            this.DGV.AllowUserToDeleteRows = false;
            this.DGV.AllowUserToResizeRows = false;
            this.DGV.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DGV.Location = new System.Drawing.Point(0, 0);
            this.DGV.Name = "DGV";
            this.DGV.ReadOnly = true;
            this.DGV.RowTemplate.Height = 23;
            this.DGV.ShowCellErrors = false;
            this.DGV.ShowCellToolTips = false;
            this.DGV.ShowEditingIcon = false;
            this.DGV.ShowRowErrors = false;
            this.DGV.Size = new System.Drawing.Size(884, 504);
            this.DGV.TabIndex = 0;
            this.DGV.Visible = false;
            // 
            // TSC
            // 
            this.TSC.BottomToolStripPanel.Controls.Add(this.TS_ShowDialog);
            this.TSC.ContentPanel.Controls.Add(this.SC);
            this.TSC.ContentPanel.Size = new System.Drawing.Size(884, 504);
            this.TSC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TSC.Location = new System.Drawing.Point(0, 0);
            this.TSC.Name = "TSC";
            this.TSC.Size = new System.Drawing.Size(884, 561);
            this.TSC.TabIndex = 1;
            this.TSC.Text = "toolStripContainer1";
            this.TSC.TopToolStripPanel.Controls.Add(this.TS_Show);
            // 
            // TS_ShowDialog
            // 
            this.TS_ShowDialog.Dock = System.Windows.Forms.DockStyle.None;
            this.TS_ShowDialog.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.TS_ShowDialog.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.TS_ShowDialog.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.TS_BtnCancel,
            this.toolStripLabel2,
            this.TS_BtnOk,
            this.TS_ShowDialogDTCount});
            this.TS_ShowDialog.Location = new System.Drawing.Point(0, 0);
            this.TS_ShowDialog.Name = "TS_ShowDialog";
            this.TS_ShowDialog.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.TS_ShowDialog.Size = new System.Drawing.Size(884, 32);
            this.TS_ShowDialog.Stretch = true;
            this.TS_ShowDialog.TabIndex = 0;
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripLabel1.AutoSize = false;
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(50, 29);
            // 
            // TS_BtnCancel
            // 
            this.TS_BtnCancel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.TS_BtnCancel.AutoSize = false;
            this.TS_BtnCancel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.TS_BtnCancel.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TS_BtnCancel.Name = "TS_BtnCancel";
            this.TS_BtnCancel.Size = new System.Drawing.Size(75, 29);
            this.TS_BtnCancel.Text = "取消";
            this.TS_BtnCancel.Click += new System.EventHandler(this.TS_BtnCancel_Click);
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripLabel2.AutoSize = false;
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(50, 29);
            // 
            // TS_BtnOk
            // 
            this.TS_BtnOk.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.TS_BtnOk.AutoSize = false;
            this.TS_BtnOk.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.TS_BtnOk.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TS_BtnOk.Name = "TS_BtnOk";
            this.TS_BtnOk.Size = new System.Drawing.Size(75, 29);
            this.TS_BtnOk.Text = "确定";
            this.TS_BtnOk.Click += new System.EventHandler(this.TS_BtnOk_Click);
            // 
            // SC
            // 
            this.SC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SC.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.SC.Location = new System.Drawing.Point(0, 0);
            this.SC.Name = "SC";
            // 
            // SC.Panel1
            // 
            this.SC.Panel1.Controls.Add(this.DGV_TableInfo);
            this.SC.Panel1Collapsed = true;
            // 
            // SC.Panel2
            // 
            this.SC.Panel2.Controls.Add(this.DGV);
            this.SC.Size = new System.Drawing.Size(884, 504);
            this.SC.SplitterDistance = 153;
            this.SC.TabIndex = 1;
            // 
            // DGV_TableInfo
            // 
            this.DGV_TableInfo.AllowUserToAddRows = false;
            this.DGV_TableInfo.AllowUserToDeleteRows = false;
            this.DGV_TableInfo.AllowUserToResizeRows = false;
            this.DGV_TableInfo.BackgroundColor = System.Drawing.Color.White;
            this.DGV_TableInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DGV_TableInfo.Location = new System.Drawing.Point(0, 0);
            this.DGV_TableInfo.Name = "DGV_TableInfo";
            this.DGV_TableInfo.ReadOnly = true;
            this.DGV_TableInfo.RowHeadersVisible = false;
            this.DGV_TableInfo.RowTemplate.Height = 23;
            this.DGV_TableInfo.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.DGV_TableInfo.ShowCellErrors = false;
            this.DGV_TableInfo.ShowCellToolTips = false;
            this.DGV_TableInfo.ShowEditingIcon = false;
            this.DGV_TableInfo.ShowRowErrors = false;
            this.DGV_TableInfo.Size = new System.Drawing.Size(153, 100);
            this.DGV_TableInfo.TabIndex = 1;
            this.DGV_TableInfo.Visible = false;
            this.DGV_TableInfo.CurrentCellChanged += new System.EventHandler(this.DGV_TableInfo_CurrentCellChanged);
            this.DGV_TableInfo.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.DGV_TableInfo_DataBindingComplete);
            // 
            // TS_Show
            // 
            this.TS_Show.Dock = System.Windows.Forms.DockStyle.None;
            this.TS_Show.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.TS_Show.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TS_BtnExportExcel,
            this.TS_ShowDTCount});
            this.TS_Show.Location = new System.Drawing.Point(0, 0);
            this.TS_Show.Name = "TS_Show";
            this.TS_Show.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.TS_Show.Size = new System.Drawing.Size(884, 25);
            this.TS_Show.Stretch = true;
            this.TS_Show.TabIndex = 1;
            // 
            // TS_BtnExportExcel
            // 
            this.TS_BtnExportExcel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.TS_BtnExportExcel.Name = "TS_BtnExportExcel";
            this.TS_BtnExportExcel.Size = new System.Drawing.Size(101, 22);
            this.TS_BtnExportExcel.Text = "导出为Excel文档";
            this.TS_BtnExportExcel.Click += new System.EventHandler(this.TS_BtnExportExcel_Click);
            // 
            // TS_ShowDTCount
            // 
            this.TS_ShowDTCount.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.TS_ShowDTCount.Name = "TS_ShowDTCount";
            this.TS_ShowDTCount.Size = new System.Drawing.Size(0, 22);
            // 
            // TS_ShowDialogDTCount
            // 
            this.TS_ShowDialogDTCount.Name = "TS_ShowDialogDTCount";
            this.TS_ShowDialogDTCount.Size = new System.Drawing.Size(0, 29);
            // 
            // frmDataGridView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(884, 561);
            this.Controls.Add(this.TSC);
            this.Name = "frmDataGridView";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.DGV)).EndInit();
            this.TSC.BottomToolStripPanel.ResumeLayout(false);
            this.TSC.BottomToolStripPanel.PerformLayout();
            this.TSC.ContentPanel.ResumeLayout(false);
            this.TSC.TopToolStripPanel.ResumeLayout(false);
            this.TSC.TopToolStripPanel.PerformLayout();
            this.TSC.ResumeLayout(false);
            this.TSC.PerformLayout();
            this.TS_ShowDialog.ResumeLayout(false);
            this.TS_ShowDialog.PerformLayout();
            this.SC.Panel1.ResumeLayout(false);
            this.SC.Panel2.ResumeLayout(false);
            this.SC.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DGV_TableInfo)).EndInit();
            this.TS_Show.ResumeLayout(false);
            this.TS_Show.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView DGV;
        private System.Windows.Forms.ToolStripContainer TSC;
        private System.Windows.Forms.ToolStrip TS_ShowDialog;
        private System.Windows.Forms.ToolStripButton TS_BtnCancel;
        private System.Windows.Forms.ToolStripButton TS_BtnOk;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStrip TS_Show;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        private System.Windows.Forms.ToolStripButton TS_BtnExportExcel;
        private System.Windows.Forms.SplitContainer SC;
        private System.Windows.Forms.DataGridView DGV_TableInfo;
        private System.Windows.Forms.ToolStripLabel TS_ShowDTCount;
        private System.Windows.Forms.ToolStripLabel TS_ShowDialogDTCount;
    }
}
