/*
 * Exercises the xExcel helpers through their public calls. An Excel instance is opened, written
 * with DataTableExport or UpdateCell and closed, and the static readers then open the file again
 * by path. Table builds the sample rows, Export wraps the open, export and close sequence, and
 * Rows flattens a table to one string for comparison. The last two tests cover the tab-separated
 * reader and the grid window's export button.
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
    public class ExcelTests
    {
        /// <summary>
        /// An int Index column and a Text column holding "文本" plus the index, with rows numbered
        /// from 0.
        /// </summary>
        private static DataTable Table(int rows)
        {
            var table = new DataTable();
            table.Columns.Add("Index", typeof(int));
            table.Columns.Add("Text", typeof(string));
            for (int i = 0; i < rows; i++)
            {
                table.Rows.Add(i, "文本" + i);
            }
            return table;
        }

        private static void Export(string path, string sheet, DataTable table)
        {
            var excel = new Excel(path);
            excel.Open();
            excel.DataTableExport(sheet, "A1", false, table);
            excel.Close();
        }

        private static string Rows(DataTable table)
        {
            // Cells are joined by commas and rows by semicolons, so two rows give "0,文本0;1,文本1".
            return string.Join(";", table.Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray)));
        }

        [Fact]
        public void DataTableExport_writes_a_new_sheet_once_and_the_static_helpers_read_it()
        {
            string path = Path.Combine(Ui.TempFolder(), "文本.xls");
            var excel = new Excel(path);
            excel.Open();
            excel.DataTableExport("文本", "A1", false, Table(3000));
            // Nothing reaches the disk before Close, so the workbook is written once however many
            // rows are exported.
            Assert.False(File.Exists(path));
            excel.Close();

            Assert.Equal(new[] { "文本" }, Excel.GetSheetNames(path));
            Assert.Equal(new[] { "Index", "Text" }, Excel.GetColName(path, "文本"));
            Assert.Equal(3000, Excel.GetTableRowCount(path, "文本"));
            DataTable read = Excel.GetTableSheet(path, "文本");
            // Numbers come back as double but still match in Rows, since 0.0 joins as "0".
            Assert.Equal(typeof(double), read.Columns["Index"].DataType);
            Assert.Equal(Rows(Table(3000)), Rows(read));
            // The third argument limits the rows read, here to 2.
            Assert.Equal("0,文本0;1,文本1", Rows(Excel.GetTableSheet(path, "文本", 2)));
        }

        [Fact]
        public void Xlsx_sheet_names_that_need_quotes_read_back_with_remarks_and_schema()
        {
            string path = Path.Combine(Ui.TempFolder(), "book.xlsx");
            Export(path, "my sheet", Table(2));
            Export(path, "二", Table(1));

            // Sheets are listed in the order they were exported.
            Assert.Equal(new[] { "my sheet", "二" }, Excel.GetSheetNames(path));
            Assert.Equal("0,文本0;1,文本1", Rows(Excel.GetTableSheet(path, "my sheet")));
            Assert.Equal("表:my sheet 2行(包含2列:[Index],[Text])", Excel.GetTableSheetRemark(path, "my sheet"));
            // A sheet that is not in the book gives an "异常表" remark and a null table, with no
            // exception.
            Assert.Equal("异常表:三", Excel.GetTableSheetRemark(path, "三"));
            Assert.Null(Excel.GetTableSheet(path, "三"));
            // One row per sheet, holding its name and row count.
            Assert.Equal("my sheet,2;二,1", Rows(Excel.GetTableSheetSchemaInfo(path)));
            Assert.Equal(0, Excel.GetSchemaTable(path).Rows.Count);
        }

        [Fact]
        public void GetTableSheet_skips_rows_and_columns_from_the_given_cell()
        {
            string path = Path.Combine(Ui.TempFolder(), "skip.xls");
            Export(path, "S", Table(4));
            // From B3 on: the row of index 1 gives the column names, the rows below are data.
            DataTable read = Excel.GetTableSheet(path, "S", -1, 3, 2);
            Assert.Equal(new[] { "文本1" }, read.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("文本2;文本3", Rows(read));
        }

        [Fact]
        public void UpdateCell_changes_one_cell_and_an_export_into_a_sheet_appends_below_it()
        {
            string path = Path.Combine(Ui.TempFolder(), "append.xls");
            Export(path, "S", Table(2));
            var excel = new Excel(path);
            excel.Open();
            excel.UpdateCell("S", "B2", "改");
            excel.Close();
            // The same Excel opened again; a row with nothing in it is passed over.
            excel.Open();
            DataTable table = Table(1);
            // Both cells are empty, so this is the row that gets skipped.
            table.Rows.Add(DBNull.Value, "");
            table.Rows.Add(2, "文本2");
            excel.DataTableExport("S", "A1", false, table);
            excel.Close();

            // The sheet already holds a header and two rows, so the export goes below them with
            // its own header included. When read back, B2 holds 改, the second header "Index,Text"
            // is an ordinary data row, and the empty row leaves no line.
            Assert.Equal("0,改;1,文本1;Index,Text;0,文本0;2,文本2", Rows(Excel.GetTableSheet(path, "S")));
        }

        [Fact]
        public void TabCSV_splits_lines_on_tabs_outside_quoted_fields()
        {
            string path = Path.Combine(Ui.TempFolder(), "table.txt");
            // The first data line splits into a\tb, whose tab is kept inside the quotes, then 12"
            // and 5" x 7", whose quotes inside unquoted fields are kept. The last line gives say
            // "hi" from the doubled quotes, then two empty fields.
            File.WriteAllText(path, "Name\tSize\tNote\n\"a\tb\"\t12\"\t5\" x 7\"\n\"say \"\"hi\"\"\"\t\t\n");
            DataTable table = TabCSV.GetTable(path);
            Assert.Equal(new[] { "Name", "Size", "Note" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("a\tb,12\",5\" x 7\";say \"hi\",,", Rows(table));
        }

        [Fact]
        public void FrmDataGridView_exports_the_shown_table()
        {
            string path = Path.Combine(Ui.TempFolder(), "shown.xls");
            frmDataGridView.Show(Table(2), "标题");
            Form form = Application.OpenForms.Cast<Form>().Last(f => f is frmDataGridView);
            // The export button is a private field, so it is fetched by reflection before being
            // clicked.
            var button = (ToolStripButton)typeof(frmDataGridView).GetField("TS_BtnExportExcel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
            // The path answers the save dialog, and No answers the question about opening the
            // file.
            var messages = Ui.Run(button.PerformClick, path, DialogResult.No);
            form.Close();

            Assert.Equal(new[] { "表格导出完成,是否打开查看" }, messages);
            // The sheet is named after the window title.
            Assert.Equal("0,文本0;1,文本1", Rows(Excel.GetTableSheet(path, "标题")));
        }
    }
}
