/*
 * A Windows Forms viewer and editor for a loaded data.dts archive. Reading a file through
 * msFile_Click fills the shared Main and DTSReader state, and UpdateList and UpdateContentText
 * then build grids of packaged files, scripts and text entries from it. Selecting a row shows its
 * images, an audio save prompt or its script text. Mouse clicks on an image or on the script box
 * export bytes from the archive or queue replacement bytes in DTSWriter.DicReplaceData, and
 * msImportText_Click queues text changes in DTSWriter.ReplaceTextList. The build menus hand the
 * queued changes to DTSWriter.WriteData, and most menu handlers first check that Main.FileBytes
 * holds data and otherwise only show a message.
 */
namespace SSDTS
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Windows.Forms;
    using xExcel;

    public partial class frmMain : Form
    {
        /// <summary>
        /// Checked in Dispose; InitializeComponent does not create it, so Dispose skips it while it
        /// is null.
        /// </summary>
        private IContainer components;
        private ToolStripContainer TSC;
        private MenuStrip MS;
        private ToolStripMenuItem msFile;
        private TabControl TC;
        private TabPage tpFileList;
        private DataGridView dgvFileList;
        /// <summary>
        /// Hidden test menu that only frmMain_KeyDown makes visible, on Ctrl+T.
        /// </summary>
        private ToolStripMenuItem msTest;
        private TabPage tpScript;
        private SplitContainer scScript;
        private DataGridView dgvScriptList;
        /// <summary>
        /// Read-only script view. Its Tag holds the ID string set in
        /// dgvScriptList_CurrentCellChanged, and txtSctipt_MouseUp does nothing until that Tag is
        /// set.
        /// </summary>
        private TextBox txtSctipt;
        /// <summary>
        /// Auto-scrolling panel that dgvFileList_CurrentCellChanged refills with one label and one
        /// picture box per image entry.
        /// </summary>
        private Panel pnlFile;
        private SplitContainer scFile1;
        /// <summary>
        /// Receives one line per image, built in dgvFileList_CurrentCellChanged, with its format,
        /// hex address and length, size and item number.
        /// </summary>
        private TextBox txtImageInfo;
        private SplitContainer scFile2;
        private TabPage tpText;
        private DataGridView dgvContentTextList;
        private TabPage tpContentTextFilter;
        private DataGridView dgvContentTextFilter;
        /// <summary>
        /// Count of each kept text whose entry Length is 12 bytes or fewer. UpdateContentText
        /// rebuilds it, and it is null until that method first runs.
        /// </summary>
        private Dictionary<string, int> DicShortText;
        /// <summary>
        /// Texts read from ShortTextFilter.txt in frmMain_Load. UpdateContentText drops any exact
        /// match, so the set must exist before a file is read.
        /// </summary>
        private HashSet<string> HsShortTextFilter;
        private ToolStripMenuItem msExportShortText;
        private ToolStripMenuItem msExportText;
        private ToolStripMenuItem msBuildDTS;
        /// <summary>
        /// Kept text entries with columns Index, Address, Length and Text. The grid binds to it and
        /// msExportText_Click exports it as it stands.
        /// </summary>
        private DataTable dtContentTextList;
        private TabPage tpReplaceFile;
        private DataGridView dgvReplaceFile;
        private ToolStripMenuItem msBuildDTS_Unencrypt;
        private ToolStripMenuItem msImportText;
        private ToolStripMenuItem msView;
        private ToolStripMenuItem tsPackageInfo;
        private ToolStripMenuItem tsPackage35Info;
        private ToolStripMenuItem tsCharInfo;
        private ToolStripMenuItem msDecryptFile;

        /// <summary>
        /// Only builds the controls; the filter set is created later, in frmMain_Load.
        /// </summary>
        public frmMain()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Releases the designer container when disposing, then lets the Form base release the
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control, then suspends layout and calls ISupportInitialize.BeginInit on
        /// the split containers and grids before setting properties and wiring events. The matching
        /// ResumeLayout and EndInit calls at the end apply the layout in one pass. KeyPreview lets
        /// frmMain_KeyDown see keys before the focused control does. msTest, msBuildDTS_Unencrypt
        /// and msView start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmMain));
            this.TSC = new ToolStripContainer();
            this.TC = new TabControl();
            this.tpFileList = new TabPage();
            this.scFile2 = new SplitContainer();
            this.scFile1 = new SplitContainer();
            this.dgvFileList = new DataGridView();
            this.txtImageInfo = new TextBox();
            this.pnlFile = new Panel();
            this.tpScript = new TabPage();
            this.scScript = new SplitContainer();
            this.dgvScriptList = new DataGridView();
            this.txtSctipt = new TextBox();
            this.tpText = new TabPage();
            this.dgvContentTextList = new DataGridView();
            this.tpContentTextFilter = new TabPage();
            this.dgvContentTextFilter = new DataGridView();
            this.tpReplaceFile = new TabPage();
            this.dgvReplaceFile = new DataGridView();
            this.MS = new MenuStrip();
            this.msFile = new ToolStripMenuItem();
            this.msDecryptFile = new ToolStripMenuItem();
            this.msExportText = new ToolStripMenuItem();
            this.msImportText = new ToolStripMenuItem();
            this.msExportShortText = new ToolStripMenuItem();
            this.msTest = new ToolStripMenuItem();
            this.msBuildDTS = new ToolStripMenuItem();
            this.msBuildDTS_Unencrypt = new ToolStripMenuItem();
            this.msView = new ToolStripMenuItem();
            this.tsPackageInfo = new ToolStripMenuItem();
            this.tsPackage35Info = new ToolStripMenuItem();
            this.tsCharInfo = new ToolStripMenuItem();
            this.TSC.ContentPanel.SuspendLayout();
            this.TSC.TopToolStripPanel.SuspendLayout();
            this.TSC.SuspendLayout();
            this.TC.SuspendLayout();
            this.tpFileList.SuspendLayout();
            ((ISupportInitialize) this.scFile2).BeginInit();
            this.scFile2.Panel1.SuspendLayout();
            this.scFile2.Panel2.SuspendLayout();
            this.scFile2.SuspendLayout();
            ((ISupportInitialize) this.scFile1).BeginInit();
            this.scFile1.Panel1.SuspendLayout();
            this.scFile1.Panel2.SuspendLayout();
            this.scFile1.SuspendLayout();
            ((ISupportInitialize) this.dgvFileList).BeginInit();
            this.tpScript.SuspendLayout();
            ((ISupportInitialize) this.scScript).BeginInit();
            this.scScript.Panel1.SuspendLayout();
            this.scScript.Panel2.SuspendLayout();
            this.scScript.SuspendLayout();
            ((ISupportInitialize) this.dgvScriptList).BeginInit();
            this.tpText.SuspendLayout();
            ((ISupportInitialize) this.dgvContentTextList).BeginInit();
            this.tpContentTextFilter.SuspendLayout();
            ((ISupportInitialize) this.dgvContentTextFilter).BeginInit();
            this.tpReplaceFile.SuspendLayout();
            ((ISupportInitialize) this.dgvReplaceFile).BeginInit();
            this.MS.SuspendLayout();
            this.SuspendLayout();
            // TSC
            this.TSC.ContentPanel.Controls.Add(this.TC);
            this.TSC.ContentPanel.Size = new Size(884, 437);
            this.TSC.Dock = DockStyle.Fill;
            this.TSC.Location = new Point(0, 0);
            this.TSC.Name = "TSC";
            this.TSC.Size = new Size(884, 461);
            this.TSC.TabIndex = 2;
            this.TSC.Text = "toolStripContainer1";
            this.TSC.TopToolStripPanel.Controls.Add(this.MS);
            // TC
            this.TC.Controls.Add(this.tpFileList);
            this.TC.Controls.Add(this.tpScript);
            this.TC.Controls.Add(this.tpText);
            this.TC.Controls.Add(this.tpContentTextFilter);
            this.TC.Controls.Add(this.tpReplaceFile);
            this.TC.Dock = DockStyle.Fill;
            this.TC.Location = new Point(0, 0);
            this.TC.Name = "TC";
            this.TC.SelectedIndex = 0;
            this.TC.Size = new Size(884, 437);
            this.TC.TabIndex = 0;
            this.TC.SelectedIndexChanged += new EventHandler(this.TC_SelectedIndexChanged);
            // tpFileList
            this.tpFileList.Controls.Add(this.scFile2);
            this.tpFileList.Location = new Point(4, 22);
            this.tpFileList.Name = "tpFileList";
            this.tpFileList.Padding = new Padding(3);
            this.tpFileList.Size = new Size(876, 411);
            this.tpFileList.TabIndex = 0;
            this.tpFileList.Text = "File";
            this.tpFileList.UseVisualStyleBackColor = true;
            // scFile2
            this.scFile2.Dock = DockStyle.Fill;
            this.scFile2.Location = new Point(3, 3);
            this.scFile2.Name = "scFile2";
            this.scFile2.Panel1.Controls.Add(this.scFile1);
            this.scFile2.Panel2.Controls.Add(this.pnlFile);
            this.scFile2.Size = new Size(870, 405);
            this.scFile2.SplitterDistance = 430;
            this.scFile2.TabIndex = 1;
            // scFile1
            this.scFile1.Dock = DockStyle.Fill;
            this.scFile1.Location = new Point(0, 0);
            this.scFile1.Name = "scFile1";
            this.scFile1.Orientation = Orientation.Horizontal;
            this.scFile1.Panel1.Controls.Add(this.dgvFileList);
            this.scFile1.Panel2.Controls.Add(this.txtImageInfo);
            this.scFile1.Size = new Size(430, 405);
            this.scFile1.SplitterDistance = 292;
            this.scFile1.TabIndex = 1;
            // dgvFileList
            this.dgvFileList.AllowUserToAddRows = false;
            this.dgvFileList.AllowUserToDeleteRows = false;
            this.dgvFileList.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvFileList.Dock = DockStyle.Fill;
            this.dgvFileList.Location = new Point(0, 0);
            this.dgvFileList.Name = "dgvFileList";
            this.dgvFileList.ReadOnly = true;
            this.dgvFileList.RowTemplate.Height = 23;
            this.dgvFileList.Size = new Size(430, 292);
            this.dgvFileList.TabIndex = 0;
            this.dgvFileList.CurrentCellChanged += new EventHandler(this.dgvFileList_CurrentCellChanged);
            // txtImageInfo
            this.txtImageInfo.Dock = DockStyle.Fill;
            this.txtImageInfo.Location = new Point(0, 0);
            this.txtImageInfo.Multiline = true;
            this.txtImageInfo.Name = "txtImageInfo";
            this.txtImageInfo.ScrollBars = ScrollBars.Both;
            this.txtImageInfo.Size = new Size(430, 109);
            this.txtImageInfo.TabIndex = 0;
            // pnlFile
            this.pnlFile.AutoScroll = true;
            this.pnlFile.Dock = DockStyle.Fill;
            this.pnlFile.Location = new Point(0, 0);
            this.pnlFile.Name = "pnlFile";
            this.pnlFile.Size = new Size(436, 405);
            this.pnlFile.TabIndex = 1;
            // tpScript
            this.tpScript.Controls.Add(this.scScript);
            this.tpScript.Location = new Point(4, 22);
            this.tpScript.Name = "tpScript";
            this.tpScript.Padding = new Padding(3);
            this.tpScript.Size = new Size(876, 411);
            this.tpScript.TabIndex = 2;
            this.tpScript.Text = "Script";
            this.tpScript.UseVisualStyleBackColor = true;
            // scScript
            this.scScript.Dock = DockStyle.Fill;
            this.scScript.Location = new Point(3, 3);
            this.scScript.Name = "scScript";
            this.scScript.Panel1.Controls.Add(this.dgvScriptList);
            this.scScript.Panel2.Controls.Add(this.txtSctipt);
            this.scScript.Size = new Size(870, 405);
            this.scScript.SplitterDistance = 430;
            this.scScript.TabIndex = 0;
            // dgvScriptList
            this.dgvScriptList.AllowUserToAddRows = false;
            this.dgvScriptList.AllowUserToDeleteRows = false;
            this.dgvScriptList.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvScriptList.Dock = DockStyle.Fill;
            this.dgvScriptList.Location = new Point(0, 0);
            this.dgvScriptList.Name = "dgvScriptList";
            this.dgvScriptList.ReadOnly = true;
            this.dgvScriptList.RowTemplate.Height = 23;
            this.dgvScriptList.Size = new Size(430, 405);
            this.dgvScriptList.TabIndex = 0;
            this.dgvScriptList.CurrentCellChanged += new EventHandler(this.dgvScriptList_CurrentCellChanged);
            // txtSctipt
            this.txtSctipt.Dock = DockStyle.Fill;
            this.txtSctipt.Location = new Point(0, 0);
            this.txtSctipt.Multiline = true;
            this.txtSctipt.Name = "txtSctipt";
            this.txtSctipt.ReadOnly = true;
            this.txtSctipt.ScrollBars = ScrollBars.Both;
            this.txtSctipt.ShortcutsEnabled = false;
            this.txtSctipt.Size = new Size(436, 405);
            this.txtSctipt.TabIndex = 0;
            this.txtSctipt.MouseUp += new MouseEventHandler(this.txtSctipt_MouseUp);
            // tpText
            this.tpText.Controls.Add(this.dgvContentTextList);
            this.tpText.Location = new Point(4, 22);
            this.tpText.Name = "tpText";
            this.tpText.Padding = new Padding(3);
            this.tpText.Size = new Size(876, 411);
            this.tpText.TabIndex = 3;
            this.tpText.Text = "ContentText";
            this.tpText.UseVisualStyleBackColor = true;
            // dgvContentTextList
            this.dgvContentTextList.AllowUserToAddRows = false;
            this.dgvContentTextList.AllowUserToDeleteRows = false;
            this.dgvContentTextList.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvContentTextList.Dock = DockStyle.Fill;
            this.dgvContentTextList.Location = new Point(3, 3);
            this.dgvContentTextList.Name = "dgvContentTextList";
            this.dgvContentTextList.ReadOnly = true;
            this.dgvContentTextList.RowTemplate.Height = 23;
            this.dgvContentTextList.Size = new Size(870, 405);
            this.dgvContentTextList.TabIndex = 0;
            // tpContentTextFilter
            this.tpContentTextFilter.Controls.Add(this.dgvContentTextFilter);
            this.tpContentTextFilter.Location = new Point(4, 22);
            this.tpContentTextFilter.Name = "tpContentTextFilter";
            this.tpContentTextFilter.Padding = new Padding(3);
            this.tpContentTextFilter.Size = new Size(876, 411);
            this.tpContentTextFilter.TabIndex = 4;
            this.tpContentTextFilter.Text = "ContentTextFilter";
            this.tpContentTextFilter.UseVisualStyleBackColor = true;
            // dgvContentTextFilter
            this.dgvContentTextFilter.AllowUserToAddRows = false;
            this.dgvContentTextFilter.AllowUserToDeleteRows = false;
            this.dgvContentTextFilter.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvContentTextFilter.Dock = DockStyle.Fill;
            this.dgvContentTextFilter.Location = new Point(3, 3);
            this.dgvContentTextFilter.Name = "dgvContentTextFilter";
            this.dgvContentTextFilter.ReadOnly = true;
            this.dgvContentTextFilter.RowTemplate.Height = 23;
            this.dgvContentTextFilter.Size = new Size(870, 405);
            this.dgvContentTextFilter.TabIndex = 0;
            // tpReplaceFile
            this.tpReplaceFile.Controls.Add(this.dgvReplaceFile);
            this.tpReplaceFile.Location = new Point(4, 22);
            this.tpReplaceFile.Name = "tpReplaceFile";
            this.tpReplaceFile.Padding = new Padding(3);
            this.tpReplaceFile.Size = new Size(876, 411);
            this.tpReplaceFile.TabIndex = 6;
            this.tpReplaceFile.Text = "ReplaceFile";
            this.tpReplaceFile.UseVisualStyleBackColor = true;
            // dgvReplaceFile
            this.dgvReplaceFile.AllowUserToAddRows = false;
            this.dgvReplaceFile.AllowUserToDeleteRows = false;
            this.dgvReplaceFile.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvReplaceFile.Dock = DockStyle.Fill;
            this.dgvReplaceFile.Location = new Point(3, 3);
            this.dgvReplaceFile.Name = "dgvReplaceFile";
            this.dgvReplaceFile.ReadOnly = true;
            this.dgvReplaceFile.RowTemplate.Height = 23;
            this.dgvReplaceFile.Size = new Size(870, 405);
            this.dgvReplaceFile.TabIndex = 0;
            // MS
            this.MS.Dock = DockStyle.None;
            this.MS.Items.AddRange(new ToolStripItem[] { this.msFile, this.msDecryptFile, this.msExportText, this.msImportText, this.msExportShortText, this.msTest, this.msBuildDTS, this.msBuildDTS_Unencrypt, this.msView });
            this.MS.Location = new Point(0, 0);
            this.MS.Name = "MS";
            this.MS.Size = new Size(884, 24);
            this.MS.TabIndex = 0;
            this.MS.Text = "menuStrip1";
            // msFile
            this.msFile.Name = "msFile";
            this.msFile.Size = new Size(90, 20);
            this.msFile.Text = "读取data.dts";
            this.msFile.Click += new EventHandler(this.msFile_Click);
            // msDecryptFile
            this.msDecryptFile.Name = "msDecryptFile";
            this.msDecryptFile.Size = new Size(126, 20);
            this.msDecryptFile.Text = "导出解码后data.dts";
            this.msDecryptFile.Click += new EventHandler(this.msDecryptFile_Click);
            // msExportText
            this.msExportText.Name = "msExportText";
            this.msExportText.Size = new Size(93, 20);
            this.msExportText.Text = "导出文本(.xls)";
            this.msExportText.Click += new EventHandler(this.msExportText_Click);
            // msImportText
            this.msImportText.Name = "msImportText";
            this.msImportText.Size = new Size(93, 20);
            this.msImportText.Text = "导入文本(.xls)";
            this.msImportText.Click += new EventHandler(this.msImportText_Click);
            // msExportShortText
            this.msExportShortText.Alignment = ToolStripItemAlignment.Right;
            this.msExportShortText.Name = "msExportShortText";
            this.msExportShortText.Size = new Size(79, 20);
            this.msExportShortText.Text = "导出短文本";
            this.msExportShortText.Click += new EventHandler(this.msExportShortText_Click);
            // msTest
            this.msTest.Alignment = ToolStripItemAlignment.Right;
            this.msTest.Name = "msTest";
            this.msTest.Size = new Size(43, 20);
            this.msTest.Text = "测试";
            this.msTest.Visible = false;
            this.msTest.Click += new EventHandler(this.msTest_Click);
            // msBuildDTS
            this.msBuildDTS.Name = "msBuildDTS";
            this.msBuildDTS.Size = new Size(78, 20);
            this.msBuildDTS.Text = "生成DTS包";
            this.msBuildDTS.Click += new EventHandler(this.msBuildDTS_Click);
            // msBuildDTS_Unencrypt
            this.msBuildDTS_Unencrypt.Name = "msBuildDTS_Unencrypt";
            this.msBuildDTS_Unencrypt.Size = new Size(122, 20);
            this.msBuildDTS_Unencrypt.Text = "生成DTS包(未加密)";
            this.msBuildDTS_Unencrypt.Visible = false;
            this.msBuildDTS_Unencrypt.Click += new EventHandler(this.msBuildDTS_Unencrypt_Click);
            // msView
            this.msView.DropDownItems.AddRange(new ToolStripItem[] { this.tsPackageInfo, this.tsPackage35Info, this.tsCharInfo });
            this.msView.Name = "msView";
            this.msView.Size = new Size(91, 20);
            this.msView.Text = "查看其它数据";
            this.msView.Visible = false;
            // tsPackageInfo
            this.tsPackageInfo.Name = "tsPackageInfo";
            this.tsPackageInfo.Size = new Size(160, 22);
            this.tsPackageInfo.Text = "PackageInfo";
            // tsPackage35Info
            this.tsPackage35Info.Name = "tsPackage35Info";
            this.tsPackage35Info.Size = new Size(160, 22);
            this.tsPackage35Info.Text = "Package35Info";
            // tsCharInfo
            this.tsCharInfo.Name = "tsCharInfo";
            this.tsCharInfo.Size = new Size(160, 22);
            this.tsCharInfo.Text = "CharInfo";
            // frmMain
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(884, 461);
            this.Controls.Add(this.TSC);
            this.Icon = (Icon) resources.GetObject("$this.Icon");
            this.KeyPreview = true;
            this.MainMenuStrip = this.MS;
            this.Name = "frmMain";
            this.Text = "Vestaria Saga DTS View V1.0";
            this.Load += new EventHandler(this.frmMain_Load);
            this.KeyDown += new KeyEventHandler(this.frmMain_KeyDown);
            this.TSC.ContentPanel.ResumeLayout(false);
            this.TSC.TopToolStripPanel.ResumeLayout(false);
            this.TSC.TopToolStripPanel.PerformLayout();
            this.TSC.ResumeLayout(false);
            this.TSC.PerformLayout();
            this.TC.ResumeLayout(false);
            this.tpFileList.ResumeLayout(false);
            this.scFile2.Panel1.ResumeLayout(false);
            this.scFile2.Panel2.ResumeLayout(false);
            ((ISupportInitialize) this.scFile2).EndInit();
            this.scFile2.ResumeLayout(false);
            this.scFile1.Panel1.ResumeLayout(false);
            this.scFile1.Panel2.ResumeLayout(false);
            this.scFile1.Panel2.PerformLayout();
            ((ISupportInitialize) this.scFile1).EndInit();
            this.scFile1.ResumeLayout(false);
            ((ISupportInitialize) this.dgvFileList).EndInit();
            this.tpScript.ResumeLayout(false);
            this.scScript.Panel1.ResumeLayout(false);
            this.scScript.Panel2.ResumeLayout(false);
            this.scScript.Panel2.PerformLayout();
            ((ISupportInitialize) this.scScript).EndInit();
            this.scScript.ResumeLayout(false);
            ((ISupportInitialize) this.dgvScriptList).EndInit();
            this.tpText.ResumeLayout(false);
            ((ISupportInitialize) this.dgvContentTextList).EndInit();
            this.tpContentTextFilter.ResumeLayout(false);
            ((ISupportInitialize) this.dgvContentTextFilter).EndInit();
            this.tpReplaceFile.ResumeLayout(false);
            ((ISupportInitialize) this.dgvReplaceFile).EndInit();
            this.MS.ResumeLayout(false);
            this.MS.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Writes each script in DTSReader.Data.Package35FileList as a text file under the chosen
        /// folder, using its Name as a relative path. For example, a Name of sub\x.js under folder
        /// D becomes D\sub\x.js.
        /// </summary>
        private void msTest_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                string selectedPath = dialog.SelectedPath;
                foreach (Package35FileInfo info in DTSReader.Data.Package35FileList)
                {
                    string path = selectedPath + @"\" + info.Name;
                    // A Name can contain subfolders, so the parent folder is created before the
                    // write.
                    string directoryName = Path.GetDirectoryName(path);
                    if (!Directory.Exists(directoryName))
                    {
                        Directory.CreateDirectory(directoryName);
                    }
                    // The text starts 4 bytes past Address, and half of the byte Length is passed
                    // as the count. dgvScriptList_CurrentCellChanged reads script text the same
                    // way.
                    string script = DTSReader.GetString(info.Address + 4, info.Length / 2);
                    // File.WriteAllText with no encoding argument writes UTF-8, so the files do
                    // not keep the byte layout read from the archive.
                    File.WriteAllText(path, script);
                }
                MessageBox.Show("OK");
            }
        }

        /// <summary>
        /// Rebuilds both the file grid and the script grid from DTSReader.Data. A package whose
        /// FileList is null adds no rows.
        /// </summary>
        public void UpdateList()
        {
            if ((Main.FileBytes == null) || (Main.FileBytes.Length == 0))
            {
                MessageBox.Show("先读取文件");
            }
            else
            {
                DataTable fileTable = new DataTable();
                fileTable.Columns.Add("ID", typeof(string));
                fileTable.Columns.Add("Offset", typeof(int));
                fileTable.Columns.Add("Address", typeof(int));
                fileTable.Columns.Add("Name", typeof(string));
                fileTable.Columns.Add("Count", typeof(int));
                foreach (PackageInfo package in DTSReader.Data.PackageList)
                {
                    if (package.FileList != null)
                    {
                        foreach (FileInfo file in package.FileList)
                        {
                            // The ID packs the package Index and the file ID as four-digit parts,
                            // so package 12, file 3 gives P0012.0003.
                            // dgvFileList_CurrentCellChanged parses it back by character position,
                            // so both parts must stay four digits.
                            fileTable.Rows.Add(new object[] { string.Format("P{0:0000}.{1:0000}", package.Index, file.ID), file.Offset, file.Address, file.Name, file.Count });
                        }
                    }
                }
                this.dgvFileList.DataSource = fileTable;
                DataTable scriptTable = new DataTable();
                scriptTable.Columns.Add("Index", typeof(int));
                scriptTable.Columns.Add("Name", typeof(string));
                scriptTable.Columns.Add("Address", typeof(int));
                scriptTable.Columns.Add("Length", typeof(int));
                foreach (Package35FileInfo script in DTSReader.Data.Package35FileList)
                {
                    // dgvScriptList_CurrentCellChanged parses the Index, Address and Length
                    // columns back from the selected row.
                    scriptTable.Rows.Add(new object[] { script.Index, script.Name, script.Address, script.Length });
                }
                this.dgvScriptList.DataSource = scriptTable;
            }
        }

        /// <summary>
        /// Rebuilds the text grid and the short-text filter grid from
        /// DTSReader.Data.ContentTextList. It also resets DicShortText, which
        /// msExportShortText_Click reads later.
        /// </summary>
        public void UpdateContentText()
        {
            if ((Main.FileBytes == null) || (Main.FileBytes.Length == 0))
            {
                MessageBox.Show("先读取文件");
            }
            else
            {
                this.dtContentTextList = new DataTable();
                this.dtContentTextList.Columns.Add("Index", typeof(int));
                this.dtContentTextList.Columns.Add("Address", typeof(int));
                this.dtContentTextList.Columns.Add("Length", typeof(int));
                this.dtContentTextList.Columns.Add("Text", typeof(string));
                this.DicShortText = new Dictionary<string, int>();
                int index = 0;
                foreach (FileDataAddress item in DTSReader.Data.ContentTextList)
                {
                    // Each entry is read the same way as scripts: from Address+4, with half the
                    // byte Length passed as the count.
                    string text = DTSReader.GetString(item.Address + 4, item.Length / 2);
                    // A text is kept only if three things hold. Its byte count in Encoding.Default
                    // must differ from its character count, it must not be in the filter set, and
                    // it must not be blank. For example, abc gives 3 bytes for 3 characters and is
                    // dropped, so any text made only of single-byte characters is left out.
                    if (((text.Length != Encoding.Default.GetByteCount(text)) && !this.HsShortTextFilter.Contains(text)) && !string.IsNullOrWhiteSpace(text))
                    {
                        // index counts kept rows only, so Index numbers run on without gaps in the
                        // grid and are not positions in ContentTextList. Address is the value
                        // msImportText_Click matches on.
                        this.dtContentTextList.Rows.Add(new object[] { index++, item.Address, item.Length, text });
                        // Length is in bytes, so the limit of 12 covers texts read with a count of
                        // at most 6. A repeated short text raises its count instead of adding a
                        // second key.
                        if (item.Length <= 12)
                        {
                            if (this.DicShortText.ContainsKey(text))
                            {
                                this.DicShortText[text]++;
                            }
                            else
                            {
                                this.DicShortText[text] = 1;
                            }
                        }
                    }
                }
                this.dgvContentTextList.DataSource = this.dtContentTextList;
                // The filter tab shows one row per distinct short text, with its character length
                // and how often it occurred.
                DataTable shortTextTable = new DataTable();
                shortTextTable.Columns.Add("Text", typeof(string));
                shortTextTable.Columns.Add("Length", typeof(int));
                shortTextTable.Columns.Add("Count", typeof(int));
                foreach (KeyValuePair<string, int> pair in this.DicShortText)
                {
                    shortTextTable.Rows.Add(new object[] { pair.Key, pair.Key.Length, pair.Value });
                }
                this.dgvContentTextFilter.DataSource = shortTextTable;
            }
        }

        /// <summary>
        /// Shows the selected script's text and tags the text box with an ID that txtSctipt_MouseUp
        /// decodes.
        /// </summary>
        private void dgvScriptList_CurrentCellChanged(object sender, EventArgs e)
        {
            if (this.dgvScriptList.CurrentCell != null)
            {
                int rowIndex = this.dgvScriptList.CurrentCell.RowIndex;
                int index = 0;
                int address = 0;
                int length = 0;
                // All three cells must parse; otherwise the box keeps its previous text and Tag.
                if ((int.TryParse(string.Format("{0}", this.dgvScriptList["Address", rowIndex].Value), out address) && int.TryParse(string.Format("{0}", this.dgvScriptList["Length", rowIndex].Value), out length)) && int.TryParse(string.Format("{0}", this.dgvScriptList["Index", rowIndex].Value), out index))
                {
                    string script = DTSReader.GetString(address + 4, length / 2);
                    this.txtSctipt.Text = script;
                    // Script IDs use package number 0x22 and item 0. txtSctipt_MouseUp uses the
                    // middle value as a position in Package35FileList, so Index must match that
                    // position.
                    this.txtSctipt.Tag = DTSWriter.GetByteDataID(0x22, index, 0);
                }
            }
        }

        /// <summary>
        /// Clears the image panel, then draws every data entry of the selected file as a label and
        /// picture box, or offers the first entry as an audio file for two packages.
        /// </summary>
        private void dgvFileList_CurrentCellChanged(object sender, EventArgs e)
        {
            if (this.dgvFileList.CurrentCell != null)
            {
                int rowIndex = this.dgvFileList.CurrentCell.RowIndex;
                string id = string.Format("{0}", this.dgvFileList["ID", rowIndex].Value);
                int package = 0;
                int fileID = 0;
                // Characters 1 to 4 hold the package number and 6 to 9 the file ID, which skips
                // the P and the dot; P0012.0003 gives 12 and 3.
                if (int.TryParse(id.Substring(1, 4), out package) && int.TryParse(id.Substring(6, 4), out fileID))
                {
                    FileInfo info = new FileInfo();
                    // The parsed package number is used as a position in PackageList, and the
                    // first file with a matching ID wins.
                    foreach (FileInfo file in DTSReader.Data.PackageList[package].FileList)
                    {
                        if (file.ID == fileID)
                        {
                            info = file;
                            break;
                        }
                    }
                    // Clear does not dispose the removed labels and picture boxes, nor the boxes'
                    // images, so they are disposed first.
                    foreach (Control control in this.pnlFile.Controls.Cast<Control>().ToList())
                    {
                        Image image = (control is PictureBox) ? ((PictureBox) control).Image : null;
                        control.Dispose();
                        if (image != null)
                        {
                            image.Dispose();
                        }
                    }
                    this.pnlFile.Controls.Clear();
                    this.txtImageInfo.Text = "";
                    try
                    {
                        // A file with no data entries leaves both the panel and the info text
                        // empty.
                        if (info.Count > 0)
                        {
                            // Packages 0x1f and 0x20 are not drawn. Instead, after a yes/no
                            // prompt, the first data entry is offered for saving with an ogg
                            // extension.
                            if ((package != 0x1f) && (package != 0x20))
                            {
                                int item = 0;
                                int top = 0;
                                string imageInfo = "";
                                foreach (FileDataAddress current in info.DataAddressList)
                                {
                                    // The raw bytes of each entry are read from the archive at its
                                    // Address and Length.
                                    byte[] bytes = DTSReader.GetByte(current.Address, current.Length);
                                    // The stream is not disposed: the image reads from it for as long as it
                                    // is shown.
                                    MemoryStream stream = new MemoryStream(bytes);
                                    // The ID is built before item is incremented, so it holds
                                    // the zero-based item position that Pic_MouseUp uses to
                                    // index DataAddressList. The label and the info text show
                                    // the one-based number.
                                    string byteDataID = DTSWriter.GetByteDataID(package, info.ID, item);
                                    Image image = Image.FromStream(stream);
                                    string imageRawFormat = Main.GetImageRawFormat(image);
                                    Label label = new Label {
                                        Left = 10,
                                        Top = top,
                                        AutoSize = true,
                                        Text = string.Format("Item={0}", ++item)
                                    };
                                    // Each image sits below its label. top grows by the label font
                                    // size plus 5, then by the image height. With a font Size of 9
                                    // and a 64-pixel image, the box goes at 14 and the next label
                                    // at 78.
                                    top += ((int) label.Font.Size) + 5;
                                    PictureBox box = new PictureBox {
                                        Left = 0,
                                        Top = top,
                                        Width = image.Width,
                                        Height = image.Height,
                                        BorderStyle = BorderStyle.FixedSingle,
                                        Image = image,
                                        Tag = byteDataID
                                    };
                                    // Pic_MouseUp finds the entry again through the box's Tag.
                                    box.MouseUp += new MouseEventHandler(this.Pic_MouseUp);
                                    top += image.Height;
                                    // Item is argument 3 but is printed last, after the size from
                                    // arguments 4 and 5. Address and Length are printed as eight
                                    // hex digits.
                                    imageInfo = imageInfo + string.Format("Type={0}, Address={1:X8}, Length={2:X8}, Size={4}x{5} Item={3}", new object[] { imageRawFormat, current.Address, current.Length, item, image.Width, image.Height }) + Environment.NewLine;
                                    this.pnlFile.Controls.Add(label);
                                    this.pnlFile.Controls.Add(box);
                                }
                                this.txtImageInfo.Text = imageInfo;
                            }
                            else if (MessageBox.Show("这是一个音频数据，是否需要另存为文件", "提示", MessageBoxButtons.YesNo) == DialogResult.Yes)
                            {
                                // Only the first entry of DataAddressList is saved; if the list is
                                // empty, MoveNext returns false and nothing happens.
                                using (List<FileDataAddress>.Enumerator enumerator = info.DataAddressList.GetEnumerator())
                                {
                                    if (enumerator.MoveNext())
                                    {
                                        FileDataAddress current = enumerator.Current;
                                        byte[] buffer = DTSReader.GetByte(current.Address, current.Length);
                                        SaveFileDialog dialog = new SaveFileDialog {
                                            Title = "导出当前音频到文件"
                                        };
                                        string extension = "ogg";
                                        dialog.Filter = string.Format("{0}文件*.{0}|*.{0}|所有文件(*.*)|*.*", extension);
                                        dialog.FileName = info.Name + "." + extension;
                                        if (dialog.ShowDialog() == DialogResult.OK)
                                        {
                                            string fileName = dialog.FileName;
                                            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                                            {
                                                stream.Write(buffer, 0, buffer.Length);
                                                stream.Close();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        Label label = new Label {
                            Left = 10,
                            Top = 0,
                            AutoSize = true,
                            Text = "Load image fail"
                        };
                        this.pnlFile.Controls.Add(label);
                    }
                }
            }
        }

        /// <summary>
        /// A left click exports this image's stored bytes to a file. A right click reads a chosen
        /// file and queues it in DTSWriter.DicReplaceData under the box's ID, replacing any bytes
        /// queued earlier for that ID.
        /// </summary>
        public void Pic_MouseUp(object sender, MouseEventArgs e)
        {
            PictureBox box = sender as PictureBox;
            if ((box != null) && (box.Tag != null))
            {
                string id = box.Tag.ToString();
                if (e.Button == MouseButtons.Left)
                {
                    int package;
                    int item;
                    int fileID;
                    // SetByteDataID splits the Tag back into the package, file ID and item that
                    // GetByteDataID was given.
                    DTSWriter.SetByteDataID(id, out package, out fileID, out item);
                    FileInfo info = DTSReader.Data.PackageList[package].FileList.FirstOrDefault(file => file.ID == fileID);
                    int address = info.DataAddressList[item].Address;
                    int length = info.DataAddressList[item].Length;
                    // The bytes come from the archive, not from the displayed Image, so the
                    // exported file keeps its stored encoding.
                    byte[] buffer = DTSReader.GetByte(address, length);
                    string imageRawFormat = Main.GetImageRawFormat(box.Image);
                    string name = string.Format("{0}_{1}", info.Name, item);
                    SaveFileDialog dialog = new SaveFileDialog {
                        Title = "导出当前图片到文件"
                    };
                    dialog.Filter = string.Format("{0}文件*.{0}|*.{0}|所有文件(*.*)|*.*", imageRawFormat);
                    // The suggested name is the ID in brackets, then the file Name, an underscore,
                    // the item number and the format as extension; item 0 of file n with format f
                    // gives [id]n_0.f.
                    dialog.FileName = string.Format("[{0}]{1}.{2}", id, name, imageRawFormat);
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        string fileName = dialog.FileName;
                        using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                        {
                            stream.Write(buffer, 0, buffer.Length);
                            stream.Close();
                        }
                    }
                }
                else if (e.Button == MouseButtons.Right)
                {
                    OpenFileDialog dialog = new OpenFileDialog {
                        Title = "导入文件替换当前图片"
                    };
                    dialog.Filter = "所有文件(*.*)|*.*";
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        string fileName = dialog.FileName;
                        using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            byte[] buffer = new byte[stream.Length];
                            stream.Read(buffer, 0, buffer.Length);
                            stream.Close();
                            // The whole file read is queued. TC_SelectedIndexChanged lists its
                            // byte length on the ReplaceFile tab.
                            DTSWriter.DicReplaceData[id] = buffer;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A left click exports the shown script's bytes as a UTF-16 text file. A right click reads
        /// a text file, converts it with DTSWriter.s2b and queues it under the same ID.
        /// </summary>
        private void txtSctipt_MouseUp(object sender, MouseEventArgs e)
        {
            TextBox box = sender as TextBox;
            if ((box != null) && (box.Tag != null))
            {
                string id = box.Tag.ToString();
                if (e.Button == MouseButtons.Left)
                {
                    int package;
                    int index;
                    int item;
                    // For a script ID the middle value is the position in Package35FileList, as
                    // set in dgvScriptList_CurrentCellChanged.
                    DTSWriter.SetByteDataID(id, out package, out index, out item);
                    Package35FileInfo info = DTSReader.Data.Package35FileList[index];
                    int address = info.Address;
                    int length = info.Length;
                    string extension = "js";
                    // The display passes Length/2 as a count, but the export copies Length raw
                    // bytes from Address+4.
                    byte[] buffer = DTSReader.GetByte(address + 4, length);
                    SaveFileDialog dialog = new SaveFileDialog {
                        Title = "导出当前脚本到文件"
                    };
                    dialog.Filter = string.Format("{0}文件*.{0}|*.{0}|所有文件(*.*)|*.*", extension);
                    // Backslashes in the script Name become dots, so the suggested name stays a
                    // single file name.
                    dialog.FileName = string.Format("[{0}]{1}", id, info.Name).Replace('\\', '.');
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        string fileName = dialog.FileName;
                        using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                        {
                            // 0xFF 0xFE is the UTF-16 little-endian byte order mark, written
                            // before the raw bytes.
                            stream.WriteByte(0xff);
                            stream.WriteByte(0xfe);
                            stream.Write(buffer, 0, buffer.Length);
                            stream.Close();
                        }
                    }
                }
                else if (e.Button == MouseButtons.Right)
                {
                    OpenFileDialog dialog = new OpenFileDialog {
                        Title = "导入文件替换当前脚本"
                    };
                    dialog.Filter = "所有文件(*.*)|*.*";
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        string fileName = dialog.FileName;
                        // File.ReadAllText detects a byte order mark, so a file saved by the
                        // left-click export reads back as text.
                        string script = File.ReadAllText(fileName);
                        byte[] bytes = DTSWriter.s2b(script);
                        // The queued array is two bytes longer than the converted text, and the
                        // two extra bytes stay zero.
                        DTSWriter.DicReplaceData[id] = new byte[bytes.Length + 2];
                        Array.Copy(bytes, 0, DTSWriter.DicReplaceData[id], 0, bytes.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Exports DicShortText as it stood after the last UpdateContentText, with the same columns
        /// as the filter tab, to an xls file through the xExcel wrapper.
        /// </summary>
        private void msExportShortText_Click(object sender, EventArgs e)
        {
            if ((Main.FileBytes == null) || (Main.FileBytes.Length == 0))
            {
                MessageBox.Show("先读取文件");
            }
            else
            {
                DataTable table = new DataTable();
                table.Columns.Add("Text", typeof(string));
                table.Columns.Add("Length", typeof(int));
                table.Columns.Add("Count", typeof(int));
                foreach (KeyValuePair<string, int> pair in this.DicShortText)
                {
                    table.Rows.Add(new object[] { pair.Key, pair.Key.Length, pair.Value });
                }
                SaveFileDialog dialog = new SaveFileDialog {
                    Filter = "短文本.xls|*.xls|所有文件(*.*)|*.*",
                    FileName = "短文本.xls"
                };
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    string filePath = dialog.FileName;
                    // If the delete fails, only a message is shown; the export still goes on to
                    // the same path.
                    if (File.Exists(filePath))
                    {
                        try
                        {
                            File.Delete(filePath);
                        }
                        catch (Exception)
                        {
                            MessageBox.Show("无法覆盖文件");
                        }
                    }
                    Excel excel = new Excel(filePath);
                    excel.Open();
                    try
                    {
                        excel.DataTableExport("短文本", "A1", false, table);
                    }
                    finally
                    {
                        excel.Close();
                    }
                    MessageBox.Show("OK");
                }
            }
        }

        /// <summary>
        /// Reads ShortTextFilter.txt from the entry assembly's folder into HsShortTextFilter,
        /// skipping empty lines and repeats. If the file is missing, the set stays empty but is
        /// still created, which UpdateContentText needs.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            string location = Assembly.GetEntryAssembly().Location;
            string directoryName = Path.GetDirectoryName(location);
            string path = string.Format(@"{0}\{1}", directoryName, "ShortTextFilter.txt");
            this.HsShortTextFilter = new HashSet<string>();
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    if ((line.Length > 0) && !this.HsShortTextFilter.Contains(line))
                    {
                        this.HsShortTextFilter.Add(line);
                    }
                }
            }
        }

        /// <summary>
        /// Exports dtContentTextList, with columns Index, Address, Length and Text, so the sheet
        /// can be edited and read back by msImportText_Click.
        /// </summary>
        private void msExportText_Click(object sender, EventArgs e)
        {
            if ((Main.FileBytes == null) || (Main.FileBytes.Length == 0))
            {
                MessageBox.Show("先读取文件");
            }
            else
            {
                SaveFileDialog dialog = new SaveFileDialog {
                    Filter = "文本.xls|*.xls|所有文件(*.*)|*.*",
                    FileName = "文本.xls"
                };
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    string filePath = dialog.FileName;
                    // As in msExportShortText_Click, a failed delete only shows a message before
                    // the export is attempted.
                    if (File.Exists(filePath))
                    {
                        try
                        {
                            File.Delete(filePath);
                        }
                        catch (Exception)
                        {
                            MessageBox.Show("无法覆盖文件");
                        }
                    }
                    Excel excel = new Excel(filePath);
                    excel.Open();
                    try
                    {
                        excel.DataTableExport("文本", "A1", false, this.dtContentTextList);
                    }
                    finally
                    {
                        excel.Close();
                    }
                    MessageBox.Show("OK");
                }
            }
        }

        private void msImportText_Click(object sender, EventArgs e)
        {
            if ((Main.FileBytes == null) || (Main.FileBytes.Length == 0))
            {
                MessageBox.Show("先读取文件");
            }
            else
            {
                // The sheet that msExportText_Click writes: Index, Address, Length, Text. A row
                // whose Text differs from the text now at its Address replaces that text; an
                // earlier import's replacement at that Address is dropped.
                DataTable table = Dialog.SelectTable();
                if (table != null)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        int address;
                        // A row whose Address cell does not parse as an int is skipped and leaves
                        // the queue unchanged.
                        if (int.TryParse(string.Format("{0}", row["Address"]), out address))
                        {
                            string text = string.Format("{0}", row["Text"]);
                            DTSWriter.ReplaceTextList.RemoveAll(t => t.Address == address);
                            // The current text is read again with the 32-bit length stored at
                            // Address itself. A stored length of 10 reads 5 as the count from
                            // Address+4, so only a changed Text is queued.
                            if (text != DTSReader.GetString(address + 4, BitConverter.ToInt32(Main.FileBytes, address) / 2))
                            {
                                DTSWriter.ReplaceTextList.Add(new ReplaceTextInfo { Address = address, Text = text });
                            }
                        }
                    }
                    MessageBox.Show("OK");
                }
            }
        }

        /// <summary>
        /// Writes a new archive through DTSWriter.WriteData with the flag true.
        /// msBuildDTS_Unencrypt_Click differs only in passing false and in its default file name.
        /// </summary>
        private void msBuildDTS_Click(object sender, EventArgs e)
        {
            if ((Main.FileBytes == null) || (Main.FileBytes.Length == 0))
            {
                MessageBox.Show("先读取文件");
            }
            else
            {
                SaveFileDialog dialog = new SaveFileDialog {
                    FileName = "data.dts"
                };
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    string path = dialog.FileName;
                    GC.Collect();
                    GC.Collect();
                    DTSWriter.WriteData(path, true);
                    GC.Collect();
                    GC.Collect();
                    MessageBox.Show("OK");
                }
            }
        }

        /// <summary>
        /// Same as msBuildDTS_Click, except it passes false to WriteData and suggests
        /// data_Unencrypt.dts; its menu item starts hidden.
        /// </summary>
        private void msBuildDTS_Unencrypt_Click(object sender, EventArgs e)
        {
            if ((Main.FileBytes == null) || (Main.FileBytes.Length == 0))
            {
                MessageBox.Show("先读取文件");
            }
            else
            {
                SaveFileDialog dialog = new SaveFileDialog {
                    FileName = "data_Unencrypt.dts"
                };
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    string path = dialog.FileName;
                    GC.Collect();
                    GC.Collect();
                    DTSWriter.WriteData(path, false);
                    GC.Collect();
                    GC.Collect();
                    MessageBox.Show("OK");
                }
            }
        }

        /// <summary>
        /// Loads an archive and fills every grid. If a file is already loaded, only OK on the
        /// confirm box goes on.
        /// </summary>
        private void msFile_Click(object sender, EventArgs e)
        {
            if (((Main.FileBytes != null) && (Main.FileBytes.Length > 0)) && (MessageBox.Show("已读取过文件,确认重新读取", "", MessageBoxButtons.OKCancel) != DialogResult.OK))
            {
                return;
            }
            OpenFileDialog dialog = new OpenFileDialog {
                Filter = "Vestaria data.dts|*.dts|所有文件(*.*)|*.*"
            };
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                string fileName = dialog.FileName;
                bool loaded = Main.LoadFile(fileName);
                MessageBox.Show("Load File " + loaded);
                // SetData and SearchContentText fill DTSReader.Data, which UpdateList and
                // UpdateContentText read, so they must run first. They run whatever LoadFile
                // returned.
                DTSReader.SetData();
                DTSReader.SearchContentText();
                MessageBox.Show("Set Data" + loaded);
                this.UpdateList();
                this.UpdateContentText();
            }
        }

        /// <summary>
        /// Rebuilt each time the ReplaceFile tab is selected. The first row holds the number of
        /// queued text replacements, then there is one row per queued ID with its byte length.
        /// </summary>
        private void TC_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.TC.SelectedTab == this.tpReplaceFile)
            {
                DataTable table = new DataTable();
                table.Columns.Add("ID", typeof(string));
                table.Columns.Add("Length", typeof(int));
                table.Rows.Add(new object[] { "文本", DTSWriter.ReplaceTextList.Count });
                foreach (KeyValuePair<string, byte[]> pair in DTSWriter.DicReplaceData)
                {
                    table.Rows.Add(new object[] { pair.Key, pair.Value.Length });
                }
                this.dgvReplaceFile.DataSource = table;
            }
        }

        /// <summary>
        /// Writes the whole Main.FileBytes buffer unchanged, as it is held in memory after loading.
        /// </summary>
        private void msDecryptFile_Click(object sender, EventArgs e)
        {
            if ((Main.FileBytes == null) || (Main.FileBytes.Length == 0))
            {
                MessageBox.Show("先读取文件");
            }
            else
            {
                SaveFileDialog dialog = new SaveFileDialog {
                    FileName = "data_Decrypt.dts"
                };
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    string path = dialog.FileName;
                    using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                    {
                        stream.Write(Main.FileBytes, 0, Main.FileBytes.Length);
                        stream.Close();
                    }
                    MessageBox.Show("OK");
                }
            }
        }

        /// <summary>
        /// Ctrl+T shows the hidden msTest menu; KeyPreview lets the form get the key first.
        /// </summary>
        private void frmMain_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && (e.KeyCode == Keys.T))
            {
                this.msTest.Visible = true;
            }
        }
    }
}
