/*
 * Checks that DTSWriter rebuilds the sample archive so that DTSReader reads it back. With nothing
 * replaced, the result must be unchanged whether plain or encrypted. With a picture, a script and
 * texts replaced, the new values must appear in the result. It also checks that a byte-data ID
 * survives a round trip through a file name.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SSDTS.Tests
{
    public class WriterTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the static replace collections are cleared
        /// and the sample is reloaded before every test.
        /// </summary>
        public WriterTests()
        {
            DTSWriter.DicReplaceData.Clear();
            DTSWriter.ReplaceTextList.Clear();
            Main.FileBytes = Dts.Sample();
            DTSReader.SetData();
            DTSReader.SearchContentText();
        }

        /// <summary>
        /// Fingerprint of the parsed archive: each file's data blocks as Base64, keyed by package
        /// index, file ID and name, then each package-35 entry's name and length. A change in any
        /// of these changes the string.
        /// </summary>
        private static string Snapshot()
        {
            return string.Join("|", DTSReader.Data.PackageList.Where(p => p.FileList != null).SelectMany(p => p.FileList.Select(f =>
                string.Format("{0}.{1}.{2}:{3}", p.Index, f.ID, f.Name, string.Join(",", f.DataAddressList.Select(d => Convert.ToBase64String(DTSReader.GetByte(d.Address, d.Length))))))))
                + string.Join(",", DTSReader.Data.Package35FileList.Select(s => s.Name + s.Length));
        }

        private static string Text(int index)
        {
            // Takes the index-th content text longer than 2 and reads it from 4 bytes past its
            // address, using half its length as the count, the same way the write test reads
            // scripts.
            FileDataAddress text = DTSReader.Data.ContentTextList.Where(t => t.Length > 2).ElementAt(index);
            return DTSReader.GetString(text.Address + 4, text.Length / 2);
        }

        [Fact]
        public void WriteData_with_nothing_replaced_rebuilds_the_same_archive_plain_or_encrypted()
        {
            string before = Snapshot();
            string plain = Dts.Write(new byte[0]), encrypted = Dts.Write(new byte[0]);
            DTSWriter.WriteData(plain, false);
            DTSWriter.WriteData(encrypted, true);

            Main.FileBytes = File.ReadAllBytes(plain);
            DTSReader.SetData();
            Assert.Equal(before, Snapshot());
            // The encrypted output is loaded through LoadFile, which must succeed, instead of its
            // bytes being read in directly.
            Assert.True(Main.LoadFile(encrypted));
            DTSReader.SetData();
            Assert.Equal(before, Snapshot());
        }

        [Fact]
        public void WriteData_puts_in_the_replaced_picture_script_and_texts()
        {
            byte[] picture = Dts.Picture(System.Drawing.Imaging.ImageFormat.Png, 9);
            DTSWriter.DicReplaceData[DTSWriter.GetByteDataID(0, 7, 1)] = picture;
            DTSWriter.DicReplaceData[DTSWriter.GetByteDataID(0x22, 1, 0)] = DTSWriter.s2b("edited();\0");
            FileDataAddress[] texts = DTSReader.Data.ContentTextList.Where(t => t.Length >= 10).ToArray();
            // These are added out of address order; the expected list below shows both in place.
            DTSWriter.ReplaceTextList.Add(new ReplaceTextInfo { Address = texts[2].Address, Text = "第三章" });
            DTSWriter.ReplaceTextList.Add(new ReplaceTextInfo { Address = texts[0].Address, Text = "你好，很大的新世界" });
            string path = Dts.Write(new byte[0]);
            DTSWriter.WriteData(path, false);

            Main.FileBytes = File.ReadAllBytes(path);
            DTSReader.SetData();
            DTSReader.SearchContentText();
            FileInfo face = DTSReader.Data.PackageList[0].FileList[0];
            Assert.Equal(Dts.Png, DTSReader.GetByte(face.DataAddressList[0].Address, face.DataAddressList[0].Length));
            Assert.Equal(picture, DTSReader.GetByte(face.DataAddressList[1].Address, face.DataAddressList[1].Length));
            Package35FileInfo[] scripts = DTSReader.Data.Package35FileList.ToArray();
            Assert.Equal(Dts.Script1, DTSReader.GetString(scripts[0].Address + 4, scripts[0].Length / 2));
            Assert.Equal("edited();\0", DTSReader.GetString(scripts[1].Address + 4, scripts[1].Length / 2));
            // Of the first six texts longer than 2, the first and fifth are replaced and the
            // others keep their sample values.
            Assert.Equal(new[] { "你好，很大的新世界", "Hello", "确定", "取消", "第三章", "确定" }, Enumerable.Range(0, 6).Select(Text));
        }

        [Fact]
        public void ByteDataID_goes_into_file_names_and_back()
        {
            string id = DTSWriter.GetByteDataID(0x22, 1234, 5);
            // The ID must hold no character that is invalid in file names, and no slash of either
            // kind.
            Assert.Equal(-1, id.IndexOfAny(Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/' }).ToArray()));
            int package, file, item;
            DTSWriter.SetByteDataID(id, out package, out file, out item);
            Assert.Equal(new[] { 0x22, 1234, 5 }, new[] { package, file, item });
        }
    }
}
