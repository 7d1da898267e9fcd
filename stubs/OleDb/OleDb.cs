// Stand-in for System.Data.OleDb with the Jet 4.0 and ACE 12.0 Excel providers, which exist only
// on Windows: just the members that xExcel calls, compiled into xExcel off Windows. The workbook
// work is done by NPOI (HSSF for .xls, XSSF for .xlsx) in ExcelBook.cs.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
    public enum OleDbType
    {
        BigInt = 20,
        Boolean = 11,
        Char = 129,
        Date = 7,
        Decimal = 14,
        Double = 5,
        Integer = 3,
        SmallInt = 2,
        Single = 4,
        TinyInt = 16,
        UnsignedBigInt = 21,
        UnsignedInt = 19,
        UnsignedSmallInt = 18,
        UnsignedTinyInt = 17,
        VarChar = 200
    }

    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Columns = new Guid("c8b52214-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Indexes = new Guid("c8b5221e-5cf3-11ce-ade5-00aa0044773d");
    }

    public class OleDbParameter
    {
        public string ParameterName;
        public OleDbType OleDbType = OleDbType.VarChar;
        public object Value;
        public bool IsNullable;

        /// <summary>
        /// Only the name and value are stored and OleDbType stays VarChar, while the real
        /// OleDbParameter infers its type from the value.
        /// </summary>
        public OleDbParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public OleDbParameter(string name, OleDbType dataType)
        {
            ParameterName = name;
            OleDbType = dataType;
        }
    }

    public class OleDbParameterCollection : List<OleDbParameter>
    {
        public OleDbParameter Add(string name, OleDbType dataType)
        {
            var parameter = new OleDbParameter(name, dataType);
            Add(parameter);
            return parameter;
        }
    }

    /// <summary>
    /// A connection on one workbook: "data source=path" and "hdr=Yes" or "hdr=No" are read from
    /// the connection string that Comm.ExcelConnectString builds.
    /// </summary>
    public class OleDbConnection : IDisposable
    {
        private string path;
        internal readonly bool Hdr;
        internal ExcelBook Book;

        public OleDbConnection(string connectionString)
        {
            path = Regex.Match(connectionString, "data source=([^;]*)", RegexOptions.IgnoreCase).Groups[1].Value;
            Hdr = Regex.IsMatch(connectionString, "hdr=Yes", RegexOptions.IgnoreCase);
        }

        public ConnectionState State
        {
            get { return Book == null ? ConnectionState.Closed : ConnectionState.Open; }
        }

        public void Open()
        {
            if (path == null)
            {
                throw new InvalidOperationException("The ConnectionString property has not been initialized.");
            }
            // Opening a connection that is already open does nothing here, while the real
            // OleDbConnection throws InvalidOperationException.
            if (Book == null)
            {
                Book = ExcelBook.Acquire(path);
            }
        }

        public void Close()
        {
            ExcelBook book = Book;
            Book = null;
            if (book != null)
            {
                ExcelBook.Release(book);
            }
        }

        /// <summary>
        /// As with the real OleDbConnection, a disposed connection has lost its connection string,
        /// so Open fails.
        /// </summary>
        public void Dispose()
        {
            Close();
            path = null;
        }

        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            return Book.GetSchema(schema, restrictions, Hdr);
        }
    }

    public class OleDbCommand : IDisposable
    {
        public OleDbCommand()
        {
        }

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }

        public string CommandText { get; set; }
        public OleDbConnection Connection { get; set; }
        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public int ExecuteNonQuery()
        {
            // On a closed connection Book is null, so this throws NullReferenceException, while
            // the real OleDbCommand throws InvalidOperationException.
            return (int)Connection.Book.Execute(CommandText, Parameters, Connection.Hdr);
        }

        public object ExecuteScalar()
        {
            var table = (DataTable)Connection.Book.Execute(CommandText, Parameters, Connection.Hdr);
            return table.Rows.Count > 0 ? table.Rows[0][0] : null;
        }

        public void Dispose()
        {
        }
    }

    public class OleDbDataAdapter : IDisposable
    {
        public OleDbCommand SelectCommand { get; set; }

        public int Fill(DataTable dataTable)
        {
            var connection = SelectCommand.Connection;
            bool opened = connection.State != ConnectionState.Open;
            connection.Open();
            try
            {
                var table = (DataTable)connection.Book.Execute(SelectCommand.CommandText, SelectCommand.Parameters, connection.Hdr);
                dataTable.Merge(table);
                return table.Rows.Count;
            }
            finally
            {
                if (opened)
                {
                    connection.Close();
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
