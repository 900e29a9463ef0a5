/*
 * Answers one computer's policy request. It looks up the computer's database id, then makes two
 * passes of task queries: first for tasks linked to the computer itself, then for tasks linked to
 * its directory object sets. Rows from both passes merge into one dictionary keyed by policy GUID.
 * Before querying, tasks that are limited to allowed machines and exclude this computer are marked
 * failed. Each row is filtered through its delivery method and becomes a ClientResponse with a
 * built command line; rows with nothing to run get a task-machine status instead. Finally the bnf
 * macros in all command lines are resolved together for the machine, and the responses are
 * returned as an array.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Database.Tasks;
using CyviVia.ManagementSuite.SoftwareDistribution.APMClientRequest;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;

namespace CyviVia.ManagementSuite.SoftwareDistribution.ApmService
{
	/// <summary>
	/// Request handler built on APMClientRequest.APMClientRequest. One instance serves one computer
	/// per GetResponse call, because _computerId and LDAPObjects hold per-request state.
	/// </summary>
	[ComVisible(false)]
	public class ApmClientRequest : APMClientRequest.APMClientRequest
	{ 
		/// <summary>
		/// Set by the database overload of GetResponse. It is used only to label performance log
		/// entries and for the CommandLineGetter, not in queries, which take the computerId
		/// parameter.
		/// </summary>
		public int _computerId = 0;

        /// <summary>
        /// Static, so the delivery method list is shared by every instance and request until
        /// GetDeliveryMethodIDs expires it.
        /// </summary>
        private static List<DeliveryMethod> _dmCache = null;
		/// <summary>
		/// When the cache was last reset. GetDeliveryMethodIDs compares it with the current time to
		/// decide whether to drop the cache.
		/// </summary>
		private static DateTime _dmCacheTime = DateTime.Now;
		
		/// <summary>
		/// Filled by Initialize in GetResponse from the client's ldap lines. It also serves as the
		/// classification for rows found through directory objects.
		/// </summary>
		private LDAPObjectSet _ldapObjects = new LDAPObjectSet();


		public static List<DeliveryMethod> DmCache
		{
			get
			{
				// Lazy load: when the cache is null, every visible delivery method of every type
				// is read from the database into one flat list. Setting the property to null
				// forces a reload on the next read.
				List<DeliveryMethod> cache = _dmCache;
				if (cache == null)
				{
                    cache = new List<DeliveryMethod>();

                    DeliveryMethodTypes[] dmTypes = DeliveryMethodTypes.GetTypes(Data.DB.db.ConnectionString);
                    foreach (DeliveryMethodTypes dmt in dmTypes)
					{
						// Only methods visible under this filter are cached, so hidden delivery
						// methods never match in GetDeliveryMethodIDs.
						dmt.Filter = VIEW_FILTERS.VISIBLE;
						
						foreach (DeliveryMethod dm in dmt.GetMethods())
						{
                            cache.Add(dm);
						}
					}
					_dmCache = cache;
				}
				return cache;
			}
            set
            {
                _dmCache = value;
            }
		}

        public static DateTime DmCacheTime
        {
            get
            {
                return _dmCacheTime;
            }
            set
            {
                _dmCacheTime = value;
            }
        }

        protected LDAPObjectSet LDAPObjects
        {
            get
            {
                return this._ldapObjects;
            }
            set
            {
                this._ldapObjects = value;
            }
        }

		/// <summary>
		/// Find the object id for the computer whose GUID is passed in.
		/// If none is found, return -1.
		/// </summary>
		/// <param name="inventoryId">GUID of computer</param>
		/// <returns>Object ID of computer</returns>
		protected int FindComputer(CyviViaDatabase database, string inventoryId)
		{
			// Starts at -1 so a failed lookup yields the documented -1, which GetResponse treats
			// as an unknown computer.
			int computerId = -1;

			if (_taskapi.GetComputerObjid(database, inventoryId, out computerId))
			{
				return computerId;
			}

			return -1;
		}

		protected string GetMacintoshDescription(PolicyData policyInfo, ClientVersion version)
		{
			string description = policyInfo.packagePath;
			// Clients older than 8.5 get the bare package path. For example, 8.4 returns the path
			// as it is, while 8.5 and 9.0 take the quoted form.
			if (version.major < 8 || (8 == version.major && version.minor < 5))
			{
				return description;
			}
			string hash = policyInfo.packageHash;
			// From 8.5 on, the path is quoted and followed by a space. For example, path /p/a.pkg
			// with hash abc gives "/p/a.pkg" -hash=abc. An empty hash leaves "/p/a.pkg" followed
			// by the trailing space.
			string ld_description = "\"" + description + "\" ";
			if (hash.Length > 0)
			{
				ld_description += "-hash=" + hash;
			}

			return ld_description;
		}


        /// <summary>
        /// Turns result rows into ClientResponses in policies, keyed by PolicyGuid. A GUID already
        /// present is replaced only when the stored entry is NotApplicable and the new row is
        /// Enabled. clientDir is looked up once and reused through the ref. Returns true for a null
        /// or empty table, and false after logging any exception, which leaves policies holding
        /// whatever was added before the failure.
        /// </summary>
        public virtual bool GetApmPoliciesForTask(CyviViaDatabase database, DataTable table, int computerId, ClientVersion version, IPolicyClassification classification, ref HybridDictionary policies, ref string clientDir)
		{
		    try
		    {
                CommandLineGetter cmdLineGetter = new CommandLineGetter();
                cmdLineGetter.ComputerId = _computerId;

                using (PerformanceLogging log = PerformanceLogging.GetInstance(_computerId + " getting policies -- "))
                {
                    if (table == null || table.Rows == null || table.Rows.Count == 0)
                    {
                        return true;
                    }

                    foreach (DataRow row in table.Rows)
                    {
                        // Rows rejected here, such as enterprise software distribution tasks
                        // already succeeded on this machine, are skipped with no status change.
                        // Accepted rows have their APM columns filled from the delivery method.
                        if (FilterDataAndGetAPMProperties(database, row, computerId))
                        {
                            // Don't need to pass in the computer and task ids here because they are actually always -1
                            PolicyData policyInfo = PolicyData.GetInstance(row);
                            ApmCategory category = classification.GetCategory(policyInfo);

                            // Merge rule, for example: a GUID stored as NotApplicable from the
                            // first pass is overwritten when a later row classifies it Enabled.
                            // Any other repeat of the GUID is ignored, so the first qualifying row
                            // wins.
                            if (!policies.Contains(policyInfo.PolicyGuid) || 
                                (ApmCategory.NotApplicable == ((ClientResponse) policies[policyInfo.PolicyGuid]).category && ApmCategory.Enabled == category))
                            {
                                ClientResponse response = new ClientResponse();
                                // Filled by GetCommandLine through the ref, then used to decide
                                // legacy Macintosh support.
                                ClientVersion versionWithAdjustments = new ClientVersion();
                            
                                response.category = category;
                                response.type = policyInfo.apmType;
                                response.frequency = policyInfo.apmFrequency;
                                response.interval = policyInfo.apmPeriodicPeriod;
                                response.guid = policyInfo.PolicyGuid;
                                response.name = policyInfo.policyName;
								response.Description = policyInfo.policyDescription;

                                if (TaskDelegation.IsDelegatedTask(policyInfo.taskId))
                                {
                                    // Delegated rows carry the encoded id built by
                                    // DelegatedTaskBitwiseSql. It is turned back into a task id
                                    // before the command line is built with the delegated getter.
                                    policyInfo.taskId = TaskDelegation.DelegatedTaskId(policyInfo.taskId);
                                    response.commandline = APMClientRequest.APMClientRequest.GetCommandLine(database, policyInfo, new DelegatedCmdLineGetter(), version, ref versionWithAdjustments);
                                }
                                else
                                {
                                    response.commandline = APMClientRequest.APMClientRequest.GetCommandLine(database, policyInfo, new CmdLineGetter(), version, ref versionWithAdjustments);
                                }

								bool macOverrideCmdLineSupported = IsLegacyMacintosh(policyInfo.packageType, versionWithAdjustments);
								if (1 == policyInfo.packageType) // If packageType is Polix
                                {
                                    response.Description = GetMacintoshDescription(policyInfo, version);
								}
								// A response is kept if it has a command line, or if it is a
								// legacy Macintosh package with a description. In either case the
								// client directory macros are replaced before storing.
								if (response.commandline.Length > 0 || (macOverrideCmdLineSupported && response.Description.Length > 0))
                                {
                                    // The client path is fetched from the database only on first
                                    // need. The ref parameter carries it back to GetResponse for
                                    // later rows and the LDAP pass.
                                    if (clientDir == null || clientDir.Length == 0)
                                    {
                                        clientDir = ClientDirectoryMacros.GetClientPath(database, computerId);
                                    }
                                    ClientDirectoryMacros.ReplaceMacros(ref response.commandline, clientDir);

                                    policies[policyInfo.PolicyGuid] = response;
                                }
							    else if (5 == policyInfo.packageType && !IsDALSALOR85OrLater(version))
							    {
									// scheduled task. The machine is too old to do the command line, so just succeed
								    TaskApi.SetTaskMachineStatus(database, policyInfo.taskId, computerId, (int) TASKAPI_TASKSTATUS_ENUM.TASK_DONE,
									    (int) TASKAPI_TASKMACHINESTATUS_ENUM.TASKAPI_MACHINESTATUS_SUCCEEDED, -1, 0, System.DateTime.Now);
							    }
							    else
                                {
                                        // Means: no command line
                                        TaskApi.SetTaskMachineStatus(database, policyInfo.taskId, computerId, (int) TASKAPI_TASKSTATUS_ENUM.TASK_DONE,
                                            (int) TASKAPI_TASKMACHINEFAILUREMESSAGE_ENUM.MACHINEFAILURE_NO_COMMAND_LINE, -1, 0, System.DateTime.Now);
                                }
                            }
                        }
                    }
                }
		        return true;
            }
            catch ( Exception ex )
            {
		        // Any failure, including one from a status update, ends processing of the
		        // remaining rows.
		        RollingLog.Log("Exception getting policies : " + ex.ToString());
		        return false;
            }
		}
	
		
		protected string AllowedStatusForPull
		{
			get
			{
				// Adds status 2 to the base class's comma-separated list of task-machine statuses
				// that ForbiddenPoliciesSql treats as allowed.
				return base.AllowedStatusForPull + "," + 2;
			}
		}
	
		
		/// <summary>
		/// Policies that a user forbade from running. Since these conditions are the same as in the query for task machines,
		/// they could technically be merged into a single query, but that would require returning a lot of extra data as well
		/// </summary>
		/// <returns></returns>
		protected string ForbiddenPoliciesSql(int computerId)
		{
			// Placeholders are filled by the string.Format below: {0} the pull-available clause on
			// alias T, {1} the delivery method id list, {2} the computer id, {3} the allowed
			// statuses. The result is used as a NOT IN subquery by the callers.
			string result = "select T.LD_TASK_IDN from LD_TASK_MACHINE TM, LD_TASK T, AgentBehavior AB where {0} and T.LD_TASK_IDN = TM.LD_TASK_IDN " +
				" and T.DeliveryMethod_Idn in ({1}) and TM.Computer_Idn = {2} and TM.MAC_STATUS not in ({3})";

			result = string.Format(result, PullAvailableSqlClause("T"), GetDeliveryMethodIDs(computerId, DELIVERY_METHODS.SOFTWARE_DISTRIBUTION, APMAPI_POLICY_TYPE.Enterprise), computerId, AllowedStatusForPull);

			return result;
		}
		
		//Since SWD delivery method value will not change during a run, keep it and a datetime variable in static 
		private Dictionary<int, int> GetRelatedAgentBehaviorIDs(CyviViaDatabase db, int computerId)
		{
			// Used as a set of delivery method ids. The query's distinct keeps Add from meeting a
			// duplicate key and throwing.
			Dictionary<int, int> values = new Dictionary<int,int>();
			const string SQLQUERY = "select distinct AB.AgentBehavior_Idn" + 
                                " from LD_TASK T, LD_TASK_MACHINE TM, AgentBehavior AB " +
								" where T.LD_TASK_IDN = TM.LD_TASK_IDN " +
                                " and T.DeliveryMethod_idn = AB.AgentBehavior_Idn " +
                                " and TM.Computer_Idn = ?";
			DataTable table = db.ExecuteDataTableP(SQLQUERY, computerId);
			for (int i = 0;i < table.Rows.Count;i++)
				values.Add(Convert.ToInt32(table.Rows[i][0]), 1);
			return values;
		}
		
		private string GetDeliveryMethodIDs(int computerId,
			DELIVERY_METHODS deliveryMethod, APMAPI_POLICY_TYPE apmType)
		{
			// The list starts with 0 so the IN clause is never empty. For example, no matches
			// gives "0" and ids 5 and 7 give "0,5,7".
			string result = "0";
			// Expires the static cache after 30 minutes. For example, with DmCacheTime at 10:00, a
			// call at 10:31 nulls the cache and resets the time, so the DmCache read below reloads
			// it.
			if (DateTime.Now - DmCacheTime > new System.TimeSpan(0,30,0))
			{
				DmCache = null;
				DmCacheTime = DateTime.Now;
			}

            Dictionary<int, int> dmIDs = GetRelatedAgentBehaviorIDs(Data.DB.db, computerId);

			foreach(DeliveryMethod dm in DmCache)
			{
				// An id is included only if a task for this computer uses it and it has the
				// requested type and APM type.
				if (dmIDs.ContainsKey(dm.Id) && dm.Type == deliveryMethod && dm.APMType == apmType)
				{
					result += ",";
					result += dm.Id;
				}
			}
			return result;
		}
	
	
		/// <summary>
		/// If a machine is in limited to special machines status, with a sort status of failed apm reinstall needed, fail it. 
		/// Only do this for apm reinstall needed
		/// </summary>
		protected void FailMachineOnLimitedTasks(CyviViaDatabase database, int computerId)
		{
			// Selects tasks linked to the computer other than through LDAP, with the given machine
			// status and return code, and pull-available. They must be visible to a console user
			// who can see the computer and not forbidden. They must also be limited to allowed
			// machines without this computer in TaskAllowedMachines.
			string sql = "select T.LD_TASK_IDN, T.DeliveryMethod_Idn from LD_TASK_MACHINE TM, LD_TASK T " + 
				" where TM.COMPUTER_IDN = " + computerId +
				" and T.LD_TASK_IDN = TM.LD_TASK_IDN " +
				" and TM.SOURCE_TYPE <> " + (int) LINK_SOURCE_TYPE.SOURCE_TYPE_LDAP +
				" and TM.MAC_STATUS = 0 and TM.MAC_RETCODE = 1001 " + 
				" and " + PullAvailableSqlClause("T") +
				" and T.SCOPEUSER_IDN IN (" + ApmPolicies.ConsoleUsersWhoCanSeeComputer(computerId.ToString()) +")" + 
				" and T.LD_TASK_IDN not in (" + ForbiddenPoliciesSql(computerId) + ")" +
				" and (T.LimitByAllowedMachines <> 0 and T.LD_TASK_IDN not in (select LD_TASK_IDN from TaskAllowedMachines where COMPUTER_IDN = " + computerId + ")"
                +") order by T.LD_TASK_IDN";

			using (PerformanceLogging log = PerformanceLogging.GetInstance(_computerId + " failing on limited machines -- " + sql))
            {
				DataTable taskTable = database.ExecuteDataTable(sql);
				if (taskTable == null || taskTable.Rows == null || taskTable.Rows.Count == 0)
				{
					return;
				}
                foreach (DataRow row in taskTable.Rows)
                {
                     // Enterprise software distribution delivery methods are excluded here, so
                     // only other tasks are marked done with the FailedPrereqQuery status.
                     if (FilterDataWithDeliveryMethod(database.ConnectionString, row))
                    {
                        int taskId = Convert.ToInt32(row["LD_TASK_IDN"]);
                        TaskApi.SetTaskMachineStatus(database, taskId, computerId, (int)TASKAPI_TASKSTATUS_ENUM.TASK_DONE,
						    FailedPrereqQuery, -1, 0, System.DateTime.Now);
					}
				}
			}
		}

		/// <summary>
		/// Lookup tasks for the policies.
		/// 
		/// The standard code in TaskApi does not work for this case so this is custom.
		/// 
		/// Note that the Strings.Format calls are to combine multiple where clauses which differ in only one spot.
		/// </summary>
		/// <param name="computerId">admin object id of the computer</param>
		/// <param name="policies">List of policies to populate</param>
		/// <param name="clientDir">Client directory, which macros need</param>
		/// <returns></returns>
		public bool FindApmTasksForComputer(CyviViaDatabase database, string inventoryId, int computerId, ClientVersion version, ref HybridDictionary policies, ref string clientDir)
		{
			// The limited-machine failures are written before any policy query runs. The queries
			// below then exclude those tasks again through their LimitByAllowedMachines clause.
			FailMachineOnLimitedTasks(database, computerId);
			FailOnLimitedDelegatedMachines(database, computerId);

			// SQL expression that encodes a delegated task id so it can share the LD_TASK_IDN
			// column with ordinary tasks.
			string delegateTask = DelegatedTaskBitwiseSql(database);
			string consoleUsers = ApmPolicies.ConsoleUsersWhoCanSeeComputer(computerId.ToString());

			// First pass: packageless tasks linked to the computer other than through LDAP. The
			// four ? parameters are bound to empty strings so the columns line up with the package
			// query. The -1 APM columns are placeholders that FilterDataAndGetAPMProperties
			// overwrites.
			string apmTaskQueryBase = "select T.TASK_NAME as NAME, T.TASK_NAME as DESCRIPTION, T.PACKAGE_IDN, 0 as TYPE, " +
                " ? as LegacyApmGuid, ? as LegacyApmCmdLine, " + // legacy fields used to be in jobs
                " ? as FULL_PATH, ? as HASH, " + // full path and hash are new 9.x fields
                " -1 as APMType, -1 as APMFrequency, -1 as APMPeriodicPeriod, " + // Fields to be loaded from DM settings
                " T.LD_TASK_IDN, T.DeliveryMethod_idn, " +
				" T.REMOTE_OBJECT_HASH, T.REMOTE_OBJECT_NAME, T.TASK_NAME" +
				" from LD_TASK_MACHINE TM, LD_TASK T where TM.COMPUTER_IDN = " + computerId.ToString() +
				" and T.LD_TASK_IDN = TM.LD_TASK_IDN and T.PACKAGE_IDN = 0 " +
				" and TM.SOURCE_TYPE <> " + (int) LINK_SOURCE_TYPE.SOURCE_TYPE_LDAP +
				" and " + PullAvailableSqlClause("T") +
				" and T.LD_TASK_IDN not in (" + ForbiddenPoliciesSql(computerId) + ") " +
				" and (T.LimitByAllowedMachines = 0 or T.LimitByAllowedMachines is null " +
					" or T.LD_TASK_IDN in ( " +
						" select LD_TASK_IDN " +
						" from TaskAllowedMachines " +
						" where COMPUTER_IDN = " + computerId.ToString() + ")) ";

			DataTable tasks = database.ExecuteDataTableP(apmTaskQueryBase, string.Empty, string.Empty, string.Empty, string.Empty);
			// This pass's return value is not kept. Its rows are merged into policies before the
			// second pass applies the replacement rule.
			GetApmPoliciesForTask(database, tasks, computerId, version, new MachineClassification(inventoryId), ref policies, ref clientDir);
			
			// Second pass: package tasks in ready or waiting status, or scheduled ones whose last
			// status was ready and that have day-of-week or day-of-month flags. {0} and {1} are
			// filled by the String.Format below with the computer id and the LDAP source type.
			apmTaskQueryBase = "select distinct P.NAME, P.DESCRIPTION, P.PACKAGE_IDN, P.TYPE," + 
				" P.LegacyApmGuid, P.LegacyApmCmdLine, " + // legacy fields used to be in jobs
				" PF.FULL_PATH, PF.HASH, " + // full path and hash are new 9.x fields
                " -1 as APMType, -1 as APMFrequency, -1 as APMPeriodicPeriod, " +
				" T.LD_TASK_IDN, T.DeliveryMethod_idn, " +
				" T.REMOTE_OBJECT_HASH, T.REMOTE_OBJECT_NAME, T.TASK_NAME" +
				" from LD_TASK_MACHINE TM, LD_TASK T, Package P, PACKAGE_FILES_HASH PF where TM.COMPUTER_IDN = " + computerId +
				" and T.LD_TASK_IDN = TM.LD_TASK_IDN " +
				" and TM.SOURCE_TYPE <> {1} " +
				" and (T.TASK_STATUS = " + ((int) TASKAPI_TASKSTATUS_ENUM.TASK_READY) + // 12
				" or T.TASK_STATUS = " + ((int) TASKAPI_TASKSTATUS_ENUM.TASK_WAITING) + // 4
                " or (T.TASK_STATUS = " + ((int)TASKAPI_TASKSTATUS_ENUM.TASK_SCHEDULED) + " and T.LAST_STATUS = " + ((int) TASKAPI_TASKSTATUS_ENUM.TASK_READY) +
				    " and (T.DAY_WEEK_FLAGS <> 0 or T.DAY_MONTH_FLAGS <> 0))) " + // 0 and 12 12
				" and T.PACKAGE_IDN = P.PACKAGE_IDN " +
				" and P.PACKAGE_FILES_HASH_IDN = PF.PACKAGE_FILES_HASH_IDN " +
				" and T.LD_TASK_IDN not in (" + ForbiddenPoliciesSql(computerId) + ") " +
				" and (T.LimitByAllowedMachines = 0 or T.LimitByAllowedMachines is null " +
					"or T.LD_TASK_IDN in (select LD_TASK_IDN from TaskAllowedMachines where COMPUTER_IDN = {0})) ";
			
			// Delegated tasks for the computer in ready status. DeliveryMethod_idn is -1 so the
			// filter accepts them without a delivery method lookup and keeps their own APM
			// columns. The single ? is bound to an empty string below.
			apmTaskQueryBase += "union select T.PackageName as NAME, T.PackageDescription as DESCRIPTION, 0 as PACKAGE_IDN, T.PackageType as TYPE, " +
				" T.PackageApmGuid as LegacyApmGuid, ? as LegacyApmCmdLine, " + // legacy fields used to be in jobs
				" T.PackagePrimaryFile as FULL_PATH, T.PackagePrimaryFileHash as HASH, " + // full path and hash are new 9.x fields
                " T.APMType, T.APMFrequency, T.APMPeriodicPeriod, " + // Fields to be loaded from DM settings
				" " + delegateTask + " as LD_TASK_IDN, -1 as DeliveryMethod_idn, " +
				" T.REMOTE_OBJECT_HASH, T.REMOTE_OBJECT_NAME, T.PackageName as TASK_NAME" +
				" from DelegatedTaskMachines TM, DelegatedTask T where TM.COMPUTER_IDN = " + computerId.ToString() +
				" and T.DelegatedTask_IDN = TM.DelegatedTask_IDN and T.TaskStatus = " + ((int) TASKAPI_TASKSTATUS_ENUM.TASK_READY) + 
				" and (T.LimitByAllowedMachines = 0 or T.LimitByAllowedMachines is null " +
					" or T.DelegatedTask_IDN in ( " +
						" select DelegatedTask_IDN " +
						" from DelegatedAllowedMachines " +
						" where COMPUTER_IDN = " + computerId + "))";

			// Only the first two format arguments appear as placeholders in the query text; the
			// extra arguments are ignored by String.Format.
			string sql = String.Format(apmTaskQueryBase, computerId, (int)LINK_SOURCE_TYPE.SOURCE_TYPE_LDAP, consoleUsers, ForbiddenPoliciesSql(computerId));
			tasks = database.ExecuteDataTableP(sql, string.Empty);
			return GetApmPoliciesForTask(database, tasks, computerId, version, new MachineClassification(inventoryId), ref policies, ref clientDir);

		}
		
		/// <summary>
		/// If the machine is using limited-to-allowed-machines status on delegate tasks, fail it if we can't find it in
		/// DelegatedAllowedMachines. The DelegatedStatus.MachineStatus = 0 bit is inventory-only machines, which have
		/// never had a task applied to them. Machines do still need to pass this test.
		/// </summary>
		/// <param name="database">handle to DB</param>
		/// <param name="computerId">Admin DB object id for the computer to fail</param>
		protected void FailOnLimitedDelegatedMachines(CyviViaDatabase database, int computerId)
		{
			// There is no SOURCE_TYPE in DelegatedTaskMachines since only LDAP can touch them
			string sql = string.Format("select T.DelegatedTask_IDN " +
				" from DelegatedTaskMachines TM, DelegatedTask T, DelegatedStatus DS where TM.COMPUTER_IDN = {0} " +
				" and T.DelegatedTask_IDN = TM.DelegatedTask_IDN and T.TaskStatus = {1} and DS.DelegatedTask_IDN = T.DelegatedTask_IDN " +
				" and DS.COMPUTER_IDN = TM.COMPUTER_IDN and DS.MachineStatus=0 " +
				" and (T.LimitByAllowedMachines <> 0 and T.DelegatedTask_IDN not in (select DelegatedTask_IDN from DelegatedAllowedMachines where COMPUTER_IDN = {0}))" +
				" order by T.DelegatedTask_IDN", computerId, (int) TASKAPI_TASKSTATUS_ENUM.TASK_READY);

			// Each matching delegated task gets its machine status set to done with
			// FailedPrereqQuery. There is no delivery method filter here, unlike
			// FailMachineOnLimitedTasks.
			using (PerformanceLogging log = PerformanceLogging.GetInstance(_computerId + " failing limited delegated machings -- " + sql))
            {
				DataTable taskTable = database.ExecuteDataTable(sql);
				if (taskTable == null || taskTable.Rows == null || taskTable.Rows.Count == 0)
				{
					return;
				}

				foreach (DataRow row in taskTable.Rows)
				{
					int taskId = Convert.ToInt32(row["DelegatedTask_IDN"]);
					DelegatedTaskMachine.SetDelegatedTaskMachineStatus(database, taskId, computerId, (int) TASKAPI_TASKSTATUS_ENUM.TASK_DONE,
						FailedPrereqQuery);
				}
			}
		}
		
		
		protected bool FindApmTasksForLdapObjects(CyviViaDatabase database, int computerId, ClientVersion version, ref HybridDictionary policies, ref string clientDir)
		{
			//the Delegate Task Idn cannot exceed the maximum Int32  2,147,483,647	For first task, 0
			//and Generated TaskIDn does not generate 0 as idn so we checked TaskIDn as > 0 for generated task.
			//For Delegate Task, we convert: #### $$$$$$$$$$   (Base 10 ) in to $$$$$$$$$$####  (Base 16) to get unsigned int 
			//in hex our number will be 8XXXXXXXX and that exceed max int , so we tricked to add special hex number and make it 3XXXXXXXX
			string delegateTask = DelegatedTaskBitwiseSql(database);

			// Combined with &= across all id sets. One failing set makes the result false, but the
			// remaining sets are still queried.
			bool success = true;

			// Fields to be loaded from DM settings:
			// T.APMType, T.APMFrequency, T.APMPeriodicPeriod

			List<string> ldapObjectSets = LDAPObjects.GetLdapObjectIdSets();

			// Three unions over directory targets: package tasks, packageless tasks and delegated
			// tasks. {0} becomes one comma-separated id set per query. Rows carry
			// APM_POLICY_USERS_IDN as an extra column.
			string apmTaskQueryBase = "select distinct LD.APM_POLICY_USERS_IDN, P.NAME, P.DESCRIPTION, P.PACKAGE_IDN, P.TYPE," +
				" P.LegacyApmGuid, P.LegacyApmCmdLine, " + // legacy fields used to be in jobs
				" PF.FULL_PATH, PF.HASH, " + // full path and hash are new 9.x fields
				" -1 as APMType, -1 as APMFrequency, -1 as APMPeriodicPeriod, " +
				" T.LD_TASK_IDN, T.DeliveryMethod_idn, " +
				" T.REMOTE_OBJECT_HASH, T.REMOTE_OBJECT_NAME, T.TASK_NAME" +
				" from LD_LDAP_TARGETS LD, LD_TASK T, Package P, PACKAGE_FILES_HASH PF where LD.APM_POLICY_USERS_IDN in ({0}) and T.LD_TASK_IDN = LD.LD_TASK_IDN" +
				" and " + PullAvailableSqlClause("T") +
				" and (T.PACKAGE_IDN = P.PACKAGE_IDN) " +
				" and P.PACKAGE_FILES_HASH_IDN = PF.PACKAGE_FILES_HASH_IDN " +
				" and T.SCOPEUSER_IDN IN (" + ApmPolicies.ConsoleUsersWhoCanSeeComputer(computerId.ToString()) +")" +
				" and T.LD_TASK_IDN not in (" + ForbiddenPoliciesSql(computerId) + ") " +
				" and (T.LimitByAllowedMachines = 0 or T.LimitByAllowedMachines is null " +
					"or T.LD_TASK_IDN in (select LD_TASK_IDN from TaskAllowedMachines where COMPUTER_IDN = " + computerId + ")) ";
			
			apmTaskQueryBase += "union select distinct LD.APM_POLICY_USERS_IDN, T.TASK_NAME as NAME, '' as DESCRIPTION, T.PACKAGE_IDN, 0 as TYPE," +
				" '' as LegacyApmGuid, '' as LegacyApmCmdLine, " + // legacy fields used to be in jobs
				" '' as FULL_PATH, '' as HASH, " + // full path and hash are new 9.x fields
				" -1 as APMType, -1 as APMFrequency, -1 as APMPeriodicPeriod, " +
				" T.LD_TASK_IDN, T.DeliveryMethod_idn, " +
                " T.REMOTE_OBJECT_HASH, T.REMOTE_OBJECT_NAME, T.TASK_NAME" +
				" from LD_LDAP_TARGETS LD, LD_TASK T " +
				" where LD.APM_POLICY_USERS_IDN in ({0}) and T.LD_TASK_IDN = LD.LD_TASK_IDN" +
				" and " + PullAvailableSqlClause("T") +
				" and (T.PACKAGE_IDN = 0) " +
				" and T.SCOPEUSER_IDN IN (" + ApmPolicies.ConsoleUsersWhoCanSeeComputer(computerId.ToString()) +")" +
				" and T.LD_TASK_IDN not in (" + ForbiddenPoliciesSql(computerId) + ") " +
				" and (T.LimitByAllowedMachines = 0 or T.LimitByAllowedMachines is null " +
					"or T.LD_TASK_IDN in (select LD_TASK_IDN from TaskAllowedMachines where COMPUTER_IDN = " + computerId + ")) ";

			// The three ? parameters in this branch are bound in order to LegacyApmCmdLine,
			// TASK_NAME and TaskStatus by the ExecuteDataTableP call below: empty, empty, and
			// ready.
			apmTaskQueryBase += "union select distinct LD.APM_POLICY_USERS_IDN, T.PackageName as NAME, T.PackageDescription as DESCRIPTION, 0 as PACKAGE_IDN, T.PackageType as TYPE, " +
				" T.PackageApmGuid as LegacyApmGuid, ? as LegacyApmCmdLine, " + // legacy fields used to be in jobs
				" T.PackagePrimaryFile as FULL_PATH, T.PackagePrimaryFileHash as HASH, " + // full path and hash are new 9.x fields
				" T.APMType, T.APMFrequency, T.APMPeriodicPeriod, " + // Fields to be loaded from DM settings
				" " + delegateTask + " as LD_TASK_IDN, -1 as DeliveryMethod_idn, " +
				" T.REMOTE_OBJECT_HASH, T.REMOTE_OBJECT_NAME, ? as TASK_NAME" +
				" from DelegatedLDAPTargets LD, DelegatedTask T " +
				" where LD.APM_POLICY_USERS_IDN in ({0}) and T.DelegatedTask_IDN = LD.DelegatedTask_IDN and T.TaskStatus = ? " +
				" and (T.LimitByAllowedMachines = 0 or T.LimitByAllowedMachines is null or T.DelegatedTask_IDN in ( " +
					" select DelegatedTask_IDN " +
					" from DelegatedAllowedMachines " +
					" where COMPUTER_IDN = " + computerId + ")) ";

			foreach (string sapmo in ldapObjectSets)
			{
				// Only {0} appears in the text, so the other format arguments are ignored. Status
				// is supplied through the query parameter instead.
				string sql = string.Format(apmTaskQueryBase, sapmo, string.Empty, string.Empty, string.Empty, ((int) TASKAPI_TASKSTATUS_ENUM.TASK_READY));
				
				System.Diagnostics.Trace.Write("Executing query for policies : " + sql);

				DataTable tasks = database.ExecuteDataTableP(sql, string.Empty, string.Empty, (int) TASKAPI_TASKSTATUS_ENUM.TASK_READY);

				// LDAPObjects acts as the classification here, so categories come from the
				// directory objects rather than from MachineClassification.
				success &= GetApmPoliciesForTask(database, tasks, computerId, version, this.LDAPObjects, ref policies, ref clientDir);
			}
			return success;
		}

		private string DelegatedTaskBitwiseSql(CyviViaDatabase database)
		{
			// Oracle gets addition where SQL Server gets a bitwise OR on the same constant. The
			// result fills LD_TASK_IDN for delegated rows, as the comment in
			// FindApmTasksForLdapObjects describes.
			String mssqlString = "(T.DelegatedTask_IDN | 1073741824)";
			String oracleString = "(T.DelegatedTask_IDN + 1073741824)";
			return database.IsOracle ? oracleString : mssqlString;
		}
		
		/**
		 * Extract bnf from client response, resolve it, and put it back in the client response
		 **/
		private ClientResponse[] BuildClientResponse(CyviViaDatabase database, int computerId, HybridDictionary policies)
		{
			// Three phases in order: collect the bnf macros of every command line, resolve them
			// all for the machine in one call, then substitute. Resolving before extraction would
			// leave nothing to resolve.
			DatabaseBnfMacros macros = new DatabaseBnfMacros();
		    
			// Extract
			foreach (ClientResponse cr in policies.Values)
			{
				macros.ExtractBnfFromCommandLine(cr.commandline);
			}
		    
			// Resolve
			macros.ResolveBnfForMachine(database, computerId);
		    
			// Replace
            System.Collections.ArrayList responseList = new System.Collections.ArrayList();
			foreach (ClientResponse cr in policies.Values)
			{
				ClientResponse responseCopy = cr;
				macros.ReplaceMacros(ref responseCopy.commandline);
                responseList.Add(responseCopy);
			}

           return (ClientResponse[]) responseList.ToArray(typeof(ClientResponse));
		}
		
		public int GetResponse(CyviViaDatabase database, string inventoryId, int computerId, string[] ldapObjects, out ClientResponse[] response)
		{
			// Stored before any query so log labels and the CommandLineGetter refer to this
			// computer.
			_computerId = computerId;
			using (PerformanceLogging log = PerformanceLogging.GetInstance(_computerId + " getting response"))
			{
				ClientVersion version = SWDVersion.GetClientVersion(database, computerId);
                string clientDir = null; // Cache here a bit - it shouldn't change during a task run
			
                HybridDictionary policies = new HybridDictionary(); // since the commandlines will change later
				// Computer-linked tasks are gathered first. Directory tasks then merge into the
				// same dictionary under the NotApplicable-to-Enabled replacement rule.
				FindApmTasksForComputer(database, inventoryId, computerId, version, ref policies, ref clientDir);

				// The directory pass runs only when LDAPObjects initializes from the supplied
				// lines. Otherwise the response holds computer-linked policies alone.
				if (LDAPObjects.Initialize(database, ldapObjects, computerId))
				{
					FindApmTasksForLdapObjects(database, computerId, version, ref policies, ref clientDir);
				}

                response = BuildClientResponse(database, computerId, policies);

                return Convert.ToInt32(TASKAPI_ERROR.ERR_NOERROR);
            }
		}
		public int GetResponse(string inventoryId, string ldapInfo, string ipAddress, out ClientResponse[] response)
		{
			// Every path below either returns early or assigns ret, so -1 is never returned.
			int ret = -1;
            response = null;
			try
			{
				try
				{
					int computerId = FindComputer(Data.DB.db, inventoryId);
					// An unknown computer is not an error. The caller gets ERR_NOERROR with a null
					// response.
					if (computerId < 0)
					{
						return Convert.ToInt32(TASKAPI_ERROR.ERR_NOERROR);
					}

					// ldapInfo holds one directory entry per line. A null value throws here and is
					// reported through the inner catch.
					ret = GetResponse(Data.DB.db, inventoryId, computerId, ldapInfo.Split('\n'), out response);
				}
				catch (Exception e)
				{
					RollingLog.Log(e.ToString());
					// The error code depends on whether the database can still be reached. The
					// outer catch covers a failure while making that check.
					ret = Data.DB.db.CanAccess ? 
						Convert.ToInt32(TASKAPI_ERROR.ERR_TASKWEBAPI_SPOKEN_ON) :
						Convert.ToInt32(TASKAPI_ERROR.ERR_TASKWEBAPI_CANT_INIT);
				}
			}
			catch (Exception ex)
			{
				RollingLog.Log("Unable to access database " + ex.ToString());
				ret = Convert.ToInt32(TASKAPI_ERROR.ERR_TASKWEBAPI_SPOKEN_ON);
			}

			return ret;
		}

        /// <summary>
        /// Returns true only for a row whose delivery method is not enterprise software
        /// distribution. Rows without a delivery method id return false.
        /// </summary>
        protected bool FilterDataWithDeliveryMethod(String connectionString, DataRow row)
        {
            if (row == null || row["DeliveryMethod_idn"] == DBNull.Value)
            {
                return false;
            }
            int deliveryMethodId = Convert.ToInt32(row["DeliveryMethod_idn"]);

            DeliveryMethod pm = new DeliveryMethod(connectionString, deliveryMethodId);
            if (pm == null)
            {
                return false;
            }

            if (pm.Type == DELIVERY_METHODS.SOFTWARE_DISTRIBUTION && pm.APMType == APMAPI_POLICY_TYPE.Enterprise)
	        {
		        return false;
	        }
            return true;
        }

        /*
         * row[] assume that the row has "DeliveryMethod_idn"
         * 
         * */
        protected bool FilterDataAndGetAPMProperties(CyviViaDatabase database, DataRow row, int computerIdn)
        {
            if (row == null || row["DeliveryMethod_idn"] == DBNull.Value)
            {
                return false;
            }
            int deliveryMethodId = Convert.ToInt32(row["DeliveryMethod_idn"]);
            
            // Delegated rows carry -1 from the queries. They are accepted as they are, keeping the
            // APM values the query read from DelegatedTask.
            if (deliveryMethodId == - 1)
            {
                return true;
            }
            
            DeliveryMethod pm = new DeliveryMethod(database.ConnectionString, deliveryMethodId);
            if (pm == null)
            {
                return false ;
            }

            // Enterprise software distribution tasks that already succeeded on this computer are
            // dropped so they are not sent again.
            if (pm.Type == DELIVERY_METHODS.SOFTWARE_DISTRIBUTION && pm.APMType == APMAPI_POLICY_TYPE.Enterprise &&
                TaskMachine.IsTaskMachineSucceeded(database, Convert.ToInt32(row["LD_TASK_IDN"]), computerIdn))
            {
                return false;
            }

            // Replaces the -1 placeholder columns with the delivery method's APM settings before
            // the row is turned into PolicyData.
            row["APMType"] = pm.APMType;
            row["APMFrequency"] = pm.APMFrequency;
            row["APMPeriodicPeriod"] = pm.APMPeriodicPeriod;
            return true;
        }
    }
}
