/*
 * Formats SQL Server linked-server queries, whose four-part names need the link, database and
 * owner. These fill placeholders {0} to {2} and the caller's arguments shift to {3} onward, so
 * query text meant for this formatter numbers its extra placeholders from 3.
 */
using System;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.Scheduler.GlobalScheduler.Synchronization
{
	/// <summary>
	/// Summary description for QueryFormatter.
	/// </summary>
	class SqlServerQueryFormatter : AbstractQueryFormatter
	{
		#region CONSTRUCTORS

		public SqlServerQueryFormatter(DatabaseInfo dbInfo) : base(dbInfo)
		{

		}
		#endregion

		#region METHODS

		/// <summary>
		/// Formats the SQL returned by getQuery method
		/// </summary>
		/// <param name="queryId"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public override string Format(Sql.QueryId queryId, params object[] args)
		{
			object[] linkNameDatabaseNameOwner = null;
			if(args == null)
			{
				linkNameDatabaseNameOwner = new object[3];
				linkNameDatabaseNameOwner[0] = DatabaseInfo.LinkName;
				linkNameDatabaseNameOwner[1] = DatabaseInfo.DatabaseName;
				linkNameDatabaseNameOwner[2] = DatabaseInfo.DatabaseOwner;
			}
			else
			{
				linkNameDatabaseNameOwner = new object[args.Length + 3];
				linkNameDatabaseNameOwner[0] = DatabaseInfo.LinkName;
				linkNameDatabaseNameOwner[1] = DatabaseInfo.DatabaseName;
				linkNameDatabaseNameOwner[2] = DatabaseInfo.DatabaseOwner;
				
				if(args.Length > 0)
				{
					// Example: Format(id, "?,?") yields {link, database, owner, "?,?"}, so the
					// marker list lands in {3}. Reading DatabaseName or DatabaseOwner throws if
					// the schema lookup found nothing.
					Array.Copy(args, 0, linkNameDatabaseNameOwner, 3, args.Length);
				}
			}
			return String.Format(Sql.GetQuery(DatabaseInfo, queryId), linkNameDatabaseNameOwner);
		}

		#endregion
	}
}
