/*
 * Drives the main window of the data.dts viewer through its menu, grids and private mouse
 * handlers. Ui.Run answers dialogs in order from the values it is given and returns the messages
 * shown. Each test gets a new window, after the constructor clears static state in Main and
 * DTSWriter and writes a short text filter file listing 取消 next to the entry assembly. Files come
 * from Dts, so the expected IDs, names and texts follow from Dts.Sample.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using xExcel;

namespace SSDTS.Tests
{
    public class MainFormTests : IDisposable
    {
        private readonly frmMain form;
        private readonly string folder = Ui.TempFolder();
        private readonly string filter = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "ShortTextFilter.txt");

        public MainFormTests()
        {
            // Main.FileBytes and the DTSWriter lists are static, so without this a test would
            // start with the previous test's file and replacements.
            Main.FileBytes = null;
            DTSWriter.DicReplaceData.Clear();
            DTSWriter.ReplaceTextList.Clear();
            File.WriteAllText(filter, "取消\n");
            form = new frmMain();
            form.Show();
        }

        public void Dispose()
        {
            form.Close();
            File.Delete(filter);
        }

        private string[] Load(string path)
        {
            // The path answers the file dialog that the menu item opens.
            return Ui.Run(() => Ui.Click(form, "读取data.dts"), path).ToArray();
        }

        private object[] Column(string grid, string column)
        {
            return Ui.Find<DataGridView>(form, grid).Rows.Cast<DataGridViewRow>().Select(r => r.Cells[column].Value).ToArray();
        }

        /// <summary>
        /// Calls a private mouse-up handler by name, as a single click at (1, 1).
        /// </summary>
        private void MouseUp(string handler, object sender, MouseButtons button)
        {
            Ui.Invoke(form, handler, sender, new MouseEventArgs(button, 1, 1, 1, 0));
        }

        [Fact]
        public void The_window_has_its_menu_and_tabs_and_asks_for_a_file_first()
        {
            Assert.Contains("DTS View", form.Text);
            Assert.Equal(new[] { "读取data.dts", "导出解码后data.dts", "导出文本(.xls)", "导入文本(.xls)", "导出短文本", "生成DTS包" },
                form.MainMenuStrip.Items.Cast<ToolStripItem>().Where(i => i.Visible).Select(i => i.Text));
            Assert.Equal(new[] { "File", "Script", "ContentText", "ContentTextFilter", "ReplaceFile" },
                Ui.Find<TabControl>(form, "TC").TabPages.Cast<TabPage>().Select(p => p.Text));
            var messages = Ui.Run(() =>
            {
                foreach (string item in new[] { "导出解码后data.dts", "导出文本(.xls)", "导入文本(.xls)", "导出短文本", "生成DTS包" })
                {
                    Ui.Click(form, item);
                }
            });
            // Until a file is loaded, every file action is refused with the same message: five
            // items give five messages.
            Assert.Equal(Enumerable.Repeat("先读取文件", 5), messages);
        }

        [Fact]
        public void Loading_fills_the_file_script_and_text_tabs_and_a_reload_asks_first()
        {
            Assert.Equal(new[] { "Load File True", "Set DataTrue" }, Load(Dts.Write(Dts.Encrypt(Dts.Sample()))));
            // An ID is "P", the package index in four decimal digits, a dot, and the entry ID in
            // four digits, so package 0x1f gives P0031 and 0x22 gives P0034.
            Assert.Equal(new object[] { "P0000.0007", "P0000.0009", "P0031.0001", "P0034.0005", "P0034.0006" }, Column("dgvFileList", "ID"));
            Assert.Equal(new object[] { @"script\main.js", @"script\sub\event.js" }, Column("dgvScriptList", "Name"));
            // The text tab lists 确定 both times it occurs, but shows neither Hello nor 取消.
            Assert.Equal(new object[] { "你好，世界", "确定", "第二章\r\n开始", "确定" }, Column("dgvContentTextList", "Text"));
            // Text and Count values are interleaved: each text appears once with its count, and 确定
            // has 2.
            Assert.Equal(new object[] { "你好，世界", 1, "确定", 2 }, Column("dgvContentTextFilter", "Text").Zip(Column("dgvContentTextFilter", "Count"), (t, c) => new[] { t, c }).SelectMany(p => p));

            // Cancel at the reload question keeps the loaded file, and the grid still has its five
            // rows.
            Assert.Equal(new[] { "已读取过文件,确认重新读取" }, Ui.Run(() => Ui.Click(form, "读取data.dts"), DialogResult.Cancel));
            Assert.Equal(5, Column("dgvFileList", "ID").Length);
        }

        [Fact]
        public void Loading_a_file_that_is_no_data_dts_says_so_and_the_window_stays_usable()
        {
            string path = Path.Combine(folder, "short.txt");
            File.WriteAllText(path, "a short text file");
            Assert.Equal(new[] { "DecryptDts CryptDecrypt False", "Load File False", "Set DataFalse" }, Load(path));
            // After a failed load the reload question still comes first. OK answers it and its
            // message is skipped, then the path is given.
            Assert.Equal(new[] { "Load File True", "Set DataTrue" }, Ui.Run(() => Ui.Click(form, "读取data.dts"), DialogResult.OK, Dts.Write(Dts.Encrypt(Dts.Sample()))).Skip(1));
        }

        [Fact]
        public void A_picture_row_shows_and_saves_its_items_and_a_non_picture_row_says_so()
        {
            Load(Dts.Write(Dts.Encrypt(Dts.Sample())));
            var grid = Ui.Find<DataGridView>(form, "dgvFileList");
            var panel = Ui.Find<Panel>(form, "pnlFile");
            grid.CurrentCell = grid[0, 0];
            // The face entry has two items, so there are two labels, numbered from 1.
            Assert.Equal(new[] { "Item=1", "Item=2" }, panel.Controls.OfType<Label>().Select(l => l.Text));
            Assert.Equal(new[] { "Type=Png", "Type=Bmp" }, Ui.Find<TextBox>(form, "txtImageInfo").Lines.Where(l => l.Length > 0).Select(l => l.Split(',')[0]));
            PictureBox bmp = panel.Controls.OfType<PictureBox>().Last();
            Ui.Run(() => MouseUp("Pic_MouseUp", bmp, MouseButtons.Left), folder);
            // The file name holds the package and entry ID with the item index (0001 for the
            // second item), then the entry name, the index as a suffix (face_1) and the picture
            // type.
            Assert.Equal(Dts.Bmp, File.ReadAllBytes(Path.Combine(folder, "[P0000.0007.0001]face_1.Bmp")));

            int top = form.Top;
            grid.CurrentCell = grid[0, 1];
            // The words item is not a picture, so a single label takes the place of pictures and
            // the window does not move.
            Assert.Equal(new[] { "Load image fail" }, panel.Controls.OfType<Label>().Select(l => l.Text));
            Assert.Equal(top, form.Top);
        }

        [Fact]
        public void An_audio_row_offers_its_first_item_as_ogg()
        {
            Load(Dts.Write(Dts.Encrypt(Dts.Sample())));
            var grid = Ui.Find<DataGridView>(form, "dgvFileList");
            // Selecting the bgm01 row asks whether to save it. Yes, then the folder, writes its
            // first item as bgm01.ogg.
            var messages = Ui.Run(() => grid.CurrentCell = grid[0, 2], DialogResult.Yes, folder);
            Assert.Equal(new[] { "这是一个音频数据，是否需要另存为文件" }, messages);
            Assert.Equal(Dts.Ogg, File.ReadAllBytes(Path.Combine(folder, "bgm01.ogg")));
        }

        [Fact]
        public void A_script_row_shows_its_text_and_saves_it_as_utf16_and_the_test_item_writes_all_scripts()
        {
            Load(Dts.Write(Dts.Encrypt(Dts.Sample())));
            var text = Ui.Find<TextBox>(form, "txtSctipt");
            var grid = Ui.Find<DataGridView>(form, "dgvScriptList");
            grid.CurrentCell = grid[0, 1];
            Assert.Equal(Dts.Script2.TrimEnd('\0'), text.Text);
            Ui.Run(() => MouseUp("txtSctipt_MouseUp", text, MouseButtons.Left), folder);
            // The file holds the UTF-16LE byte order mark followed by the script text with its
            // NUL. In the name, backslashes become dots and the middle number is the script's
            // Index, 1.
            Assert.Equal(new byte[] { 0xff, 0xfe }.Concat(DTSWriter.s2b(Dts.Script2)), File.ReadAllBytes(Path.Combine(folder, "[P0034.0001.0000]script.sub.event.js")));

            // Ctrl+T is sent before clicking 测试, which is not among the visible menu items.
            Ui.Invoke(form, "frmMain_KeyDown", form, new KeyEventArgs(Keys.Control | Keys.T));
            Assert.Equal(new[] { "OK" }, Ui.Run(() => Ui.Click(form, "测试"), folder));
            // Backslashes in script names become folders under the chosen folder, and the files
            // read back with their trailing NUL.
            Assert.Equal(Dts.Script1, File.ReadAllText(Path.Combine(folder, "script", "main.js")));
            Assert.Equal(Dts.Script2, File.ReadAllText(Path.Combine(folder, "script", "sub", "event.js")));
        }

        [Fact]
        public void Decrypted_data_and_short_texts_are_exported()
        {
            Load(Dts.Write(Dts.Encrypt(Dts.Sample())));
            string decrypted = Path.Combine(folder, "data_Decrypt.dts"), shortText = Path.Combine(folder, "短文本.xls");
            File.WriteAllText(shortText, "an older file");
            // The answers in order are the folder for the decrypted file, the folder for the short
            // texts, and Yes for the question raised by the existing 短文本.xls.
            var messages = Ui.Run(() => { Ui.Click(form, "导出解码后data.dts"); Ui.Click(form, "导出短文本"); }, folder, folder, DialogResult.Yes);
            Assert.Equal(new[] { "OK", "OK" }, new[] { messages.First(), messages.Last() });
            // The decrypted export equals the plain sample bytes, with no padding left.
            Assert.Equal(Dts.Sample(), File.ReadAllBytes(decrypted));
            // Each row holds a short text, its length in characters and its count: 你好，世界 has 5
            // characters and occurs once.
            Assert.Equal("你好，世界,5,1;确定,2,2", string.Join(";", Excel.GetTableSheet(shortText, "短文本").Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray))));
        }

        [Fact]
        public void Replacements_and_edited_texts_go_into_a_new_data_dts()
        {
            Load(Dts.Write(Dts.Encrypt(Dts.Sample())));
            byte[] picture = Dts.Picture(System.Drawing.Imaging.ImageFormat.Png, 7);
            string png = Path.Combine(folder, "new.png"), js = Path.Combine(folder, "edited.js"), xls = Path.Combine(folder, "文本.xls"), dts = Path.Combine(folder, "new.dts");
            File.WriteAllBytes(png, picture);
            File.WriteAllText(js, "edited();", System.Text.Encoding.Unicode);
            var files = Ui.Find<DataGridView>(form, "dgvFileList");
            files.CurrentCell = files[0, 0];
            // A right click on the first picture offers to replace it, and the png path answers
            // the dialog.
            Ui.Run(() => MouseUp("Pic_MouseUp", Ui.Find<Panel>(form, "pnlFile").Controls.OfType<PictureBox>().First(), MouseButtons.Right), png);
            var scripts = Ui.Find<DataGridView>(form, "dgvScriptList");
            scripts.CurrentCell = scripts[0, 1];
            // A right click on the script text offers a replacement in the same way, answered with
            // the js path.
            Ui.Run(() => MouseUp("txtSctipt_MouseUp", Ui.Find<TextBox>(form, "txtSctipt"), MouseButtons.Right), js);

            Ui.Run(() => Ui.Click(form, "导出文本(.xls)"), xls);
            var excel = new Excel(xls);
            excel.Open();
            // Column D holds the texts under a header row, so rows 2 and 4 are the first and third
            // texts.
            excel.UpdateCell("文本", "D2", "你好，很大的新世界");
            excel.UpdateCell("文本", "D4", "第三章");
            excel.Close();
            // Confirms the form that the import shows by clicking its BtnOk.
            Action<Form> ok = f => Ui.Find<Button>(f, "BtnOk").PerformClick();
            Assert.Equal(new[] { "OK" }, Ui.Run(() => Ui.Click(form, "导入文本(.xls)"), xls, ok));
            Ui.Find<TabControl>(form, "TC").SelectedIndex = 4;
            // Tab 4 is ReplaceFile. It lists the edited texts as one entry, then the picture as
            // item 0 of P0000.0007 and the script as P0034.0001.
            Assert.Equal(new object[] { "文本", "P0000.0007.0000", "P0034.0001.0000" }, Column("dgvReplaceFile", "ID"));
            // The lengths are 2 edited texts, the new picture's byte count, and 20 for the script.
            // The script is stored as "edited();" plus a NUL, 10 UTF-16 characters, as the check
            // after reloading reads it.
            Assert.Equal(new object[] { 2, picture.Length, 20 }, Column("dgvReplaceFile", "Length"));

            Assert.Equal(new[] { "OK" }, Ui.Run(() => Ui.Click(form, "生成DTS包"), dts));
            // The reload question comes first and is skipped. OK answers it, then the new file is
            // loaded.
            Assert.Equal(new[] { "Load File True", "Set DataTrue" }, Ui.Run(() => Ui.Click(form, "读取data.dts"), DialogResult.OK, dts).Skip(1));
            FileInfo face = DTSReader.Data.PackageList[0].FileList[0];
            // Item 0 now holds the new picture, while item 1 keeps the old Bmp.
            Assert.Equal(picture, DTSReader.GetByte(face.Address, face.DataAddressList[0].Length));
            Assert.Equal(Dts.Bmp, DTSReader.GetByte(face.DataAddressList[1].Address, face.DataAddressList[1].Length));
            Assert.Equal("edited();\0", DTSReader.GetString(DTSReader.Data.Package35FileList[1].Address + 4, DTSReader.Data.Package35FileList[1].Length / 2));
            Assert.Equal(new object[] { "你好，很大的新世界", "确定", "第三章", "确定" }, Column("dgvContentTextList", "Text"));
        }

        [Fact]
        public void A_cancelled_text_import_changes_nothing()
        {
            Load(Dts.Write(Dts.Encrypt(Dts.Sample())));
            Assert.Empty(Ui.Run(() => Ui.Click(form, "导入文本(.xls)"), DialogResult.Cancel));
            // Cancel at the file dialog shows nothing and records no text change.
            Assert.Empty(DTSWriter.ReplaceTextList);
        }
    }
}
