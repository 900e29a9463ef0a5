/*
 * Looks up the names of scheduled tasks that target a given LDAP or database query, through one
 * shared helper keyed by query type.
 */
using System;
using System.Collections;
using System.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class TargetedTasks : ITargetedTasks
	{
		/// <summary>
		/// Returns null rather than an empty array when no rows come back. Otherwise it returns
		/// each row's TASK_NAME as a string, in row order.
		/// </summary>
		protected string[] GetTasksByQuery( string connectionString, int queryType, int queryId )
		{
			DataTable dataTable = Data.TargetedTasksTable.GetTasksByQuery( connectionString, queryType, queryId );
			if( null == dataTable || null == dataTable.Rows || 0==dataTable.Rows.Count )
			{
				return null;
			}
			ArrayList taskNames = new ArrayList( dataTable.Rows.Count );
			foreach( DataRow dataRow in dataTable.Rows )
			{
				taskNames.Add( Convert.ToString( dataRow["TASK_NAME"] ));
			}

			return (string[])taskNames.ToArray(typeof (string));
		}

		public string[] GetTasksByLDAPQuery( string connectionString, int ldapQueryId )
		{
            // Query type 2 is used for the LDAP lookup.
            return GetTasksByQuery(connectionString, 2, ldapQueryId);
		}

		public string[] GetTasksByDatabaseQuery( string connectionString, int dbQueryId )
		{
            // Query type 1 is used for the database query lookup.
            return GetTasksByQuery(connectionString, 1, dbQueryId);
		}
	}
}
