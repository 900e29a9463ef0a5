/*
 * Returns the SQL text of a named statement in the dialect of a given database, and joins integer
 * ids into text for an IN list.
 */
using System;
using CyviVia.ManagementSuite.Database;
using System.Reflection;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	public class SqlLibrary
	{
		private SqlLibrary()
		{
		}

		public static string Get(CyviVia.ManagementSuite.Database.Database database, Sql sqlIndex)
		{
			GenericSql gsql;
			// MySQL and Oracle get their own classes; any other database type falls back to SQL
			// Server.
			switch (database.DatabaseType)
			{
				case DatabaseType.MySQL:
					gsql = new MySql();
					break;
				case DatabaseType.Oracle:
					gsql = new Oracle();
					break;
				case DatabaseType.SQLServer:
				default:
					gsql = new SqlServer();
					break;
			}

			Type genericSqlType = gsql.GetType();
			// The Sql member's name is looked up as a public static field. FlattenHierarchy also
			// finds static fields inherited from a base class. A name with no field throws
			// SqlNotFoundException.
			FieldInfo fieldInfo = genericSqlType.GetField (sqlIndex.ToString (), BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
			if (fieldInfo == null)
			{
				throw new SqlNotFoundException();
			}
			return (string) fieldInfo.GetValue (gsql);
		}
		/// <summary>
		/// {3, 7, 12} gives "3,7,12"; a null or empty array gives "".
		/// </summary>
		public static string InClauseFromIntArray (int[] ids)
		{
			if (null == ids) {
				return "";
			} else {
				string result = "";
				foreach (int id in ids) {
					result += id.ToString() + ",";
				}
				return result.TrimEnd(new char[] {','});
			}
		}
	}

	public class SqlNotFoundException : ApplicationException
	{
		public SqlNotFoundException()
		{
		}
	}
}
