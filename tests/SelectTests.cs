/*
 * Drives Dialog.SelectTable through Ui.Run against a two-sheet workbook. The first answer is the
 * workbook path for the file dialog, and the second acts on the sheet-picking frmSelect. The tests
 * check the sheet list and that the preview follows the current row. They also check that OK
 * returns the chosen sheet's table and Cancel in either dialog returns null.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using xExcel;

namespace SSDTS.Tests
{
    public class SelectTests
    {
        /// <summary>
        /// Builds a new workbook in its own temp folder, with sheet 一 holding two rows and sheet 二
        /// one row, so the preview's row count tells which sheet is shown.
        /// </summary>
        private static string Workbook()
        {
            string path = Path.Combine(Ui.TempFolder(), "two.xls");
            foreach (var sheet in new[] { "一", "二" })
            {
                var table = new DataTable();
                table.Columns.Add("Text");
                table.Rows.Add(sheet + "1");
                if (sheet == "一")
                {
                    table.Rows.Add(sheet + "2");
                }
                // Opened and closed once per sheet, with both exports going to the same path.
                var excel = new Excel(path);
                excel.Open();
                excel.DataTableExport(sheet, "A1", false, table);
                excel.Close();
            }
            return path;
        }

        private static Action<Form> Press(string button)
        {
            return form => Ui.Find<Button>(form, button).PerformClick();
        }

        [Fact]
        public void SelectTable_lists_the_sheets_and_returns_the_one_chosen_with_OK()
        {
            string path = Workbook();
            DataTable result = null;
            Action<Form> choose = form =>
            {
                var select = (frmSelect)form;
                Assert.Equal(new object[] { "一", "二" }, select.dgvSheet.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
                // The first row is current when the form opens, so the preview shows 一's two rows;
                // moving to row 1 switches it to 二's single row.
                Assert.Equal(2, Ui.Find<DataGridView>(form, "DGV").RowCount);
                select.dgvSheet.CurrentCell = select.dgvSheet[0, 1];
                Assert.Equal(1, Ui.Find<DataGridView>(form, "DGV").RowCount);
                Press("BtnOk")(form);
            };
            Ui.Run(() => result = Dialog.SelectTable(), path, choose);
            Assert.Equal("二1", result.Rows.Cast<DataRow>().Single()["Text"]);
        }

        [Fact]
        public void SelectTable_returns_null_on_cancel_in_either_dialog()
        {
            DataTable result = new DataTable();
            Ui.Run(() => result = Dialog.SelectTable(), Workbook(), Press("BtnCancel"));
            Assert.Null(result);
            result = new DataTable();
            // DialogResult.Cancel answers the file dialog, so frmSelect never opens.
            Ui.Run(() => result = Dialog.SelectTable(), DialogResult.Cancel);
            Assert.Null(result);
        }
    }
}
