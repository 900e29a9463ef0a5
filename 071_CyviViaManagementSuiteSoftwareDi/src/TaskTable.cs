/*
 * Reads and changes software-distribution tasks, their target devices, directory objects and
 * queries, their configurations and their statuses. Almost every instance method opens a fresh
 * database object from the shared provider inside a using block, runs one helper call or one
 * parameterized statement, and disposes it, so no connection is held between calls and no
 * transaction spans two methods. The static methods build their own provider from a connection
 * string instead of using an instance. Removal paths are layered: log rows go before target rows,
 * and task deletion clears command lines, content and files before the task row and, when allowed,
 * its configuration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Text;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
using DB = CyviVia.ManagementSuite.Data.DB;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	/// <summary>
	/// One instance wraps one provider; the connection string can be changed later through
	/// ConnectionString, and ConsoleUserIdn decides which tasks Get returns.
	/// </summary>
	public class TaskTable
	{
		/// <summary>
		/// Source of every per-call database object for instance methods; its connection string is
		/// also handed to the helper tables created during removal and deletion.
		/// </summary>
		private DatabaseProvider _provider;
	    /// <summary>
	    /// Owner id read by Get when it lists tasks; it stays zero until the setter is called.
	    /// </summary>
	    private int _consoleUserIdn;

        /// <summary>
        /// Reads and writes through to the provider, so a new value affects every later call,
        /// including the TaskLog, ApmCommandLines and other table objects built from it.
        /// </summary>
        public string ConnectionString
        {
            get { return _provider.ConnectionString; }
            set { _provider.ConnectionString = value; }
        }

        public int ConsoleUserIdn
        {
            get { return _consoleUserIdn; }
            set { _consoleUserIdn = value; }
        }

        /// <summary>
        /// Asks the database for its current time rather than the local clock, opening and
        /// disposing a database object on every read.
        /// </summary>
        public DateTime DatabaseDateNow
        {
            get
            {
                using ( Database.CyviViaDatabase db = _provider.Database )
                {
                    return ( db.DatabaseDateNow );
                }
            }
        }

		/// <summary>
		/// Creates the provider once; nothing connects until a method asks the provider for a
		/// database object.
		/// </summary>
		public TaskTable(string connectionString)
		{
            _provider = new DatabaseProvider(connectionString);
		}

        /// <summary>
        /// Count of directory objects targeted by the task, as returned by the task-machine helper.
        /// </summary>
        public int GetLdapObjectsInTaskCount(int taskId)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                return Database.Tasks.TaskMachine.GetTargetedLdapObjectsCount(db, taskId);
            }
        }

        /// <summary>
        /// Count of devices targeted by the task, from the same helper family as the
        /// directory-object count above.
        /// </summary>
        public int GetMachinesInTaskCount(int taskId)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                return Database.Tasks.TaskMachine.GetTargetedMachinesCount(db, taskId);
            }
        }

        /// <summary>
        /// Hands the whole id array to the helper in one call and forwards sourceType and sourceId
        /// unchanged; the overload below omits those two values.
        /// </summary>
        public void AddMachinesToTaskWithObjids(int taskIdn, int[] objIds, int sourceType, int sourceId)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                Database.Tasks.TaskMachine.AddComputersToTask(db, taskIdn, objIds, sourceType, sourceId);
            }
        }

        public void AddMachinesToTaskWithObjids(int taskIdn, int[] objIds)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                Database.Tasks.TaskMachine.AddComputersToTask(db, taskIdn, objIds);
            }
        }

        /// <summary>
        /// Single-device form of the add above, still using its own database object.
        /// </summary>
        public void AddMachineToTaskWithObjid(int taskIdn, int objId)
        {
            using (Database.CyviViaDatabase db = _provider.Database)
            {
                Database.Tasks.TaskMachine.AddComputerToTask(db, taskIdn, objId);
            }
        }

        /// <summary>
        /// Deletes the device's log for this task through TaskLog first, then its row in the task's
        /// target table. The two steps use separate connections, so an exception in the second
        /// leaves the log already removed.
        /// </summary>
        public void RemoveMachineFromTaskWithObjid(int taskid, int objid)
        {
            TaskLog taskComputerTable = new TaskLog(ConnectionString);
			taskComputerTable.TaskId = taskid;
			taskComputerTable.ComputerId = objid;
			taskComputerTable.DeleteLog();
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                Database.Tasks.TaskMachine.DeleteTaskMachine(db, taskid, objid);
            }
        }

        /// <summary>
        /// Reads every targeted computer id for the task and removes each through
        /// RemoveMachineFromTaskWithObjid, so each device costs a log delete and a target delete
        /// with their own database objects while this method's connection stays open for the loop.
        /// A null result table leaves the task unchanged.
        /// </summary>
        public void RemoveMachinesFromTask(int taskId)
		{
			string sql =
				"SELECT Computer_IDN " +
				"FROM LD_TASK_MACHINE " +
				"WHERE LD_TASK_IDN = ?";
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                DataTable table = db.ExecuteDataTableP(
                    sql,
                    taskId);
                if ( table != null )
                {
                    foreach ( DataRow row in table.Rows )
                    {
                        this.RemoveMachineFromTaskWithObjid(taskId, Convert.ToInt32(row["Computer_IDN"]));
                    }
                }
            }
		}

		/// <summary>
		/// Returns whatever configuration id the helper finds for the pair of configuration name
		/// and snap-in executable name.
		/// </summary>
		public int FindTaskConfigurationByName(string name, string scheduleExeName)
		{
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                return Database.Tasks.TaskConfiguration.FindTaskConfigurationByName(
                    db,
                    name,
                    scheduleExeName);
            }
        }

        /// <summary>
        /// Returns the helper's found flag; cfgData is an out value, so the caller receives it
        /// whether or not the configuration exists.
        /// </summary>
        public bool FindTaskConfiguration(int cfgId, out Database.TASK_CFG_DATA cfgData)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                return Database.Tasks.TaskConfiguration.FindTaskConfiguration(db, cfgId, out cfgData);
            }
        }

		/// <summary>
		/// Returns the id the helper assigns to the newly stored configuration.
		/// </summary>
		public int AddTaskConfiguration(Database.TASK_CFG_DATA cfgData)
		{
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                return Database.Tasks.TaskConfiguration.AddTaskConfiguration(db, cfgData);
            }
        }

		/// <summary>
		/// Delegates cancellation of the task itself; target rows are marked separately by
		/// CancelMachines.
		/// </summary>
		public void CancelTask(int taskid)
		{
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                Database.Tasks.Task.Cancel(db, taskid);
            }
        }

        /// <summary>
        /// Reads the canceled flag through the task helper on a fresh connection.
        /// </summary>
        public bool IsTaskCanceled(int taskId)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                return Database.Tasks.Task.IsTaskCanceled(db, taskId);
            }
        }

        /// <summary>
        /// Fills snapinData from the schedule-executable id through the schedule helper.
        /// </summary>
        public void FindSnapinWithExeId(int exeId, out Database.SNAPIN_DATA snapinData)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                Database.Tasks.Schedule.FindSnapinWithExeId(db, exeId, out snapinData);
            }
        }

		/// <summary>
		/// Looks a snap-in up by its custom job executable name and returns the helper's result
		/// directly.
		/// </summary>
		public Database.SNAPIN_DATA FindSnapin(string custJobExeName)
		{
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                return Database.Tasks.Schedule.FindSnapin(db, custJobExeName);
            }
        }

		/// <summary>
		/// Loads every snap-in row into a dictionary keyed by its schedule executable id. A null or
		/// empty result returns an empty dictionary rather than null. HybridDictionary.Add throws
		/// ArgumentException on a key already present, so two rows with the same id stop the load.
		/// </summary>
		public static HybridDictionary GetSnapins(string connectionString)
		{
			HybridDictionary table = new HybridDictionary();
            DatabaseProvider provider = new DatabaseProvider(connectionString);
            using (Database.CyviViaDatabase db = provider.Database)
            {
                DataTable temp = db.ExecuteDataTable(SqlLibrary.Get(db, Sql.GetSnapins));
                if (temp == null || temp.Rows == null || temp.Rows.Count == 0)
                {
                    return table;
                }

                Database.SNAPIN_DATA snapInData;
                foreach (DataRow row in temp.Rows)
                {
                    snapInData = new Database.SNAPIN_DATA();
                    if (row != null)
                    {
                        snapInData.exeid = Convert.ToInt32(row["LD_SCHEDULE_EXE_IDN"]);
                        snapInData.szClsID = row["EXE_CLSID"].ToString();
                        snapInData.szExeUNC = row["EXE_UNC"].ToString();
                        snapInData.szSnapinName = row["EXE_NAME"].ToString();
                    }
                    
                    table.Add(snapInData.exeid, snapInData);
                }
            }
			return table;
		}

        /// <summary>
        /// Builds a dictionary of configurations keyed by cfgid. Rows that
        /// FillTaskConfigDataFromRow cannot convert are skipped instead of failing the whole load,
        /// while a repeated cfgid throws from Add as in GetSnapins.
        /// </summary>
        public static HybridDictionary GetTaskConfigurations(string connectionString)
		{
			HybridDictionary table = new HybridDictionary();
			DatabaseProvider provider = new DatabaseProvider(connectionString);
            using ( Database.CyviViaDatabase db = provider.Database )
            {
                DataTable temp = db.ExecuteDataTable(SqlLibrary.Get(db, Sql.GetTaskConfigurations));
                if (temp == null || temp.Rows == null || temp.Rows.Count == 0)
                {
                    return table;
                }
                Database.TASK_CFG_DATA cfgData;
                foreach (DataRow row in temp.Rows)
                {
                    cfgData = new Database.TASK_CFG_DATA();
                    if ( Database.Tasks.TaskConfiguration.FillTaskConfigDataFromRow(row, ref cfgData))
                    {
                        table.Add(cfgData.cfgid, cfgData);
                    }
                }
            }
			return table;
		}

		/// <summary>
		/// Joins the task to its package on PACKAGE_IDN and returns the package TYPE as an int
		/// through a scalar call with the task id bound.
		/// </summary>
		public static int GetTaskPackageType(string connectionString, int taskId)
		{
			string sql =
				"select p.TYPE from package p, ld_task t " +
				"where p.PACKAGE_IDN=t.PACKAGE_IDN and t.LD_TASK_IDN=?";
            DatabaseProvider provider = new DatabaseProvider(connectionString);
            using (Database.CyviViaDatabase db = provider.Database)
            {
                return db.ExecuteScalarP(
                    sql,
                    taskId);
            }
		}

        /// <summary>
        /// Saving is done by the task object itself; this method only calls Modify.
        /// </summary>
        public void ModifyTask(ETask taskData)
        {
            taskData.Modify();
        }

        /// <summary>
        /// Clears Guid and sets ID to -1 before the basic-level save so the object is written as a
        /// new task even if it came from an existing one; the returned value is whatever ID the
        /// object holds after SaveToDB.
        /// </summary>
        public int AddTask(ETask taskData)
        {

            taskData.Guid = null;
            taskData.ID = -1;
            taskData.SaveToDB(false, DBLoadSaveLevel.Basic); 
            return taskData.ID;
        }



        /// <summary>
        /// Loads at basic level; a null result becomes TaskNotFoundException, so callers never
        /// receive null.
        /// </summary>
        public ETask FindTask(int taskId)
        {
            ETask taskData = (ETask)Exportable.LoadFromDB(typeof(ETask), DBLoadSaveLevel.Basic, taskId);
            if (taskData == null)
            {
                throw new TaskNotFoundException(taskId);
            }
            return ( taskData );
        }

        /// <summary>
        /// Follows task to configuration to schedule executable to get the snap-in name, trimmed.
        /// Returns an empty string when the join yields no row, for example when the task id is not
        /// stored.
        /// </summary>
        protected string GetSnapinNameForTask(int taskId)
        {
            string sql = string.Format(
                "SELECT S.EXE_NAME " +
                "FROM LD_SCHEDULE_EXE S, LD_TASK_CONFIG TC, LD_TASK T " +
                "WHERE T.LD_TASK_IDN = ? " +
                "AND T.LD_TASK_CONFIG_IDN = TC.LD_TASK_CONFIG_IDN " +
                "AND TC.LD_SCHEDULE_EXE_IDN = S.LD_SCHEDULE_EXE_IDN");

            string exeName;
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                DataRow row = db.ExecuteRowP(
                    sql,
                    taskId);
                if (row == null)
                {
                    exeName = "";
                }
                else
                {
                    exeName = row["EXE_NAME"].ToString().Trim();
                }
            }
            return exeName;
        }

        /// <summary>
        /// Allows deleting the configuration only for three snap-in names, compared without case by
        /// upper-casing both sides, and only when no other task uses the same configuration. If
        /// task 7 and task 9 both use configuration 3, checking task 7 counts 1 and returns false.
        /// Any other name, including the empty string from a missing row, gives false.
        /// </summary>
        private bool CanDeleteTaskConfiguration(int taskId)
        {
            string exeName = this.GetSnapinNameForTask(taskId);
            exeName = exeName.ToUpper();
            if ( exeName == "Agent Configuration".ToUpper() ||
                 exeName == "Execute INI Script".ToUpper() ||
                 exeName == "Software Distribution".ToUpper() )
            {
                string sql = string.Format(
                    "SELECT COUNT(*) " +
                    "FROM LD_TASK " +
                    "WHERE LD_TASK_IDN <> ? " +
                    "AND LD_TASK_CONFIG_IDN IN (SELECT LD_TASK_CONFIG_IDN FROM LD_TASK WHERE LD_TASK_IDN = ?)");
                using ( Database.CyviViaDatabase db = _provider.Database )
                {
                    // The task id fills both placeholders: the first excludes this task from the
                    // count, the second finds its configuration id.
                    int count = db.ExecuteScalarP(
                        sql,
                        taskId,
                        taskId);
                    bool bReturn = count == 0;
                    return bReturn;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Removes everything tied to the task in a fixed order: downloaded command lines, task
        /// content, package files, then the task row and possibly its configuration. Each early
        /// step uses its own table object built from ConnectionString outside any shared
        /// transaction, so an exception part way leaves the earlier removals done.
        /// </summary>
        public void DeleteTask( int Id )
        {

            //Delete the downloaded command lines
            ApmCommandLines cmdlines = new ApmCommandLines();
            cmdlines.DeleteCmdLines(this.ConnectionString, Id);

			//Delete the downloaded package files
			TaskContentTable ctTable = new TaskContentTable(this.ConnectionString);
			ctTable.RemoveAllTaskContent(Id);

			//Delete Package Files assocated with the task
            TaskFilesTable ft = new TaskFilesTable(this.ConnectionString);
            ft.DeleteAll(Id);

            //Delete Task from Database
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                // The configuration used by the task is deleted only for certain snap-ins, and 
                // then only if there are no other tasks sharing the same configuration.
                bool canDeleteConfiguration = this.CanDeleteTaskConfiguration(Id);
                // Both the delete decision above and cfgId are found through the task row, so they
                // must be read before Task.Delete; read afterwards, the configuration could no
                // longer be found.
                int cfgId = Database.Tasks.TaskConfiguration.GetFromTask(db, Id);
                Database.Tasks.Task.Delete(db, Id);
                if (canDeleteConfiguration)
                {
                    Database.Tasks.TaskConfiguration.Delete(db, cfgId);
                }
            }
        }

        #region Target Set Handling

        /// <summary>
        /// Removes every target-table row of the task through the helper; logs are not touched
        /// here.
        /// </summary>
        public void DeleteTaskMachines(int taskId)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                Database.Tasks.TaskMachine.DeleteTaskMachines(db, taskId);
            }
        }

        /// <summary>
        /// Removes the target rows the helper ties to the given query type and query id for this
        /// task.
        /// </summary>
        public void DeleteTaskQueryMachines(int taskId, int type, int queryId)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                Database.Tasks.TaskMachine.DeleteTaskQueryMachines(db, taskId, type, queryId);
            }
        }

        /// <summary>
        /// Adds the directory objects through the helper in one call; the overload below also
        /// forwards a single-target source type, a source type and a source id.
        /// </summary>
        public void AddLdapObjectsToTask(int taskId, int[] ldapObjectIdsToAdd)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                Database.Tasks.TaskMachine.AddLdapObjects(db, taskId, ldapObjectIdsToAdd);
            }
        }

        public void AddLdapObjectsToTask(int sourceTypeSingleTarget, int taskId, int[] ldapObjectIdsToAdd, int sourceType, int sourceId)
        {
            using (Database.CyviViaDatabase db = _provider.Database)
            {
                Database.Tasks.TaskMachine.AddLdapObjects(sourceTypeSingleTarget, db, taskId, ldapObjectIdsToAdd, sourceType, sourceId);
            }
        }


        /// <summary>
        /// Removes one directory object, identified by its policy-user id, from the task's targets.
        /// </summary>
        public void RemoveLdapObjectFromTask(int taskId, int apmPolicyUserId)
        {
            using (Database.CyviViaDatabase db = _provider.Database)
            {
                Database.Tasks.TaskMachine.RemoveLdapObject(db, taskId, apmPolicyUserId);
            }
        }

        /// <summary>
        /// Writes the query id into APM_POLICY_QUERY_IDN of LD_TASK, with the task id as the update
        /// helper's last argument.
        /// </summary>
        public void AddLdapQueryToTask(int taskId, int ldapQueryIdToAdd)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                db.ExecuteUpdateP(
                    "LD_TASK",
                    new string[]{"APM_POLICY_QUERY_IDN"},
                    new object[]{ldapQueryIdToAdd},
                    Convert.ToInt32(taskId));
            }
        }

        /// <summary>
        /// The value array is new object[1], whose only element is null, so the column is written
        /// with null.
        /// </summary>
        public void RemoveLdapQueryFromTask(int taskId, int ldapQueryId)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                db.ExecuteUpdateP(
                    "LD_TASK",
                    new string[]{"APM_POLICY_QUERY_IDN"},
                    new object[1],
                    Convert.ToInt32(taskId));
            }
        }

        /// <summary>
        /// Runs the library statement with the task id bound to both of its placeholders.
        /// </summary>
        public void DeleteNonLdapResolvedMachines(int taskId)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                db.ExecuteNonQueryP(
                    SqlLibrary.Get(db, Sql.RemoveNonLdapResolvedMachinesFromTask),
                    taskId,
                    taskId);
            }
        }

        /// <summary>
        /// Joins up to max ids starting at startIndex, stopping at the array end, then drops the
        /// trailing comma. For ids {4, 8, 15, 16}, startIndex 2 and max 500, the loop appends
        /// "15,16," and returns "15,16"; a startIndex at or past the end returns an empty string.
        /// </summary>
        protected string GetCommaDelimitedList(int[] ids, int startIndex, int max)
        {
            StringBuilder idList = new StringBuilder();
            for (int i = 0; i < max && i + startIndex < ids.Length; i++)
            {
                idList.AppendFormat("{0},", ids[i + startIndex]);
            }
            if (idList.Length > 0)
            {
                idList.Remove(idList.Length - 1, 1);
            }
            return idList.ToString();
        }

        /// <summary>
        /// Deletes log rows in batches of 500 ids written into an IN list, with only the task id
        /// bound as a parameter. For 1,200 ids the loop runs at i = 0, 500 and 1000, sending 500,
        /// 500 and 200 ids; an empty array runs no statement.
        /// </summary>
        public void DeleteMachinesLogsFromTask(int taskId, int[] ids)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                string sql =
                    "DELETE FROM DISTRIBUTIONTASKLOG " +
                    "WHERE LD_TASK_IDN = ? AND " +
                    "COMPUTER_IDN IN ({0})";
                const int MAX_DELETE_AT_ONCE = 500;
                for (int i = 0; i < ids.Length; i += MAX_DELETE_AT_ONCE)
                {
                    string idList = this.GetCommaDelimitedList(ids, i, MAX_DELETE_AT_ONCE);
                    db.ExecuteNonQueryP(string.Format(
                        sql,
                        idList),
                        taskId);
                }
            }
        }

        /// <summary>
        /// Removes the devices' log rows first through DeleteMachinesLogsFromTask, which opens its
        /// own database object, then deletes their target rows in the same 500-id batches with the
        /// task id bound.
        /// </summary>
        public void DeleteMachinesFromTask(int taskId, int[] ids)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                DeleteMachinesLogsFromTask(taskId, ids);
                string sql =
                    "DELETE FROM LD_TASK_MACHINE " +
                    "WHERE LD_TASK_IDN = ? AND " +
                    "COMPUTER_IDN IN ({0})";
                const int MAX_DELETE_AT_ONCE = 500;
                for (int i = 0; i < ids.Length; i += MAX_DELETE_AT_ONCE)
                {
                    string idList = this.GetCommaDelimitedList(ids, i, MAX_DELETE_AT_ONCE);
                    db.ExecuteNonQueryP(string.Format(
                        sql,
                        idList),
                        taskId);
                }
            }
        }

        /// <summary>
        /// Works in three stages: delete the directory-target rows for the given object ids in
        /// 500-id batches; delete the listed devices, minus those still linked to a remaining
        /// directory target, together with their logs; then have ScheduledQueriesTempTable drop
        /// status-only devices that are no longer linked. The directory rows must go first, or the
        /// filter would still see the removed objects and keep their devices.
        /// </summary>
        public void DeleteLdapMachinesFromTask(int taskId, int[] ldapObjectIds, int[] machIds, int sourcyTypeStatusOnly)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                string sql =
                    "DELETE FROM LD_LDAP_TARGETS " +
                    "WHERE LD_TASK_IDN = ? AND " +
                    "APM_POLICY_USERS_IDN IN ({0})";
                const int MAX_DELETE_AT_ONCE = 500;
                for (int i = 0; i < ldapObjectIds.Length; i += MAX_DELETE_AT_ONCE)
                {
                    string idList = this.GetCommaDelimitedList(ldapObjectIds, i, MAX_DELETE_AT_ONCE);
                    db.ExecuteNonQueryP(string.Format(
                        sql,
                        idList),
                        taskId);
                }
            }

            // Skipped for an empty array; after filtering the array may be empty, which
            // DeleteMachinesFromTask handles by running no batch.
            if (machIds.Length > 0)
            {
                machIds = RemoveMachinesAssociatedWithOtherLdapTargets(taskId, machIds);
                DeleteMachinesFromTask(taskId, machIds);
            }
            // Runs even when no device ids were given, so status-only devices are rechecked after
            // every directory-object removal.
            ScheduledQueriesTempTable tempTable = new ScheduledQueriesTempTable(this.ConnectionString);
            tempTable.RemoveUnlinkedStatusOnlyMachines(taskId, sourcyTypeStatusOnly);
        }

        /// <summary>
        /// Returns the ids from machineIds that no LD_LDAP_TARGETS row of the task still points to.
        /// With input {10, 11, 12} and directory-target computers {11}, the result is {10, 12}.
        /// When the query returns no rows, the input array itself is returned.
        /// </summary>
        private int[] RemoveMachinesAssociatedWithOtherLdapTargets(int taskId, int[] machineIds)
        {
            ArrayList restOfTheMachines = new ArrayList(machineIds.Length);
            Hashtable machOfLdapTargets = new Hashtable(machineIds.Length);
            
            string sql = "SELECT DISTINCT COMPUTER_IDN " +
                         "FROM LD_LDAP_TARGETS " +
                         "WHERE LD_TASK_IDN = ? and Computer_Idn is not null";

            using ( Database.CyviViaDatabase db = _provider.Database )
            {

                DataTable machTable = db.ExecuteDataTableP(sql, taskId);
                if (machTable.Rows.Count == 0)
                {
                    return machineIds;
                }
                foreach (DataRow row in machTable.Rows)
                {
                    // Keys are converted to int so Contains(id) matches the boxed ints from
                    // machineIds; DISTINCT in the query keeps Add from meeting a repeated key.
                    machOfLdapTargets.Add(Convert.ToInt32(row["COMPUTER_IDN"]), row["COMPUTER_IDN"]);
                }

                foreach (int id in machineIds)
                {
                    if (!machOfLdapTargets.Contains(id))
                    {
                        restOfTheMachines.Add(id);
                    }
                }
            }

            return (int[])restOfTheMachines.ToArray(typeof(int));
        }

        #endregion

        #region Class Mappers

        /// <summary>
        /// An empty exeName lists all tasks for the console user; otherwise the list is filtered by
        /// executable name and script type. Each row becomes an ETask at basic level. A null
        /// exeName throws at the Length check, and the finally block disposes the database object
        /// as using would.
        /// </summary>
        public List<ETask> Get(string exeName, Database.Tasks.Task.ScriptType iScriptType)
		{
			List<ETask> tasks = new List<ETask>();
			DataTable table;
            Database.CyviViaDatabase db=_provider.Database;
            try
            {
                if (exeName.Length == 0)
                {
                    table = Database.Tasks.Task.GetTasksTable(db, _consoleUserIdn);
                }
                else
                {
                    table = Database.Tasks.Task.GetTasksTableByExeName(db,_consoleUserIdn, exeName, iScriptType);
                }
                ETask task;
                foreach (DataRow row in table.Rows)
                {
                    task = (ETask)Exportable.GetFromRow(typeof(ETask), row, DBLoadSaveLevel.Basic);
                    tasks.Add(task);
                }
            }
            finally
            {
                if (db !=null)
                {
                    db.Dispose();
                }
            }
			return tasks;
		}

        /// <summary>
        /// Enumerates every stored ETask through Exportable with no owner filter, unlike Get,
        /// casting each Exportable to ETask into a typed list.
        /// </summary>
        public List<ETask> GetAllTasks()
        {
            List<Exportable> allTasks = Exportable.EnumerateInDB(typeof(ETask));
            List<ETask> tasksToReturn = new List<ETask>();
            foreach (ETask eachTask in allTasks)
            {
                tasksToReturn.Add(eachTask);
            }
            return ( tasksToReturn );
        }

        #endregion

        #region Query Task Helpers

        /// <summary>
        /// A task counts as query-targeted only when queryIdn is positive; ClearTaskQueryIdn stores
        /// -1, so a cleared task, once reloaded, fails this and the next two checks whatever its
        /// query type.
        /// </summary>
        public bool TargetIsLdapQuery(ETask taskData)
        {
            return taskData.queryIdn > 0 && taskData.queryType == ETask.QueryType.Ldap;
        }

        public bool TargetIsDbQuery(ETask taskData)
        {
            return taskData.queryIdn > 0 && taskData.queryType == ETask.QueryType.Query;
        }

        public bool TargetIsDeviceGroup(ETask taskData)
        {
            return taskData.queryIdn > 0 && taskData.queryType == ETask.QueryType.DeviceGroup;
        }

        /// <summary>
        /// Returns directory-resolved devices first, then static ones, in one array; nothing here
        /// removes a device that appears in both lists.
        /// </summary>
        public Database.MACHINE_DATA[] GetMachines(int taskId)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                ArrayList temp = new ArrayList();
                temp.AddRange(Database.Tasks.TaskMachine.GetMachinesWithLdapData(db, taskId));
                temp.AddRange(Database.Tasks.TaskMachine.GetStaticMachines(db, taskId));
                return (Database.MACHINE_DATA[]) temp.ToArray(typeof(Database.MACHINE_DATA));
            }
        }

        /// <summary>
        /// Copies the helper's single-target devices of the given type into a typed array.
        /// </summary>
        public Database.MACHINE_DATA[] GetSingleTargetMachines(int taskId, int singleTargetType)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                ArrayList temp = new ArrayList();
                temp.AddRange(Database.Tasks.TaskMachine.GetSingleTargetMachines(db, taskId, singleTargetType));
                return (Database.MACHINE_DATA[]) temp.ToArray(typeof(Database.MACHINE_DATA));
            }
        }

        /// <summary>
        /// Same as above for devices reached through directory objects.
        /// </summary>
        public Database.MACHINE_DATA[] GetLdapSingleTargetMachines(int taskId, int singleTargetType)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                ArrayList temp = new ArrayList();
                temp.AddRange(Database.Tasks.TaskMachine.GetLdapSingleTargetMachines(db, taskId, singleTargetType));
                return (Database.MACHINE_DATA[]) temp.ToArray(typeof(Database.MACHINE_DATA));
            }
        }

        /// <summary>
        /// Always returns true; failures show only as exceptions from the add helper. The overload
        /// below does the same with a source type and source id.
        /// </summary>
        public bool AddMachinesToTask(int taskIdn, int[] objIds)
        {
            this.AddMachinesToTaskWithObjids(taskIdn, objIds);
            return true;
        }

        public bool AddMachinesToTask(int taskIdn, int[] objIds, int sourceType, int sourceId)
        {
            this.AddMachinesToTaskWithObjids(taskIdn, objIds, sourceType, sourceId);
            return true;
        }

        /// <summary>
        /// Stores query id -1 and query type 0; the literal zero converts implicitly to
        /// ETask.QueryType.
        /// </summary>
        public void ClearTaskQueryIdn(int taskIdn)
        {
            this.SetTaskQueryIdn(taskIdn, -1, 0);
        }

        /// <summary>
        /// Parameters bind in placeholder order: query id, query type as int, then task id.
        /// </summary>
        public void SetTaskQueryIdn(int taskIdn, int queryIdn, ETask.QueryType queryType)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                string sql = string.Format(
                    "UPDATE LD_TASK " +
                    "SET QUERY_IDN = ?, QUERY_TYPE = ? " +
                    "WHERE LD_TASK_IDN = ?");
                db.ExecuteNonQueryP(
                    sql,
                    queryIdn,
                    (int)queryType,
                    taskIdn);
            }
        }

        #endregion

        #region Miscellaneous

        /// <summary>
        /// Both time conversions defer to the shared Database class.
        /// </summary>
        public static int DateTimeToTimeT(DateTime dateTime)
        {
            return Database.Database.DateTimeToTimeT(dateTime);
        }

        public static DateTime TimeTToDateTime(int timeT)
        {
            return Database.Database.TimeTToDateTime(timeT);
        }

        /// <summary>
        /// Returns the task owner as reported by the task helper.
        /// </summary>
        public string GetConsoleUser(int taskId)
		{
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                return Database.Tasks.Task.GetTaskOwner(db, taskId);
            }
        }

        /// <summary>
        /// Marks every target row of the task Canceled whatever its current status; only
        /// LD_TASK_MACHINE rows are updated here.
        /// </summary>
        public void CancelMachines(int taskId)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                string sql = string.Format(
                    "UPDATE LD_TASK_MACHINE " +
                    "SET MAC_STATUS = ? " +
                    "WHERE LD_TASK_IDN = ?");
                db.ExecuteNonQueryP(
                    sql,
                    (int)Database.MACSTATUS.Canceled,
                    taskId);
            }
        }

        /// <summary>
        /// Looks up the task's snap-in row with the task id passed as a string, and reads the
        /// client assembly and class names from it.
        /// </summary>
        public void GetGlobalSchedulerClientInfo(int taskIdn, out string AssemblyName, out string ClassName)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                DataRow row = db.ExecuteRowP(
                    SqlLibrary.Get(db, Sql.GetTaskSnapin),
                    Convert.ToString(taskIdn));
                AssemblyName = Convert.ToString(row["IGSCLIENT_ASSEMBLY"]);
                ClassName = Convert.ToString(row["IGSCLIENT_CLASS"]);
            }
        }

        /// <summary>
        /// Looks up the snap-in row by name and reads the server-side assembly and class names from
        /// it.
        /// </summary>
        public void GetGlobalSchedulerServerInfo(string type, out string assemblyName, out string className)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                DataRow row = db.ExecuteRowP(
                    SqlLibrary.Get(db, Sql.GetTaskSnapinByName),
                    type);
                assemblyName = Convert.ToString(row["IGSSERVER_ASSEMBLY"]);
                className = Convert.ToString(row["IGSSERVER_CLASS"]);
            }
        }

        /// <summary>
        /// Joins the task's delivery method to its agent behavior and is true only when the
        /// behavior type equals the McacheOnly delivery type.
        /// </summary>
        public bool IsTaskForMulticastCacheOnly(int taskId)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                const string sql = "select a.BehaviorType from LD_TASK t, " +
                    "AgentBehavior a where t.DELIVERYMETHOD_IDN = a.AgentBehavior_Idn and t.LD_TASK_IDN=?";
                return (db.ExecuteScalarP(
                    sql, taskId) == (int)Database.Deliverytype.McacheOnly);
            }
        }

        /// <summary>
        /// Applies one status and return code through the task helper to the machines it treats as
        /// active.
        /// </summary>
        public void UpdateAllActiveMachines(int taskId, int macStatus, int retCode)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
				Database.Tasks.Task.UpdateAllActiveMachines(db, taskId, macStatus, retCode);
            }
        }

        /// <summary>
        /// Returns the task status the helper derives from its machines' statuses.
        /// </summary>
        public Database.STATUS TaskStatusBasedOnMachines(int taskId)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                return (Database.Tasks.Task.GetTaskStatusBasedOnMachines(db, taskId));
            }
        }

        /// <summary>
        /// Converts the statuses to ints and formats them as an IN list into the library statement.
        /// With full scope only the task id is bound; otherwise the scope id set is also written
        /// into the text and the literal "Unmanaged Device" is bound as a second parameter. For
        /// {Canceled} the list is that member's single int value; an empty status array gives an
        /// empty list.
        /// </summary>
        public int GetMachineCountByStatus(int taskId, Database.MACSTATUS[] macStatusList)
        {
            int[] intMacStatusList = new int[macStatusList.Length];
            
            // Get the int versions of the machine statuses
            int index;
            for (index = 0; index < macStatusList.Length; index++)
            {
                intMacStatusList[index] = (int)macStatusList[index];
            }

            // Convert the array into a comma separated list.
            string joinedMacStatusList = this.GetCommaDelimitedList(intMacStatusList, 0, intMacStatusList.Length);

            // We've got everything, now execute the query...
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                // Scope is resolved per task on this connection and chooses between the unscoped
                // and scoped statements below.
                Database.TaskScope taskScope = new Database.TaskScope(db, taskId);
                int count;
                string schema;
                object[] schemaParams;
                
                if ( taskScope.HasAllScope )
                {
                    schema = string.Format(
                        SqlLibrary.Get(db, Sql.TaskMachineCountByStatus),
                        joinedMacStatusList);
                    schemaParams = new object[1] {taskId};
                }
                else
                {
                    schema = string.Format(
                        SqlLibrary.Get(db, Sql.TaskMachineCountByStatusScoped),
                        joinedMacStatusList,
                        taskScope.ScopeIdSet);
                    schemaParams = new object[2] {taskId, "Unmanaged Device"};
                }
                count = db.ExecuteScalarP(schema, schemaParams);
                return count;
            }
        }

        /// <summary>
        /// Collects prerequisite query ids in two layers: those on rows of the
        /// targeted-prerequisite statement, and those reached through dependent packages, which
        /// GetDependentQueryPreReqs finds from a comma list of the package ids. Null and
        /// non-positive ids are skipped; direct ids are added as they come, while dependent ids are
        /// added only when not already present.
        /// </summary>
        public int[] GetAllTargetedPreReqQueryIds()
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                string packageIds = "";
                ArrayList allPreReqQueryIds = new ArrayList();

                DataTable preReqs = db.ExecuteDataTable(SqlLibrary.Get(db, Sql.GetAllTargetedPreReqQueries));
                for (int index = 0; index < preReqs.Rows.Count; index++)
                {
                    // DBNull maps to 0 so the positive check below drops it.
                    int queryIdn = (DBNull.Value == preReqs.Rows[index]["pre_req_query_idn"]) ? 0 : Convert.ToInt32(preReqs.Rows[index]["pre_req_query_idn"]);
                    int packageIdn = Convert.ToInt32(preReqs.Rows[index]["package_idn"]);
                    if (queryIdn > 0)
                    {
                        allPreReqQueryIds.Add(queryIdn);
                    }
                    if (packageIdn > 0)
                    {
                        if (packageIds.Length > 0)
                        {
                            packageIds += ",";
                        }
                        packageIds += packageIdn.ToString();
                    }
                }
                if (packageIds.Length > 0)
                {
                    ArrayList depPreReqQueries = GetDependentQueryPreReqs(packageIds);
                    foreach (int preReqQueryIdn in depPreReqQueries)
                    {
                        if (!allPreReqQueryIds.Contains(preReqQueryIdn))
                        {
                            allPreReqQueryIds.Add(preReqQueryIdn);
                        }
                    }
                }

                int[] queryIds = new int[allPreReqQueryIds.Count];
                for (int index =0 ; index < allPreReqQueryIds.Count ; index++)
                {
                    queryIds[index] = Convert.ToInt32(allPreReqQueryIds[index]);
                }
                return ( queryIds );
            }
        }

        /// <summary>
        /// Recursive: finds the packages the dependent-packages statement returns for the given
        /// ids, collects their prerequisite query ids without repeats, then calls itself with those
        /// package ids, stopping at a level with no packages. Each level opens its own database
        /// object while its caller's stays open. For A leading to B and B to nothing, the first
        /// call collects B's queries and the second returns an empty list.
        /// </summary>
        private ArrayList GetDependentQueryPreReqs(string packageIds)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                string pkgIds = "";
                ArrayList allPreReqQueryIds = new ArrayList();

                DataTable pkgIdTable = db.ExecuteDataTable(string.Format(SqlLibrary.Get(db, Sql.GetDependentPreReqPackages), packageIds));
                if (pkgIdTable.Rows.Count > 0)
                {
                    for (int index = 0; index < pkgIdTable.Rows.Count; index++)
                    {
                        if (pkgIds.Length > 0)
                        {
                            pkgIds += ",";
                        }
                        pkgIds += Convert.ToInt32(pkgIdTable.Rows[index]["package_idn"]);
                    }

                    DataTable queryTable = db.ExecuteDataTable(string.Format(SqlLibrary.Get(db, Sql.GetDependentPreReqQueries), pkgIds));
                    for (int index = 0; index < queryTable.Rows.Count; index++)
                    {
                        if (DBNull.Value != queryTable.Rows[index]["pre_req_query_idn"])
                        {
                            int queryIdn = Convert.ToInt32(queryTable.Rows[index]["pre_req_query_idn"]);
                            if (!allPreReqQueryIds.Contains(queryIdn))
                            {
                                allPreReqQueryIds.Add(queryIdn);
                            }
                        }
                    }

                    ArrayList depPreReqQueries = GetDependentQueryPreReqs(pkgIds);
                    foreach (int preReqQueryIdn in depPreReqQueries)
                    {
                        if (!allPreReqQueryIds.Contains(preReqQueryIdn))
                        {
                            allPreReqQueryIds.Add(preReqQueryIdn);
                        }
                    }
                }
                return ( allPreReqQueryIds );
            }
        }

        /// <summary>
        /// Reads the query's NAME with the id bound and returns it trimmed.
        /// </summary>
        public string GetDbQueryName(int queryIdn)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                DataRow row = db.ExecuteRowP(
                    string.Format(
                    "SELECT NAME FROM QUERY WHERE QUERY_IDN = ?"),
                    queryIdn);
                return Convert.ToString(row["NAME"]).Trim();
            }
        }

        /// <summary>
        /// Sets CONSOLEUSER_IDN on the task row; the bound order is owner id, then task id.
        /// </summary>
        public void UpdateOwner(int taskIdn, int consoleUserIdn)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                string sql = string.Format(
                    "UPDATE LD_TASK " +
                    "SET CONSOLEUSER_IDN = ? " +
                    "WHERE LD_TASK_IDN = ?");
                db.ExecuteNonQueryP(sql, consoleUserIdn, taskIdn);
            }
        }

        /// <summary>
        /// Joins the task to its configuration for CFG_NAME; a missing row gives an empty string,
        /// and the name is returned untrimmed.
        /// </summary>
        public string GetTaskConfigName(int taskId)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                string sql =
                    "SELECT CFG_NAME " +
                    "FROM LD_TASK_CONFIG TC, LD_TASK T " +
                    "WHERE T.LD_TASK_IDN = ? " +
                    "AND TC.LD_TASK_CONFIG_IDN = T.LD_TASK_CONFIG_IDN";
                DataRow row = db.ExecuteRowP(
                    sql,
                    taskId);
                if (row == null)
                {
                    return "";
                }
                return Convert.ToString(row["CFG_NAME"]);
            }
        }

        /// <summary>
        /// Fills both counts for one source type on a single connection.
        /// </summary>
        public void GetTargetCountsBySourceType(int taskId, int sourceType, out int machines, out int ldapObjects)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                machines = Database.Tasks.TaskMachine.GetMachineCountBySourceType(db, taskId, sourceType);
                ldapObjects = Database.Tasks.TaskMachine.GetLdapObjectCountBySourceType(db, taskId, sourceType);
            }
        }


        /// <summary>
        /// Runs the library statement with 0 and an array holding the computer id and task id as
        /// strings; true only when the count is two or more.
        /// </summary>
        public bool MoreThanOneLdapUserResolvedTargets(int taskId, int computerId)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                object[] schemaParam = new object[]{ computerId.ToString(), taskId.ToString() };
                return (db.ExecuteScalarP(SqlLibrary.Get(db, Sql.GetCountOfLDAPUserResolvedTargets), 0, schemaParam)) > 1;
            }
        }

        /// <summary>
        /// Returns an empty array instead of null when no task has the given status, which is bound
        /// as a string.
        /// </summary>
        public int[] GetAllTaskIdsByStatus(int status)
        {
            using ( Database.CyviViaDatabase db = _provider.Database )
            {
                DataTable tasks = db.ExecuteDataTableP(SqlLibrary.Get(db, Sql.GetScheduledTaskIdsByStatus), status.ToString());
                if (tasks == null || tasks.Rows == null || tasks.Rows.Count == 0)
                {
                    return (new int[] {});
                }

                ArrayList idList = new ArrayList();
                foreach (DataRow row in tasks.Rows)
                {
                    idList.Add(Convert.ToInt32(row["LD_TASK_IDN"]));
                }
                return ( (int[]) idList.ToArray(typeof(int)) );
            }
        }

        /// <summary>
        /// Returns the core server name up to the first backslash, reading the first column by
        /// position. For "CORE1\INSTANCE" IndexOf gives 5 and the result is "CORE1"; a name with no
        /// backslash, or starting with one (index 0), comes back whole. A missing row gives an
        /// empty string.
        /// </summary>
        public static string CoreNameFromSystemId(int systemId, string connString)
        {
            using ( Database.CyviViaDatabase db = new DatabaseProvider(connString).Database )
            {
                DataRow row = db.ExecuteRowP(
                    SqlLibrary.Get(db, Sql.GetCoreBySystemId),
                    Convert.ToString(systemId));

                if (row == null)
                {
                    return "";
                }

                string coreServer = Convert.ToString(row[0]);

                int index = coreServer.IndexOf(@"\");
                if (index > 0)
                {
                    return coreServer.Substring(0, index);
                }
                else
                {
                    return coreServer;
                }
            }
        }
        
        /// <summary>
        /// Returns the trimmed MDVERSION for the system, or an empty string when no row matches.
        /// </summary>
        public static string SchemaVersionFromSystemId(int systemId, string connectionString)
        {
            DatabaseProvider provider = new DatabaseProvider(connectionString);
            using ( Database.CyviViaDatabase db = provider.Database )
            {
                string version = "";
                DataRow row = db.ExecuteRowP(
                    SqlLibrary.Get(db, Sql.SchemaVersionBySystemId),
                    systemId);
                if (row != null)
                {
                    version = Convert.ToString(row["MDVERSION"]).Trim();
                }
                return version;
            }
        }

        /// <summary>
        /// Adds an empty ArrayList under every core system id not already a key, leaving existing
        /// entries and their lists as they are. The caller owns the dictionary; with keys {1} and
        /// cores {1, 2}, only key 2 is added. No rows leaves it unchanged.
        /// </summary>
        public static void TargetAllCoreIds(string connectionString, HybridDictionary systemTargets)
        {
            int systemId;
            DatabaseProvider provider = new DatabaseProvider(connectionString);
            using ( Database.CyviViaDatabase db = provider.Database )
            {
                DataTable cores = db.ExecuteDataTableP(
                    SqlLibrary.Get(db, Sql.GetAllCores),
                    0);

                if (cores == null || cores.Rows == null || cores.Rows.Count == 0)
                {
                    return;
                }

                foreach (DataRow row in cores.Rows)
                {
                    if (row != null)
                    {
                        systemId = Convert.ToInt32(row["System_IDN"]);
                        if (!systemTargets.Contains(systemId))
                        {
                            systemTargets[systemId] = new ArrayList();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes the new status, the task id and the Canceled status value, all as strings and in
        /// that order, to the library update statement.
        /// </summary>
        public static void SetTaskStatusPreservingCancel(string connectionString, int taskId, int status)
        {
            DatabaseProvider provider = new DatabaseProvider(connectionString);
            using ( Database.CyviViaDatabase db = provider.Database )
            {
                int CanceledStatus = (int) Database.STATUS.CANCELED;
                db.ExecuteNonQueryP(
                    SqlLibrary.Get(db, Sql.TaskUpdateNonCanceledStatus),
                    status.ToString(),
                    taskId.ToString(),
                    CanceledStatus.ToString());
            }
        }

        /// <summary>
        /// Runs the library update with the limit value and the task id, both as strings, in that
        /// order.
        /// </summary>
        public void SetLimitByAllowedMachines(int taskId, int limitByAllowdMachines)
        {
            using (Database.CyviViaDatabase db = _provider.Database)
            {
                string schemaVersion = SqlLibrary.Get(db, Sql.UpdateTaskLimitByAllowedMachines);
                object[] schemaParams = new object[2] { limitByAllowdMachines.ToString(), taskId.ToString() };
                db.ExecuteNonQueryP(schemaVersion, schemaParams);
            }
        }

        #endregion
    }
}
