/*
 * Chooses the query formatter for a linked-server setup: Oracle when the rollup database reports
 * IsOracle, SQL Server otherwise.
 */
using CyviVia.ManagementSuite.Database;


namespace CyviVia.Scheduler.GlobalScheduler.Synchronization
{
	/// <summary>
	/// Summary description for QueryFormatter.
	/// </summary>
	public class QueryFormatter
	{
		#region METHODS

		/// <summary>
		/// Reading RollupDatabase throws ArgumentNullException when dbInfo holds none.
		/// </summary>
		public static IQueryFormatter GetFormatter(DatabaseInfo dbInfo)
		{
			if(dbInfo.RollupDatabase.IsOracle == true)
			{
				return new OracleQueryFormatter(dbInfo);
			}
			else
			{
				return new SqlServerQueryFormatter(dbInfo);
			}
		}

		#endregion
	}
}
