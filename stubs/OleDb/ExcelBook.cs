// Part of the System.Data.OleDb stand-in (see OleDb.cs): one workbook, held in memory by NPOI while
// connections on its file are open and written back once the last of them closes, and the
// statements that xExcel sends, run on it as the Excel providers run them.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace System.Data.OleDb
{
    internal class ExcelBook
    {
        private static readonly Dictionary<string, ExcelBook> Books = new Dictionary<string, ExcelBook>();

        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private static readonly Regex CreateSql = new Regex(@"^\s*CREATE\s+TABLE\s+\[(?<t>[^\]]+)\]\s*\((?<c>.*)\)\s*$", Options);
        private static readonly Regex InsertSql = new Regex(@"^\s*INSERT\s+INTO\s+\[(?<t>[^\]]+)\]\s*\((?<c>[^)]*)\)\s*VALUES\s*\((?<v>[^)]*)\)\s*$", Options);
        private static readonly Regex UpdateSql = new Regex(@"^\s*UPDATE\s+\[(?<t>[^\]]+)\]\s+SET\s+(?<s>.+?)(\s+WHERE\s+\[(?<w>[^\]]+)\]\s*=\s*'(?<wv>([^']|'')*)')?\s*$", Options);
        private static readonly Regex SelectSql = new Regex(@"^\s*SELECT\s+(TOP\s+(?<top>\d+)\s+)?((?<all>\*)|COUNT\(\*\)\s+AS\s+(?<count>\w+)|(?<c>\[[^\]]+\](\s*,\s*\[[^\]]+\])*))\s+FROM\s+\[(?<t>[^\]]+)\]\s*$", Options);
        private static readonly Regex Name = new Regex(@"\[(?<n>[^\]]+)\]");
        private static readonly Regex Assignment = new Regex(@"\[(?<c>[^\]]+)\]\s*=\s*(?<v>\?|'([^']|'')*')");
        private static readonly Regex Range = new Regex(@"^(?<c1>[A-Z]+)(?<r1>\d+)(:(?<c2>[A-Z]+)(?<r2>\d+))?$", RegexOptions.IgnoreCase);

        private readonly string path;
        private readonly IWorkbook workbook;
        private int references;
        private bool dirty;

        private ExcelBook(string path)
        {
            this.path = path;
            bool xlsx = path.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase);
            if (!File.Exists(path))
            {
                workbook = xlsx ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
                return;
            }
            using (var stream = new MemoryStream(File.ReadAllBytes(path)))
            {
                workbook = xlsx ? (IWorkbook)new XSSFWorkbook(stream) : new HSSFWorkbook(stream);
            }
        }

        /// <summary>
        /// The connections open on one file share one workbook, so what one of them changed is
        /// seen by the others, and the file is written once, when the last of them closes.
        /// </summary>
        public static ExcelBook Acquire(string path)
        {
            string key = Path.GetFullPath(path);
            lock (Books)
            {
                ExcelBook book;
                if (!Books.TryGetValue(key, out book))
                {
                    book = new ExcelBook(path);
                    Books[key] = book;
                }
                book.references++;
                return book;
            }
        }

        public static void Release(ExcelBook book)
        {
            lock (Books)
            {
                if (--book.references > 0)
                {
                    return;
                }
                Books.Remove(Path.GetFullPath(book.path));
                if (book.dirty)
                {
                    using (var stream = new FileStream(book.path, FileMode.Create, FileAccess.Write))
                    {
                        book.workbook.Write(stream);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the rows read for a SELECT, and the number of rows changed for the others.
        /// </summary>
        public object Execute(string sql, List<OleDbParameter> parameters, bool hdr)
        {
            lock (Books)
            {
                var values = new Queue<object>(parameters.Select(p => p.Value));
                Match m;
                if ((m = CreateSql.Match(sql)).Success)
                {
                    ISheet sheet = workbook.CreateSheet(m.Groups["t"].Value);
                    IRow row = sheet.CreateRow(0);
                    int c = 0;
                    foreach (Match n in Name.Matches(m.Groups["c"].Value))
                    {
                        row.CreateCell(c++).SetCellValue(n.Groups["n"].Value);
                    }
                    dirty = true;
                    return 0;
                }
                if ((m = InsertSql.Match(sql)).Success)
                {
                    Area area = GetArea(m.Groups["t"].Value);
                    int r = Math.Max(LastUsedRow(area) + 1, area.Row1);
                    string[] items = m.Groups["v"].Value.Split(',');
                    int i = 0;
                    foreach (Match n in Name.Matches(m.Groups["c"].Value))
                    {
                        SetCell(area.Sheet, r, GetColumn(area, n.Groups["n"].Value, hdr), GetValue(items[i++], values));
                    }
                    dirty = true;
                    return 1;
                }
                if ((m = UpdateSql.Match(sql)).Success)
                {
                    Area area = GetArea(m.Groups["t"].Value);
                    var assignments = Assignment.Matches(m.Groups["s"].Value).Cast<Match>()
                        .Select(a => new { Column = GetColumn(area, a.Groups["c"].Value, hdr), Value = GetValue(a.Groups["v"].Value, values) }).ToList();
                    int where = m.Groups["w"].Success ? GetColumn(area, m.Groups["w"].Value, hdr) : -1;
                    int count = 0;
                    foreach (int r in GetRows(area, hdr))
                    {
                        if (where >= 0 && Convert.ToString(GetCell(area.Sheet, r, where)) != m.Groups["wv"].Value.Replace("''", "'"))
                        {
                            continue;
                        }
                        foreach (var a in assignments)
                        {
                            SetCell(area.Sheet, r, a.Column, a.Value);
                        }
                        count++;
                    }
                    dirty |= count > 0;
                    return count;
                }
                if ((m = SelectSql.Match(sql)).Success)
                {
                    Area area = GetArea(m.Groups["t"].Value);
                    List<int> rows = GetRows(area, hdr);
                    if (m.Groups["count"].Success)
                    {
                        var counted = new DataTable();
                        counted.Columns.Add(m.Groups["count"].Value, typeof(int)).DefaultValue = rows.Count;
                        counted.Rows.Add(counted.NewRow());
                        return counted;
                    }
                    if (m.Groups["top"].Success)
                    {
                        rows = rows.Take(int.Parse(m.Groups["top"].Value)).ToList();
                    }
                    List<KeyValuePair<string, int>> columns = GetColumns(area, hdr);
                    if (!m.Groups["all"].Success)
                    {
                        columns = Name.Matches(m.Groups["c"].Value).Cast<Match>().Select(n => n.Groups["n"].Value)
                            .Select(n => new KeyValuePair<string, int>(n, GetColumn(area, n, hdr))).ToList();
                    }
                    return Read(area.Sheet, rows, columns);
                }
                // Statements outside these four shapes throw InvalidOperationException in this
                // stub, as do missing sheets, ranges and columns. The OLE DB providers report such
                // errors as OleDbException instead.
                throw new InvalidOperationException("Statement not supported by the Excel stand-in: " + sql);
            }
        }

        /// <summary>
        /// Tables: each sheet as name$, quoted like 'my sheet$' where the name holds other than
        /// letters, digits and _. Columns: COLUMN_NAME and ORDINAL_POSITION of each sheet's
        /// columns. Indexes: none, as a sheet has none.
        /// </summary>
        public DataTable GetSchema(Guid schema, object[] restrictions, bool hdr)
        {
            lock (Books)
            {
                // This stub builds only these identity columns plus one or two more. The real
                // schema rowsets carry further columns, such as DESCRIPTION and DATE_CREATED for
                // tables or DATA_TYPE for columns.
                var table = new DataTable();
                foreach (string column in new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME" })
                {
                    table.Columns.Add(column);
                }
                if (schema == OleDbSchemaGuid.Indexes)
                {
                    table.Columns.Add("INDEX_NAME");
                    return table;
                }
                if (schema == OleDbSchemaGuid.Tables)
                {
                    table.Columns.Add("TABLE_TYPE");
                }
                else
                {
                    table.Columns.Add("COLUMN_NAME");
                    table.Columns.Add("ORDINAL_POSITION", typeof(long));
                }
                for (int i = 0; i < workbook.NumberOfSheets; i++)
                {
                    ISheet sheet = workbook.GetSheetAt(i);
                    string name = sheet.SheetName + "$";
                    if (sheet.SheetName.Any(c => !char.IsLetterOrDigit(c) && c != '_'))
                    {
                        name = "'" + name.Replace("'", "''") + "'";
                    }
                    if (schema == OleDbSchemaGuid.Tables)
                    {
                        table.Rows.Add(null, null, name, "TABLE");
                        continue;
                    }
                    long position = 0;
                    foreach (var column in GetColumns(new Area { Sheet = sheet, Column2 = int.MaxValue, Row2 = int.MaxValue }, hdr))
                    {
                        table.Rows.Add(null, null, name, column.Key, ++position);
                    }
                }
                for (int i = 0; restrictions != null && i < restrictions.Length; i++)
                {
                    foreach (DataRow row in table.Select().Where(r => restrictions[i] != null && !string.Equals(Convert.ToString(r[i]), Convert.ToString(restrictions[i]), StringComparison.OrdinalIgnoreCase)))
                    {
                        table.Rows.Remove(row);
                    }
                }
                return table;
            }
        }

        /// <summary>
        /// A sheet and a range, zero-based, from a table name: name, name$, 'name$', name$A1:D11 or
        /// 'name$A1:D11'. Without a range the area is the whole sheet.
        /// </summary>
        private class Area
        {
            public ISheet Sheet;
            public int Row1, Column1, Row2, Column2;
        }

        private Area GetArea(string table)
        {
            string name = table;
            if (name.StartsWith("'") && name.LastIndexOf('\'') > 0)
            {
                name = name.Remove(name.LastIndexOf('\''), 1).Substring(1).Replace("''", "'");
            }
            int dollar = name.LastIndexOf('$');
            var area = new Area { Sheet = workbook.GetSheet(dollar < 0 ? name : name.Substring(0, dollar)), Row2 = int.MaxValue, Column2 = int.MaxValue };
            if (area.Sheet == null)
            {
                throw new InvalidOperationException("No such table: " + table);
            }
            string range = dollar < 0 ? "" : name.Substring(dollar + 1);
            if (range.Length > 0)
            {
                Match m = Range.Match(range);
                if (!m.Success)
                {
                    throw new InvalidOperationException("No such range: " + table);
                }
                area.Column1 = ColumnIndex(m.Groups["c1"].Value);
                area.Row1 = int.Parse(m.Groups["r1"].Value) - 1;
                area.Column2 = m.Groups["c2"].Success ? ColumnIndex(m.Groups["c2"].Value) : area.Column1;
                area.Row2 = m.Groups["r2"].Success ? int.Parse(m.Groups["r2"].Value) - 1 : area.Row1;
            }
            return area;
        }

        private static int ColumnIndex(string letters)
        {
            int index = 0;
            foreach (char c in letters.ToUpper())
            {
                index = index * 26 + c - 'A' + 1;
            }
            return index - 1;
        }

        /// <summary>
        /// The last row of the sheet, from the area's first row on, with a value in the area's
        /// columns; Row1 - 1 when there is none.
        /// </summary>
        private static int LastUsedRow(Area area)
        {
            for (int r = area.Sheet.LastRowNum; r >= area.Row1; r--)
            {
                IRow row = area.Sheet.GetRow(r);
                if (row != null && row.Cells.Any(c => c.ColumnIndex >= area.Column1 && c.ColumnIndex <= area.Column2 && GetValue(c) != null))
                {
                    return r;
                }
            }
            return area.Row1 - 1;
        }

        /// <summary>
        /// The data rows of the area: from its first row, or the one below it with hdr=Yes, to its
        /// last row or the last used one.
        /// </summary>
        private static List<int> GetRows(Area area, bool hdr)
        {
            int last = Math.Min(area.Row2, Math.Max(LastUsedRow(area), area.Row1));
            var rows = new List<int>();
            for (int r = area.Row1 + (hdr ? 1 : 0); r <= last; r++)
            {
                rows.Add(r);
            }
            return rows;
        }

        /// <summary>
        /// The area's columns up to the last used one, at least one: F1, F2, ... or, with hdr=Yes,
        /// the names in the first row where it has them.
        /// </summary>
        private static List<KeyValuePair<string, int>> GetColumns(Area area, bool hdr)
        {
            int last = area.Column1;
            for (int r = area.Row1; r <= Math.Min(area.Row2, LastUsedRow(area)); r++)
            {
                IRow row = area.Sheet.GetRow(r);
                if (row != null)
                {
                    last = Math.Max(last, row.Cells.Where(c => c.ColumnIndex <= area.Column2 && GetValue(c) != null).Select(c => c.ColumnIndex).DefaultIfEmpty(last).Max());
                }
            }
            var columns = new List<KeyValuePair<string, int>>();
            for (int c = area.Column1; c <= last; c++)
            {
                object header = hdr ? GetCell(area.Sheet, area.Row1, c) : null;
                columns.Add(new KeyValuePair<string, int>(header != null ? Convert.ToString(header) : "F" + (c - area.Column1 + 1), c));
            }
            return columns;
        }

        private static int GetColumn(Area area, string name, bool hdr)
        {
            if (hdr)
            {
                foreach (var column in GetColumns(area, true))
                {
                    if (string.Equals(column.Key, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return column.Value;
                    }
                }
            }
            Match m = Regex.Match(name, @"^F(\d+)$", RegexOptions.IgnoreCase);
            if (!m.Success)
            {
                throw new InvalidOperationException("No such column: " + name);
            }
            return area.Column1 + int.Parse(m.Groups[1].Value) - 1;
        }

        /// <summary>
        /// A column whose values are all numbers reads as double, any other as text.
        /// </summary>
        private static DataTable Read(ISheet sheet, List<int> rows, List<KeyValuePair<string, int>> columns)
        {
            var table = new DataTable();
            var values = rows.Select(r => columns.Select(c => GetCell(sheet, r, c.Value)).ToArray()).ToList();
            for (int i = 0; i < columns.Count; i++)
            {
                // This stub sets a column's type from all its rows; the Jet and ACE providers
                // guess it from the first rows only, eight by default, as set by TypeGuessRows.
                bool numeric = values.All(v => v[i] == null || v[i] is double) && values.Any(v => v[i] != null);
                table.Columns.Add(columns[i].Key, numeric ? typeof(double) : typeof(string));
            }
            foreach (object[] v in values)
            {
                table.Rows.Add(v.Select((x, i) => x == null ? DBNull.Value : table.Columns[i].DataType == typeof(double) ? x : Convert.ToString(x)).ToArray());
            }
            return table;
        }

        private static object GetValue(string item, Queue<object> values)
        {
            item = item.Trim();
            return item == "?" ? values.Dequeue() : item.Substring(1, item.Length - 2).Replace("''", "'");
        }

        private static object GetCell(ISheet sheet, int r, int c)
        {
            IRow row = sheet.GetRow(r);
            return row == null ? null : GetValue(row.GetCell(c));
        }

        private static object GetValue(ICell cell)
        {
            if (cell == null)
            {
                return null;
            }
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    return cell.NumericCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                case CellType.String:
                    return cell.StringCellValue.Length > 0 ? cell.StringCellValue : null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Numbers go in as numeric cells, true and false as logical ones, anything else as text;
        /// null and '' empty the cell.
        /// </summary>
        private static void SetCell(ISheet sheet, int r, int c, object value)
        {
            IRow row = sheet.GetRow(r) ?? sheet.CreateRow(r);
            ICell cell = row.GetCell(c);
            if (value == null || value is DBNull || "".Equals(value))
            {
                if (cell != null)
                {
                    row.RemoveCell(cell);
                }
                return;
            }
            cell = cell ?? row.CreateCell(c);
            TypeCode code = Type.GetTypeCode(value.GetType());
            if (code >= TypeCode.SByte && code <= TypeCode.Decimal)
            {
                cell.SetCellValue(Convert.ToDouble(value));
            }
            else if (code == TypeCode.Boolean)
            {
                cell.SetCellValue((bool)value);
            }
            else
            {
                cell.SetCellValue(Convert.ToString(value));
            }
        }
    }
}
