/*
 * Shows DataTables in a grid form through four static entry points: a modeless viewer with Excel
 * export, a modal row picker, a modal confirm dialog, and a modal table picker. Each entry point
 * builds a fresh form, binds data, chooses which toolbar is visible, and for modal use reads
 * DialogResult and any selection after ShowDialog returns. SetDGV numbers the rows and makes the
 * main grid visible. In table-picker mode, a summary grid drives the main grid through DataTables
 * and CurrentTable, which must stay index-aligned with the summary rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace xExcel
{
    /// <summary>
    /// DataGridView展示框体
    /// </summary>
    public partial class frmDataGridView : Form
    {
        /// <summary>
        /// Filled only by ShowSelectTable, in the same order as the summary rows, so a summary row
        /// index is also an index into this list.
        /// </summary>
        public List<DataTable> DataTables;
        /// <summary>
        /// The table last selected in the summary grid; ShowSelectTable returns it when the user
        /// presses OK.
        /// </summary>
        public DataTable CurrentTable;

        public frmDataGridView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示装载了(DataTable)的信息框
        /// </summary>
        /// <param name="dt">进行显示的表格</param>
        /// <param name="TitleName">标题</param>
        public static void Show(DataTable dt, string TitleName)
        {
            // Modeless mode: the form stays open after this method returns and is not disposed
            // here, and only the export toolbar is shown.
            frmDataGridView frm = new frmDataGridView();
            frm.DGV.DataSource = dt;
            frm.SetDGV(frm.DGV);
            frm.StartPosition = FormStartPosition.CenterScreen;
            frm.Text = TitleName;
            frm.TS_ShowDialog.Visible = false;
            frm.TS_Show.Visible = true;
            frm.TS_ShowDTCount.Text = string.Format("{0}", dt.Rows.Count);
            frm.SC.Panel1.Hide();
            frm.Show();
        }

        /// <summary>
        /// 在框体内选择一行数据
        /// </summary>
        /// <param name="dt">进行显示的表格</param>
        /// <param name="TitleName">标题</param>
        /// <param name="dr">选择的行</param>
        public static DialogResult ShowSelectRow(DataTable dt, string TitleName, out DataRow dr)
        {
            frmDataGridView frm = new frmDataGridView();
            frm.DGV.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // Binding through a BindingSource lets bs.Current report the row the user selected
            // after the dialog closes.
            BindingSource bs = new BindingSource() { DataSource = dt };
            frm.DGV.DataSource = bs;
            frm.SetDGV(frm.DGV);
            frm.StartPosition = FormStartPosition.CenterScreen;
            frm.Text = TitleName;
            frm.TS_ShowDialog.Visible = true;
            frm.TS_Show.Visible = false;
            frm.TS_ShowDialogDTCount.Text = string.Format("{0}", dt.Rows.Count);
            frm.SC.Panel1.Hide();
            frm.ShowDialog();

            // dr stays null on Cancel or window close, or when no current row exists, for example
            // with an empty table.
            dr = null;
            if (frm.DialogResult == DialogResult.OK)
            {
                var r = bs.Current as DataRowView;
                if (r != null && r.Row != null)
                {
                    dr = r.Row;
                }
            }
            frm.Dispose();
            // Callers compare the result with OK; closing the window instead of pressing a button
            // yields Cancel.
            return frm.DialogResult;
        }

        /// <summary>
        /// 确认表里的内容是否无误
        /// </summary>
        /// <param name="dt">进行显示的表格</param>
        /// <param name="TitleName">标题</param>
        public static DialogResult ShowConfirm(DataTable dt, string TitleName)
        {
            frmDataGridView frm = new frmDataGridView();
            frm.DGV.DataSource = dt;
            frm.SetDGV(frm.DGV);
            frm.StartPosition = FormStartPosition.CenterScreen;
            frm.Text = TitleName;
            frm.TS_ShowDialog.Visible = true;
            frm.TS_Show.Visible = false;
            frm.TS_ShowDialogDTCount.Text = string.Format("{0}", dt.Rows.Count);
            frm.SC.Panel1.Hide();
            frm.ShowDialog();
            frm.Dispose();
            // Only the button choice is returned; the table is not changed here.
            return frm.DialogResult;
        }

        /// <summary>
        /// 在框体内选择一个表格
        /// </summary>
        /// <param name="dts">表格集</param>
        /// <param name="TitleName">标题</param>
        /// <param name="out_dt">选定的表格</param>
        public static DialogResult ShowSelectTable(List<DataTable> dts, string TitleName, out DataTable out_dt)
        {
            frmDataGridView frm = new frmDataGridView();

            frm.DataTables = new List<DataTable>();
            //表格展示目录
            DataTable dt_Excel = new DataTable();
            dt_Excel.Columns.Add("表名");
            dt_Excel.Columns.Add("行数");
            dt_Excel.Columns.Add("列数");
            foreach (DataTable dt in dts)
            {
                // Unnamed tables are skipped in both dt_Excel and DataTables, so the two lists
                // stay aligned. For example, inputs named A, empty, and B give summary rows 0 = A
                // and 1 = B.
                if (string.IsNullOrEmpty(dt.TableName))
                {
                    continue;
                }
                dt_Excel.Rows.Add(dt.TableName, dt.Rows.Count, dt.Columns.Count);
                frm.DataTables.Add(dt);
            }

            // 显示数据汇总表
            frm.DGV_TableInfo.DataSource = dt_Excel;
            // DGV has no data yet; this call only makes the empty grid visible until a summary row
            // is chosen.
            frm.SetDGV(frm.DGV);

            frm.StartPosition = FormStartPosition.CenterScreen;
            frm.Text = TitleName;
            frm.TS_ShowDialog.Visible = true;
            frm.TS_Show.Visible = false;
            // Opens the left panel holding the summary grid, which the designer starts collapsed.
            frm.SC.Panel1Collapsed = false;
            frm.ShowDialog();
            out_dt = null;
            if (frm.DialogResult == DialogResult.OK)
            {
                // Null if nothing was ever selected in the summary grid.
                out_dt = frm.CurrentTable;
            }
            frm.Dispose();
            return frm.DialogResult;
        }

        /// <summary>
        /// 优化列宽
        /// </summary>
        /// <param name="dgv"></param>
        public void SetDGV(DataGridView dgv)
        {
            if (dgv == null)
            {
                return;
            }
            // Row headers are numbered from 1, so three rows are labelled "1", "2" and "3".
            for (int i = 0; i < dgv.RowCount; i++)
            {
                dgv.Rows[i].HeaderCell.Value = (i + 1).ToString();
            }
            dgv.AutoResizeColumns();
            dgv.AutoResizeRowHeadersWidth(DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders);
            // The designer creates DGV hidden, so this call is what makes it appear.
            dgv.Visible = true;
        }

        private void TS_BtnOk_Click(object sender, EventArgs e)
        {
            // Setting DialogResult before Close lets the static callers read the choice after
            // ShowDialog returns.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void TS_BtnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        private void TS_BtnExportExcel_Click(object sender, EventArgs e)
        {
            // 指定到处路径
            SaveFileDialog save = new SaveFileDialog { Filter = "Excel表格(*.xls)|*.xls" };
            if (save.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return; //未指定路径
            }
            string path = save.FileName;
            // An existing file at the chosen path is deleted before export; if deletion fails, the
            // export stops after a message.
            if (File.Exists(path))
            {
                try
                {
                    File.Delete(path);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("导出为表格时发生了异常,无法删除已有文件" + Environment.NewLine + ex.Message);
                    return;
                }
            }
            try
            {
                // Export works only when DGV is bound directly to a DataTable; the BindingSource
                // used by ShowSelectRow would fail this cast, but that mode hides this button.
                var dt = this.DGV.DataSource as DataTable;
                if (dt == null)
                {
                    MessageBox.Show("导出为表格时发生了异常,请联系管理员" + Environment.NewLine + "表格数据源异常");
                    return;
                }

                string tableName = dt.TableName;
                if (string.IsNullOrEmpty(tableName))
                {
                    // Without a table name, the form title becomes the sheet name; a 45-character
                    // title is cut to its first 30 characters.
                    tableName = Text;
                }

                if (tableName.Length > 30)
                {
                    tableName = tableName.Substring(0, 30);
                }

                var excel = new Excel(path);
                excel.Open();
                try
                {
                    excel.DataTableExport(tableName, "", false, dt);
                }
                finally
                {
                    // Runs even if DataTableExport throws, and the outer catch then reports the
                    // error.
                    excel.Close();
                }
                if (MessageBox.Show("表格导出完成,是否打开查看", "导出", MessageBoxButtons.YesNo) != System.Windows.Forms.DialogResult.Yes)
                {
                    return;
                }
                // Starts the saved file path itself only if the user answers Yes.
                Process p = new Process();
                p.StartInfo.FileName = path;
                p.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show("导出为表格时发生了异常,请联系管理员" + Environment.NewLine + ex.Message);
            }
        }

        private void DGV_TableInfo_CurrentCellChanged(object sender, EventArgs e)
        {
            if (this.DGV_TableInfo.CurrentCell == null)
            {
                return;
            }
            // The row index of the current cell selects the table at the same position in
            // DataTables, which also becomes CurrentTable.
            int index = DGV_TableInfo.CurrentCell.RowIndex;
            if (index < 0 || index > DataTables.Count)
            {
                return;
            }
            DGV.DataSource = CurrentTable = DataTables[index];
        }

        private void DGV_TableInfo_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            DataGridView dgv = sender as DataGridView;
            if (dgv == null)
            {
                return;
            }
            // The summary grid is also hidden by the designer; it is sized and shown only once its
            // binding completes.
            dgv.AutoResizeColumns();
            dgv.AutoResizeRowHeadersWidth(DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders);
            dgv.Visible = true;
        }
    }
}
