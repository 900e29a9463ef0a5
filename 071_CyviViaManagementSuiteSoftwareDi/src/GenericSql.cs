namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	using System;
	using CyviVia.ManagementSuite.Data;

	/// <summary>
	/// A set of SQL commands that are compatible with multiple database types.
	/// Database specific SQL can extend and replace these values as needed
	/// since this is a public class and each field is a public static field.
	/// </summary>
	public class GenericSql
	{
		#region Generic SQL

		/// <summary>
		/// A sql statement to find the group with a specified name
		/// and a specifed parentgroup id (0 if it has no parent, so that NULL is taken into account).  
		/// </summary>
		public static string FindGroupByName =
			"SELECT CustomGroup_Idn FROM " +
			"CustomGroup WHERE Name = ? AND (ParentCustomGroup_Idn = ? OR (? = 0 AND ParentCustomGroup_Idn IS NULL))";

		/// <summary>
		/// A sql statement to find the group with a specified name,
		/// a specifed parentgroup id (null if it has no parent, 0 to cascade down to root so that
		/// NULL is taken into account)
		/// and a specified user id.  
		/// </summary>
		public static string FindGroupByNameAndUser =
			"SELECT CustomGroup_Idn FROM " +
			"CustomGroup WHERE Name = ? AND ConsoleUser_Idn = ? AND (ParentCustomGroup_Idn = ? OR (? = 0 AND ParentCustomGroup_Idn IS NULL))";

		/// <summary>
		/// A Sql statement to delete all package files meta data.
		/// </summary>
		public static string PackageFilesDeleteByPackageId = 
			"DELETE FROM PACKAGE_FILES WHERE PACKAGE_IDN = ?";


		/// <summary>
		/// A Sql statement to get a method (APM Type) meta data via its id.
		/// </summary>
		public static string MethodById =
			"SELECT * FROM DeliveryMethod " +
			"LEFT OUTER JOIN MulticastOptions on DeliveryMethod.MulticastOptions_Idn = MulticastOptions.MulticastOptions_Idn " +
			"WHERE DeliveryMethod_Idn = ?";


		/// <summary>
		/// A Sql statement to get package relationships meta data via a package ID and relationship type.
		/// </summary>
		public static string RelationshipsByPackageId =
			"SELECT a.Relationship_Idn, c.Package_Idn, c.Name, c.Type "+
			"FROM Package_Relationships a, Package_Relationships b, Package c " +
			"WHERE b.Package_Idn = ? AND b.Type = ? " +
			"AND b.Relationship_Idn = a.Package_Relationships_Idn " +
			"AND a.Package_Idn = c.Package_Idn";


		/// <summary>
		/// A Sql statement to get a the relationship data, given the package-relationship id.
		/// </summary>
		public static string RelationshipsByRelationId =
			"SELECT a.Relationship_Idn, b.Package_Idn, b.Name " +
			"FROM Package_Relationships a, Package b " +
			"WHERE a.Package_Relationships_Idn = ? AND a.Type = ? AND a.Package_Idn = b.Package_Idn";


		/// <summary>
		/// A Sql statement to select multicast info via the multicast id.
		/// </summary>
		public static string MulticastById =
			"SELECT * FROM MulticastOptions WHERE MulticastOptions_Idn = ?";

		/// <summary>
		/// Returns user rights and adrights from the console
		/// users table.
		/// </summary>
		public static string GetConsoleUserRights =
			"SELECT RIGHTS, ADRIGHTS FROM CONSOLEUSER WHERE CONSOLEUSER_IDN = ?";

		/// <summary>
		/// Returns a row of console users information by
		/// record id in the console user table.
		/// </summary>
		public static string GetConsoleUserById =
			"SELECT * FROM CONSOLEUSER WHERE CONSOLEUSER_IDN = ?";

		/// <summary>
		/// Returns all console users.
		/// </summary>
		public static string GetConsoleUsers =
			"SELECT * FROM CONSOLEUSER ORDER BY USERNAME ASC";

		/// <summary>
		/// Returns the id of the console user with the specified upper case name.
		/// </summary>
		public static string GetUserIdFromName =
			"SELECT CONSOLEUSER_IDN FROM CONSOLEUSER WHERE UPPER(UserName) = ?";

		/// <summary>
		/// Returns the console users whose upper case name matches the specified pattern.
		/// </summary>
		public static string GetCyviViaComPlusUser =
			"SELECT * FROM CONSOLEUSER WHERE UPPER(username) LIKE ?";

		/// <summary>
		/// Returns the console users whose upper case name matches the specified pattern.
		/// </summary>
		public static string GetCyviViaCoreAdminUser =
			"SELECT * FROM CONSOLEUSER WHERE UPPER(username) LIKE ?";

		/// <summary>
		/// Gets all package relationships. Includes the package relationships themselves for a given
		/// package, and all subsequent dependent package relationships.
		/// </summary>
		public static string GetRelatedPackageRelationships =
			"SELECT Package_Relationships_Idn FROM Package_Relationships WHERE Package_Idn = ? AND Type = ?"
			+ " UNION ALL "
			+ "SELECT b.Package_Relationships_Idn FROM Package_Relationships a, Package_Relationships b WHERE a.Package_Idn = ? AND a.Type = ? AND a.Package_Relationships_Idn = b.Relationship_Idn";

		/// <summary>
		/// Find if the package name exists
		/// </summary>
		public static string UniquePackageName =
			"SELECT count(NAME) as COLUMN_COUNT FROM PACKAGE WHERE NAME = ?";

		/// <summary>
		/// Find if package name exists besides a specific package
		/// </summary>
		public static string UniquePackageNameExceptItem =
			"SELECT count(NAME) as COLUMN_COUNT FROM PACKAGE WHERE NAME = ? and PACKAGE_IDN != ?";

		/// <summary>
		/// Find if the package name exists for a given user
		/// </summary>
		public static string UniquePackageNameForUser =
			"SELECT count(NAME) as COLUMN_COUNT FROM PACKAGE WHERE NAME = ? and PACKAGE_IDN != ? and ConsoleUser_Idn = ?";

		/// <summary>
		/// Find if the method name exists
		/// </summary>
		public static string UniqueMethodName =
			"SELECT count(Name) as COLUMN_COUNT FROM AgentBehavior WHERE BehaviorType in (9,10,11,12) AND Name = ?";

		/// <summary>
		/// Find if method name exists besides a specific method
		/// </summary>
		public static string UniqueMethodNameExceptItem =
			"SELECT count(Name) as COLUMN_COUNT FROM AgentBehavior WHERE Name = ? and BehaviorType in (9,10,11,12) AND AgentBehavior_Idn != ?";

		/// <summary>
		/// Find if the method name exists for a given user
		/// </summary>
		public static string UniqueMethodNameForUser =
			"SELECT count(Name) as COLUMN_COUNT FROM AgentBehavior WHERE Name = ? and BehaviorType in (9,10,11,12) AND AgentBehavior_Idn != ? and ConsoleUser_Idn = ?";

		/// <summary>
		/// SQL to insert a distribution task log entry for a given task and machine.
		/// </summary>
		public static string TaskLogInsertByTaskId =
			"INSERT INTO DistributionTaskLog(LD_Task_Idn, Computer_Idn, LogData) VALUES(?, ?, ?)";

		/// <summary>
		/// Sql to update the existing log entry for a specific task and machine.
		/// </summary>
		public static string TaskLogUpdateByTaskId =
			"UPDATE DistributionTaskLog SET LogData = ? WHERE LD_Task_Idn = ? AND Computer_Idn = ?";


		/// <summary>
		/// Sql to get the existing log entry for a specific task and machine.
		/// </summary>
		public static string TaskLogGetByTaskId =
			"SELECT * FROM DistributionTaskLog WHERE LD_Task_Idn = ? AND Computer_Idn = ?";

		/// <summary>
		/// Sql to delete an entry in the task log by its record id.
		/// </summary>
		public static string TaskLogDeleteEntry =
			"delete from DistributionTaskLog where DistributionTaskLog_Idn = ?";


		/// <summary>
		/// Sql to select all the machines with log entries under a specific task.
		/// </summary>
		public static string ComputersWithLogsByTaskId =
			"SELECT Computer_Idn FROM DistributionTaskLog WHERE LD_Task_Idn = ? ORDER BY Computer_Idn";

		/// <summary>
		/// Update the command line in the ApmCommandLines table using its primary key. Parameters are
		/// ( cmdLine, ApmCommandLines_Idn ).
		/// </summary>
		public static string CmdLineUpdate =
			"update ApmCommandLines set cmdLine = ? where ApmCommandLines_Idn = ?";

		/// <summary>
		/// Insert a command line into the ApmCommandLines table. Parameters are ( LD_TASK_IDN, version, cmdLine)
		/// </summary>
		public static string CmdLineInsert =
			"insert into ApmCommandLines ( LD_TASK_IDN, version, cmdLine) values (?, ?, ?)";

		/// <summary>
		/// Delete all command lines for a specific task from the ApmCommandLines table.
		/// Parameters are ( LD_TASK_IDN ).
		/// </summary>
		public static string CmdLineDeleteAll =
			"delete from ApmCommandLines where LD_TASK_IDN = ?";

		/// <summary>
		/// Select a command line for a specific task and version from the ApmCommandLines table.
		/// Parameters are ( LD_TASK_IDN, version ).
		/// </summary>
		public static string CmdLineSelect =
			"select ApmCommandLines_Idn, version, cmdLine from ApmCommandLines where LD_TASK_IDN = ? and version = ?";

		/// <summary>
		/// Select all command lines for a specific task from the ApmCommandLines table.
		/// Parameters are ( LD_TASK_IDN ).
		/// </summary>
		public static string CmdLineSelectAll =
			"select ApmCommandLines_Idn, version, cmdLine from ApmCommandLines where LD_TASK_IDN = ?";

		/// <summary>
		/// Returns a count of all the machines with the specified task-macStatus id and enclosed in an
		/// in-clause containing all parent status.
		/// </summary>
		public static string TaskMachineCountByStatus =
			"select count(COMPUTER_IDN) from LD_TASK_MACHINE where LD_TASK_IDN = ? and MAC_STATUS in ({0})";

		/// <summary>
		/// Returns a count of all the machines with the specified task-macStatus id and enclosed in an
		/// in-clause containing all parent status - and scoped to admin scope.
		/// </summary>
		public static string TaskMachineCountByStatusScoped =
			"SELECT COUNT(A.COMPUTER_IDN) FROM LD_TASK_MACHINE A, COMPUTER B " + 
			 "WHERE A.Computer_IDN = B.Computer_IDN " +
				 "AND A.LD_TASK_IDN = ? AND A.MAC_STATUS IN ({0}) " + 
				 "AND (B.SCANTYPE=? or B.Computer_IDN in (select Computer_Idn from ScopeComputer where Scope_Idn in ({1})))";

		/// <summary>
		/// Returns all the pre-requisite queries used by this package. Package_Idn and Pre_Req_Query_Idn are the result columns.
		/// </summary>
		public static string GetAllTargetedPreReqQueries =
			"select distinct a.package_idn, b.pre_req_query_idn from ld_task a, package b where a.package_idn = b.package_idn";

		/// <summary>
		/// Returns a count of the number of instances that the specified query is used.
		/// </summary>
		public static string GetTaskCountByQueryId =
			"SELECT COUNT(*) FROM LD_TASK WHERE QUERY_TYPE = ? AND QUERY_IDN = ?";

		/// <summary>
		/// Returns a distinct list of all package Id's whose relationship is dependent on the specified list of package Id's (which is in string form).
		/// </summary>
		public static string GetDependentPreReqPackages =
			"select distinct b.package_idn from package_relationships a, package_relationships b where a.relationship_idn = b.package_relationships_idn and a.package_idn in ({0})";

		/// <summary>
		/// Returns a distinct list of all query Id's used by the list of specified package Ids (which will be in string form). The SQL expects a single column, labeled as PRE_REQ_QUERY_IDN.
		/// </summary>
		public static string GetDependentPreReqQueries =
			"select pre_req_query_idn from package b where package_idn in ({0})";

		#endregion
		#region Core Specific Distribution Tasking
		/// <summary>
		///	Delete all machines targeted by the task that aren't in the LD_LDAP_TABLE for this task. This won't be used
		///	unless you add a where clause to only delete machines that are of a certain status. This is preferable
		///	because tasks could be added multiple times to same machine with different statuses, but only needs to
		///	be removed if it's in a cancel state.
		///	Parameters in order are ( LD_TASK_IDN, LD_TASK_IDN );
		/// </summary>
		public static string RemoveNonLdapResolvedMachinesFromTask =
			"DELETE FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? AND COMPUTER_IDN NOT IN (SELECT COMPUTER_IDN FROM LD_LDAP_TARGETS WHERE LD_TASK_IDN = ?)";		

		/// <summary>
		/// This is the query to get the last time the hashes were cleared.
		/// </summary>
		public static string SelectLastHashClearTime =
			"select LastHashClearTime from LDTaskCoreState";

		/// <summary>
		/// This is the query to update the last cleared hashes time.
		/// The update takes in one parameter in the ? (DateTime of now)
		/// </summary>
		public static string UpdateLastHashClearTime =
			"update LDTaskCoreState set LastHashClearTime = ?";

		/// <summary>
		/// This query is the basic selection list of scheduled queries for a specific task.
		/// The query takes the LD_TASK_IDN as a parameter.
		/// </summary>
		public static string GetScheduledQueries =
			"select Query_Type, Query_Idn from ScheduledQueries where LD_TASK_IDN = ?";

		/// <summary>
		/// This query is used to remove a scheduled query for a specific task.
		/// It takes in the LD_TASK_IDN, Query_Type, and Query_Idn as parameters.
		/// </summary>
		public static string RemoveScheduledQuery =
			"delete from ScheduledQueries where LD_TASK_IDN = ? and Query_Type = ? and Query_Idn = ?";

		/// <summary>
		/// This query is used to get the count of queries that have not yet been resolved.
		/// There are 2 cases of resolution, so there are a pair of queries for each. These are for
		/// the Machines first.
		/// The query takes 3 parameters, the count of the source type you want to get, 
		/// the count of the source type in the MachineList table, and the LD_TASK_IDN.
		/// </summary>
		public static string GetUnresolvedMachineQueryCount =
			"select count(*) from ScheduledQueries where Query_Type = ? and Query_Idn not in (select distinct SOURCE_IDN from LD_TASK_MACHINE where SOURCE_TYPE = ? and LD_TASK_IDN = ?)";

		/// <summary>
		/// This query is used to get the count of queries that have not yet been resolved.
		/// There are 2 cases of resolution, so there are a pair of queries for each. These are for
		/// the Users first so the LDAP_SOURCE_IDN and LDAP_SOURCE_TYPE are used in the query.
		/// The query takes 3 parameters, the count of the source type you want to get, 
		/// the count of the source type in the LDAPlist table, and the LD_TASK_IDN.
		/// </summary>
		public static string GetUnresolvedLDAPQueryCount =
			"select count(*) from ScheduledQueries where Query_Type = ? and Query_Idn not in (select distinct LDAP_SOURCE_IDN from LD_LDAP_TARGETS where LDAP_SOURCE_TYPE = ? and LD_TASK_IDN = ?)";

		/// <summary>
		/// This query is used for deleting previously targeted queries / machines.
		/// This query takes the query type, query idn, and the placeholder is for the IN clause.
		/// </summary>
		public static string DeleteScheduledQueriesTemp =
			"delete from ScheduledQueriesTemp where Query_Type = ? and Query_Idn = ? and Target_Idn in ({0})";

		/// <summary>
		/// This query is used for temporarily storing targeted queries / machines.
		/// This query takes the Target_Idn, Query_Type, and Query_Idn as parameters.
		/// </summary>
		public static string InsertScheduledQueriesTemp =
			"insert into ScheduledQueriesTemp (Target_Idn, Query_Type, Query_Idn) values (?, ?, ?)";

		/// <summary>
		/// This query is used for temporarily selecting all targeted machines or users.
		/// </summary>
		public static string SelectScheduledQueriesTargets =
			"select Target_Idn from ScheduledQueriesTemp where Query_Type = ? and Query_Idn = ? order by Target_Idn";

		/// <summary>
		/// This is the query for deleting all machines that are in the task_machine
		/// list and not the status_only type, and are also missing from the ScheduledQueriesTemp table.
		/// This removes all machine targets that are no longer being targeted.
		/// This statement takes the LD_TASK_IDN as the parameter.
		/// </summary>
		public static string DeletePreviouslyTargetedMachines =
			"delete from LD_TASK_MACHINE where SOURCE_TYPE <> ? and SOURCE_TYPE <> ? and LD_TASK_IDN = ? and Computer_Idn not in ( select SQT.Target_Idn from ScheduledQueriesTemp SQT, ScheduledQueries SQ where LD_TASK_IDN = ? and SQT.Query_Type = SQ.Query_Type and SQT.Query_Idn = SQ.Query_Idn and (SQ.Query_Type = ? or SQ.Query_Type = ?))";

		/// <summary>
		/// This is the query for deleting all machine logs from the DistributionTaskLog table.
		/// This is used in conjunction with DeletePreviouslyTargetedMachines. This query takes the LD_TASK_IDN as a parameter.
		/// </summary>
		public static string DeletePreviouslyTargetedMachineLogs =
			"delete from DistributionTaskLog where LD_TASK_IDN = ? and Computer_Idn in ( select Computer_Idn from LD_TASK_MACHINE where SOURCE_TYPE <> ? and SOURCE_TYPE <> ? and LD_TASK_IDN = ? and Computer_Idn not in ( select SQT.Target_Idn from ScheduledQueriesTemp SQT, ScheduledQueries SQ where LD_TASK_IDN = ? and SQT.Query_Type = SQ.Query_Type and SQT.Query_Idn = SQ.Query_Idn and (SQ.Query_Type = ? or SQ.Query_Type = ?)))";

		/// <summary>
		/// This query selects the query machines from ScheduledQueriesTemp that are already in the LD_TASK_MACHINE table
		/// under another source, so that their entries can be updated.
		/// Query types and the task idn are used as parameters for the query.
		/// </summary>
		public static string SelectScheduledQueriesTemp =
			"SELECT distinct SQT.TARGET_IDN, SQT.QUERY_TYPE, SQT.QUERY_IDN " +
			"FROM SCHEDULEDQUERIESTEMP SQT, SCHEDULEDQUERIES SQ, LD_TASK_MACHINE TM " +
			"WHERE SQT.QUERY_TYPE = SQ.QUERY_TYPE AND SQT.QUERY_IDN = SQ.QUERY_IDN AND (SQT.QUERY_TYPE = ? or SQT.QUERY_TYPE = ?) " +
			"AND SQ.LD_TASK_IDN = ? " +
			"AND TM.LD_TASK_IDN = SQ.LD_TASK_IDN " +
			"AND TM.COMPUTER_IDN = SQT.TARGET_IDN " +
			"AND TM.SOURCE_TYPE <> ? AND TM.SOURCE_TYPE <> ? " +
			"AND SQT.TARGET_IDN NOT IN (SELECT TARGET_IDN FROM SCHEDULEDQUERIESTEMP SQT, SCHEDULEDQUERIES SQ, " +
			"LD_TASK_MACHINE TM WHERE SQT.QUERY_TYPE = SQ.QUERY_TYPE and SQ.QUERY_TYPE = TM.SOURCE_TYPE and " +
			"SQT.QUERY_IDN = SQ.QUERY_IDN and SQ.QUERY_IDN = TM.SOURCE_IDN and " +
			"SQT.TARGET_IDN = TM.COMPUTER_IDN and SQ.LD_TASK_IDN = ? and SQ.LD_TASK_IDN = TM.LD_TASK_IDN)";

		/// <summary>
		/// This is the query used to update the previously targeted machines that serve LDAP queries as well as normal queries
		/// with the source of the LDAP.  The query is ,source_type=, source_idn=, computer_idn=, ld_task_idn=.
		/// </summary>
		public static string UpdatePreviouslyTargetedMachines =
			"UPDATE ld_task_machine set source_type = ?, source_idn = ? where computer_idn = ? and ld_task_idn = ?";

		/// <summary>
		/// This query is for inserting of target idns that are not in the LD_TASK_MACHINE table yet.
		/// </summary>
		public static string SelectldTaskMachineWhereNotInScheduledQueriesTemp =
			"SELECT SQT.TARGET_IDN, SQT.QUERY_TYPE, SQT.QUERY_IDN " +
			"FROM SCHEDULEDQUERIESTEMP SQT, SCHEDULEDQUERIES SQ " +
			"WHERE SQ.LD_TASK_IDN = ? and SQT.Query_Type = SQ.Query_Type and SQT.Query_Idn = SQ.Query_Idn and (SQ.Query_Type = ? or SQ.Query_Type = ?) and SQT.TARGET_IDN NOT IN (SELECT COMPUTER_IDN FROM LD_TASK_MACHINE " +
			"WHERE LD_TASK_IDN = ?) order by SQT.TARGET_IDN";

		/// <summary>
		/// This is the sql that inserts the machine in the LD_TASK_MACHINE table.
		/// </summary>
		public static string InsertTaskMachine =
			"INSERT INTO LD_TASK_MACHINE (LD_TASK_IDN, COMPUTER_IDN, SOURCE_TYPE, SOURCE_IDN, MAC_STATUS, MAC_RETCODE, MAC_WOKE_UP) VALUES (?, ?, ?, ?, 0, 0, 0)";

		/// <summary>
		/// This query is to update the status of the machines from AgentBehavior.BehaviorType = 9 "CYVIVIA_TDM_STATUS_ONLY" to ScheduledQueries.QUERY_TYPE = 4
		/// (A TCP query) because they are now targets via an LDAP query. This query should only be ran once.
		/// </summary>
		public static string UpdateStatusOnlyMachines =
			"UPDATE LD_TASK_MACHINE SET SOURCE_TYPE = ?, " +
			"SOURCE_IDN = 0 WHERE COMPUTER_IDN IN (SELECT " +
			"TM.COMPUTER_IDN FROM  LD_TASK_MACHINE TM, " +
			"LD_LDAP_TARGETS LT WHERE TM.LD_TASK_IDN = ? " +
			"AND LT.LD_TASK_IDN = ? AND " +
			"TM.source_type <> ? " +
			"AND TM.SOURCE_TYPE <> ? AND " +
			"TM.COMPUTER_IDN = LT.COMPUTER_IDN " +
			"AND TM.COMPUTER_IDN NOT IN " +
			"(SELECT SQT.TARGET_IDN " +
			"FROM SCHEDULEDQUERIESTEMP SQT, " +
			"SCHEDULEDQUERIES SQ WHERE " +
			"SQ.LD_TASK_IDN = ? AND SQ.QUERY_TYPE = SQT.QUERY_TYPE " +
			"AND SQ.QUERY_IDN = SQT.QUERY_IDN " +
			"AND (SQ.QUERY_TYPE = ? OR SQ.QUERY_TYPE = ? )))";


		/// <summary>
		/// This is the query that finds the audit machine package object in the Package table by name.
		/// </summary>
		public static string FindPackageByName =
			"select Package_Idn from Package where Name = ?";

		/// <summary>
		/// This is the query for deleting all computer targets that are in the LDAPList
		/// and not in the ScheduledQueriesTemp which will only include LDAP queries afterwards.
		/// This removes all machine targets that are no longer being targeted.
		/// This statement takes the LD_TASK_IDN as the parameter.
		/// </summary>
		public static string DeleteComputerOfPreviouslyTargetedLdapObjects =
			"delete from LD_TASK_MACHINE where LD_TASK_IDN = ? and Computer_Idn in (select distinct Computer_Idn from LD_LDAP_TARGETS where LDAP_SOURCE_TYPE <> ? and LD_TASK_IDN = ? and APM_POLICY_USERS_IDN not in ( select SQT.Target_Idn from ScheduledQueriesTemp SQT, ScheduledQueries SQ where LD_TASK_IDN = ? and SQT.Query_Type = SQ.Query_Type and SQT.Query_Idn = SQ.Query_Idn and SQ.Query_Type = ?))";

		/// <summary>
		/// This is the query to delete all LdapObjects that are in the LDAPList
		/// and not in the ScheduledQueriesTemp which will only include LDAP queries afterwards.
		/// This removes all LDAP user targets that are no longer being targeted.
		/// This statement takes the LD_TASK_IDN as the parameter.
		/// </summary>
		public static string DeletePreviouslyTargetedLdapObjects =
			"delete from LD_LDAP_TARGETS where LDAP_SOURCE_TYPE <> ? and LD_TASK_IDN = ? and APM_POLICY_USERS_IDN not in ( select SQT.Target_Idn from ScheduledQueriesTemp SQT, ScheduledQueries SQ where LD_TASK_IDN = ? and SQT.Query_Type = SQ.Query_Type and SQT.Query_Idn = SQ.Query_Idn and SQ.Query_Type = ?)";

		/// <summary>
		/// This query is for inserting any LDAP object that's not already in the LDAP_TARGETS table.
		/// </summary>
		public static string SelectLdapObjectsNotInScheduledQueriesTemp =
			"SELECT SQT.TARGET_IDN, SQT.QUERY_TYPE, SQT.QUERY_IDN " +
			"FROM SCHEDULEDQUERIESTEMP SQT, SCHEDULEDQUERIES SQ " +
			"WHERE SQ.LD_TASK_IDN = ? and SQT.Query_Type = SQ.Query_Type and SQT.Query_Idn = SQ.Query_Idn and SQ.Query_Type = ? and SQT.TARGET_IDN NOT IN (SELECT APM_POLICY_USERS_IDN FROM LD_LDAP_TARGETS " +
			"WHERE LD_TASK_IDN = ?) order by SQT.TARGET_IDN";

		/// <summary>
		/// This is the sql that inserts a targeted ldap object in the LDAP_TARGETS table.
		/// </summary>
		public static string InsertLdapObject =
			"INSERT INTO LD_LDAP_TARGETS (APM_POLICY_USERS_IDN, LD_TASK_IDN, LDAP_SOURCE_TYPE, LDAP_SOURCE_IDN) VALUES (?, ?, ?, ?)";

		/// <summary>
		/// This is the query to select the count of the number of instances that a specific APM_POLICY_USERS_IDN exists in the LDAP_TARGETS table.
		/// </summary>
		public static string GetCountOfLDAPUserResolvedTargets =
			"select count(APM_POLICY_USERS_IDN) from LD_LDAP_TARGETS where APM_POLICY_USERS_IDN = (select APM_POLICY_USERS_IDN from LD_LDAP_TARGETS where COMPUTER_IDN=? and LD_TASK_IDN=?)";

		/// <summary>
		/// This query is used in temporarily storing targeted LDAP objects.
		/// It takes the query type, ld_task_idn, and the comparison.
		/// </summary>
		public static string ScheduledQueryLdapObjectToUpdate =
			"SELECT distinct SQT.TARGET_IDN, SQT.QUERY_TYPE, SQT.QUERY_IDN FROM SCHEDULEDQUERIESTEMP SQT, " +
			"SCHEDULEDQUERIES SQ, LD_LDAP_TARGETS LDAP WHERE SQT.QUERY_TYPE = SQ.QUERY_TYPE AND " +
			"SQT.QUERY_IDN = SQ.QUERY_IDN AND SQT.QUERY_TYPE = ? AND " +
			"SQ.LD_TASK_IDN = ? AND LDAP.LD_TASK_IDN = SQ.LD_TASK_IDN AND LDAP.APM_POLICY_USERS_IDN = SQT.TARGET_IDN " +
			"AND LDAP.LDAP_SOURCE_TYPE <> ? " +
			"AND SQT.TARGET_IDN NOT IN (SELECT TARGET_IDN FROM SCHEDULEDQUERIESTEMP SQT, " +
			"SCHEDULEDQUERIES SQ, LD_LDAP_TARGETS LDAP WHERE SQT.QUERY_TYPE = SQ.QUERY_TYPE " +
			"and SQ.QUERY_TYPE = LDAP.LDAP_SOURCE_TYPE and SQT.QUERY_IDN = SQ.QUERY_IDN " +
			"and SQ.QUERY_IDN = LDAP.LDAP_SOURCE_IDN and " +
			"SQT.TARGET_IDN = LDAP.APM_POLICY_USERS_IDN and SQ.LD_TASK_IDN = ? and SQ.LD_TASK_IDN = LDAP.LD_TASK_IDN)";

		/// <summary>
		/// A query that returns true (1) if a device group with the specified id exists.
		/// </summary>
		public static string DeviceGroupExists = "SELECT COUNT(CUSTOMGROUP_IDN) FROM CUSTOMGROUP WHERE CUSTOMGROUP_IDN = ?";

		/// <summary>
		/// A query that returns true (1) if a database query with the specified id exists.
		/// </summary>
		public static string DatabaseQueryExists = "SELECT COUNT(QUERY_IDN) FROM QUERY WHERE QUERY_IDN = ?";

		/// <summary>
		/// A query that returns true (1) if a ldap query with the specified id exists.
		/// </summary>
		public static string LDAPQueryExists = "SELECT COUNT(APM_POLICY_QUERY_IDN) FROM APM_POLICY_QUERY WHERE APM_POLICY_QUERY_IDN = ?";
		#endregion

		#region Resolving

		/// <summary>
		/// This is the query for deleting all entries from the DistributionTaskLog that are unlinked and status only.
		/// </summary>
		public static string RemoveUnlinkedSatusOnlyMachineLogs =
			"delete from DISTRIBUTIONTASKLOG " +
			"where LD_TASK_IDN = ? and COMPUTER_IDN in " +
			"(select COMPUTER_IDN from LD_TASK_MACHINE WHERE LD_TASK_IDN = ? and SOURCE_TYPE = ? " +
			"AND COMPUTER_IDN NOT IN " +
			"(SELECT COMPUTER_IDN FROM LD_LDAP_TARGETS WHERE LD_TASK_IDN = ? " +
			"AND COMPUTER_IDN IS NOT NULL))";

		/// <summary>
		/// This is the query for deleting all entries that are unlinked and status only.
		/// </summary>
		public static string RemoveUnlinkedStatusOnlyMachines =
			"DELETE FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? AND " +
			"SOURCE_TYPE = ? AND COMPUTER_IDN NOT IN (SELECT COMPUTER_IDN FROM LD_LDAP_TARGETS WHERE " +
			"LD_TASK_IDN = ? AND COMPUTER_IDN IS NOT NULL)";

		/// <summary>
		/// This is the query used to update the previously targeted LDAP users that serve not only LDAP but
		/// other kinds of queries.  The query type is used and replaced to update it to a LDAP query and
		/// update the LDAP_SOURCE_IDN to the Query_Idn.
		/// </summary>
		public static string UpdatePreviouslyTargetedLdapObjects =
			"UPDATE ld_ldap_targets set ldap_source_type = ?, ldap_source_idn = ? where apm_policy_users_idn = ? and ld_task_idn = ?";

		#endregion

		#region Query Deletion

		/// <summary>
		/// Select the names of the tasks associated with a query.
		/// </summary>
		public static string FindTasksAssociatedWithQuery =
			"select T.TASK_NAME from LD_TASK T, ScheduledQueries S where S.Query_Type = ? and S.Query_Idn = ? and S.LD_TASK_IDN = T.LD_TASK_IDN";

		#endregion

		#region Task Specific SQL

		/// <summary>
		/// Returns the package with a specified name (used for legacy apm migration).
		/// </summary>
		public static string FindPackageByNameAndUser =
			"select package_idn from Package where Name = ? and ConsoleUser_Idn = ?";

		/// <summary>
		/// Returns all task snapin info related to the task with the specified primary key.
		/// </summary>
		public static string GetTaskSnapin =
			"select * from ld_schedule_exe where ld_schedule_exe_idn = "+
			"( select ld_schedule_exe_idn from ld_task_config where ld_task_config_idn = ( "+
			"select ld_task_config_idn from ld_task where ld_task_idn = ? ) )";

		/// <summary>
		/// Returns all task snapin info related to the task with the specified name. Used for legacy.
		/// </summary>
		public static string GetTaskSnapinByName =
			"select * from ld_schedule_exe where exe_name = ?";

		/// <summary>
		/// Gets a list of all task snapins (new style).
		/// </summary>
		public static string GetSnapins =
			"SELECT * FROM LD_SCHEDULE_EXE";

		/// <summary>
		/// Gets all the task configurations from the database. (New style).
		/// </summary>
		public static string GetTaskConfigurations =
			"SELECT * FROM LD_TASK_CONFIG";

		/// <summary>
		/// Returns the id of the task content relationship for the specified LD_TASK_IDN,
		/// type and oid. 
		/// </summary>
		public static string DoesTaskContentExist =
			"select TaskContent_Idn from TaskContent where LD_TASK_IDN = ? and ContentType = ? and ContentIdn = ?";

		/// <summary>
		/// Insert a task content relationship.
		/// </summary>
		public static string InsertTaskContent =
			"insert into TaskContent (LD_TASK_IDN, ContentType, ContentIdn, ContentOrder) values (?, ?, ?, ?)";

		/// <summary>
		/// Update the specified task content relationship (by its primary key).
		/// </summary>
		public static string UpdateTaskContent =
			"update TaskContent set ContentOrder = ? where TaskContent_Idn = ?";

		/// <summary>
		/// Delete all task content relationships related to the task.
		/// </summary>
		public static string DeleteAllTaskContent =
			"delete from TaskContent where LD_TASK_IDN = ?";

		/// <summary>
		/// Delete all task content rels related to the specified task and content type.
		/// </summary>
		public static string DeleteTaskContentByType =
			"delete from TaskContent where LD_TASK_IDN = ? and ContentType = ?";

		/// <summary>
		/// Delete task content rows for a specific task and content type that don't match the specified content ids. Content Idns are specified as in-clause parameter.
		/// </summary>
		public static string PurgeTaskContentType =
			"delete from TaskContent where LD_TASK_IDN = ? and ContentType = ? and ContentIdn not in ({0})";

		/// <summary>
		/// Return all task content rows related to a specific task, in content order.
		/// </summary>
		public static string GetOrderedTaskContent =
			"select * from TaskContent where LD_TASK_IDN = ? order by ContentOrder";

		/// <summary>
		/// Returns a count of all tasks with the content type (specified as first parameter) and
		/// the content idn (second parameter).
		/// </summary>
		public static string TaskContentUsageCheck =
			"select count(*) from TaskContent where ContentType = ? and ContentIdn = ?";

        /// <summary>
        /// Common SQL statement to begin the task summary query. Please use extreme caution when editing this SQL.
        /// 
        /// Important Note: the LD_TASK_MACHINE, DistributionTaskLog and Package can't appear as tables in the FROM
        /// clause, since it is used via EXISTS filters, which will wind up as correleated sub queries.
        /// 
        /// An AND is appended unless the base already ends with a where, so subsequent portions of the SQL statement can simply be appended.
        /// </summary>
        static public string TaskSummarySelectBase = ETask.SelectBase.ToLower().TrimEnd().EndsWith("where") ? ETask.SelectBase : ETask.SelectBase + " AND ";

		/// <summary>
		/// Returns where clause for a query designed to return a summary of tasks for a specific user.
		/// Parameter is the users id.
		/// </summary>
		static public string UserTaskSummaryClause = "e.ConsoleUser_Idn = ?";

		/// <summary>
		/// When used with the task summary select base, returns all tasks owned by a specific user
		/// (specified as the first parameter) and all common tasks. 
		/// </summary>
		static public string UserAndCommonTaskSummaryClause = "e.LD_TASK_IDN in (select LD_TASK_IDN from LD_TASK where ConsoleUser_Idn = ? or (ISPUBLIC <> 0 and ISPUBLIC is not null))";

		/// <summary>
		/// Returns a filter to show all tasks, no user context.
		/// </summary>
		static public string AllTaskSummaryClause = "e.LD_TASK_IDN > 0";

		/// <summary>
		/// Returns a filter to show all common tasks, context ignored.
		/// </summary>
		static public string CommonTaskSummaryClause = "(e.ISPUBLIC <> 0 and e.ISPUBLIC is not null)";

		/// <summary>
		/// Returns all non live update, non policy, policy enforcement, and common tasks for a
		/// specific user. First param is user id, second is delivery status (taskstatus)-which should be last param.
		/// This filter can be used to show a list of legacy migrated apm policies.
		/// </summary>
		static public string AllPoliciesTaskSummaryClause = 
			"e.LD_TASK_IDN in ( select distinct LD_TASK_IDN from LD_TASK where (ConsoleUser_Idn = ? or (ISPUBLIC <> 0 and ISPUBLIC is not null)) and (TASK_STATUS = ? or DeliveryMethod_Idn in (select AgentBehavior_Idn from AgentBehavior where BehaviorType = ?)))";

		/// <summary>
		/// Returns a filter to show specific task information. The only parameter is the task idn.
		/// </summary>
		static public string IndividualTaskSummaryClause = "e.LD_TASK_IDN = ?";

		/// <summary>
		/// Returns a filter on a specific exe name. The only parameter is the name.
		/// This clause should be concatenated after you've selected the task configuration.
		/// </summary>
        static public string TaskSummaryExeFilterClause = " and x.EXE_NAME = ?";

        /// <summary>
        /// This is the scripttype filter for the task summary.
        /// </summary>
        static public string TaskSummaryScriptTypeClause = " and S.SCRIPTTYPE = ?";

		/// <summary>
		/// This is the sql to select the task types from the ScheduledQueries and be join it with the Task's Status.
		/// </summary>
		public static string GetScheduledQueriesByTaskStatus =
			"select distinct SQ.Query_Type, SQ.Query_Idn from ScheduledQueries SQ, LD_TASK T where SQ.LD_TASK_IDN = T.LD_TASK_IDN and T.TASK_STATUS = ?";

		/// <summary>
		/// This is the sql to select the LD_TASK_IDN from the LD_TASK based on the TASK_STATUS.
		/// </summary>
		public static string GetScheduledTaskIdsByStatus =
			"select LD_TASK_IDN from LD_TASK where TASK_STATUS = ?";

		/// <summary>
		/// Returns a server by its server name.
		/// </summary>
		public static string GetPreferredServerByName =
			"select PreferredServer_Idn, ServerName, Description, TestingOptions, HttpTestUri, Credentials from PreferredServer where upper(ServerName) = ?";

		/// <summary>
		/// Returns all preferred servers whose IP limits include the specified IP address, or that have no IP limits.
		/// </summary>
		public static string GetAllPreferredServersWithIPAddress = 
			"select * from PreferredServer where PreferredServer_Idn in (select distinct PreferredServer_Idn from PreferredServerIPLimit where StartingIPAddress <= ? and ? <= EndingIPAddress) or PreferredServer_Idn not in (select PreferredServer_Idn from PreferredServerIPLimit) order by ServerName";

		/// <summary>
		/// Returns the id of a PreferredServerIPLimit by its preferred server id and starting IP address.
		/// </summary>
		public static string FindPreferredServerIPLimitByIPAddress = 
			"select PreferredServerIPLimit_Idn from PreferredServerIPLimit where PreferredServer_Idn = ? and StartingIPAddress = ?";

		/// <summary>
		/// SQL to create a PreferredServerIPLimit
		/// </summary>
		public static string InsertPreferredServerIPLimit = 
			"insert into PreferredServerIPLimit ( PreferredServer_Idn, StartingIPAddress, EndingIPAddress) values ( ?, ?, ?)";
		/// <summary>
		/// SQL to update a PreferredServerIPLimit - the first parameter is the ending IP address, the second param is the record id of the object to update ( to be resolved to a preferred server )
		/// </summary>
		public static string UpdatePreferredServerIPLimit = 
			"update PreferredServerIPLimit set EndingIPAddress = ? where PreferredServerIPLimit_Idn = ?";

		/// <summary>
		/// SQL to delete the IP Address Subnet entry.
		/// </summary>
		public static string DeletePreferredServerIPLimit = 
			"delete from PreferredServerIPLimit where PreferredServer_Idn = ? and StartingIPAddress = ?";

		/// <summary>
		/// SQL to delete all IP Address Subnets related to a prefered server
		/// </summary>
		public static string DeleteAllPreferredServerIPLimit = 
			"delete from PreferredServerIPLimit where PreferredServer_Idn = ?";

		/// <summary>
		/// SQL to select all IP Limit for a prefered server, sorted by starting IP address.
		/// </summary>
		public static string SelectAllPreferredServerIPLimit =
			"select PreferredServerIPLimit_Idn, PreferredServer_Idn, StartingIPAddress, EndingIPAddress from PreferredServerIPLimit where PreferredServer_Idn = ? order by StartingIPAddress";

		#endregion

		#region delegated task sql

		/// <summary>
		/// Sql to delegate a task. Parameters are task status, skeleton complete, delegating core name,
		/// delegating task id, delegating user name, delegating task name, description and limit by allowed machines.
		/// </summary>
		public static string InsertDelegatedTask =
			"insert into DelegatedTask (TaskStatus, SkeletonComplete, DelegatingCoreName, DelegatingTask_IDN, DelegatingUserName, DelegatingTaskName, Description, LimitByAllowedMachines) values (?, ?, ?, ?, ?, ?, ?, ?)";

		/// <summary>
		/// Sql to update the meta data in the delegated task table, parameters are the new user name of the
		/// user who "owns" the delegated task in the local core, then the new task name, then description,
		/// then limit by allowed machines and then the primary key for the row.
		/// </summary>
		public static string UpdateDelegatedTask = 
			"update DelegatedTask set DelegatingUserName = ?, DelegatingTaskName = ?, Description = ?, LimitByAllowedMachines = ? where DelegatedTask_Idn = ?";

		/// <summary>
		/// Sql to find a task by its delegating id IOW find out if the task has been delegated.
		/// </summary>
		public static string FindDelegatedTaskByDelegator =
			"select * from DelegatedTask where DelegatingCoreName = ? and DelegatingTask_IDN = ?";

		/// <summary>
		/// Sql to find the delegated task by its id
		/// </summary>
		public static string FindDelegatedTaskById =
			"select * from DelegatedTask where DelegatedTask_IDN = ?";

		/// <summary>
		/// Query to add missing machines to the CyviVia table based on the delegated status table
		/// </summary>
		public static string DelegatedTaskPxeStatusAddMachines =
			"insert into CyviVia (Computer_Idn) select Computer_Idn from DelegatedStatus where DelegatedTask_Idn = ? and Computer_Idn not in (select Computer_Idn from CyviVia)";

		/// <summary>
		/// Query to update the PXE status of the machines in the CyviVia table
		/// </summary>
		public static string DelegatedTaskPxeStatusUpdate =
			"update CyviVia set PXEStatus = ? where Computer_Idn in (select Computer_Idn from DelegatedStatus where DelegatedTask_Idn = ?)";

		/// <summary>
		/// Query to update the status of a delegated task.
		/// </summary>
		public static string DelegatedTaskUpdateStatus =
			"update DelegatedTask set TaskStatus = ? where DelegatedTask_Idn = ?";

		/// <summary>
		/// Query to update the remote operation hash.
		/// </summary>
		public static string DelegatedTaskRemoteOperationUpdate =
			"update DelegatedTask set REMOTE_OBJECT_NAME = ?, REMOTE_OBJECT_HASH = ? where DelegatedTask_Idn = ?";

		/// <summary>
		/// Query to update the delegated task.
		/// </summary>
		public static string DelegatedTaskUpdate =
			"UPDATE DelegatedTask SET ApmFrequency=?, ApmPeriodicPeriod=?, ApmType=?, PackageApmGuid=?, PackageDescription=?, PackageName=?, PackagePrimaryFile=?, PackagePrimaryFileHash=?, PackageType=? WHERE DelegatedTask_IDN=?";

		/// <summary>
		/// Query to update the status of a delegated task unless it already has the excluded status.
		/// </summary>
		public static string DelegatedTaskUpdateNonCanceledStatus =
			"update DelegatedTask set TaskStatus = ? where DelegatedTask_Idn = ? and TaskStatus <> ?";

		/// <summary>
		/// Query to select all tasks delegated for a policy that any are part of
		/// </summary>
		public static string DelegatedTaskAllTasksForPolicy =
			"select DelegatedTask_Idn from DelegatedTask where PackageApmGuid = (select PackageApmGuid from DelegatedTask where DelegatedTask_Idn = ?) and TaskStatus = ?";

		/// <summary>
		/// returns the primary key of the delegated status row if exists.
		/// The parameters are delegated task id and computer id
		/// </summary>
		public static string FindDelegatedStatus =
			"select DelegatedStatus_IDN from DelegatedStatus where DelegatedTask_IDN = ? and Computer_IDN = ?";

		/// <summary>
		/// creates a new delegated status for a computer targeted by the specified task.
		/// The parameters are delegated task id, computer id, machine status, retcode, the time string,
		/// the custom message, and the source audit id ?
		/// </summary>
		public static string InsertDelegatedStatus =
			"insert into DelegatedStatus ( DelegatedTask_IDN, Computer_IDN, MachineStatus, MachineRetcode, StatusTime, CustomMessage, APM_POLICY_USERS_IDN) values (?, ?, ?, ?, ?, ?, ?)";

		/// <summary>
		/// updates an existing delegated status row. The first param is Machine status, status retcode and time.
		/// custom message and source audit then the id of the delegated status row.
		/// </summary>
		public static string UpdateDelegatedStatus =
			"update DelegatedStatus set MachineStatus = ?, MachineRetcode = ?, StatusTime = ?, CustomMessage = ?, APM_POLICY_USERS_IDN = ? where DelegatedStatus_IDN = ?";

		/// <summary>
		/// Returns all the computer ids that the delegated task targets.
		/// </summary>
		public static string DelegatedStatusSelectComputers =
			"select Computer_Idn from DelegatedStatus where DelegatedTask_Idn = ? order by Computer_Idn";

		/// <summary>
		/// Update all machine status for the specified task and comma delimited computer list to have
		/// the specified status.
		/// </summary>
		public static string DelegatedStatusUpdateMachineStatus =
			"update DelegatedStatus set MachineStatus = ? where DelegatedTask_IDN = ? and Computer_IDN in ({0})";

		/// <summary>
		/// Special query used to mark all working machines as failed after a timeout occurs. Must be scoped to current status only.
		/// </summary>
		public static string DelegatedStatusUpdateWorkingMachines =
			"update DelegatedStatus set MachineStatus = ?, MachineRetcode = ? where DelegatedTask_IDN = ? and MachineStatus in (?, ?, ?)";

		/// <summary>
		/// SQL to insert a distribution task log entry for a given task and machine.
		/// </summary>
		public static string DelegatedTaskLogInsertByTaskId =
			"insert into DelegatedTaskMachineLog ( DelegatedTask_IDN, Computer_Idn, LogData) VALUES (?, ?, ?)";

		/// <summary>
		/// Sql to update the existing log entry for a specific task and machine.
		/// </summary>
		public static string DelegatedTaskLogUpdateByTaskId =
			"update DelegatedTaskMachineLog SET LogData = ? WHERE DelegatedTask_IDN = ? AND Computer_Idn = ?";


		/// <summary>
		/// Sql to get the existing log entry for a specific task and machine.
		/// </summary>
		public static string DelegatedTaskLogGetByTaskId =
			"select * from DelegatedTaskMachineLog where DelegatedTask_IDN = ? AND Computer_Idn = ?";

		/// <summary>
		/// Sql to delete an entry in the task log by its record id.
		/// </summary>
		public static string DelegatedTaskLogDeleteEntry =
			"delete from DelegatedTaskMachineLog where DelegatedTaskMachineLog_Idn = ?";


		/// <summary>
		/// Sql to select all the machines with log entries under a specific task.
		/// </summary>
		public static string DelegatedComputersWithLogsByTaskId =
			"select Computer_Idn from DelegatedTaskMachineLog where DelegatedTask_IDN = ? order by Computer_Idn";

		/// <summary>
		/// Update the command line in the DelegatedApmCmds table using its primary key. Parameters are
		/// ( cmdLine, DelegatedApmCmds_Idn ).
		/// </summary>
		public static string DelegatedCmdLineUpdate =
			"update DelegatedApmCmds set cmdLine = ? where DelegatedApmCmds_Idn = ?";

		/// <summary>
		/// Insert a command line into the DelegatedApmCmds table. Parameters are ( DelegatedTask_IDN, version, cmdLine)
		/// </summary>
		public static string DelegatedCmdLineInsert =
			"insert into DelegatedApmCmds ( DelegatedTask_IDN, version, cmdLine) values (?, ?, ?)";

		/// <summary>
		/// Select a command line for a specific task and version from the DelegatedApmCmds table.
		/// Parameters are ( DelegatedTask_IDN, version ).
		/// </summary>
		public static string DelegatedCmdLineSelect =
			"select DelegatedApmCmds_Idn ApmCommandLines_Idn, version, cmdLine from DelegatedApmCmds where DelegatedTask_Idn = ? and version = ?";		

		/// <summary>
		/// Select all command lines for a specific task from the DelegatedApmCmds table.
		/// Parameters are ( DelegatedTask_IDN ).
		/// </summary>
		public static string DelegatedCmdLineSelectAll =
			"select DelegatedApmCmds_Idn ApmCommandLines_Idn, version, cmdLine from DelegatedApmCmds where DelegatedTask_IDN = ?";

		/// <summary>
		/// Delete all command lines for a specific task from the DelegatedApmCmds table.
		/// Parameters are ( DelegatedTask_IDN ).
		/// </summary>
		public static string DelegatedCmdLineDeleteAll =
			"delete from DelegatedApmCmds where DelegatedTask_IDN = ?";

		#endregion

		#region Connection Manager

		/// <summary>
		/// Get the core server endpoint by the system id.
		/// </summary>
		public static string GetCoreBySystemId =
			"select coreserver from metasystems where system_idn=?";

		/// <summary>
		/// Get the metadata version of a peer core.
		/// </summary>
		public static string SchemaVersionBySystemId =
			"select MDVERSION from MetaSystems where SYSTEM_IDN = ?";

		/// <summary>
		/// Get all cores except for this one.
		/// </summary>
		public static string GetAllCores =
			"select system_idn, coreserver from metasystems where system_idn <> ?";

		#endregion

		#region Files Sql

		/// <summary>
		/// Used to select task files. The first format parameter must be one of 
		/// PackageFiles, DelegatedApmFiles
		/// or DeliveryFiles and the second is that table's task id column.
		/// </summary>
		public static string TaskFilesSelectForTask =
			"select SourceUri, DestinationPath, Hash from {0} where {1} = ?";

		/// <summary>
		/// Used to update task files. The first format parameter must be one of 
		/// PackageFiles, DelegatedApmFiles
		/// or DeliveryFiles and the second is that table's task id column.
		/// </summary>
		public static string TaskFilesUpdate =
			"update {0} set DestinationPath = ?, Hash = ? where {1} = ? and SourceUri = ?";

		/// <summary>
		/// Used to insert a task file. The first format parameter must be one of 
		/// PackageFiles, DelegatedApmFiles
		/// or DeliveryFiles and the second is that table's task id column.
		/// </summary>
		public static string TaskFilesInsert =
			"insert into {0} ({1}, SourceUri, DestinationPath, Hash) values ( ?, ?, ?, ?)";

		/// <summary>
		/// Used to delete task files. The first format parameter must be one of 
		/// PackageFiles, DelegatedApmFiles
		/// or DeliveryFiles and the second is that table's task id column.
		/// </summary>
		public static string TaskFilesDelete =
			"delete from {0} where {1} = ? and SourceUri = ?";

		/// <summary>
		/// Used to delete all files of a task. The first format parameter must be one of 
		/// PackageFiles, DelegatedApmFiles
		/// or DeliveryFiles and the second is that table's task id column.
		/// </summary>
		public static string TaskFilesDeleteTask =
			"delete from {0} where {1} = ?";

		/// <summary>
		/// Select all source uri's in a job (table) no parameters. One format parameter specifies the actual table
		/// and the other column uses aliases to resolve task idn for any of the three tables.
		/// </summary>
		public static string TaskFilesSelectAllFiles =
			"select {1} as task_idn, SourceUri, DestinationPath, Hash from {0}";

		/// <summary>
		/// Returns the proxy tasks with their pmf url and hash. There are no parameters.
		/// </summary>
		public static string ProxyTaskGet =
			"select ld_task_idn, pmfUrl, pmfHash from proxytask";
		/// <summary>
		/// Returns count of proxy tasks.
		/// </summary>
		public static string ProxyTaskGetCount =
			"select count(*) from proxytask";

		/// <summary>
		/// Updates the specified proxy task with a pmf and hash. Parameters, pmf, hash, ld_task_idn.
		/// </summary>
		public static string ProxyTaskUpdate =
			"update proxytask set pmfUrl = ?, pmfHash = ? where ld_task_idn = ?";

		#endregion

		#region Allowed Machines

		/// <summary>
		/// A sql statement to select the allowed machines related to the task specified as a parameter.
		/// </summary>
		public static string TaskAllowedMachinesSelect =
			"select * from TaskAllowedMachines where LD_TASK_IDN = ? order by Computer_Idn";

		/// <summary>
		/// A sql statement to insert a task-machine entry.
		/// </summary>
		public static string TaskAllowedMachinesInsert =
			"insert into TaskAllowedMachines ( LD_TASK_IDN, Computer_Idn) values (?, ?)";

		/// <summary>
		/// A sql statement to delete a task-machine entry. Parameters are ( LD_TASK_IDN, Computer_Idn).
		/// </summary>
		public static string TaskAllowedMachinesDelete =
			"delete from TaskAllowedMachines where LD_TASK_IDN = ? and Computer_Idn = ?";


		/// <summary>
		/// Returns the computer ids that resolve to the specified query. The where clause contains the query id
		/// as a parameter.
		/// </summary>
		public static string PreReqResolvedComputers =
			"select Computer_Idn from PACKAGE_PRE_REQS WHERE PRE_REQ_QUERY_IDN = ?";

		/// <summary>
		/// This is the query to get all of the computers from the scopecomputer table whose scope idns are
		/// resolved via the console user's scopes. The scopes are contained within an in-clause, format-replaced
		/// as signified by curly brackets.
		/// </summary>
		public static string TaskAllowedMachinesByScope =
			"select distinct computer_idn from scopecomputer where scope_idn in ({0})";

		/// <summary>
		/// Query to update the status of a task unless it already has the excluded status.
		/// </summary>
		public static string TaskUpdateNonCanceledStatus =
			"update LD_TASK set TASK_STATUS = ? where LD_TASK_IDN = ? and TASK_STATUS <> ?";

		/// <summary>
		/// Query to load the specified list of machines into the scheduler cache object. Comma
		/// delimited values are placed in the ine clause. Prod code should ensure that the machines 
		/// are comprised only of numbers, IOW no sql injection possible.
		/// </summary>
		public static string GlobalSchedulerLoadMachines =
			"select C.COMPUTER_IDN, C.DEVICEID, C.DISPLAYNAME, C.DEVICENAME, C.TYPE, C.LOGINNAME, C.NETWAREADDR, C.INVENTORYSERVER, N.NICADDRESS, T.ADDRESS, T.SUBNETMASK, T.HOSTNAME, O.OSType, O.Version from Computer C JOIN TCP T on C.Computer_idn = T.Computer_idn JOIN NETWORKSOFTWARE N on C.Computer_idn = N.Computer_idn LEFT OUTER JOIN Operating_System O on C.Computer_IDN = O.Computer_IDN where C.COMPUTER_IDN in ({0})";

		#endregion		

		#region wake-on-lan additions

		/// <summary>
		/// Sql to update the task limit by allowed machines.
		/// </summary>
		public static string UpdateTaskLimitByAllowedMachines =
			"update LD_TASK set LimitByAllowedMachines = ? where LD_TASK_IDN = ?";

		/// <summary>
		/// Used to select policy related information about a delegated task. Task idn is the query identifier.
		/// </summary>
		public static string SWDTaskPolicyInfo =
			"select P.NAME, P.DESCRIPTION, P.PACKAGE_IDN, P.TYPE, P.LegacyApmGuid, P.LegacyApmCmdLine, PF.FULL_PATH, PF.HASH, DM.APMType, DM.APMFrequency, DM.APMPeriodicPeriod, T.LD_TASK_IDN "+
			"from LD_TASK T, DeliveryMethod DM, Package P, PACKAGE_FILES_HASH PF "+
			"where T.LD_TASK_IDN = ? and T.DeliveryMethod_idn = DM.DeliveryMethod_Idn and "+
			"T.PACKAGE_IDN = P.PACKAGE_IDN and P.PACKAGE_FILES_HASH_IDN = PF.PACKAGE_FILES_HASH_IDN";

		/// <summary>
		/// Gets all lost ldap status. Parameters in order are : third task id, third task id, MaxInt, MaxInt.
		/// </summary>
		public static string LostApmLDAPStatus =
			"select S.OBJECT_ROOT_IDN, S.APM_POLICY_USERS_IDN, S.STATUS_DATE, S.POLICY_STATUS from APM_POLICY_STATUS S, APM_TG_POLICIES T, UpgradedPolicies U, LD_LDAP_TARGETS L where S.APM_POLICY_CFG_IDN = T.APM_POLICY_CFG_IDN and T.APM_TG_POLICIES_IDN = U.APM_TG_POLICIES_IDN and U.LD_TASK_IDN = ? and S.APM_POLICY_USERS_IDN = L.APM_POLICY_USERS_IDN and S.OBJECT_ROOT_IDN not in (select Computer_Idn from LD_TASK_MACHINE where LD_TASK_IDN = ? and MAC_STATUS <> ? and MAC_RETCODE <> ?)";
		#endregion		
	}
}
