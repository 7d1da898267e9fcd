/*
 * Puts plain data.dts bytes straight into Main.FileBytes, with no decryption, and checks what
 * DTSReader.SetData and then SearchContentText find in them. The samples come from Dts.Build, so
 * addresses, offsets and lengths can be checked exactly. The last tests feed records and whole
 * files of other layouts to see what is skipped or kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SSDTS.Tests
{
    public class ReaderTests
    {
        private static void Load(byte[] plain)
        {
            Main.FileBytes = plain;
            DTSReader.SetData();
            DTSReader.SearchContentText();
        }

        [Fact]
        public void SetData_reads_packages_files_items_and_scripts()
        {
            Load(Dts.Sample());
            DTSData data = DTSReader.Data;
            Assert.Equal(0x23, data.PackageList.Count);
            Assert.Equal(Enumerable.Range(0, 0x23), data.PackageList.Select(p => p.Index));
            // Package 1 has a zero table slot, so its file list is null rather than empty.
            Assert.Null(data.PackageList[1].FileList);

            FileInfo face = data.PackageList[0].FileList[0];
            Assert.Equal(new object[] { 7, "face", 2 }, new object[] { face.ID, face.Name, face.Count });
            // 148 lies past the 4-byte count, the 35 table slots and package 0's 4-byte entry
            // count.
            Assert.Equal(4 + 0x23 * 4 + 4, face.Offset);
            Assert.Equal(face.DataAddressList[0].Address, face.Address);
            Assert.Equal(Dts.Png, DTSReader.GetByte(face.Address, face.DataAddressList[0].Length));
            Assert.Equal(Dts.Bmp, DTSReader.GetByte(face.DataAddressList[1].Address, face.DataAddressList[1].Length));

            Assert.Equal(new[] { @"script\main.js", @"script\sub\event.js" }, data.Package35FileList.Select(s => s.Name));
            Assert.Equal(new[] { 0, 1 }, data.Package35FileList.Select(s => s.Index));
            Package35FileInfo script = data.Package35FileList[0];
            // Address points at the Int32 length of the text record, and Length counts bytes,
            // hence the +4 and Length / 2 characters.
            Assert.Equal(Dts.Script1, DTSReader.GetString(script.Address + 4, script.Length / 2));
        }

        [Fact]
        public void SearchContentText_finds_text_records_outside_audio_and_script_packages()
        {
            Load(Dts.Sample());
            var texts = DTSReader.Data.ContentTextList.Select(t => DTSReader.GetString(t.Address + 4, t.Length / 2)).ToList();
            // Unlike the window's text tab, the reader keeps Hello and 取消. Only texts longer than
            // one character are compared.
            Assert.Equal(new[] { "你好，世界", "Hello", "确定", "取消", "第二章\r\n开始", "确定" }, texts.Where(t => t.Length > 1));
            Assert.DoesNotContain(texts, t => t.Contains("var a") || t.Contains("function"));
            FileDataAddress first = DTSReader.Data.ContentTextList.First(t => t.Length == 10);
            // The 10-byte 你好，世界 record starts after the three leading bytes of the words item.
            Assert.Equal(DTSReader.Data.PackageList[0].FileList[1].Address + 3, first.Address);
        }

        [Fact]
        public void SearchContentText_skips_what_is_not_a_text_record()
        {
            // Records that must be rejected: one with a control character, one of odd byte length,
            // one claiming 40 bytes where 4 follow, and one of length 0.
            byte[] control = Dts.Text("ab\u0001c");
            byte[] odd = BitConverter.GetBytes(3).Concat(new byte[] { 0x41, 0, 0x42 }).ToArray();
            byte[] tooLong = BitConverter.GetBytes(40).Concat(new byte[] { 0x41, 0x4e, 0x42, 0x4e }).ToArray();
            byte[] empty = BitConverter.GetBytes(0);
            Load(Dts.Build(2, new Dictionary<int, Dts.Entry[]>
            {
                { 0, new[] { new Dts.Entry { ID = 1, Name = "x", Items = new[] { control, odd, tooLong, empty } } } },
            }));
            var texts = DTSReader.Data.ContentTextList.Select(t => DTSReader.GetString(t.Address + 4, t.Length / 2));
            Assert.DoesNotContain(texts, t => t.Contains("ab") || t.Contains("A") || t.Contains("乁"));
        }

        [Fact]
        public void SetData_on_bytes_of_another_layout_keeps_what_it_could_read()
        {
            // The count claims 3 packages, but the 13 bytes hold only two offsets, 0 and 0x40,
            // before running out. The two read are kept, and no scripts or texts are found.
            Load(new byte[] { 3, 0, 0, 0, 0, 0, 0, 0, 0x40, 0, 0, 0, 9 });
            Assert.Equal(2, DTSReader.Data.PackageList.Count);
            Assert.Empty(DTSReader.Data.Package35FileList);
            Assert.Empty(DTSReader.Data.ContentTextList);
            // Two bytes cannot hold the count, so no package is read.
            Load(new byte[] { 1, 2 });
            Assert.Empty(DTSReader.Data.PackageList);
        }
    }
}
