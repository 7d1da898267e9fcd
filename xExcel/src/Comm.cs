/*
 * Builds OLE DB connection strings for Excel workbooks, maps .NET type names to OleDbType values
 * and shows single-file open dialogs. The two short ExcelConnectString overloads pass
 * ExcelType.Unknown into the three-argument one, which picks the provider from the file extension
 * and writes the detected type back through the ref parameter. SelectFile_Excel and SelectFile_Txt
 * only supply a title and filter to SelectFile, which returns an empty string on cancel.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;

namespace xExcel
{
    /// <summary>
    /// 通用操作类
    /// </summary>
    public static class Comm
    {
        #region 数据库连接函数

        /// <summary>
        /// 生成excel连接字符串
        /// </summary>
        /// <param name="filepath">excel文件完整路径名</param>
        public static string ExcelConnectString(string filepath)
        {
            // Unknown makes the full overload detect the type from the extension; the detected
            // value is dropped here, and the header row defaults to on.
            ExcelType exceltype = ExcelType.Unknown;
            return ExcelConnectString(filepath, true, ref exceltype);
        }

        /// <summary>
        ///  生成excel连接字符串 
        /// </summary>
        /// <param name="filepath">excel文件完整路径名</param>
        /// <param name="hdr">是否首行标题</param>
        public static string ExcelConnectString(string filepath, bool hdr)
        {
            ExcelType exceltype = ExcelType.Unknown;
            return ExcelConnectString(filepath, hdr, ref exceltype);
        }

        /// <summary>
        /// Unknown both requests detection and marks a file whose extension matches neither case.
        /// </summary>
        public enum ExcelType
        {
            xlsFile,
            xlsxFile,
            Unknown
        }
        /// <summary>
        /// 生成excel连接字符串 
        /// </summary>
        /// <param name="filepath">excel文件完整路径名</param>
        /// <param name="hdr">是否首行标题</param>
        /// <param name="exceltype">excel类型</param>
        public static string ExcelConnectString(string filepath, bool hdr, ref ExcelType exceltype)
        {
            string ReturnString = string.Empty;

            // A caller that passes xlsFile or xlsxFile skips detection, so the provider follows
            // the caller even if the extension differs.
            if (exceltype == ExcelType.Unknown)
            {
                // Takes the text after the last dot, lowercased: "Book1.XLSX" gives "xlsx". With
                // no dot, LastIndexOf returns -1 and the whole path is compared; any other
                // extension leaves the type Unknown.
                switch (filepath.Substring(filepath.LastIndexOf(".") + 1).ToLower())
                {
                    case "xls":
                        exceltype = ExcelType.xlsFile;
                        break;
                    case "xlsx":
                        exceltype = ExcelType.xlsxFile;
                        break;
                }
            }

            // An Unknown type matches no case, so the method returns an empty string rather than
            // throwing.
            switch (exceltype)
            {
                case ExcelType.xlsFile:
                    // hdr becomes hdr=Yes or No inside Extended Properties, telling the provider
                    // whether the first row holds column names.
                    ReturnString = "provider=Microsoft.Jet.OLEDB.4.0;data source=" + filepath +
    ";Extended Properties='Excel 8.0;hdr=" + (hdr ? "Yes" : "No") + ";'";
                    break;

                case ExcelType.xlsxFile:
                    ReturnString = "provider=Microsoft.ACE.OLEDB.12.0;data source=" + filepath +
                    ";Extended Properties='Excel 12.0;hdr=" + (hdr ? "Yes" : "No") + ";'";
                    break;
            }

            return ReturnString;
        }


        #endregion



        /// <summary>
        /// 根据类型名称获得OleDb参数类型
        /// </summary>
        /// <param name="typename">通用数据类型名称如Int32</param>
        public static OleDbType GetDBType(string typename)
        {
            // Matching ignores case, so "int32" and "Int32" both give Integer; an unlisted name
            // such as Guid falls to VarChar.
            switch (typename.ToUpper())
            {
                case "BOOLEAN":
                    return OleDbType.Boolean;
                case "BYTE": //Unsigned byte (System.Byte) 
                    return OleDbType.UnsignedTinyInt;
                case "CHAR": //Unicode (System.Char) 
                    return OleDbType.Char;
                case "DATETIME":
                    return OleDbType.Date;
                case "DECIMAL":
                    return OleDbType.Decimal;
                case "DOUBLE":
                    return OleDbType.Double;
                case "INT16":
                    return OleDbType.SmallInt;
                case "INT32":
                    return OleDbType.Integer;
                case "INT64":
                    return OleDbType.BigInt;
                case "SBYTE": //Signed byte (System.SByte) 
                    return OleDbType.TinyInt;
                case "SINGLE":
                    return OleDbType.Single;
                case "STRING":
                    return OleDbType.VarChar;
                case "UINT16":
                    return OleDbType.UnsignedSmallInt;
                case "UINT32":
                    return OleDbType.UnsignedInt;
                case "UINT64":
                    return OleDbType.UnsignedBigInt;
                default:
                    return OleDbType.VarChar;
            }
        }



        /// <summary>
        /// 打开一个excel文件对话框
        /// </summary>
        public static string SelectFile_Excel()
        {
            return SelectFile("请选择Excel文件", "Excel 工作簿(*.xls;*.xlsx)|*.xls;*.xlsx");
        }

        public static string SelectFile_Txt()
        {
            return SelectFile("请选择文本文件", "文本文件(*.txt)|*.txt");
        }

        public static string SelectFile(string Title, string FileFilter)
        {
            // The using block disposes the dialog on both paths; FileName is read before that
            // happens.
            using (var dlg = new OpenFileDialog() { Title = Title, Filter = FileFilter, Multiselect = false })
            {
                if (DialogResult.OK == dlg.ShowDialog())
                {
                    return dlg.FileName;
                }
            }
            // Cancel or close yields String.Empty, which callers test with IsNullOrEmpty.
            return String.Empty;
        }
    }
}
