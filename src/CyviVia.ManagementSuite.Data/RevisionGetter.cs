/*
 * Names one stored Exportable (its table and Guid) whose revision another core asks for before it
 * synchronizes the record (013's CoreRequest.GetRevisions). GetRevision answers the stored revision,
 * or null when this core holds no such record.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;

namespace CyviVia.ManagementSuite.Data
{
	public class RevisionGetter
	{
		public string TableName;
		public string Guid;

		public RevisionGetter()
		{
		}

		public int? GetRevision()
		{
			if (TableName == null || !Regex.IsMatch(TableName, @"^\w+$"))
				return null;
			DataRow row = DB.db.ExecuteRowP(String.Format("SELECT Revision FROM {0} WHERE Guid = ?", TableName), Guid);
			return row == null ? (int?)null : Convert.ToInt32(row["Revision"]);
		}
	}
}
