/*
 * Formats Oracle linked-server queries by putting the link name in placeholder {0} and the
 * caller's arguments in {1} onward.
 */
using System;

namespace CyviVia.Scheduler.GlobalScheduler.Synchronization
{
	/// <summary>
	/// Summary description for OracleQueryFormatter.
	/// </summary>
	class OracleQueryFormatter : AbstractQueryFormatter
	{
		#region CONSTRUCTORS

		public OracleQueryFormatter(DatabaseInfo dbInfo) : base(dbInfo)
		{

		}
		#endregion

		#region METHODS

		public override string Format(Sql.QueryId queryId, params object[] args)
		{
			object[] linkName = null;
			// args is null only when null is passed explicitly. A call with no extra arguments
			// gets an empty array, and only the link name is filled in.
			if(args == null)
			{
				linkName = new object[1];
				linkName[0] = DatabaseInfo.LinkName;
			}
			else
			{
				linkName = new object[args.Length + 1];
				linkName[0] = DatabaseInfo.LinkName;
				if(args.Length > 0)
				{
					Array.Copy(args, 0, linkName, 1, args.Length);
				}
			}
			return String.Format(Sql.GetQuery(DatabaseInfo, queryId), linkName);
		}

		#endregion
	}
}
