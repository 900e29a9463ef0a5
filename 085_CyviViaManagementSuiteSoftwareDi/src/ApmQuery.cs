/*
 * Finds the machines behind scheduled-query and device-group targets, and loads directory server
 * rows. ResolveDbQueryMachines first picks the console user whose view applies to the query's
 * task, then lets APMAPI run the query as that user.
 */
using System.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Apm
{
	public class ApmQuery
	{
		public static int ResolveDbQueryMachines( CyviViaDatabase database, int dbQueryId, out int[] computerIds)
		{
			string sqlQuery = "select t.ScopeUser_Idn from LD_TASK t, ScheduledQueries q where t.LD_TASK_IDN = q.LD_TASK_IDN and q.Query_Idn = ? ";
			int consoleUserId = database.ExecuteScalarP(sqlQuery, new object[] { dbQueryId });
			// ScopeUser_Idn takes precedence, and ConsoleUser_Idn is read only when it is not
			// positive. Example: scope 0 and console 5 gives 5; both 0 gives -1, which is passed
			// on as the root scope.
			if(consoleUserId <=0)
			{
				sqlQuery = "select t.ConsoleUser_Idn from LD_TASK t, ScheduledQueries q where t.LD_TASK_IDN = q.LD_TASK_IDN and q.Query_Idn = ? ";
				consoleUserId = database.ExecuteScalarP(sqlQuery, new object[] { dbQueryId });
			}
			// Always view everything at the root scope
			consoleUserId = (consoleUserId > 0)?consoleUserId:-1;
			
			return APMAPI.ResolveDbQueryMachines( database, dbQueryId, consoleUserId, out computerIds);
		}

		public static DataTable LoadServers( CyviViaDatabase database)
		{
			return  APMAPI.LoadServers(database);
		}

		public static DataTable LoadServer( CyviViaDatabase database, int apmLdapServerDbId)
		{
			const string selectedColumns = "SELECT * FROM APM_LDAP_SERVER \r\n"
                + "                WHERE APM_LDAP_SERVER.APM_LDAP_SERVER_IDN = ?";
			// Returns every column of the matching server row; an unknown id gives an empty table.
			return database.ExecuteDataTableP(selectedColumns, apmLdapServerDbId);
		}

		public static int ResolveDeviceGroupMachines( CyviViaDatabase database, int groupId, out int[] computerIds)
		{
			return APMAPI.ResolveDeviceGroupMachines( database, groupId, out computerIds);
		}
	}
}
