/*
 * Parses the decrypted bytes in Main.FileBytes into the shared DTSReader.Data and offers raw reads
 * of those bytes. SetData walks the header's package addresses and each file table.
 * SearchContentText then scans the data of the packages SetData found, so it finds nothing until
 * SetData has run. Both methods replace their lists on each call, and both stop quietly at the
 * first read outside the bytes, keeping what they had already added.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace SSDTS
{
    /// <summary>
    /// 读取解密后的data.dts (Main.FileBytes). 数字都是小端Int32.
    /// Header:     PackageCount, PackageCount个地址: 各包文件表的地址, 没有文件的包为0
    /// File table: FileCount, FileCount项: ID, NameLength, NameLength字节的UTF-16LE名称,
    ///             Count, Count对(Address, Length): 文件的数据
    /// Data:       Address处Length字节: 图片, ogg, 或0x22包的脚本: Int32 L, L字节UTF-16LE文本
    /// </summary>
    public static class DTSReader
    {
        public static DTSData Data = new DTSData();

        /// <summary>
        /// 解析包和文件表; 不是此格式的数据只留下能读出的部分
        /// </summary>
        public static void SetData()
        {
            Data = new DTSData();
            // BitConverter.ToInt32 and Encoding.GetString throw on a negative address or one past
            // the end. The catch keeps the packages read up to then, and the failing package may
            // hold only part of its files.
            try
            {
                Int32 PackageCount = ReadInt32(0);
                for (Int32 i = 0; i < PackageCount; i++)
                {
                    // Package i's table address sits at 4 + i * 4, after the count: package 2's is
                    // at byte 12.
                    Int32 Address = ReadInt32(4 + i * 4);
                    PackageInfo Package = new PackageInfo { Index = i };
                    Data.PackageList.Add(Package);
                    if (Address != 0)
                    {
                        Package.FileList = new List<FileInfo>();
                        ReadFileTable(Address, Package.FileList);
                    }
                }
                // Having more than 0x22 packages means index 0x22 exists. A file table there fills
                // Package35FileList in the same order, so Index matches the file position that
                // DTSWriter uses for script IDs.
                if (Data.PackageList.Count > 0x22 && Data.PackageList[0x22].FileList != null)
                {
                    List<FileInfo> FileList = Data.PackageList[0x22].FileList;
                    for (Int32 i = 0; i < FileList.Count; i++)
                    {
                        Data.Package35FileList.Add(new Package35FileInfo { Index = i, Name = FileList[i].Name, Address = FileList[i].Address, Length = FileList[i].Count > 0 ? ReadInt32(FileList[i].Address) : 0 });
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private static void ReadFileTable(Int32 Address, List<FileInfo> FileList)
        {
            // Entries vary in size, so they are read one after another from Address + 4. An entry
            // with NameLength 10 and Count 2 takes 4 + 4 + 10 + 4 + 2 * 8 = 38 bytes.
            Int32 FileCount = ReadInt32(Address);
            Int32 Pos = Address + 4;
            for (Int32 i = 0; i < FileCount; i++)
            {
                FileInfo File = new FileInfo { ID = ReadInt32(Pos), Offset = Pos };
                Int32 NameLength = ReadInt32(Pos + 4);
                // An odd NameLength drops its last byte from the name, but Pos still skips the
                // full length.
                File.Name = GetString(Pos + 8, NameLength / 2);
                Pos += 8 + NameLength;
                File.Count = ReadInt32(Pos);
                for (Int32 j = 0; j < File.Count; j++)
                {
                    File.DataAddressList.Add(new FileDataAddress { Address = ReadInt32(Pos + 4 + j * 8), Length = ReadInt32(Pos + 8 + j * 8) });
                }
                Pos += 4 + File.Count * 8;
                File.Address = File.Count > 0 ? File.DataAddressList[0].Address : 0;
                FileList.Add(File);
            }
        }

        /// <summary>
        /// 在音频包(0x1f,0x20)和脚本包(0x22)以外的所有数据中查找文本: Int32 L, L字节UTF-16LE
        /// </summary>
        public static void SearchContentText()
        {
            Data.ContentTextList = new List<FileDataAddress>();
            try
            {
                foreach (PackageInfo Package in Data.PackageList)
                {
                    if (Package.FileList == null || Package.Index == 0x1f || Package.Index == 0x20 || Package.Index == 0x22)
                    {
                        continue;
                    }
                    foreach (FileInfo File in Package.FileList)
                    {
                        foreach (FileDataAddress Item in File.DataAddressList)
                        {
                            Int32 End = Item.Address + Item.Length;
                            // Slides one byte at a time until a plausible prefix appears, then
                            // jumps past that text, so found texts never overlap. For a prefix of
                            // 6 followed by three printable UTF-16 units, the span (Pos, 6) is
                            // recorded and Pos moves on by 10.
                            for (Int32 Pos = Item.Address; Pos + 4 <= End; )
                            {
                                Int32 Length = ReadInt32(Pos);
                                if (IsText(Pos + 4, Length, End))
                                {
                                    Data.ContentTextList.Add(new FileDataAddress { Address = Pos, Length = Length });
                                    Pos += 4 + Length;
                                }
                                else
                                {
                                    Pos++;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private static bool IsText(Int32 Address, Int32 Length, Int32 End)
        {
            // Writing the bound as End - Address keeps a huge Length from overflowing a sum. An
            // odd length, or one under 2, cannot be UTF-16 text.
            if (Length < 2 || Length % 2 != 0 || Length > End - Address)
            {
                return false;
            }
            for (Int32 i = Address; i < Address + Length; i += 2)
            {
                Int32 c = Main.FileBytes[i] | (Main.FileBytes[i + 1] << 8);
                // Control characters other than CR and LF, tab included, reject the candidate; any
                // unit from 0x20 up passes.
                if (c < 0x20 && c != '\r' && c != '\n')
                {
                    return false;
                }
            }
            return true;
        }

        private static Int32 ReadInt32(Int32 Address)
        {
            // BitConverter uses the machine's byte order, which is little-endian on x86 and x64
            // and matches the file.
            return BitConverter.ToInt32(Main.FileBytes, Address);
        }

        public static String GetString(Int32 Address, Int32 Count)
        {
            return Encoding.Unicode.GetString(Main.FileBytes, Address, Count * 2);
        }

        public static Byte[] GetByte(Int32 Address, Int32 Length)
        {
            Byte[] Buffer = new Byte[Length];
            Array.Copy(Main.FileBytes, Address, Buffer, 0, Length);
            return Buffer;
        }
    }
}
