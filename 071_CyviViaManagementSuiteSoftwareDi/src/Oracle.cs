/*
 * Holds Oracle-flavoured SQL text as static strings on a subclass of GenericSql. Slots in braces
 * are filled by string.Format before execution, while each ? is an OLE DB positional parameter
 * bound in order.
 */
using CyviVia.ManagementSuite.Data;
using System.Data.OleDb;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	/// <summary>
	/// Contains Sql statements that are specific to Oracle databases
	/// </summary>
	public class Oracle : GenericSql
	{
        public Oracle()
        {
		}

        /// <summary>
        /// One row is inserted for each COMPUTER row whose id is in the {0} list, with the five ?
        /// values bound in order as task id, status, return code, custom message and policy user
        /// id.
        /// </summary>
        public static string DelegatedStatusMachineInsert = "insert into DelegatedStatus select 1 as DELEGATEDSTATUS_IDN, ? as DELEGATEDTASK_IDN, COMPUTER_IDN, ? as MACHINESTATUS, ? as MACHINERETCODE, sysdate as STATUSTIME, ? as CUSTOMMESSAGE, ? as APM_POLICY_USERS_IDN from COMPUTER where COMPUTER_IDN in ({0})";
        public static string ProxyTaskGetById = "select ld_task_idn, pmfUrl, pmfHash from proxytask{0} where ld_task_idn = ?";
        public static string ProxyTaskAdd = "insert into proxytask{0} (ld_task_idn, pmfUrl, pmfHash, core) values ({1}, ?, ?, ?)";
        public static string ProxyTaskDelete = "delete from proxytask{0} where ld_task_idn = ?";
        /// <summary>
        /// (+) is Oracle outer-join syntax, so servers with no IP limit rows still appear, with
        /// null start and end addresses.
        /// </summary>
        public static string GetAllPreferredServerNamesAndIPAddressRanges = "select ServerName, StartingIPAddress, EndingIPAddress from PreferredServer, PreferredServerIPLimit WHERE PreferredServer.PreferredServer_Idn = PreferredServerIPLimit.PreferredServer_Idn(+) order by ServerName";	}
}
