/*
 * Reads typed values from a data row. A missing column or a DBNull gives the default asked for
 * (0, null, false or DateTime.MinValue when none is given).
 */
using System;
using System.Data;

namespace CyviVia.ManagementSuite.Data
{
	public class RowHelper
	{
		private readonly DataRow _row;

		public RowHelper(DataRow row)
		{
			_row = row;
		}

		public DataRow Row { get { return _row; } }

		public int GetInt(string column) { return GetInt(_row, column, 0); }
		public int GetInt(string column, int defaultValue) { return GetInt(_row, column, defaultValue); }
		public string GetString(string column) { return GetString(_row, column); }
		public string GetString(string column, string defaultValue) { return GetString(_row, column, defaultValue); }
		public bool GetBool(string column) { return GetBool(_row, column); }
		public DateTime GetDateTime(string column) { return GetDateTime(_row, column); }
		public DateTime GetDateTime(string column, DateTime defaultValue) { return GetDateTime(_row, column, defaultValue); }

		private static object Value(DataRow row, string column)
		{
			if (row == null || !row.Table.Columns.Contains(column))
				return null;
			object value = row[column];
			return value == DBNull.Value ? null : value;
		}

		public static int GetInt(DataRow row, string column, int defaultValue)
		{
			object value = Value(row, column);
			return value == null ? defaultValue : Convert.ToInt32(value);
		}

		public static int? GetIntNullable(DataRow row, string column, int? defaultValue)
		{
			object value = Value(row, column);
			return value == null ? defaultValue : Convert.ToInt32(value);
		}

		public static long? GetLongNullable(DataRow row, string column, long? defaultValue)
		{
			object value = Value(row, column);
			return value == null ? defaultValue : Convert.ToInt64(value);
		}

		public static string GetString(DataRow row, string column)
		{
			return GetString(row, column, null);
		}

		public static string GetString(DataRow row, string column, string defaultValue)
		{
			object value = Value(row, column);
			return value == null ? defaultValue : value.ToString();
		}

		/// <summary>
		/// Numbers are true when not 0; text is true when "1" or "true".
		/// </summary>
		public static bool GetBool(DataRow row, string column)
		{
			object value = Value(row, column);
			if (value == null)
				return false;
			if (value is bool)
				return (bool)value;
			if (value is string)
				return ((string)value).Trim() == "1" || String.Compare(((string)value).Trim(), "true", true) == 0;
			return Convert.ToInt64(value) != 0;
		}

		public static DateTime GetDateTime(DataRow row, string column)
		{
			return GetDateTime(row, column, DateTime.MinValue);
		}

		public static DateTime GetDateTime(DataRow row, string column, DateTime defaultValue)
		{
			object value = Value(row, column);
			return value == null ? defaultValue : Convert.ToDateTime(value);
		}
	}
}
