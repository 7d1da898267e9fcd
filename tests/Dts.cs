/*
 * Builds sample data.dts contents for the reader, crypto and window tests, and encrypts and
 * decrypts them. Build lays out the package table, the entries and the item data. Encrypt and
 * Decrypt wrap the RC2 transform from Cipher with an XOR of the first 16 bytes against
 * Main.HeadKey. Text, Picture and the static arrays supply item contents, Sample joins them into
 * the one fixed file the tests check against, and Write stores bytes in the test folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SSDTS.Tests
{
    /// <summary>
    /// Makes data.dts files in the layout DTSReader describes, encrypted with .NET's own RC2 and
    /// MD5, so that the advapi32 stand-in is checked against an independent implementation.
    /// </summary>
    public static class Dts
    {
        /// <summary>
        /// One file of a package: its ID, a name written as UTF-16LE, and the raw bytes of each of
        /// its items.
        /// </summary>
        public class Entry
        {
            public int ID;
            public string Name;
            public byte[][] Items;
        }

        /// <summary>
        /// The file starts with an Int32 package count and that many Int32 offsets, left zero for
        /// keys not in the dictionary. Each package holds an entry count, then per entry its ID,
        /// name byte length, name, item count and an 8-byte slot per item for address and length.
        /// Item bytes come after all packages. With packageCount 0x23 the table ends at 4 + 35 * 4
        /// = 144, where the first package begins.
        /// </summary>
        public static byte[] Build(int packageCount, Dictionary<int, Entry[]> packages)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(packageCount);
            writer.Write(new byte[packageCount * 4]);
            var pending = new List<KeyValuePair<long, byte[]>>();
            foreach (var package in packages)
            {
                long position = stream.Position;
                // Go back to the package's table slot, which lies inside the table only for keys
                // below packageCount, store where the package starts, and return to write it.
                stream.Position = 4 + package.Key * 4;
                writer.Write((int)position);
                stream.Position = position;
                writer.Write(package.Value.Length);
                foreach (Entry entry in package.Value)
                {
                    writer.Write(entry.ID);
                    // The length is in bytes, so "face" gives 8.
                    writer.Write(entry.Name.Length * 2);
                    writer.Write(Encoding.Unicode.GetBytes(entry.Name));
                    writer.Write(entry.Items.Length);
                    foreach (byte[] item in entry.Items)
                    {
                        // The slot's position is kept and its address is written as 0 for now,
                        // since the data's position is known only after every package is written.
                        pending.Add(new KeyValuePair<long, byte[]>(stream.Position, item));
                        writer.Write(0);
                        writer.Write(item.Length);
                    }
                }
            }
            foreach (var item in pending)
            {
                long position = stream.Position;
                writer.Write(item.Value);
                stream.Position = item.Key;
                writer.Write((int)position);
                // Return to the end so that the next item's bytes are appended and do not
                // overwrite the slots.
                stream.Position = stream.Length;
            }
            return stream.ToArray();
        }

        /// <summary>
        /// RC2 keyed by the 16-byte MD5 digest of a new six-byte array, with all 128 key bits
        /// effective and an all-zero IV. Mode and padding keep the .NET defaults, CBC and PKCS7.
        /// </summary>
        private static RC2 Cipher()
        {
            RC2 rc2 = RC2.Create();
            rc2.Key = MD5.Create().ComputeHash(new byte[6]);
            rc2.EffectiveKeySize = 128;
            rc2.IV = new byte[8];
            return rc2;
        }

        public static byte[] Encrypt(byte[] plain)
        {
            // PKCS7 pads to the next multiple of 8 above plain.Length. The XOR below needs 16
            // bytes of output, so plain must hold at least 8 bytes.
            byte[] data = Cipher().CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
            for (int i = 0; i < 16; i++)
            {
                data[i] ^= Main.HeadKey[i];
            }
            return data;
        }

        public static byte[] Decrypt(byte[] data)
        {
            // The clone leaves the caller's array unchanged, and the steps run in the reverse
            // order of Encrypt.
            data = (byte[])data.Clone();
            for (int i = 0; i < 16; i++)
            {
                data[i] ^= Main.HeadKey[i];
            }
            return Cipher().CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
        }

        /// <summary>
        /// A text record: Int32 byte length, then the UTF-16LE text.
        /// </summary>
        public static byte[] Text(string text)
        {
            // "Hello" gives 10 bytes, so the record is 0A 00 00 00 followed by those ten bytes, 14
            // in all.
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            return BitConverter.GetBytes(bytes.Length).Concat(bytes).ToArray();
        }

        public static byte[] Picture(ImageFormat format, int width)
        {
            // A bitmap of the given width and 2 rows, with one red pixel at the top left, encoded
            // in the given format.
            using (var bitmap = new Bitmap(width, 2))
            using (var stream = new MemoryStream())
            {
                bitmap.SetPixel(0, 0, Color.Red);
                bitmap.Save(stream, format);
                return stream.ToArray();
            }
        }

        public static readonly byte[] Png = Picture(ImageFormat.Png, 3);
        public static readonly byte[] Bmp = Picture(ImageFormat.Bmp, 4);
        /// <summary>
        /// Starts with the Ogg capture pattern "OggS", but the rest is not audio data.
        /// </summary>
        public static readonly byte[] Ogg = Encoding.ASCII.GetBytes("OggS\0\u0002 not really audio");
        /// <summary>
        /// Three leading bytes put the first text record at offset 3 of the item, and a lone zero
        /// byte follows that record, so records here do not start at fixed positions. "确定" occurs
        /// twice.
        /// </summary>
        public static readonly byte[] TextItem = new byte[] { 0xff, 0x01, 0x02 }.Concat(Text("你好，世界")).Concat(new byte[] { 0 })
            .Concat(Text("Hello")).Concat(Text("确定")).Concat(Text("取消")).Concat(Text("第二章\r\n开始")).Concat(Text("确定")).ToArray();
        /// <summary>
        /// Both scripts end with a NUL character, which some tests trim before comparing and others
        /// keep.
        /// </summary>
        public const string Script1 = "var a = \"脚本一\";\0";
        public const string Script2 = "function b() {}\0";

        /// <summary>
        /// Package 0: a png and a bmp picture, and a file of text records that is no picture;
        /// package 0x1f: an ogg; package 0x22: two scripts with backslashes in their names.
        /// </summary>
        public static byte[] Sample()
        {
            // 0x23 packages give a table of 35 slots, of which only the three listed have
            // contents.
            return Build(0x23, new Dictionary<int, Entry[]>
            {
                { 0, new[] { new Entry { ID = 7, Name = "face", Items = new[] { Png, Bmp } }, new Entry { ID = 9, Name = "words", Items = new[] { TextItem } } } },
                { 0x1f, new[] { new Entry { ID = 1, Name = "bgm01", Items = new[] { Ogg } } } },
                { 0x22, new[] { new Entry { ID = 5, Name = @"script\main.js", Items = new[] { Text(Script1) } }, new Entry { ID = 6, Name = @"script\sub\event.js", Items = new[] { Text(Script2) } } } },
            });
        }

        public static string Write(byte[] data, string name = "data.dts")
        {
            // The name defaults to data.dts, and the folder comes from Ui.TempFolder.
            string path = Path.Combine(Ui.TempFolder(), name);
            File.WriteAllBytes(path, data);
            return path;
        }
    }
}
