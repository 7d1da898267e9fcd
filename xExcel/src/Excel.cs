/*
 * Reads and writes an Excel workbook through OLE DB, where each worksheet is a table named
 * "sheet$" and a cell range is "sheet$A1:C8". An instance holds one connection: Open creates or
 * reopens it, and Close, Dispose and the finalizer release it. AddSheet, UpdateCell and
 * DataTableExport run their commands on that connection, so Open must come first. The static
 * helpers build their own short-lived connection from a file path on each call, and the
 * column-letter helpers turn cell addresses into numbers and back to size the ranges that
 * DataTableExport writes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace xExcel
{

    /// <summary>
    /// 处理Excel导出类
    /// 实现在指定excel中导出数据表数据,包括:建新表/指定区导出/单元格数据填充
    /// 注:开发环境需要windows7(WIN7)/Microsoft Office 2010 (Excel 2010) 以上支持
    /// </summary>
    public class Excel : IDisposable
    {
        #region 属性与字段

        /// <summary>
        /// Excel打开关闭状态
        /// </summary>
        public enum ExcelStatus
        {
            Closed = 0,
            Open = 1
        }

        /// <summary>
        /// Workbook path used by the instance connection and by the static lookups DataTableExport
        /// makes while it writes.
        /// </summary>
        private string _filepath = string.Empty;

        /// <summary>
        /// Only read by the constructor, to seed a missing workbook from a template.
        /// </summary>
        private string _templatepath = string.Empty;

        /// <summary>
        /// Open passes this by reference to the connection-string builder, so after Open it holds
        /// whatever that call leaves in it.
        /// </summary>
        private Comm.ExcelType _exceltype = Comm.ExcelType.Unknown;

        /// <summary>
        /// OleDb连接
        /// </summary>
        private OleDbConnection _oledbconn = null;

        /// <summary>
        /// 打开/关闭状态
        /// </summary>
        private ExcelStatus _status = ExcelStatus.Closed;

        /// <summary>
        /// 打开/关闭状态
        /// </summary>
        public ExcelStatus Status
        {
            // Changed only by Open and Close, so it does not follow a connection that the provider
            // closes on its own.
            get { return _status; }
        }

        #endregion 属性与字段集

        #region 构造方法

        /// <summary>
        /// 构造方法,初始化值
        /// </summary>
        public Excel(string filepath)
            : this(filepath, string.Empty, Comm.ExcelType.Unknown)
        {

        }

        /// <summary>
        /// 构造方法,初始化值
        /// </summary>
        public Excel(string filepath, string templatepath)
            : this(filepath, templatepath, Comm.ExcelType.Unknown)
        {

        }

        /// <summary>
        /// 构造方法,初始化值
        /// </summary>
        /// <param name="filepath">Excel工作簿文件路径</param>
        /// <param name="templatepath">存在文件时,@templatepath模块路径只有当@filepath文件不存在时起作用</param>
        /// <param name="exceltype">Excel的类型(97-2003 或 2007)</param>
        public Excel(string filepath, string templatepath, Comm.ExcelType exceltype)
        {
            _filepath = filepath;
            _templatepath = templatepath;
            _exceltype = exceltype;

            // The template is copied only when a template path is given and the target file is
            // missing, so an existing workbook is never overwritten; File.Copy throws if the
            // template itself does not exist.
            if (!string.IsNullOrEmpty(_templatepath) && !File.Exists(_filepath))
            {
                File.Copy(_templatepath, _filepath); //从@_templatepath模块文件复制Excel文件
            }
        }

        #endregion 构造方法

        #region 析构方法

        /// <summary>
        /// 析构方法
        /// </summary>
        ~Excel()
        {
            // Runs Close through Dispose; if the connection was never opened, the exception raised
            // on the null field is swallowed by Close's empty catch.
            Dispose();
        }

        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        #endregion  析构方法

        #region 打开/关闭文档

        /// <summary>
        /// 打开工作簿对象(ExcelStatus.Open)
        /// </summary>
        public void Open()
        {
            string connstr = Comm.ExcelConnectString(_filepath, false, ref _exceltype);

            // An open connection is reused, so the connection string built above only takes effect
            // when the connection is first created, or again after Close.
            if (_oledbconn == null)
            {
                _oledbconn = new OleDbConnection(connstr);
            }

            // Opening twice does no harm, because a connection that is already open is left as it
            // is and the status is set only on a real open.
            if (_oledbconn.State != ConnectionState.Open)
            {
                _oledbconn.Open();
                _status = ExcelStatus.Open;
            }
        }

        /// <summary>
        /// 关闭工作簿(ExcelStatus.Closed)
        /// </summary>
        public void Close()
        {
            // The steps run in order inside one try, so if the first one throws (for example when
            // the field is already null) the later ones are skipped and the status stays as it
            // was.
            try
            {
                _oledbconn.Close();
                _oledbconn.Dispose();
                // A disposed connection has lost its connection string, so Open makes a new one.
                _oledbconn = null;
                _status = ExcelStatus.Closed;
            }
            catch
            {
            }
        }

        #endregion 打开/关闭文档

        #region IxExcel接口成员

        /// <summary>
        /// 新建Sheet工作表(增加由@dt表结构组成的新Sheet工作表)
        /// </summary>
        /// <param name="sheetname">新建的Sheet名称</param>
        /// <param name="dt">要导入数据的表</param>
        /// <returns>成功True,反之失败False</returns>
        public bool AddSheet(string sheetname, DataTable dt)
        {
            // Builds one column definition per DataTable column and writes VarChar as the Text
            // keyword. For example, if GetDBType gives VarChar for Name and Double for Qty, the
            // result is CREATE TABLE [S] ([Name] Text,[Qty] Double ).
            string sqlcreate = "CREATE TABLE [" + sheetname + "] (";
            foreach (DataColumn dc in dt.Columns)
            {
                OleDbType dbtype = Comm.GetDBType(dc.DataType.Name);
                sqlcreate += "[" + dc.ColumnName + "] " + (dbtype.ToString() == "VarChar" ? "Text" : dbtype.ToString()) + ",";
            }

            // Removes the trailing comma, which requires dt to have at least one column; with
            // none, the opening parenthesis would be cut instead.
            sqlcreate = sqlcreate.Substring(0, sqlcreate.Length - 1) + " )";


            using (OleDbCommand cmd5 = new OleDbCommand(sqlcreate, _oledbconn))
            {
                // Needs the instance connection opened by Open; provider errors come back as
                // exceptions, so true is returned only after the statement succeeds.
                cmd5.ExecuteNonQuery();
                return true;
            }
        }

        /// <summary>
        /// 在指定工作表的单元格直接更新值
        /// </summary>
        /// <param name="sheetname">Sheet名称</param>
        /// <param name="area">单元格(如:A1)</param>
        /// <param name="value">值</param>
        /// <returns>成功True,反之失败False</returns>
        public bool UpdateCell(string sheetname, string area, string value)
        {
            // A single address such as "B3" becomes "B3:B3", so the update covers exactly one
            // cell.
            if (area.IndexOf(":") == -1)
            {
                area = area + ":" + area;
            }

            string sql = "UPDATE [" + sheetname + "$" + area + "] SET [F1] = ?";
            using (OleDbCommand command = new OleDbCommand())
            {
                command.Connection = _oledbconn;
                command.CommandText = sql;
                // OLE DB binds "?" placeholders by position, so the parameter name does not
                // matter; a null value is written as an empty string.
                command.Parameters.Add(new OleDbParameter("0", value ?? string.Empty));
                command.ExecuteNonQuery();
            }

            // Always true; a failure reaches the caller as an exception from ExecuteNonQuery.
            return true;
        }

        /// <summary>
        /// 导出指定表到新Excel表的指定单元格(会新加入一个完整的新Excel表单)
        /// </summary>
        /// <param name="sheetname">导出的工作表名</param>
        /// <param name="area">导出位置范围(如:A1)</param>
        /// <param name="notitle">true:不导出表字段名,反正导出字段名</param>
        /// <param name="dt">要导出的表</param>
        /// <returns>成功True,反之失败False</returns>
        public bool DataTableExport(string sheetname, string area, bool notitle, DataTable dt)
        {
            // A null table is the only input that gives false; every other failure throws.
            if (dt == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(area))
            {
                area = "A1";
            }

            // If the sheet does not exist, AddSheet creates it, and the sheet lists from before
            // and after are compared to pick up the name the provider really gave the new sheet.
            // That name is used from then on, in case it differs from the one requested.
            if (Array.IndexOf(GetSheetNames(_filepath), sheetname) == -1)
            {
                //不存在时新建工作表,并从A1开始导入
                string[] preShtnames = GetSheetNames(_filepath);
                AddSheet(sheetname, dt);
                string[] curShtnames = GetSheetNames(_filepath);   //筛选新出工作表
                foreach (string n in curShtnames)
                {
                    if (Array.IndexOf(preShtnames, n) == -1)
                    {
                        sheetname = n;
                        break;
                    }
                }
                // The columns that AddSheet defined already name the fields, so titles are not
                // written again and data starts at A1.
                notitle = true; //不导出字段名称
                area = "A1";
            }

            // Widens the start cell to cover the table plus one title row. Example: area "B3" with
            // 2 columns and 5 rows gives column 2-1+2=3 ("C") and row 3-1+5+1=8, so the range is
            // "B3:C8". The area must be a single cell address for this to hold.
            area = area + ":" + ColText(GetColValue(area) - 1 + dt.Columns.Count) + (GetRowValue(area) - 1 + dt.Rows.Count + 1).ToString();

            string sql = string.Empty;
            string[] colnames = GetColName(_filepath, sheetname);
            int collen = colnames.Length;
            string collist = string.Empty;
            string values = string.Empty;
            List<OleDbParameter> sqlparameters = new List<OleDbParameter>();
            // Only the first min(sheet columns, table columns) positions get an F-name and a
            // placeholder, so table columns past the sheet's width are not written by the title
            // INSERT.
            for (int i = 0; i < collen; i++)
            {
                if (i < dt.Columns.Count)
                {
                    collist += ", [F" + (i + 1).ToString() + "]";
                    values += ", ?";
                    sqlparameters.Add(new OleDbParameter(i.ToString(), Comm.GetDBType(dt.Columns[i].DataType.Name)) { IsNullable = true });
                }
            }

            string tableName = string.Empty;
            bool isFirstRowTitle = false;

            using (OleDbCommand cmd = new OleDbCommand())
            {
                try
                {
                    cmd.Connection = _oledbconn;


                    if (!notitle)
                    {
                        //处理标头
                        if (colnames[0] == "F1")
                        {
                            cmd.Parameters.Clear();
                            sql = "";
                            for (int i = 0; i < collen; i++)
                            {
                                if (i < dt.Columns.Count)
                                {
                                    sql = sql + ", [F" + (i + 1).ToString() + "] = ?";
                                    cmd.Parameters.Add(new OleDbParameter(i.ToString(), dt.Columns[i].ColumnName));
                                }
                                else
                                {
                                    sql = sql + ", [F" + (i + 1).ToString() + "] = '' ";
                                }
                            }

                            sql = "UPDATE [" + sheetname + "$] SET " + sql.Substring(1) + " WHERE [F1] = 'F1' ";
                            cmd.CommandText = sql;
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            // Otherwise the column names go in as a new row of VarChar values at
                            // the target range.
                            cmd.Parameters.Clear();
                            sql = "INSERT INTO [{0}${1}] ({2}) VALUES({3})";
                            sql = string.Format(sql, sheetname, area, collist.Substring(1), values.Substring(1));
                            cmd.CommandText = sql;
                            for (int i = 0; i < collen; i++)
                            {
                                if (i < dt.Columns.Count)
                                {
                                    cmd.Parameters.Add(i.ToString(), OleDbType.VarChar);
                                    cmd.Parameters[i].Value = dt.Columns[i].ColumnName;
                                }
                            }
                            cmd.ExecuteNonQuery();
                        }
                    }


                    //处理首行
                    cmd.Parameters.Clear();
                    // Reads the first F1 value in the range. The text "T1" marks a placeholder
                    // row, which is overwritten in place instead of getting a row inserted after
                    // it.
                    sql = string.Format("SELECT TOP 1 [F1] FROM [{0}${1}]", sheetname, area);
                    cmd.CommandText = sql;
                    if (cmd.ExecuteScalar().ToString() == "T1")
                    {
                        if (dt.Rows.Count > 0)
                        {
                            cmd.Parameters.Clear();
                            sql = "";
                            for (int i = 0; i < dt.Columns.Count; i++)
                            {
                                sql = sql + ", [F" + (i + 1).ToString() + "] = ?";
                                if (i < dt.Columns.Count)
                                {
                                    // The placeholder row receives the first data row's values as
                                    // strings, one column per table column.
                                    cmd.Parameters.Add(new OleDbParameter(i.ToString(), dt.Rows[0][i].ToString()));
                                }
                                else
                                {
                                    cmd.Parameters.Add(new OleDbParameter(i.ToString(), null));
                                }
                            }
                            sql = "UPDATE [" + sheetname + "$" + area + "] SET " + sql.Substring(1) + " WHERE [F1] = 'T1' ";
                            cmd.CommandText = sql;
                            cmd.ExecuteNonQuery();
                            // The flag makes the insert loop skip dt.Rows[0], because that row has
                            // just been written over the placeholder.
                            isFirstRowTitle = true;
                        }
                        else
                        {
                            //清空首行
                            sql = "UPDATE [" + sheetname + "$" + area + "] SET [F1] = '' WHERE [F1] = 'T1' ";
                            cmd.CommandText = sql;
                            cmd.ExecuteNonQuery();
                            isFirstRowTitle = true;
                        }
                    }


                    //处理数据
                    tableName = sheetname + "$" + area;
                    // Each row is a separate INSERT into the same range, and its columns come from
                    // buildInsertSql. A row of only null or empty values is not written.
                    foreach (DataRow r in dt.Rows)
                    {
                        // The skip happens once: the flag is cleared on the first pass, so every
                        // later row is inserted.
                        if (!isFirstRowTitle)
                        {
                            // 如果不是取消对首行的操作
                            cmd.Parameters.Clear();

                            // buildInsertSql fills sql through its out parameter before
                            // CommandText is set, so each row gets its own statement and
                            // parameters.
                            cmd.Parameters.AddRange(buildInsertSql(r.ItemArray, tableName, out sql).ToArray());
                            cmd.CommandText = sql;
                            if (sql != null)
                            {
                                cmd.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            isFirstRowTitle = false;
                        }
                    }
                }
                finally
                {
                    if (cmd != null) cmd.Dispose();
                }
            }



            // Reaching this point means every statement succeeded; errors propagate instead of
            // being turned into false.
            return true;
        }

        /// <summary>
        /// inert into 的sql语句
        /// </summary>
        /// <param name="items">数组对象</param>
        /// <param name="table">表名</param>
        /// <returns>只含有一条数据的insert语句</returns>
        private List<OleDbParameter> buildInsertSql(object[] items, string table, out string sql)
        {
            string columns = string.Empty, values = string.Empty;
            List<OleDbParameter> parameters = new List<OleDbParameter>();
            // Items that are null, or whose text is empty (DBNull included), are left out along
            // with their column, so those cells are not written. Example: items {"a", DBNull, 5}
            // give columns [F1], [F3] with two parameters, typed from the runtime type names.
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] != null && !string.IsNullOrEmpty(items[i].ToString()))
                {
                    columns = columns + ", [F" + (i + 1).ToString() + "]";
                    values += ", ?";
                    parameters.Add(new OleDbParameter(i.ToString(), Comm.GetDBType(items[i].GetType().Name)) { Value = items[i] });
                }
            }

            // Columns are positional (F1, F2, ...), matching the item index plus one, whatever the
            // sheet's header says. A row with nothing to write gives no statement (null).
            sql = columns.Length == 0 ? null : string.Format("INSERT INTO [{0}] ({1}) VALUES ({2}) ", table, columns.Substring(1), values.Substring(1));
            return parameters;
        }

        #endregion IxExcel接口成员

        #region IxExcel静态方法

        /// <summary>
        /// 获取Execel工作表名
        /// </summary>
        /// <param name="filepath">Excel工作簿文件路径</param>
        /// <returns>Excel工作表名列表</returns>
        public static string[] GetSheetNames(string filepath)
        {
            // Uses its own connection, separate from any instance connection, so it works whether
            // or not Open was called.
            using (OleDbConnection conn = new OleDbConnection(Comm.ExcelConnectString(filepath)))
            {
                conn.Open();
                // The restrictions are catalog, schema, table name and type; only the type is
                // fixed, so every table-type entry in the workbook comes back.
                DataTable schemaTable = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables,
                    new object[] { null, null, null, "Table" });

                // The schema table is already filled, so its rows can still be read after the
                // connection is closed.
                conn.Close();

                List<string> names = new List<string>();

                foreach (DataRow r in schemaTable.Rows)
                {
                    string shititle = r["Table_Name"].ToString();
                    // Names containing spaces or symbols come back quoted with inner quotes
                    // doubled. Example: "'My Sheet$'" becomes "My Sheet$", then "My Sheet".
                    if (shititle.StartsWith("'"))
                    {
                        shititle = shititle.Substring(1, shititle.Length - 2); //去掉两边的'
                    }
                    if (shititle.IndexOf("''") != -1)
                    {
                        shititle = shititle.Replace("''", "'");    //验证替换双引号
                    }
                    // Only entries ending in "$" count as worksheets; all others are left out of
                    // the result.
                    if (shititle.EndsWith("$"))     //去掉Excel末,例如A1$
                    {
                        names.Add(shititle.Remove(shititle.Length - 1));
                    }
                }
                return names.ToArray();
            }
        }

        /// <summary>
        /// 获取通过ADO.NET提供过来的关于数据源的架构信息
        /// 实质是Excel的单元格的情况
        /// </summary>
        /// <param name="filepath">Excel工作簿文件路径</param>
        /// <returns>索引架构信息表</returns>
        public static DataTable GetSchemaTable(string filepath)
        {
            DataTable dt = new DataTable();
            using (OleDbConnection conn = new OleDbConnection(Comm.ExcelConnectString(filepath)))
            {
                conn.Open();
                // Index schema for the whole workbook, with no restrictions applied.
                dt = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Indexes, null);
                conn.Close();
            }
            return dt;
        }

        /// <summary>
        /// 获取工作表中列的名字(优先兼容'shtname$')
        /// </summary>
        /// <param name="filepath">工作簿路径</param>
        /// <param name="sheetname">表名</param>
        /// <returns>返回列表集,失败时null</returns>
        public static string[] GetColName(string filepath, string sheetname)
        {
            DataTable dt;
            using (OleDbConnection conn = new OleDbConnection(Comm.ExcelConnectString(filepath)))
            {
                conn.Open();
                // Tries three spellings of the table name in turn (quoted with "$", bare with "$",
                // bare without "$") and keeps the first that yields column rows.
                dt = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, "'" + sheetname + "$'", null });
                if (dt.Rows.Count == 0)
                    dt = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, sheetname + "$", null });
                if (dt.Rows.Count == 0)
                    dt = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, sheetname, null });
                conn.Close();
            }
            DataView dv = new DataView(dt); //排序
            // Sorting by ORDINAL_POSITION puts the names in the sheet's left-to-right column
            // order.
            dv.Sort = "ORDINAL_POSITION";
            dt = dv.ToTable();

            if (dt.Rows.Count > 0)
            {
                List<string> names = new List<string>();
                foreach (DataRow r in dt.Rows)
                {
                    names.Add(r["COLUMN_NAME"].ToString());
                }
                return names.ToArray();
            }
            else
            {
                // Null when none of the three spellings matched; GetTableSheetRemark checks for
                // this, and DataTableExport reads its length directly.
                return null;
            }
        }

        /// <summary>
        /// 获取指定工作表行数
        /// </summary>
        /// <param name="filepath">Excel工作簿地址</param>
        /// <param name="sheetname">表名</param>
        /// <returns>行数,失败时为0</returns>
        public static int GetTableRowCount(string filepath, string sheetname)
        {
            string sql = "SELECT COUNT(*) AS Cnt FROM [{0}]";
            // Stays unused unless one of the three attempts parses a count, which is then returned
            // at once.
            int count = -1;

            using (OleDbConnection conn = new OleDbConnection(Comm.ExcelConnectString(filepath)))
            {
                conn.Open();

                try
                {
                    // Same three spellings as GetColName; each attempt swallows its own exception
                    // so the next one can run.
                    using (OleDbCommand cmd = new OleDbCommand(string.Format(sql, "'" + sheetname + "$'"), conn))
                    {
                        object objCount = cmd.ExecuteScalar();
                        if (int.TryParse(objCount.ToString(), out count))
                        {
                            return count;
                        }
                    }
                }
                catch (Exception) { }

                try
                {
                    using (OleDbCommand cmd = new OleDbCommand(string.Format(sql, sheetname + "$"), conn))
                    {
                        object objCount = cmd.ExecuteScalar();
                        if (int.TryParse(objCount.ToString(), out count))
                        {
                            return count;
                        }
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    using (OleDbCommand cmd = new OleDbCommand(string.Format(sql, sheetname), conn))
                    {
                        object objCount = cmd.ExecuteScalar();
                        if (int.TryParse(objCount.ToString(), out count))
                        {
                            return count;
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Reached only when all three attempts failed; the using block would dispose the
                // connection in any case.
                conn.Close();
            }

            // Zero stands both for an empty sheet and for a sheet that could not be read.
            return 0;
        }

        /// <summary>
        /// 获取指定Sheet表数据(兼容'shtname$')
        /// </summary>
        /// <param name="filepath">Excel工作簿文件路径</param>
        /// <param name="RowCount">返回指定行数的工作表内容,-1时会返回所有行</param>
        /// <param name="SkipRowCount">跳过前n行</param>
        /// <param name="SkipColCount">跳过前n列</param>
        /// <param name="sheetname">表名w</param>
        /// <returns>工作表数据表</returns>
        public static DataTable GetTableSheet(string filepath, string sheetname, int RowCount = -1, int SkipRowCount = -1, int SkipColCount = -1)
        {
            string sql;
            string area = "";
            // The skip values are used as the first row and column numbers, not as counts to skip.
            // SkipRowCount 3 with SkipColCount -1 gives "A3:IV65536", which starts at row 3, and
            // IV65536 is the last cell of a 256-column, 65536-row sheet. Values of 1 or less on
            // both leave the whole sheet.
            if (SkipRowCount > 1 || SkipColCount > 1)
            {
                if (SkipRowCount < 1)
                    SkipRowCount = 1;
                if (SkipColCount < 1)
                    SkipColCount = 1;
                area = ColText(SkipColCount) + SkipRowCount.ToString() + ":IV65536";
            }
            // Zero or less reads every row; a positive value adds TOP n.
            if (RowCount < 1)
            {
                sql = "SELECT * FROM [{0}{1}]";
            }
            else
            {
                sql = "SELECT TOP " + RowCount.ToString() + " * FROM [{0}{1}]";
            }

            // The connection is never opened here; the data adapter's Fill opens and closes it for
            // each attempt.
            using (OleDbConnection conn = new OleDbConnection(Comm.ExcelConnectString(filepath)))
            {
                try
                {
                    // First attempt, with the whole name quoted: for example
                    // ['Sheet1$A3:IV65536'].
                    using (OleDbCommand cmd = new OleDbCommand(string.Format(sql, "'" + sheetname + "$", area + "'"), conn))
                    {
                        using (OleDbDataAdapter odda = new OleDbDataAdapter() { SelectCommand = cmd })
                        {
                            DataTable dt = new DataTable();
                            odda.Fill(dt);
                            return dt;
                        }
                    }

                }
                catch (Exception)
                {
                }

                try
                {
                    using (OleDbCommand cmd = new OleDbCommand(string.Format(sql, sheetname + "$", area), conn))
                    {
                        using (OleDbDataAdapter odda = new OleDbDataAdapter() { SelectCommand = cmd })
                        {
                            DataTable dt = new DataTable();
                            odda.Fill(dt);
                            return dt;
                        }
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    using (OleDbCommand cmd = new OleDbCommand(string.Format(sql, sheetname, area), conn))
                    {
                        using (OleDbDataAdapter odda = new OleDbDataAdapter() { SelectCommand = cmd })
                        {
                            DataTable dt = new DataTable();
                            odda.Fill(dt);
                            return dt;
                        }
                    }
                }
                catch (Exception)
                {
                }

                conn.Close();
            }

            // Null only when all three spellings fail; the exceptions themselves are discarded.
            return null;
        }

        #region GetExcelTableInfo 获取Excel行表信息

        /// <summary>
        /// 获取指定工作簿(Excel文件)的Sheet信息(工作表名称,行数,列数)
        /// 效果: sheetname:Sheet1,RowCount:4060,ColCount:13
        /// </summary>
        /// <param name="filepath">Excel工作簿(Excel文件)所在路径:filepath</param>
        /// <param name="sheetname">要获取信息的工作表名称:sheetname</param>
        /// <returns>返回指定工作簿Sheet信息</returns>
        public static string GetTableSheetRemark(string filepath, string sheetname)
        {
            string[] colname = GetColName(filepath, sheetname);

            if (colname != null)
            {
                int rowcount = GetTableRowCount(filepath, sheetname);

                // A sheet with one row and a single column named F1, or one whose row count is 0,
                // is reported as empty. Otherwise the text lists the row count, the column count
                // and the bracketed column names.
                if ((rowcount == 1 && colname.Length == 1 && colname[0] == "F1") || rowcount == 0) //一般空表是一行一列F1
                    return "空表:" + sheetname;
                else
                    return "表:" + sheetname + " " + rowcount + "行(包含" + colname.Length + "列:[" + string.Join("],[", colname) + "])";
            }
            else
                return "异常表:" + sheetname;
        }

        #endregion GetExcelTableInfo 获取Excel行表信息

        #region GetTableSheetRemarkInfo 获取Sheet信息

        /// <summary>
        /// 获取指定工作簿(Excel文件)下的Sheet信息集合
        /// </summary>
        /// <param name="filepath">Excel工作簿(Excel文件)所在路径:filepath</param>
        /// <returns>返回信息列表</returns>
        public static DataTable GetTableSheetSchemaInfo(string filepath)
        {
            string[] names = GetSheetNames(filepath);
            DataTable dt = new DataTable();
            // Both columns are added without a type, so they are string columns and the row counts
            // are stored as text.
            dt.Columns.Add("SheetName");
            dt.Columns.Add("RowCount");

            foreach (string sn in names)
            {
                // Opens one connection per sheet for the count, on top of the one used to list the
                // names; sheets that fail to count show 0.
                int rowcount = GetTableRowCount(filepath, sn);
                dt.Rows.Add(new object[] { sn, rowcount });
            }
            return dt;
        }

        #endregion GetTableSheetRemarkInfo 获取Sheet信息

        #region 处理单元格扫描解析计数

        /// <summary>
        /// 获取单元格列的数值(传入:"A1"的"A")
        /// 该函数是Excel单元格专有的数据补齐转换
        /// </summary>
        /// <param name="s">列如:A1</param>
        /// <returns>返回列下标</returns>
        public static int GetColValue(string s)
        {
            int iRes = 0, iValue = 0; //下标

            if (string.IsNullOrEmpty(s))
            {
                return 1;
            }
            else
            {
                s = s.ToUpper();

                // Scans from the right, skipping digits. The last letter gives the units and the
                // letter before it adds 26 times its value, and the scan stops after two letters.
                // Example: "AB12" gives B=2, then 2+1*26=28. With no letters the result is 0; with
                // an empty string it is 1.
                for (int i = s.Length - 1; i >= 0; i--)
                {
                    if (s[i] >= 'A' && s[i] <= 'Z')
                    {
                        if (iRes == 0)
                        {
                            iValue = s[i] - 64;
                            iRes = 1;
                        }
                        else
                        {
                            iValue = iValue + (s[i] - 64) * 26;
                            return iValue;
                        }
                    }
                    else
                    {
                        // Hitting a non-letter after one letter ends the scan, so "C5" returns 3.
                        if (iRes != 0) //不是字符的时候,如果有值则退出
                        {
                            return iValue;
                        }
                    }
                }
            }

            return iValue;
        }

        /// <summary>
        /// 取单元格横向坐标(传入:"A1"的"1",即行数)
        /// 该函数是Excel单元格专有的数据补齐转换
        /// </summary>
        /// <param name="s">列如:A1</param>
        /// <returns>返回行下标</returns>
        public static int GetRowValue(string s)
        {
            int iRes = 0;  //行数

            if (string.IsNullOrEmpty(s))
            {
                return 1;
            }
            else
            {
                for (int c = 0; c < s.Length; c++)
                {
                    // Parses from the first digit to the end of the string. "B12" gives 12;
                    // "A1:C3" fails to parse "1:C3" and gives 1; a string with no digits gives 0.
                    if ((s[c] >= '0' && s[c] <= '9'))
                    {
                        if (int.TryParse(s.Substring(c), out iRes))
                        {
                            return iRes;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                }
            }

            return iRes;
        }

        /// <summary>
        /// 将数值序列化(1加下标法)(1 = A,2 = B,...,26 = Z,27 = AA;28 = AB;256列的ColText(256)范围)
        /// 该函数是Excel的单元格视图改变要求
        /// 上面示例:AB = (2-1 + 1)*26 + (2-1 +1) = 28
        /// </summary>
        /// <param name="i">列下标(1开始,到256)</param>
        /// <returns>列序列化(A,B,C,...,AA,AB,...,IV)(小于1时取A,超出256时取IV)</returns>
        public static string ColText(int i)
        {
            string[] str = new string[] {"A","B","C","D","E","F","G","H","I","J","K","L","M","N",
                                "O","P","Q","R","S","T","U","V","W","X","Y","Z"};

            // Values below 1 become "A" and values above 256 are clamped to 256, so the result is
            // at most two letters.
            if (i <= 0)
            {
                return "A";
            }
            else if (i > 256)
            {
                i = 256; //最大列为IV
            }

            //(i - 1) / 26 = 对应第一位
            //(i - 1) % 26 = 对应第二位,-1是因为:当i = 26时没有26字串

            string header = (i > 26 ? str[((i - 1) / 26) - 1] : "");

            // Example: 28 gives (27/26)-1=0 for "A" and 27%26=1 for "B", so "AB"; 256 gives index
            // 8 ("I") and 21 ("V"), so "IV".
            return header + str[(i - 1) % 26];
        }

        /// <summary>
        /// 将字符序列化为数值(26*26=676范围)
        /// </summary>
        /// <param name="s">格式如:AA</param>
        /// <returns>串数值</returns>
        public static int ColValue(string s)
        {
            // Empty input gives 0 and anything longer than two characters gives 256, the same
            // ceiling that ColText applies.
            if (string.IsNullOrEmpty(s))
            {
                return 0;
            }
            else if (s.Length > 2)
            {
                return 256;
            }

            s = s.ToUpper();

            if (s.Length == 1)
            {
                return s[0] - 64;
            }

            // Two letters are worth first*26 + second. Example: "AB" is 1*26+2=28, the inverse of
            // ColText(28).
            return (s[0] - 64) * 26 + s[1] - 64;
        }

        #endregion 处理单元格扫描解析计数

        #endregion IxExcel静态方法
    }
}
