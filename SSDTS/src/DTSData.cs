/*
 * Holds what DTSReader parses: PackageList, one entry per package in header order;
 * Package35FileList, a flat view of package 0x22's files; and ContentTextList, texts found in
 * other packages. DTSWriter reads PackageList back to rebuild the file.
 */
using System;
using System.Collections.Generic;
namespace SSDTS
{
    /// <summary>
    /// DTSReader.SetData 和 SearchContentText 读出的数据
    /// </summary>
    public class DTSData
    {
        public List<PackageInfo> PackageList = new List<PackageInfo>();
        public List<Package35FileInfo> Package35FileList = new List<Package35FileInfo>();
        public List<FileDataAddress> ContentTextList = new List<FileDataAddress>();
    }

    public class PackageInfo
    {
        public Int32 Index;//在PackageList中的位置
        public List<FileInfo> FileList;//没有文件时为null
    }

    public class FileInfo
    {
        public Int32 ID;
        public Int32 Offset;//文件表中此项的起始地址
        public Int32 Address;//第一个数据的地址,没有数据时为0
        public String Name;
        public Int32 Count;//数据个数
        public List<FileDataAddress> DataAddressList = new List<FileDataAddress>();
    }

    public class Package35FileInfo
    {
        public Int32 Index;//在0x22包FileList中的位置
        public String Name;
        public Int32 Address;
        /// <summary>
        /// Byte count taken from the Int32 prefix at Address, so the text starts at Address + 4; 0
        /// when the file has no data.
        /// </summary>
        public Int32 Length;
    }

    public class FileDataAddress
    {
        public Int32 Address;
        public Int32 Length;
    }
}
