/*
 * Holds the DatabaseInfo shared by both formatters and supplies the helpers they have in common,
 * leaving Format to each subclass. GetQuery returns the raw query text for the current database.
 * The Build helpers turn id lists into comma-separated text, boxed object arrays or runs of '?'
 * markers, which callers pair with parameter arrays.
 */
using System;
using CyviVia.ManagementSuite.Database;
using System.Text;
using System.Collections;
using System.Data;

namespace CyviVia.Scheduler.GlobalScheduler.Synchronization
{
	/// <summary>
	/// Summary description for AbstractQueryFormatter.
	/// </summary>
	abstract class AbstractQueryFormatter : IQueryFormatter
	{
		#region VARIABLES

		private DatabaseInfo dbInfo = null;

		#endregion

		#region CONSTRUCTORS

		public AbstractQueryFormatter(DatabaseInfo dbInfo)
		{
			this.DatabaseInfo = dbInfo;
		}
		#endregion

		#region PROPERTIES

		/// <summary>
		/// The getter, not the setter, checks for null, so a formatter built with null fails only
		/// when it first formats or fetches a query.
		/// </summary>
		protected DatabaseInfo DatabaseInfo
		{
			get
			{
				if(dbInfo == null)
					throw new ArgumentNullException("DatabaseInfo");
				return dbInfo;
			}
			set
			{
				dbInfo = value;
			}
		}

		#endregion

		#region METHODS

		public abstract string Format(Sql.QueryId queryId, params object[] args);

		#region IQueryFormatter Members

		public string GetQuery(Sql.QueryId queryId)
		{
			return Sql.GetQuery(this.DatabaseInfo, queryId);
		}

		public string BuildCommaDelimmetedStringFromArray(int[] idList)
		{
			StringBuilder sb = new StringBuilder();
			foreach(int i in idList)
			{
				sb.Append(i);
				sb.Append(",");
			}
			// Drops the trailing comma. With an empty array the builder is empty and nothing is
			// removed.
			if(sb.Length > 0)
				sb.Remove(sb.Length - 1, 1);

			return sb.ToString();
		}

		public string BuildCommaDelimmetedStringFromDataTable(DataTable idList)
		{
			StringBuilder sb = new StringBuilder();
			foreach(DataRow row in idList.Rows)
			{
				sb.Append(Convert.ToInt32(row[0]));
				sb.Append(",");
			}
			if(sb.Length > 0)
				sb.Remove(sb.Length - 1, 1);

			return sb.ToString();
		}

		public object[] BuildObjectArrayFromDataTable(DataTable idList)
		{
			ArrayList sb = new ArrayList();
			foreach(DataRow row in idList.Rows)
			{
				// Only the first column of each row is read, and a DBNull there makes
				// Convert.ToInt32 throw.
				sb.Add(Convert.ToInt32(row[0]));
			}

			return sb.ToArray();
		}

		public string BuildQuestionMarkStringByNumber(int count)
		{
			string sb = "";
			for(;count > 0; count--)
			{
				sb += "?,";
			}
			// Example: count 3 gives "?,?,?," trimmed to "?,?,?". With count 0 the result is an
			// empty string.
			return sb.TrimEnd(',');
		}

		#endregion
		#endregion
	}
}
