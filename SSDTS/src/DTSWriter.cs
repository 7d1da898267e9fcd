/*
 * Rebuilds the file from DTSReader.Data.PackageList and the original Main.FileBytes, so
 * DTSReader.SetData must have run first. WriteData writes the header and every file table into one
 * stream, and the data chosen by GetItem into another. Data addresses are written relative to the
 * data stream, then shifted once the tables' length is known. Replacements come from
 * DicReplaceData, keyed by GetByteDataID, and from ReplaceTextList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
namespace SSDTS
{
    /// <summary>
    /// 文本替换: Address处的文本换成Text
    /// </summary>
    public class ReplaceTextInfo
    {
        public Int32 Address;
        public String Text;
    }

    /// <summary>
    /// 按DTSReader的格式, 用读取的数据和替换的数据生成新的data.dts
    /// </summary>
    public static class DTSWriter
    {
        /// <summary>
        /// Whole data items to put in. Keys for package 0x22 use the file's position in its
        /// FileList; keys for other packages use the file's ID.
        /// </summary>
        public static Dictionary<String, Byte[]> DicReplaceData = new Dictionary<String, Byte[]>();
        public static List<ReplaceTextInfo> ReplaceTextList = new List<ReplaceTextInfo>();

        /// <summary>
        /// 数据的ID, 如 P0012.0034.0000 (包,文件ID,数据序号)
        /// </summary>
        public static String GetByteDataID(Int32 Package, Int32 File, Int32 Item)
        {
            // Package 18, file 52, item 0 gives P0018.0052.0000; values above 9999 simply take
            // more digits.
            return String.Format("P{0:0000}.{1:0000}.{2:0000}", Package, File, Item);
        }

        public static void SetByteDataID(String ID, out Int32 Package, out Int32 File, out Int32 Item)
        {
            String[] Parts = ID.Substring(1).Split('.');
            Package = Int32.Parse(Parts[0]);
            File = Int32.Parse(Parts[1]);
            Item = Int32.Parse(Parts[2]);
        }

        public static Byte[] s2b(String S)
        {
            return Encoding.Unicode.GetBytes(S);
        }

        public static void WriteData(String Path, bool Encrypt)
        {
            List<PackageInfo> PackageList = DTSReader.Data.PackageList;
            MemoryStream Table = new MemoryStream();
            BinaryWriter TableWriter = new BinaryWriter(Table);
            MemoryStream Items = new MemoryStream();
            List<Int32> TableAddressList = new List<Int32>();
            List<Int32> ItemAddressList = new List<Int32>();//文件表中要加上数据起始地址的位置

            TableWriter.Write(PackageList.Count);
            TableWriter.Write(new Byte[PackageList.Count * 4]);
            foreach (PackageInfo Package in PackageList)
            {
                if (Package.FileList == null)
                {
                    TableAddressList.Add(0);
                    continue;
                }
                // The tables sit at the start of the output, so this stream position is already
                // the final file offset.
                TableAddressList.Add((Int32)Table.Position);
                TableWriter.Write(Package.FileList.Count);
                for (Int32 i = 0; i < Package.FileList.Count; i++)
                {
                    FileInfo File = Package.FileList[i];
                    Byte[] Name = s2b(File.Name);
                    TableWriter.Write(File.ID);
                    TableWriter.Write(Name.Length);
                    TableWriter.Write(Name);
                    TableWriter.Write(File.Count);
                    for (Int32 j = 0; j < File.Count; j++)
                    {
                        Byte[] Item = GetItem(Package.Index, i, File, j);
                        // Remembers where this address field lands, because the data-stream
                        // position written next is relative to the start of the data and must be
                        // shifted later.
                        ItemAddressList.Add((Int32)Table.Position);
                        TableWriter.Write((Int32)Items.Position);
                        TableWriter.Write(Item.Length);
                        Items.Write(Item, 0, Item.Length);
                    }
                }
            }

            // With 1000 bytes of tables and 5000 of data, an item at data offset 200 ends up at
            // file offset 1200.
            Int32 DataLength = (Int32)(Table.Length + Items.Length);
            // When encrypting, 1 MiB of spare room follows the data; Main.EncryptDts then sets
            // FileLength, the number of bytes to write.
            Byte[] Buffer = new Byte[DataLength + (Encrypt ? 1024 * 1024 * 1 : 0)];
            Array.Copy(Table.GetBuffer(), 0, Buffer, 0, Table.Length);
            Array.Copy(Items.GetBuffer(), 0, Buffer, Table.Length, Items.Length);
            for (Int32 i = 0; i < TableAddressList.Count; i++)
            {
                BitConverter.GetBytes(TableAddressList[i]).CopyTo(Buffer, 4 + i * 4);
            }
            foreach (Int32 Pos in ItemAddressList)
            {
                BitConverter.GetBytes(BitConverter.ToInt32(Buffer, Pos) + (Int32)Table.Length).CopyTo(Buffer, Pos);
            }

            Int32 FileLength = DataLength;
            // If encryption fails, the method returns without writing or reporting anything.
            if (Encrypt && !Main.EncryptDts(ref Buffer, out FileLength))
            {
                return;
            }
            using (FileStream fs = new FileStream(Path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                fs.Write(Buffer, 0, FileLength);
                fs.Close();
            }
        }

        /// <summary>
        /// 数据的字节: DicReplaceData中的替换, 脚本的替换加上新的长度, 或替换了文本的原数据
        /// </summary>
        private static Byte[] GetItem(Int32 Package, Int32 Position, FileInfo File, Int32 Item)
        {
            Byte[] Replace;
            // A script replacement is the bare text bytes, keyed by file position and only for the
            // first item, so the Int32 length prefix is put in front: 200 bytes of text make a
            // 204-byte item.
            if (Package == 0x22 && Item == 0 && DicReplaceData.TryGetValue(GetByteDataID(0x22, Position, 0), out Replace))
            {
                return BitConverter.GetBytes(Replace.Length).Concat(Replace).ToArray();
            }
            if (Package != 0x22 && DicReplaceData.TryGetValue(GetByteDataID(Package, File.ID, Item), out Replace))
            {
                return Replace;
            }
            FileDataAddress Data = File.DataAddressList[Item];
            MemoryStream Stream = new MemoryStream();
            Int32 Pos = Data.Address;
            // Texts inside this item are spliced over the original in address order. Bytes up to
            // each text are copied, then the new prefix and text are written, and copying resumes
            // after the old text, whose end comes from its old prefix. For a 100-byte item at 1000
            // with a 10-byte text at 1020: 20 bytes are copied, the new text follows, and the last
            // 66 bytes are copied from 1034.
            foreach (ReplaceTextInfo Text in ReplaceTextList.Where(t => t.Address >= Data.Address && t.Address < Data.Address + Data.Length).OrderBy(t => t.Address))
            {
                Byte[] TextBytes = s2b(Text.Text);
                Stream.Write(Main.FileBytes, Pos, Text.Address - Pos);
                Stream.Write(BitConverter.GetBytes(TextBytes.Length), 0, 4);
                Stream.Write(TextBytes, 0, TextBytes.Length);
                Pos = Text.Address + 4 + BitConverter.ToInt32(Main.FileBytes, Text.Address);
            }
            Stream.Write(Main.FileBytes, Pos, Data.Address + Data.Length - Pos);
            return Stream.ToArray();
        }
    }
}
