using System;
using System.Data;
using System.IO;
using System.Collections.Generic;


namespace xExcel
{
    public class TabCSV
    {
        /// <summary>
        /// Returns null when the file does not exist. The first line supplies the column names;
        /// an empty file gives an empty table.
        /// </summary>
        public static DataTable GetTable(string FilePath)
        {
            if (File.Exists(FilePath) == false)
            {
                return null;
            }
            var dt = new DataTable();

            var lines = File.ReadAllLines(FilePath);
            if (lines.Length == 0)
            {
                return dt;
            }
            foreach (string v in CSVTabSplit(lines[0]))
            {
                dt.Columns.Add(v);
            }
            for (int i = 1; i < lines.Length; i++)
            {
                // A row with more fields than there are header columns makes Rows.Add throw; fewer
                // fields leave the remaining columns empty.
                dt.Rows.Add(CSVTabSplit(lines[i]));
            }

            return dt;
        }



        /// <summary>
        /// Splits one line on tabs. A tab inside an open quote does not end the field, because only
        /// an even quote count closes it. Quotes are counted only in a field that starts with one;
        /// elsewhere, as in 12", they are plain characters.
        /// </summary>
        private static string[] CSVTabSplit(string S)
        {
            var l = new List<string>();
            int iq = 0;
            int il = 0;
            int ir = 0;
            for (il = 0, ir = 0; ir < S.Length; ir++)
            {
                char c = S[ir];
                switch (c)
                {
                    case '"':
                        if (S[il] == '"')
                        {
                            ++iq;
                        }
                        break;
                    case '\t':
                        if ((iq % 2) == 0)
                        {
                            // A quoted field drops its first and last character and turns doubled
                            // quotes into one, so "a""b" gives a"b.
                            l.Add(il < ir ? ((iq > 0) ? S.Substring(il + 1, ir - il - 2).Replace("\"\"", "\"") : S.Substring(il, ir - il)) : "");
                            iq = 0;
                            il = ir + 1;
                        }
                        break;

                } // switch

            } // for
            // The last field has no trailing tab, so it is added after the loop; an empty line
            // yields a single empty field.
            l.Add(il < ir ? ((iq > 0) ? S.Substring(il + 1, ir - il - 2).Replace("\"\"", "\"") : S.Substring(il, ir - il)) : "");

            return l.ToArray();
        }
    }
}
