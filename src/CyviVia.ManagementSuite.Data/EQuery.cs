/*
 * A saved inventory query: one Query row, with the time its target list was last resolved.
 */
using System;

namespace CyviVia.ManagementSuite.Data
{
	public class EQuery : Exportable
	{
		[EColumn] public DateTime LastResolvedDate;

		public override string TableName
		{
			get { return "Query"; }
		}

		public static void UpdateLastResolvedDate(int queryIdn)
		{
			DB.db.ExecuteNonQueryP("UPDATE Query SET LastResolvedDate = ? WHERE Query_Idn = ?", DateTime.Now, queryIdn);
		}
	}
}
