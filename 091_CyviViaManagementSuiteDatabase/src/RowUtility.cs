/*
 * Reads one column of a data row whatever query made it: a column the row lacks, or a null
 * value, reads as 0 or the empty string.
 */
using System;
using System.Data;

namespace CyviVia.ManagementSuite.Database
{
    public class RowUtility
    {
        private static object Value(DataRow row, string name)
        {
            return row.Table.Columns.Contains(name) ? row[name] : DBNull.Value;
        }

        public static int Int32(DataRow row, string name)
        {
            object value = Value(row, name);
            return value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        public static string String(DataRow row, string name)
        {
            object value = Value(row, name);
            return value == DBNull.Value ? string.Empty : Convert.ToString(value);
        }
    }
}
