/*
 * Records passed around as dictionaries keyed by column name (071's delivery methods and
 * multicast options): one row to a dictionary of the listed columns and the key column, and a
 * dictionary back to the values of the listed columns, in their order.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Linq;

namespace CyviVia.ManagementSuite.Data
{
	public partial class DatabaseProvider
	{
		/// <summary>
		/// The key column and each listed column the row holds (DBNull as null); null for no row.
		/// </summary>
		public static HybridDictionary HybridDictionaryFromDataRow(string idColumn, string[] columns, DataRow row)
		{
			if (row == null)
				return null;
			HybridDictionary values = new HybridDictionary(true);
			foreach (string column in new string[] { idColumn }.Concat(columns))
			{
				if (row.Table.Columns.Contains(column))
					values[column] = row[column] == DBNull.Value ? null : row[column];
			}
			return values;
		}

		/// <summary>
		/// The values of the columns, in order; a column the dictionary lacks or holds null gives DBNull.
		/// </summary>
		public static object[] ObjectsFromHybridDictionary(string[] columns, HybridDictionary values)
		{
			object[] result = new object[columns.Length];
			for (int i = 0; i < columns.Length; i++)
				result[i] = values == null || values[columns[i]] == null ? DBNull.Value : values[columns[i]];
			return result;
		}
	}
}
