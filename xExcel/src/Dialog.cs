/*
 * Lets the user pick an Excel file, lists its sheet names in a one-column table bound to the
 * frmSelect grid, and returns the form's CurrentDataTable when the dialog closes with OK. It
 * returns null on cancel, an empty path, no sheets or a non-OK result.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace xExcel
{
    public class Dialog
    {
        public static DataTable SelectTable()
        {
            var f = new frmSelect();
            string FilePath = Comm.SelectFile_Excel();

            if (String.IsNullOrEmpty(FilePath))
            {
                return null;
            }

            string[] SheetNames = Excel.GetSheetNames(FilePath);
            if (SheetNames.Length == 0)
            {
                MessageBox.Show("无法读取文件中的表格数据");
                return null;
            }
            var ds = new DataTable();
            ds.Columns.Add("表");
            foreach (string SheetName in SheetNames)
            {
                ds.Rows.Add(SheetName);
            }
            f.dgvSheet.DataSource = ds;
            // Preselects the first sheet; the Length check above ensures row 0 exists.
            f.dgvSheet.Rows[0].Selected = true;

            f.FilePath = FilePath;
            f.StartPosition = FormStartPosition.CenterScreen;
            f.Text = "请选择表";
            if (DialogResult.OK == f.ShowDialog())
            {
                f.Dispose();
                return f.CurrentDataTable;
            }
            f.Dispose();
            return null;
        }

        /// <summary>
        /// Creates the form but returns null for every input.
        /// </summary>
        public static DataTable SelectTable(string FilePath, string SheetName)
        {
            var f = new frmSelect();
            return null;
        }
    }
}
