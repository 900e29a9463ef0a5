/*
 * Stores and reads the devices and directory (LDAP) objects that a task targets, using the
 * LD_TASK_MACHINE and LD_LDAP_TARGETS tables and their joins to device, network and OS tables.
 * Read methods build SQL with positional '?' placeholders, append a caller filter, and then append
 * a scope clause from TaskScope. Any parameter that scope clause needs is added last, so the
 * values line up with the placeholders, and one shared mapper turns every row into MACHINE_DATA.
 * Delete methods remove distribution log rows before task rows, because the log deletes find their
 * devices through subqueries on the task tables. Add methods check for an existing row before
 * inserting, so repeated adds leave one target per task and device or directory object. Status
 * methods count outcomes by MAC_STATUS and rewrite the status of device sets, one of them in
 * size-limited batches.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;

namespace CyviVia.ManagementSuite.Database.Tasks
{
    /// <summary>
    /// Summary description for TaskMachine.
    /// </summary>
    public class TaskMachine
    {
        /// <summary>
        /// Types of targets.
        /// </summary>
        public enum TargetSourceType { DeviceGroup = 3, SingleTarget = 4, StatusOnly = 5 };
        // The source of a target row that 037 adds for an unmanaged device (after the ones above).
        public enum DetailTypes { Unmanaged = 6 };

        /// <summary>
        /// Builds the Ldap scope and zone where clause.
        /// If no zones or scope exist then an empty string is returned.
        /// </summary>
        /// <param name="taskScope">The task scope.</param>
        /// <param name="ldapTargetsTableName">Name of the ldap targets table.</param>
        /// <returns>
        /// A where clause containing the scope and zone criteria.
        /// </returns>
        public static string GetLdapScopeAndZoneWhereClause(TaskScope taskScope, string ldapTargetsTableName)
        {
            // The scope subquery is what narrows the result. When TaskScope returns an empty
            // string the task has no scope or zone limits and nothing is appended.
            string computerSubQuery = taskScope.GetScopeComputerSubQuery();
            if (string.Empty == computerSubQuery)
            {
                return "";
            }
            else
            {
                // Rows whose Computer_IDN is NULL are kept, so directory objects not yet resolved
                // to a device still appear. The clause begins with ' and ', so it must follow an
                // existing WHERE condition. Example: table 'B' gives ' and (B.Computer_IDN is NULL
                // or B.Computer_Idn in (<subquery>))'. It adds no placeholder, so callers bind
                // nothing extra.
                return string.Format(" and ({0}.Computer_IDN is NULL or {0}.Computer_Idn in ({1}))", ldapTargetsTableName, computerSubQuery);
            }
        }

        /// <summary>
        /// Gets the machine scope and zone where clause.  
        /// If there are no zones and scope conditions then a null value and empty string are returned.
        /// </summary>
        /// <param name="taskScope">The task scope.</param>
        /// <param name="computerTableName">Name of the computer table.</param>
        /// <param name="p">The P.</param>
        /// <returns>A where clause containing scope and zone criteria</returns>
        public static string GetMachineScopeAndZoneWhereClause(TaskScope taskScope, string computerTableName, out object p)
        {
            // p receives the value the caller must bind for the clause's single '?'. It stays null
            // when no clause is produced, so callers test it before adding a parameter.
            string computerSubQuery = taskScope.GetScopeComputerSubQuery();
            if (string.Empty == computerSubQuery)
            {
                p = null;
                return "";
            }
            else
            {
                // The clause keeps every device of this scan type whatever the scope, plus every
                // device inside the scope subquery. Because its '?' is at the very end of the
                // text, p must be the last parameter the caller adds.
                p = new object();
                p = "Unmanaged Device";

                // Example: table 'C' gives ' and (C.SCANTYPE = ? or C.Computer_IDN in
                // (<subquery>))', with p bound to the scan type string.
                return string.Format(" and ({0}.SCANTYPE = ? or {0}.Computer_IDN in ({1}))", computerTableName, computerSubQuery);
            }

        }

        /// <summary>
        /// Gets the targeted ldap objects total count.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <returns></returns>
        public static int GetTargetedLdapObjectsCount(CyviViaDatabase database, int taskId)
        {
            // Only taskId is bound. This works because the LDAP scope clause never adds a
            // placeholder.
            string sql = "SELECT COUNT(*) FROM LD_LDAP_TARGETS A WHERE A.LD_TASK_IDN = ?";
            TaskScope scopeZone = new TaskScope(database, taskId);
            sql += GetLdapScopeAndZoneWhereClause(scopeZone, "A");
            return database.ExecuteScalarP(sql, taskId);
        }

        /// <summary>
        /// Gets the targeted machines.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <returns></returns>
        public static int GetTargetedMachinesCount(CyviViaDatabase database, int taskId)
        {
            // FilterParams keeps the SQL text and its parameter list together, so each value is
            // added in the same order as its '?' in the text.
            FilterParams filterParams = new FilterParams();
            object scopeScanType = null;
            // The inner join with Computer drops task rows whose device record no longer exists,
            // so only existing devices are counted.
            filterParams.SQL = "SELECT Count(A.Computer_Idn) FROM LD_TASK_MACHINE A, Computer C WHERE A.Computer_Idn = C.Computer_Idn and A.LD_TASK_IDN = ?";
            filterParams.AddParam(taskId);
            TaskScope scopeZone = new TaskScope(database, taskId);
            // taskId is already added, so the scope's scan type value goes second, matching the
            // order of the two '?' in the final text.
            filterParams.SQL += GetMachineScopeAndZoneWhereClause(scopeZone, "C", out scopeScanType);
            if (null != scopeScanType)
            {
                filterParams.AddParam(scopeScanType);
            }

            return database.ExecuteScalarP(filterParams.SQL, filterParams.Params);
        }

        /// <summary>
        /// Gets the machines.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <returns></returns>
        public static MACHINE_DATA[] GetMachinesWithLdapData(CyviViaDatabase database, int taskId)
        {
            // The empty filter reads every directory target of the task, limited only by scope,
            // through the LDAP-centred query.
            DataTable machineTable = GetLdapMachineTable(database, taskId, "");
            return DataTableToMachineData(machineTable);
        }

        /// <summary>
        /// Gets the static machines.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <returns></returns>
        public static MACHINE_DATA[] GetStaticMachines(CyviViaDatabase database, int taskId)
        {
            // Keeps devices that were added directly rather than through a directory object. The
            // 'is not null' test matters: in SQL, NOT IN against a list holding a NULL matches no
            // row, so unresolved LDAP targets would otherwise empty the result. The filter has no
            // placeholder, which fits the parameter list GetTaskMachineTable builds.
            string filter = string.Format("AND A.Computer_IDN NOT IN (SELECT Computer_IDN FROM LD_LDAP_TARGETS WHERE LD_TASK_IDN = {0} and Computer_IDN is not null)", taskId);
            DataTable machineTable = GetTaskMachineTable(database, taskId, filter);
            return DataTableToMachineData(machineTable);
        }

        /// <summary>
        /// Gets the single target machines.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <param name="singleTargetType">Type of the single target.</param>
        /// <returns></returns>
        public static MACHINE_DATA[] GetSingleTargetMachines(CyviViaDatabase database, int taskId, int singleTargetType)
        {
            // singleTargetType is written into the text as an integer, so no extra parameter is
            // needed. Example: 4 gives 'and A.Source_Type = 4'.
            string filter = string.Format("and A.Source_Type = {0}", singleTargetType);
            DataTable machineTable = GetTaskMachineTable(database, taskId, filter);
            return DataTableToMachineData(machineTable);
        }

        /// <summary>
        /// Gets the ldap single target machines.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <param name="singleTargetType">Type of the single target.</param>
        /// <returns></returns>
        public static MACHINE_DATA[] GetLdapSingleTargetMachines(CyviViaDatabase database, int taskId, int singleTargetType)
        {
            // Reads the task's directory objects with the given LDAP source type. No scope clause
            // is appended, and no device, network or OS table is joined.
            string sql = @"SELECT distinct A.USER_NAME, A.OBJECT_TYPE, B.* 
                            FROM APM_Policy_Users A, LD_LDAP_Targets B 
                            WHERE A.APM_Policy_Users_IDN = B.APM_Policy_Users_IDN
                            AND B.LD_Task_IDN = ? AND B.Ldap_Source_Type = ?";

            // Both ids are bound as strings, in the order of the two '?': task, then source type.
            object[] parameters = { taskId.ToString(), singleTargetType.ToString() };
            DataTable machineTable = database.ExecuteDataTableP(sql, parameters);
            return DataTableToMachineData(machineTable);
        }

        /// <summary>
        /// Gets the machines.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <returns></returns>
        public static MACHINE_DATA[] GetMachines(CyviViaDatabase database, int taskId)
        {
            // With an empty filter this returns every scoped device of the task.
            DataTable machineTable = GetTaskMachineTable(database, taskId, "");
            return DataTableToMachineData(machineTable);
        }

        /// <summary>
        /// Gets the task machine table.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public static DataTable GetTaskMachineTable(CyviViaDatabase database, int taskId, string filter)
        {
            // The query, the caller filter and the scope clause are put together in that order,
            // and each one's parameters are added in the same order.
            FilterParams filterParams = new FilterParams();
            object scopeScanType = null;
            // Inner joins to Computer, TCP and NetworkSoftware leave out any task device that
            // lacks a TCP row or a matching network software row. The text ends with the task
            // condition, so a filter starting with 'and' can follow it directly.
            filterParams.SQL = @"SELECT A.LD_Task_IDN, A.Computer_IDN, A.MAC_Status, A.MAC_RetCode, 
									A.MAC_Woke_Up, A.Source_Type, A.Source_Idn, 
									B.DeviceId, B.DisplayName, B.DeviceName, B.Type, B.ScanType, B.LoginName, B.NetwareAddr, B.InventoryServer,
									D.NICAddress, C.Address, C.SubNetMask, C.HostName, A.Custom_Message
									FROM LD_Task_Machine A, Computer B, TCP C, NetworkSoftware D
									WHERE A.Computer_IDN = B.Computer_IDN AND B.Computer_IDN = C.Computer_IDN AND C.Computer_IDN = D.Computer_IDN and C.NetworkSoftware_IDN = D.NetworkSoftware_IDN AND A.LD_Task_IDN = ? ";

            // taskId binds the first '?'. The caller filter is appended as plain text and must
            // contain no placeholder, because no parameter is added for it.
            filterParams.AddParam(taskId);
            filterParams.SQL += filter;

            TaskScope scopeZone = new TaskScope(database, taskId);
            // The scope clause is appended after the filter, so its scan type value is added after
            // taskId, which keeps the placeholder order.
            filterParams.SQL += GetMachineScopeAndZoneWhereClause(scopeZone, "B", out scopeScanType);
            if (null != scopeScanType)
            {
                filterParams.AddParam(scopeScanType);
            }

            return database.ExecuteDataTableP(filterParams.SQL, filterParams.Params);
        }

        /// <summary>
        /// Gets the task machine with ldap data table.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public static DataTable GetTaskMachineWithLdapDataTable(CyviViaDatabase database, int taskId, string filter)
        {
            // Wraps the text filter in a FilterParams with no parameters, so both overloads share
            // one query path.
            FilterParams filterParams = new FilterParams();
            filterParams.SQL = filter;
            return GetTaskMachineWithLdapDataTable(database, taskId, filterParams);
        }

        /// <summary>
        /// Gets the task machine with ldap data table.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public static DataTable GetTaskMachineWithLdapDataTable(CyviViaDatabase database, int taskId, FilterParams filter)
        {
            // The caller's FilterParams is merged into this fresh one, so the caller's object is
            // never changed.
            FilterParams filterParams = new FilterParams();
            
             // Oracle uses the (+) outer join syntax and other databases use ANSI JOINs; both
             // select the same columns. In both, Operating_System and LD_LDAP_TARGETS are outer
             // joined, so a device with no OS data or no directory link still appears, with those
             // columns empty.
             if (database.IsOracle)
             {
                 filterParams.SQL = @"SELECT A.LD_Task_IDN, A.Computer_IDN, A.MAC_Status, A.MAC_RetCode, 
                                                A.MAC_Woke_Up, A.Source_Type, A.Source_Idn, 
                                                B.DeviceId, B.DisplayName, B.DeviceName, B.Type, B.ScanType, B.LoginName, B.NetwareAddr, B.InventoryServer,
                                                D.NICAddress, C.Address, C.SubNetMask, C.HostName, A.Custom_Message,
                                                L.APM_Policy_Users_IDN,
                                                L.LDAP_SOURCE_TYPE, L.LDAP_SOURCE_IDN,
                                                O.OSType, O.Version
                                                FROM LD_Task_Machine A, Computer B, TCP C, NetworkSoftware D, LD_LDAP_TARGETS L, Operating_System O
                                                WHERE A.Computer_IDN = B.Computer_IDN AND B.Computer_IDN = L.Computer_IDN(+) AND B.Computer_IDN = C.Computer_IDN 
                                                AND C.Computer_IDN = D.Computer_IDN AND C.NetworkSoftware_IDN = D.NetworkSoftware_IDN AND B.Computer_IDN = O.Computer_IDN(+)
                                                AND A.LD_Task_IDN = ?";
             }
             else
             {
                 filterParams.SQL = @"SELECT A.LD_Task_IDN, A.Computer_IDN, A.MAC_Status, A.MAC_RetCode, 
                                                A.MAC_Woke_Up, A.Source_Type, A.Source_Idn, 
                                                B.DeviceId, B.DisplayName, B.DeviceName, B.Type, B.ScanType, B.LoginName, B.NetwareAddr, B.InventoryServer,
                                                D.NICAddress, C.Address, C.SubNetMask, C.HostName, A.Custom_Message,
                                                L.APM_Policy_Users_IDN,
                                                L.LDAP_SOURCE_TYPE, L.LDAP_SOURCE_IDN,
                                                O.OSType, O.Version
                                                FROM LD_Task_Machine A
                                                         JOIN Computer B on A.Computer_IDN = B.Computer_IDN
                                                         JOIN TCP C on A.Computer_IDN = C.Computer_IDN
                                                         JOIN NetworkSoftware D  on A.Computer_Idn = D.Computer_IDN 
                                                            and C.NetworkSoftware_IDN = D.NetworkSoftware_IDN
                                                     LEFT OUTER JOIN Operating_System O on A.Computer_IDN = O.Computer_IDN
                                                     LEFT OUTER JOIN LD_LDAP_TARGETS L on B.Computer_IDN = L.Computer_IDN
                                                    WHERE  A.LD_Task_IDN = ?";
             }
             
             
            // Parameter order follows text order: taskId, then the filter's parameters, then the
            // scope value. A filter whose SQL and Params differ in count would shift every value
            // after it.
            filterParams.AddParam(taskId);
            // A null filter is allowed and adds neither text nor parameters.
            if (null != filter)
            {
                filterParams.SQL += filter.SQL;
                if (null != filter.Params)
                {
                    filterParams.AddParams(filter.Params);
                }
            }

            TaskScope scopeZone = new TaskScope(database, taskId);
            object scopeScanType = null;
            filterParams.SQL += GetMachineScopeAndZoneWhereClause(scopeZone, "B", out scopeScanType);
            if (null != scopeScanType)
            {
                filterParams.AddParam(scopeScanType);
            }

            return database.ExecuteDataTableP(filterParams.SQL, filterParams.Params);

        }

        /// <summary>
        /// Gets the ldap machine table.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public static DataTable GetLdapMachineTable(CyviViaDatabase database, int taskId, string filter)
        {
            // The LDAP scope clause is added after the caller filter, and it brings no parameter.
            string query = "";
            TaskScope scopeZone = new TaskScope(database, taskId);
            // Both branches start from LD_LDAP_TARGETS and outer join the task, device and TCP
            // rows, so directory objects with no resolved device are still returned, with empty
            // device fields. The task row is matched on both device and task, so another task's
            // status for the same device is not picked up.
            if (database.IsOracle)
            {
                query = @"SELECT A.USER_NAME, A.OBJECT_TYPE, B.*, C.*, D.DisplayName, D.Type, D.ScanType, F.Address, F.HostName
                        FROM APM_Policy_Users A, LD_LDAP_Targets B, LD_Task_Machine C, Computer D, TCP F 
                        WHERE A.APM_Policy_Users_IDN = B.APM_Policy_Users_IDN AND B.Computer_IDN = C.Computer_IDN(+) 
                        AND B.LD_Task_IDN = C.LD_Task_IDN(+) AND B.Computer_IDN = D.Computer_IDN(+)
                        AND D.Computer_IDN = F.Computer_IDN(+)
                        AND B.LD_Task_IDN = ?";
            }
            else
            {
                query = @"SELECT B.Computer_IDN, A.USER_NAME, A.OBJECT_TYPE, B.*, C.*, 
                                              D.DisplayName, D.Type, D.ScanType, F.Address, F.HostName  
                                            FROM APM_Policy_Users A 
                                               JOIN LD_LDAP_TARGETS B
                                                 on A.APM_Policy_Users_IDN = B.APM_Policy_Users_IDN 
                                               LEFT OUTER JOIN LD_Task_Machine C ON C.Computer_IDN = B.Computer_IDN
                                                 AND C.LD_Task_IDN = B.LD_Task_IDN
                                               LEFT OUTER JOIN Computer D ON B.Computer_IDN = D.COMPUTER_IDN
                                               LEFT OUTER JOIN TCP F ON D.Computer_IDN = F.COMPUTER_IDN
                                            WHERE B.LD_Task_IDN = ?";
            }

            // Only taskId is bound below, so the filter must be plain text with no placeholder.
            query += filter;
            query += GetLdapScopeAndZoneWhereClause(scopeZone, "B");
            return database.ExecuteDataTableP(query, taskId);
        }

        /// <summary>
        /// use GetTaskMachineTable
        /// </summary>
        /// <param name="database"></param>
        /// <param name="taskId"></param>
        /// <returns></returns>
        [Obsolete("Please call the GetTaskMachineTable method")]
        public static DataTable GetMachinesTable(CyviViaDatabase database, int taskId)
        {
            // Gives the same result as GetTaskMachineTable with an empty filter.
            return GetTaskMachineTable(database, taskId, "");
        }

        /// <summary>
        /// Removes the computer entry from the specified task's LDAP targeting
        /// setup - makes sure targeting criteria stays in tact, and just gets rid
        /// of the computer mapping
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <param name="computerId">The computer id.</param>
        protected static void UnlinkMachineFromLDAP(CyviViaDatabase database, int taskId, int computerId)
        {
            // For each directory object that links this device in this task, counts that object's
            // target rows in the task. Example: a group resolved to three devices has three rows
            // and gives RecordCount 3; an object resolved only to this device gives 1.
            string sql = "select count(APM_POLICY_USERS_IDN) as RecordCount, APM_POLICY_USERS_IDN from LD_LDAP_TARGETS where LD_TASK_IDN = ? and APM_POLICY_USERS_IDN in ( select APM_POLICY_USERS_IDN from LD_LDAP_TARGETS where LD_TASK_IDN = ? and COMPUTER_IDN = ?) group by APM_POLICY_USERS_IDN";
            string deleteSql = @"delete from LD_LDAP_TARGETS where LD_TASK_IDN = ? and COMPUTER_IDN = ?
                        and APM_POLICY_USERS_IDN = ?";
            string updateSql = @"update LD_LDAP_TARGETS set Computer_Idn = null
                        where LD_TASK_IDN = ? and APM_POLICY_USERS_IDN = ?";

            // The task id is bound twice, first for the outer query and then for the subquery, and
            // the device id comes last.
            object[] parameters = { taskId.ToString(), taskId.ToString(), computerId.ToString() };
            DataTable dt = database.ExecuteDataTableP(sql, parameters);

            if (dt != null && dt.Rows != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    int recordCount = Convert.ToInt32(row["RecordCount"]);
                    int apmPolicyId = Convert.ToInt32(row["APM_POLICY_USERS_IDN"]);
                    // With several rows, only the row linking this device is deleted, and the
                    // object's other devices stay. With a single row, that row is kept and only
                    // its device link is set to null, so the object still targets the task.
                    if (recordCount > 1)
                    {
                        parameters = new string[] { taskId.ToString(), computerId.ToString(), apmPolicyId.ToString() };
                        database.ExecuteNonQueryP(deleteSql, parameters);
                    }
                    else
                    {
                        parameters = new string[] { taskId.ToString(), apmPolicyId.ToString() };
                        database.ExecuteNonQueryP(updateSql, parameters);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the task machine.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <param name="objId">The obj id.</param>
        public static void DeleteTaskMachine(CyviViaDatabase database, int taskId, int objId)
        {
            // clean out the log
            string sql = "DELETE FROM DISTRIBUTIONTASKLOG WHERE LD_TASK_IDN = ? AND COMPUTER_IDN = ?";

            // taskId and objId fill the two placeholders in that order.
            database.ExecuteNonQueryP(sql, -1, taskId, objId);

            // edit APM_Policy_Users
            UnlinkMachineFromLDAP(database, taskId, objId);

            // Here the parameter order is device then task, the reverse of the log delete, to
            // match this statement's text.
            sql = "Delete from LD_TASK_MACHINE WHERE COMPUTER_IDN = ? and Ld_Task_Idn = ?";
            database.ExecuteNonQueryP(sql, -1, objId, taskId);

            // Runs after the task row is deleted, so the NOT IN subquery no longer sees this
            // task's link. The device is selected only if it is an unmanaged device and no task at
            // all still lists it. objId and the scan type string fill the two placeholders.
            sql = "select C.COMPUTER_IDN from COMPUTER C where C.COMPUTER_IDN = ? and C.SCANTYPE = ? and C.COMPUTER_IDN not in (select COMPUTER_IDN from LD_TASK_MACHINE)";
            Computer.DeleteComputersInSQL(database, sql, objId, "Unmanaged Device");
        }


        /// <summary>
        /// Deletes the task machines.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        public static void DeleteTaskMachines(CyviViaDatabase database, int taskId)
        {
            // The log is cleared through a subquery on LD_TASK_MACHINE. It must run before that
            // table's rows for the task are deleted, or the subquery would find nothing.
            string sql = @"DELETE FROM DISTRIBUTIONTASKLOG WHERE LD_TASK_IDN = ? " +
                            "AND COMPUTER_IDN IN (SELECT COMPUTER_IDN FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ?)";

            database.ExecuteNonQueryP(sql, -1, taskId, taskId);

            // Every directory target row of the task is removed outright, with no unlinking step.
            sql = "DELETE FROM LD_LDAP_TARGETS WHERE LD_TASK_IDN = ?";
            database.ExecuteNonQueryP(sql, -1, taskId);

            sql = "DELETE FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ?";
            database.ExecuteNonQueryP(sql, -1, taskId);
        }

        /// <summary>
        /// Deletes the task query machines.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <param name="type">The type.</param>
        /// <param name="queryId">The query id.</param>
        public static void DeleteTaskQueryMachines(CyviViaDatabase database, int taskId, int type, int queryId)
        {
            string sql;
            // Types 1 and 3 are matched against SOURCE_TYPE in LD_TASK_MACHINE, and type 2 against
            // LDAP_SOURCE_TYPE in LD_LDAP_TARGETS. Any other type deletes nothing.
            if (type == 1 || type == 3)
            {
                // The log delete reads the task rows that are about to be removed, so it runs
                // first.
                sql = @"DELETE FROM DISTRIBUTIONTASKLOG WHERE LD_TASK_IDN = ? " +
                                                "AND COMPUTER_IDN IN (SELECT COMPUTER_IDN FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? " +
                                                "AND SOURCE_TYPE = ? AND SOURCE_IDN = ?)";
                database.ExecuteNonQueryP(sql, -1, taskId, taskId, type, queryId);

                sql = @"DELETE FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? " +
                            "AND SOURCE_TYPE = ? " +
                            "AND SOURCE_IDN = ?";

                database.ExecuteNonQueryP(sql, -1, taskId, type, queryId);
                
            }
            else if (type == 2)
            {
                sql = @"DELETE FROM DISTRIBUTIONTASKLOG WHERE LD_TASK_IDN = ? " +
                                    "AND COMPUTER_IDN IN (SELECT COMPUTER_IDN FROM LD_LDAP_TARGETS WHERE LD_TASK_IDN = ? " +
                                    "AND LDAP_SOURCE_TYPE = ? AND LDAP_SOURCE_IDN = ?)";
                // Each of the three type 2 deletes selects its rows through LD_LDAP_TARGETS, so
                // that table is cleared last.
                database.ExecuteNonQueryP(sql, -1, taskId, taskId, type, queryId);

                // Only status-only rows are removed: TargetSourceType.StatusOnly is written into
                // the text as 5, so the placeholders stay task, task, type, query id.
                sql = @"DELETE FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? " +
                    "AND SOURCE_TYPE = " + Convert.ToInt32(TargetSourceType.StatusOnly) +
                    " AND COMPUTER_IDN   IN (SELECT COMPUTER_IDN FROM LD_LDAP_TARGETS WHERE LD_TASK_IDN = ? " +
                    "AND LDAP_SOURCE_TYPE = ? AND LDAP_SOURCE_IDN = ?)";
                    
                database.ExecuteNonQueryP(sql, -1, taskId, taskId, type, queryId);

                sql = @"DELETE FROM LD_LDAP_TARGETS " +
                      "WHERE LD_TASK_IDN = ? " +
                      "AND LDAP_SOURCE_TYPE = ? " +
                      "AND LDAP_SOURCE_IDN = ?";

                database.ExecuteNonQueryP(sql, -1, taskId, type, queryId);
            }
        }

        /// <summary>
        /// Removes the ldap object.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <param name="ldapObjectId">The ldap object id.</param>
        public static void RemoveLdapObject(CyviViaDatabase database, int taskId, int ldapObjectId)
        {
            // Collects the devices this directory object resolved to in the task. Rows with no
            // device have nothing to remove from the device list.
            string sql = "SELECT COMPUTER_IDN FROM LD_LDAP_TARGETS WHERE "
                            + "LD_TASK_IDN = ? AND APM_POLICY_USERS_IDN = ? AND COMPUTER_IDN IS NOT NULL";
            DataTable dt = database.ExecuteDataTableP(sql, taskId, ldapObjectId);
            if(dt != null)
            {
                // The rows are already loaded into a DataTable, so the target rows that
                // DeleteTaskMachine changes through UnlinkMachineFromLDAP do not affect this loop.
                foreach(DataRow row in dt.Rows)
                {
                    DeleteTaskMachine(database, taskId, Convert.ToInt32(row["COMPUTER_IDN"]));
                }
            }

            // Deletes the object's remaining target rows for the task, including any row that
            // UnlinkMachineFromLDAP kept with a null device.
            sql = "DELETE FROM LD_LDAP_TARGETS WHERE LD_TASK_IDN = ? AND APM_POLICY_USERS_IDN = ?";
            database.ExecuteNonQueryP(sql, -1, taskId, ldapObjectId);
        }

        /// <summary>
        /// Gets the task machine stats.
        /// </summary>
		/// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <param name="failed">The failed.</param>
        /// <param name="successful">The successful.</param>
        /// <param name="other">The other.</param>
        public static void GetTaskMachineStats(CyviViaDatabase database, int taskId, out int failed, out int successful, out int other)
        {
            FilterParams filterParams = new FilterParams();
            TaskScope scopeZone = new TaskScope(database, taskId);
            object scopeScanType;
            // The scope clause is built once and appended to all three statements. Its scan type
            // value, when present, is bound last each time, because the clause ends the text.
            string scopeFilter = GetMachineScopeAndZoneWhereClause(scopeZone, "C", out scopeScanType);

            // Failed counts rows in either FAILED or FAILED_DONTRETRY.
            string failSql = "SELECT COUNT(*) FROM LD_TASK_MACHINE L, COMPUTER C " +
		        "WHERE L.LD_TASK_IDN = ? AND L.COMPUTER_IDN = C.COMPUTER_IDN AND ( MAC_STATUS = ? or MAC_STATUS = ?)" + scopeFilter;
            string successSql = "SELECT COUNT(*) FROM LD_TASK_MACHINE L, COMPUTER C " +
		        "WHERE L.LD_TASK_IDN = ? AND L.COMPUTER_IDN = C.COMPUTER_IDN AND MAC_STATUS = ?" + scopeFilter;
            // Other covers everything except the two failed statuses and DONE, so the three counts
            // together cover every row with a non-null status. A NULL MAC_STATUS fails every
            // comparison and falls in none of them.
            string otherSql = "SELECT COUNT(*) FROM LD_TASK_MACHINE L, COMPUTER C " +
		        "WHERE L.LD_TASK_IDN = ? AND L.COMPUTER_IDN = C.COMPUTER_IDN AND MAC_STATUS <> ? AND MAC_STATUS <> ? " +
                "AND MAC_STATUS <> ?" + scopeFilter;

            filterParams.SQL = failSql;

            if (null != scopeScanType)
            {
                // All values are passed as strings except the scan type, in the order task,
                // status, status, scan type.
                filterParams.AddParams(taskId.ToString(), ((int)MACSTATUS.FAILED).ToString(),
                    ((int)MACSTATUS.FAILED_DONTRETRY).ToString(), scopeScanType);
            }
            else
            {
                filterParams.AddParams(taskId.ToString(), ((int)MACSTATUS.FAILED).ToString(),
                    ((int)MACSTATUS.FAILED_DONTRETRY).ToString());
            }

            failed = database.ExecuteScalarP(filterParams.SQL, 0, filterParams.Params);
            
            // The parameter list is rebuilt for each statement after Reset, because each statement
            // has a different number of placeholders.
            filterParams.Reset();
            filterParams.SQL = successSql;
            if (null != scopeScanType)
            {
                filterParams.AddParams(taskId.ToString(), ((int)MACSTATUS.DONE).ToString(), scopeScanType);
            }
            else
            {
                filterParams.AddParams(taskId.ToString(), ((int)MACSTATUS.DONE).ToString());
            }
   
            successful = database.ExecuteScalarP(filterParams.SQL, 0, filterParams.Params);

            filterParams.Reset();
            filterParams.SQL = otherSql;
            if (null != scopeScanType)
            {
                filterParams.AddParams(taskId.ToString(),
                                ((int)MACSTATUS.FAILED).ToString(),
                                ((int)MACSTATUS.FAILED_DONTRETRY).ToString(),
                                ((int)MACSTATUS.DONE).ToString(), scopeScanType);
            }
            else
            {
                filterParams.AddParams(taskId.ToString(),
                                ((int)MACSTATUS.FAILED).ToString(),
                                ((int)MACSTATUS.FAILED_DONTRETRY).ToString(),
                                ((int)MACSTATUS.DONE).ToString());
            }
   
            other = database.ExecuteScalarP(filterParams.SQL, 0, filterParams.Params);
        }

        /// <summary>
        /// Gets the incomplete machine count.
        /// </summary>
		/// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <returns></returns>
        public static int GetIncompleteMachineCount(CyviViaDatabase database, int taskId)
        {
            // The list starts with taskId to match the first '?'. Each status then adds one value
            // and one 'MAC_STATUS = ?' term.
            ArrayList incompleteStatuses = new ArrayList();

            incompleteStatuses.Add(taskId.ToString());
            string statusCondition = "";
            // default(MACSTATUS) is the enum value 0. Example: four statuses build 'MAC_STATUS = ?
            // or MAC_STATUS = ? or MAC_STATUS = ? or MAC_STATUS = ?', and the list holds five
            // values: the task id and four status numbers.
            MACSTATUS[] incompleteStatusList =
                new MACSTATUS[] { MACSTATUS.ACTIVE, default(MACSTATUS), MACSTATUS.WORKING, MACSTATUS.DELAYED };
            foreach (MACSTATUS status in incompleteStatusList)
            {
                int doneInt = (int)status;
                incompleteStatuses.Add(doneInt.ToString());

                if (statusCondition.Length != 0)
                {
                    statusCondition += " or ";
                }
                statusCondition += "MAC_STATUS = ?";
            }

            // The OR terms are wrapped in parentheses so the task condition applies to all of
            // them. Unlike the stats method, no scope clause is added here.
            string sql = string.Format("SELECT COUNT(*) FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? AND ({0})", statusCondition);

            return database.ExecuteScalarP(sql, 0, (object[])incompleteStatuses.ToArray(typeof(object)));
        }

        /// <summary>
        /// Return the int value for the field
        /// </summary>
        /// <param name="row"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        protected static int GetColumnInt(DataRow row, string name)
        {
            // Every integer column that GetTaskMachineData reads goes through this helper to
            // RowUtility.
            return RowUtility.Int32(row, name);
        }

        /// <summary>
        /// Return the string value for the field
        /// </summary>
        /// <param name="row"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        protected static string GetColumnString(DataRow row, string name)
        {
            // Every string column that GetTaskMachineData reads goes through this helper to
            // RowUtility.
            return RowUtility.String(row, name);
        }

        /// <summary>
        /// Kept so old callers compile; it simply forwards to GetTaskMachineData.
        /// </summary>
        [Obsolete("Please use the GetTaskMachineData method instead")]
        public static MACHINE_DATA GetTaskMachineDataTurbo(DataRow row)
        {
            return GetTaskMachineData(row);
        }
        
        /// <summary>
        /// Returns a MACHINE_DATA pointer for the Task Machine
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static MACHINE_DATA GetTaskMachineData(DataRow row)
        {
            // This one mapper serves every query in this class, although their column sets differ.
            // GetTaskMachineTable has no LDAP, OS or user columns, and GetLdapSingleTargetMachines
            // has no network columns, so the helpers are asked for columns that a row may not
            // have.
            MACHINE_DATA machineData = new MACHINE_DATA();
            machineData.taskid = GetColumnInt(row, "LD_TASK_IDN");
            machineData.objid = GetColumnInt(row, "COMPUTER_IDN");

            machineData.iStatus = GetColumnInt(row, "MAC_STATUS");
            machineData.iRetCode = GetColumnInt(row, "MAC_RETCODE");
            machineData.iWokeUp = GetColumnInt(row, "MAC_WOKE_UP");

            // dwInfoMask is set with all 32 bits on, for every row, whatever columns the row
            // actually carried.
            machineData.dwInfoMask = 0xffffffff;
            machineData.szDisplayName = GetColumnString(row, "DISPLAYNAME");
            machineData.szDeviceID = GetColumnString(row, "DEVICEID");
            // ADDRESS is passed through IpAddressString.Unpad before it is stored.
            machineData.szIP = IpAddressString.Unpad(GetColumnString(row, "ADDRESS"));
            machineData.szIPSubnetMask = GetColumnString(row, "SUBNETMASK");
            machineData.szIPX = GetColumnString(row, "NETWAREADDR");
            machineData.szHostName = GetColumnString(row, "HOSTNAME");
            machineData.szNetBIOSName = GetColumnString(row, "DEVICENAME");
            machineData.szMACAddress = GetColumnString(row, "NICADDRESS");
            machineData.szInventoryServer = GetColumnString(row, "INVENTORYSERVER");
            machineData.szLoginName = GetColumnString(row, "LOGINNAME");
            machineData.szType = GetColumnString(row, "TYPE");
            machineData.customMessage = GetColumnString(row, "CUSTOM_MESSAGE");
            machineData.szScanType = GetColumnString(row, "SCANTYPE");
            machineData.sourceType = GetColumnInt(row, "SOURCE_TYPE");
            machineData.sourceId = GetColumnInt(row, "SOURCE_IDN");

            // ldap
            machineData.ldapSourceType = GetColumnInt(row, "LDAP_SOURCE_TYPE");
            // These LDAP columns come from LD_LDAP_TARGETS and APM_Policy_Users, so only the LDAP
            // queries and GetTaskMachineWithLdapDataTable supply them.
            machineData.ldapSourceId = GetColumnInt(row, "LDAP_SOURCE_IDN");
            machineData.apmPolicyUserId = GetColumnInt(row, "APM_POLICY_USERS_IDN");
            machineData.apmPolicyUserObjectName = GetColumnString(row, "USER_NAME");
            // OBJECT_TYPE is cast straight to LDAP_OBJECT_TYPE with no range check.
            machineData.apmPolicyUserType = (LDAP_OBJECT_TYPE)GetColumnInt(row, "OBJECT_TYPE");
		 	
			//OS Type
			machineData.szOSType = GetColumnString(row, "OSTYPE");
            machineData.szOSVersion = GetColumnString(row, "VERSION");

            return machineData;
        }

        /// <summary>
        /// Creates an array of machine_data data structure from the task machine table. columns
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static MACHINE_DATA[] DataTableToMachineData(DataTable table)
        {
            // A null table gives an empty array, never null, so callers can always loop over the
            // result.
            if (null == table)
            {
                return new MACHINE_DATA[0];
            }
            ArrayList arrayList = new ArrayList();
            foreach (DataRow row in table.Rows)
            {
                MACHINE_DATA data = GetTaskMachineData(row);
                arrayList.Add(data);
            }

            // The array keeps the table's row order.
            return (MACHINE_DATA[])arrayList.ToArray(typeof(MACHINE_DATA));
        }

        /// <summary>
        /// Adds the specified ldap objects to the task.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <param name="apmPolicyUserIds">The apm policy user ids.</param>
        public static void AddLdapObjects(CyviViaDatabase database, int taskId, int[] apmPolicyUserIds)
        {
            // Each id goes through AddLdapObject, which skips ids already targeted, so duplicates
            // in the array leave one row.
            foreach (int apmPolicyUserId in apmPolicyUserIds)
            {
                AddLdapObject(database, taskId, apmPolicyUserId);
            }
        }

        /// <summary>
        /// Applies the source-aware AddLdapObject overload to each id, all with the same source
        /// type and source id.
        /// </summary>
        public static void AddLdapObjects(int sourceTypeSingleTarget, CyviViaDatabase database, int taskId, int[] apmPolicyUserIds, int sourceType, int sourceId)
        {
            foreach (int apmPolicyUserId in apmPolicyUserIds)
            {
                // An id already targeted is updated only under the single target rule in
                // AddLdapObject.
                AddLdapObject(sourceTypeSingleTarget, database, taskId, apmPolicyUserId, sourceType, sourceId);
            }
        }

        /// <summary>
        /// Adds the selected ldap object to the task.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <param name="apmPolicyUserId">The apm policy user id.</param>
        public static void AddLdapObject(CyviViaDatabase database, int taskId, int apmPolicyUserId)
        {
            // Counts first and inserts only when the count is zero, so there is one target row per
            // directory object and task. The new row has no device.
            string sql = @"SELECT COUNT(APM_POLICY_USERS_IDN) FROM LD_LDAP_TARGETS WHERE 
                             APM_POLICY_USERS_IDN = ? AND LD_TASK_IDN = ?";
            int count = database.ExecuteScalarP(sql, apmPolicyUserId, taskId);

            if (count <= 0)
            {
                sql = "INSERT INTO LD_LDAP_TARGETS (APM_POLICY_USERS_IDN, LD_TASK_IDN) VALUES (?, ?)";
                database.ExecuteNonQueryP(sql, -1, apmPolicyUserId, taskId);
            }
        }

        /// <summary>
        /// Same as the overload above, but it also records where the target came from. A new object
        /// gets a row with its source type and id. An existing row is changed only when sourceType
        /// equals sourceTypeSingleTarget, so a single-target add takes over the source while other
        /// sources leave it unchanged. Example: with sourceTypeSingleTarget 4, sourceType 4 updates
        /// an existing row and sourceType 3 does nothing.
        /// </summary>
        public static void AddLdapObject(int sourceTypeSingleTarget, CyviViaDatabase database, int taskId, int apmPolicyUserId, int sourceType, int sourceId)
        {
            string sql = @"SELECT COUNT(APM_POLICY_USERS_IDN) FROM LD_LDAP_TARGETS WHERE 
                             APM_POLICY_USERS_IDN = ? AND LD_TASK_IDN = ?";
            int count = database.ExecuteScalarP(sql, apmPolicyUserId, taskId);

            if (count <= 0)
            {
                sql = "INSERT INTO LD_LDAP_TARGETS (APM_POLICY_USERS_IDN, LD_TASK_IDN, LDAP_SOURCE_TYPE, LDAP_SOURCE_IDN) VALUES (?, ?, ?, ?)";
                database.ExecuteNonQueryP(sql, -1, apmPolicyUserId, taskId, sourceType, sourceId);
            }
            else
            {
                if (System.Convert.ToInt32(sourceType) == sourceTypeSingleTarget)
                {
                    sql = "UPDATE LD_LDAP_TARGETS SET LDAP_SOURCE_TYPE = ?, LDAP_SOURCE_IDN = ? " +
                                  "WHERE APM_POLICY_USERS_IDN = ? AND LD_TASK_IDN = ? ";
                    database.ExecuteNonQueryP(sql, -1, sourceType, sourceId, apmPolicyUserId, taskId);
                }
            }
        }

        /// <summary>
        /// Adds the selected computers to the task.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <param name="computerId">The computer id.</param>
        public static void AddComputerToTask(CyviViaDatabase database, int taskId, int computerId)
        {
            // Checks for an existing row first, so adding the same device twice leaves one row
            // with its current status.
            string sql = "SELECT COUNT(LD_TASK_IDN) FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? AND COMPUTER_IDN = ?";
            int exists = database.ExecuteScalarP(sql, taskId, computerId);
            if (0 == exists)
            {
                sql = "Insert into LD_TASK_MACHINE (Ld_Task_Idn, " +
                    "COMPUTER_IDN, Mac_Status, Mac_Retcode, Mac_Woke_Up, " +
                    "Source_Type, Source_Idn) " +
                    "values (?, ?, ?, ?, ?, ?, ?)";

                // A new target starts as WAITING, with return code and woke-up flag 0, source type
                // SingleTarget (4) and source id 0.
                database.ExecuteNonQueryP(sql, -1, taskId, computerId,
                    Convert.ToInt32(MACSTATUS.WAITING), 0, 0, (int)TaskMachine.TargetSourceType.SingleTarget, 0);
            }
        }

        /// <summary>
        /// Adds the selected multiple computer ids to the task.  Faster and more direct than passing a dataset of computer records 
        /// and processing all the fields.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <param name="computerIds">The computer ids.</param>
        public static void AddComputersToTask(CyviViaDatabase database, int taskId, int[] computerIds)
        {
            // get the current list of machines being targeted by this task
            DataTable table = database.ExecuteDataTableP("Select * from LD_TASK_MACHINE where LD_TASK_IDN = ? order by COMPUTER_IDN", taskId);
            // The task's existing rows are loaded so each new id can be checked in memory instead
            // of by one query per id. BeginLoadData suspends notifications, index upkeep and
            // constraints until EndLoadData.
            table.BeginLoadData();
            int statusWaiting = Convert.ToInt32(MACSTATUS.WAITING);

            foreach (int computerId in computerIds)
            {
                // see if this computer id is already a target
                table.DefaultView.Sort = "Computer_Idn";
                // DataView.Find searches the sort key and returns -1 when the id is not there.
                int found = table.DefaultView.Find(computerId);
                if (-1 == found)
                {
                    // The values fill the first five columns of the loaded table by position, so
                    // they depend on the table starting with task id, device id, status, return
                    // code and woke-up flag.
                    table.Rows.Add(new Object[] { taskId, computerId, statusWaiting, 0, 0 });
                }
            }
            table.EndLoadData();

            // Need to set the insert statment manually to avoid having problems 
            // when the old database does not have the new fields.
            OleDbCommand command = new OleDbCommand();
            // Source type 4 and source id 0 are literals in the text. Only the five mapped columns
            // are bound, and each takes its value from the row column named as its source column.
            command.CommandText = "Insert into LD_TASK_MACHINE (Ld_Task_Idn, " +
                    "COMPUTER_IDN, Mac_Status, Mac_Retcode, Mac_Woke_Up, " +
                    "Source_Type, Source_Idn) " +
                    "values (?, ?, ?, ?, ?, 4, 0)";
            command.Parameters.Add("@Ld_Task_Idn", OleDbType.Integer, 4, "Ld_Task_Idn");
            command.Parameters.Add("@COMPUTER_IDN", OleDbType.Integer, 4, "COMPUTER_IDN");
            command.Parameters.Add("@Mac_Status", OleDbType.Integer, 4, "Mac_Status");
            command.Parameters.Add("@Mac_Retcode", OleDbType.Integer, 4, "Mac_Retcode");
            command.Parameters.Add("@Mac_Woke_Up", OleDbType.Integer, 4, "Mac_Woke_Up");
            // InsertDataTable receives the table, holding both the loaded rows and the new ones,
            // together with this insert command.
            database.InsertDataTable(table, command);
        }

        /// <summary>
        /// Adds the selected multiple computer ids to the task.  Faster and more direct than passing a dataset of computer records
        /// and processing all the fields.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <param name="computerIds">The computer ids.</param>
        /// <param name="sourceType">Type of the source.</param>
        /// <param name="sourceId">The source id.</param>
        public static void AddComputersToTask(CyviViaDatabase database, int taskId, int[] computerIds, int sourceType, int sourceId)
        {
            // Performs the same in-memory duplicate check as the overload above and also records
            // or replaces each target's source.
            DataTable table = database.ExecuteDataTableP("Select * from LD_TASK_MACHINE where LD_TASK_IDN = ? order by COMPUTER_IDN", taskId);
            table.BeginLoadData();
            int statusWaiting = Convert.ToInt32(MACSTATUS.WAITING);
            foreach (int computerId in computerIds)
            {
                // see if this computer id is already a target
                table.DefaultView.Sort = "Computer_Idn";
                int found = table.DefaultView.Find(computerId);
                if (-1 == found)
                {
                    // Eleven values are placed by table column position. Status time, return code
                    // message, custom message and policy user id start as DBNull, and the source
                    // type and id come last.
                    table.Rows.Add(new Object[] { taskId, computerId, statusWaiting, 0, 0, DBNull.Value, DBNull.Value,
                        DBNull.Value, DBNull.Value, sourceType, sourceId });
                }
                else if (Convert.ToInt32(table.Rows[found]["SOURCE_TYPE"]) != Convert.ToInt32(TargetSourceType.SingleTarget))
                {
                    table.Rows[found]["Source_Type"] = sourceType;
                    table.Rows[found]["Source_Idn"] = sourceId;
                }
            }
            table.EndLoadData();



            // Need to set the insert statment manually to avoid having problems 
            // when the old database does not have the new fields.
            OleDbCommand command = new OleDbCommand();
            // Parameters read their values from the row's named source columns, so the insert does
            // not depend on the order of the table's columns.
            command.CommandText = "Insert into LD_TASK_MACHINE (Ld_Task_Idn, COMPUTER_IDN, Mac_Status, Mac_Retcode, Mac_Woke_Up, STATUS_TIME, RETCODE_MESSAGE, CUSTOM_MESSAGE, " +
												"APM_POLICY_USERS_IDN, SOURCE_TYPE, SOURCE_IDN) values (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ? )";
            command.Parameters.Add("@Ld_Task_Idn", OleDbType.Integer, 4, "Ld_Task_Idn");
            command.Parameters.Add("@COMPUTER_IDN", OleDbType.Integer, 4, "COMPUTER_IDN");
            command.Parameters.Add("@Mac_Status", OleDbType.Integer, 4, "Mac_Status");
            command.Parameters.Add("@Mac_Retcode", OleDbType.Integer, 4, "Mac_Retcode");
            command.Parameters.Add("@Mac_Woke_Up", OleDbType.Integer, 4, "Mac_Woke_Up");
            command.Parameters.Add("@STATUS_TIME", OleDbType.DBDate, 4, "STATUS_TIME");
            command.Parameters.Add("@RETCODE_MESSAGE", OleDbType.VarChar, 1024, "RETCODE_MESSAGE");
            command.Parameters.Add("@CUSTOM_MESSAGE", OleDbType.VarChar, 1024, "CUSTOM_MESSAGE");
            command.Parameters.Add("@APM_POLICY_USERS_IDN", OleDbType.Integer, 4, "APM_POLICY_USERS_IDN");
            command.Parameters.Add("@SOURCE_TYPE", OleDbType.Integer, 4, "SOURCE_TYPE");
            command.Parameters.Add("@SOURCE_IDN", OleDbType.Integer, 4, "SOURCE_IDN");


            // This update carries the changed source type and id for rows that already existed.
            // Its parameters follow the order of its four '?': source type, source id, task,
            // device.
            OleDbCommand updateCommand = new OleDbCommand();
            updateCommand.CommandText = "UPDATE LD_TASK_MACHINE SET SOURCE_TYPE = ?, SOURCE_IDN = ? WHERE LD_TASK_IDN = ? AND COMPUTER_IDN = ?";
            updateCommand.Parameters.Add("@SOURCE_TYPE", OleDbType.Integer, 4, "SOURCE_TYPE");
            updateCommand.Parameters.Add("@SOURCE_IDN", OleDbType.Integer, 4, "SOURCE_IDN");
            updateCommand.Parameters.Add("@LD_TASK_IDN", OleDbType.Integer, 4, "LD_TASK_IDN");
            updateCommand.Parameters.Add("@COMPUTER_IDN", OleDbType.Integer, 4, "COMPUTER_IDN");

            // Both commands are handed over together, so new rows and changed rows are written in
            // one call.
            database.InsertDataTable(table, command, updateCommand);
        }

        /// <summary>
        /// The join with COMPUTER counts only task rows whose device still exists.
        /// </summary>
        public static int GetMachineCountBySourceType(CyviViaDatabase database, int taskId, int sourceType)
        {
            string sql = "select count(A.COMPUTER_IDN) from LD_TASK_MACHINE A, COMPUTER B " +
                        "where A.COMPUTER_IDN = B.COMPUTER_IDN and ld_task_idn = ? and source_type = ?";

            return database.ExecuteScalarP(sql, 0, taskId, sourceType);
        }

        public static bool IsTaskMachineSucceeded(CyviViaDatabase database, int taskId, int computerId)
        {
            string sql = string.Empty;
            object[] parameters = null;
            // For a delegated task the status is read from DelegatedStatus under the delegated
            // task id that TaskDelegation gives. Otherwise LD_TASK_MACHINE is read.
            if (TaskDelegation.IsDelegatedTask(taskId))
            {
                sql = "select count(*) from DelegatedStatus where DelegatedTask_IDN = ? and Computer_IDN = ? and MachineStatus = ?";
                parameters = new object[] {TaskDelegation.DelegatedTaskId(taskId), computerId, (int)MACSTATUS.DONE};
            }
            else
            {
                sql = "select count(*) from ld_task_machine where ld_task_idn = ? and computer_idn = ? and mac_status = ?";
                parameters = new object[] {taskId, computerId, (int)MACSTATUS.DONE};
            }
            // Returns true only when exactly one matching DONE row exists; zero rows, or more than
            // one, give false.
            return 1 == database.ExecuteScalarP(sql, parameters);
        }

        /// <summary>
        /// Gets the count of ldap objects targetted by the specified task based on the source type/target type.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="taskId">The task id.</param>
        /// <param name="sourceType">Type of the source.</param>
        /// <returns></returns>
        public static int GetLdapObjectCountBySourceType(CyviViaDatabase database, int taskId, int sourceType)
        {
            // count(distinct ...) counts each directory object once, even when it has several
            // target rows, one per resolved device.
            string sql = "select count(distinct (APM_POLICY_USERS_IDN)) from LD_LDAP_TARGETS " +
                        "where ld_task_idn = ? and ldap_source_type = ?";

            // Both values are bound as strings, task first.
            object[] parameters = { taskId.ToString(), sourceType.ToString() };
            return database.ExecuteScalarP(sql, 0, parameters);
        }

        /// <summary>
        /// Executes the processing machine status update.
        /// </summary>
		/// <param name="database">The database.</param>
        /// <param name="idList">The id list.</param>
        /// <param name="sqlFormat">The SQL format.</param>
        /// <param name="parameters">The parameters.</param>
        protected static void ExecuteProcessingMachineStatusUpdate(CyviViaDatabase database, string idList, string sqlFormat, ArrayList parameters)
        {
            // An empty list means there are no ids, so no statement runs. This keeps the final
            // call in UpdateProcessingMachines harmless when the last batch has just been sent.
            if (idList.Length == 0)
            {
                return;
            }

            // The trailing comma left while the caller builds the list is trimmed before the ids
            // go into the IN list. Example: '12,34,' gives '... COMPUTER_IDN in (12,34) ...'.
            string sql = string.Format(sqlFormat, idList.TrimEnd(new char[] { ',' }));
            database.ExecuteNonQueryP(sql, (object[])parameters.ToArray(typeof(object)));
        }

        /// <summary>
        /// Update setting all processing machines with the matching id values to the database to having the same specified status value.
        /// </summary>
		/// <param name="database">The database.</param>
        /// <param name="taskId">a task id to return machines from</param>
        /// <param name="computerIds">The computer ids.</param>
        /// <param name="status">The status.</param>
        /// <param name="retcode">The retcode.</param>
        public static void UpdateProcessingMachines(CyviViaDatabase database, int taskId, int[] computerIds, int status, int retcode)
        {
            // The three status values are written into the text, so only rows currently in one of
            // these statuses are changed; rows in other statuses keep theirs.
            string processingSetString = string.Format("{0}, {1}, {2}", 4, 0, 1);
            string sqlFormat = "update LD_TASK_MACHINE set MAC_STATUS = ?, MAC_RETCODE = ? where LD_TASK_IDN = ? and COMPUTER_IDN in ({0}) and MAC_STATUS in (" + processingSetString + ")";

            // The same three parameters (status, return code, task id) are reused for every batch,
            // because the ids go into the text rather than into placeholders.
            ArrayList parameters = new ArrayList(new string[] { status.ToString(), retcode.ToString(), taskId.ToString() });
            
            string idList = "";
            // Batching keeps each IN list to about 1000 characters. Example: five-digit ids take
            // six characters each with the comma, so the list passes 1000 at the 167th id, at 1002
            // characters, and is sent then.
            const int maxLineSize = 1000;

            foreach (int computerId in computerIds)
            {
                idList = idList + computerId.ToString() + ",";

                if (idList.Length > maxLineSize)
                {
                    ExecuteProcessingMachineStatusUpdate(database, idList, sqlFormat, parameters);
                    idList = "";
                }
            }

            // Sends the last partial batch, or does nothing when the list is empty.
            ExecuteProcessingMachineStatusUpdate(database, idList, sqlFormat, parameters);
        }

        /// <summary>
        /// Sets the waiting machines status.
        /// </summary>
		/// <param name="database">The database.</param>
        /// <param name="taskid">The taskid.</param>
        /// <param name="iStatus">The i status.</param>
        /// <param name="setStatusForAllMachines">if set to <c>true</c> [set status for all machines].</param>
        public static void SetWaitingMachinesStatus(CyviViaDatabase database, int taskid, MACSTATUS iStatus, bool setStatusForAllMachines)
        {
            // The arguments bind in order to the chosen statement's placeholders: the status, then
            // the task id and status-only source values. The waiting variant takes an extra 0
            // right after the first task id, so each call's argument order must follow its
            // statement's text.
            if (setStatusForAllMachines)
            {
                database.ExecuteNonQueryP(TasksSql.TaskMachineSql.UpdateAllMachineStatus, database.Timeout, iStatus, taskid, ThreadEnumTaskMachines.TaskMachineEnum.StatusOnlyMachineSource, taskid, ThreadEnumTaskMachines.TaskMachineEnum.StatusOnlyMachineSource, taskid);
            }
            else
            {
                database.ExecuteNonQueryP(TasksSql.TaskMachineSql.UpdateWaitingMachineStatus, database.Timeout, iStatus, taskid, 0, ThreadEnumTaskMachines.TaskMachineEnum.StatusOnlyMachineSource, taskid, ThreadEnumTaskMachines.TaskMachineEnum.StatusOnlyMachineSource, taskid);
            }
        }


        /// <summary>
        /// Sets the machines to any WAITING tasks are FAILED_RETRYING.  This way we abort waiting tasks without having 
        /// to query for each machine that is waiting
        /// </summary>
		/// <param name="database">The database.</param>
        /// <param name="ids">The ids.</param>
        /// <param name="iTaskId">The i task id.</param>
        public static void SetMachinesToFailedRetrying(CyviViaDatabase database, string ids, int iTaskId)
        {
            ArrayList idValues = new ArrayList();
            // ids is a comma-separated list, and null is treated as empty. Each part is trimmed
            // and kept only if it parses as an integer. Example: '12, x,34' gives '12,34'.
            foreach (string id in (ids ?? "").Split(','))
            {
                int value;
                if (int.TryParse(id.Trim(), out value))
                {
                    idValues.Add(value.ToString());
                }
            }
            string safeIds = string.Join(",", (string[])idValues.ToArray(typeof(string)));
            if (safeIds.Length == 0)
            {
                return;
            }

            FilterParams filterParams = new FilterParams();
            // The cleaned ids are written into the text, and the status and task id are bound to
            // the two placeholders in that order.
            filterParams.SQL = string.Format("update ld_task_machine set mac_status = ? where computer_idn in ({0}) and ld_task_idn = ?", safeIds);
            filterParams.AddParam((int)MACSTATUS.FAILED_RETRYING);
            filterParams.AddParam(iTaskId);
            database.ExecuteNonQueryP(filterParams.SQL, filterParams.Params);
        }
    }
}
