/*
 * A COM-visible entry point that recomputes which devices and directory objects each task or
 * policy targets. Each public method gathers TaskQuery objects and task ids and calls
 * ResolveTasks. ResolveTasks first resolves every query into one ScheduledQueriesTempTable, either
 * through a QueryResolutionPool or one by one under each query's mutex. It then visits each task,
 * synchronizing machine targets and then LDAP targets against that table. Errors are written to
 * RollingLog with a process-id prefix, and a failure on one task is logged while the remaining
 * tasks still run.
 */
using System;
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	using CyviVia.ManagementSuite.Database;
	using CyviVia.ManagementSuite.SoftwareDistribution.Data;
	using CyviVia.ManagementSuite.Diagnostics;
	using RollingLog = CyviVia.ManagementSuite.Diagnostics.RollingLog;
	using CyviVia.ManagementSuite.Data;

	/// <summary>
	/// With ClassInterfaceType.None, COM clients see only the IScheduledQueryResolution interface,
	/// and the fixed Guid keeps the class id the same from one build to the next.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[System.Runtime.InteropServices.Guid("8AAC97D8-E749-41c2-8B7E-C6502CE2700F")]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class ScheduledQueryResolution : IScheduledQueryResolution
	{
		[MTAThreadAttribute]
		public bool ResolveTask(string connectionString, int taskId)
		{
			bool retval = false;
			try
			{
				// Loads the task record and builds the Task with the console user id from that
				// record. Only this task's targeted queries are resolved, and only this task's id
				// is synchronized. Any exception, including one from FindTask, is logged and
				// turned into false.
				TaskTable taskTable = new TaskTable(connectionString, 0); 
				ETask eTask = taskTable.FindTask(taskId);
				Task task = Task.GetTaskFromData(eTask, connectionString, eTask.consoleuserid);
				TaskQuery [] queries = task.TargetedQueries();
				retval = ResolveTasks(connectionString, queries, new int[]{task.Id});
			}
			catch(Exception ex)
			{
				RollingLog.Log( ProcessIdPrefix + "Exception resolving queries for task " + taskId + " : " + ex.ToString() );
				retval = false;
			}
			return retval;
		}

		private string ProcessIdPrefix
		{
			get
			{
				// Prefixes log lines with the current process id, e.g. "1234, ", so lines from
				// different processes in the shared log can be told apart.
				return System.Diagnostics.Process.GetCurrentProcess().Id+", ";
			}
		}

		[MTAThreadAttribute]
		public bool ResolveAllPolicies(string connectionString)
		{
			try
			{
				CyviVia.ManagementSuite.SoftwareDistribution.Data.TaskTable taskTable = new CyviVia.ManagementSuite.SoftwareDistribution.Data.TaskTable(connectionString); 
				// Gets the ids of every task with status value 12. If there are none, it returns
				// true without resolving anything.
				int [] policies = taskTable.GetAllTaskIdsByStatus(12);
				if (0 == policies.Length)
				{
					return true;
				}
				// Fetches the queries belonging to tasks with that same status. If there are no
				// rows, the queries array is empty, but the tasks are still synchronized against
				// the empty table.
				System.Data.DataTable queryTable = ScheduledQueryTable.ScheduledQueriesByTaskStatus(connectionString,12);

				TaskQuery[] queries = null;
				if (null == queryTable || null == queryTable.Rows || 0 == queryTable.Rows.Count)
				{
					queries = new TaskQuery[0];
				}
				else
				{
					queries = new TaskQuery [queryTable.Rows.Count];
					for(int i = 0; i < queryTable.Rows.Count; i++)
					{
						int type = Convert.ToInt32(queryTable.Rows[i]["Query_Type"]);
						int id = Convert.ToInt32(queryTable.Rows[i]["Query_Idn"]);
						// The result set supplies only type and id, so a label is made up from
						// them. For example, type 3 and id 7 give "Query - type 3, id 7".
						string name = string.Format("Query - type {0}, id {1}", type, id);
						queries[i] = new TaskQuery(name, type, id);
					}
				}
				return ResolveTasks(connectionString, queries, policies);
			}
			catch(Exception ex)
			{
				RollingLog.Log( ProcessIdPrefix + "Exception resolving queries for policies : " + ex.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Resolves a single query and stores its targets in the temporary table.
		/// </summary>
		/// <param name="database"></param>
		/// <param name="table"></param>
		/// <param name="query"></param>
		protected virtual void ResolveQuery(CyviViaDatabase database, CyviVia.ManagementSuite.SoftwareDistribution.Data.ScheduledQueriesTempTable table, TaskQuery query)
		{
			// A query type not matched below leaves resolvedTargets null. That null is still
			// passed to UpdateTargets, and the last-resolved date is still updated.
			int [] resolvedTargets = null;
			if (GlobalQueryTypes.QUERY_LDAP == query.Type)
			{
			  RollingLog.Log(ProcessIdPrefix + "Resolving LDAP query " + query.Id);
				resolvedTargets = DirectoryManager.ResolveLDAPQueryEx(database.ConnectionString, query.Id);
			}
			else if (GlobalQueryTypes.QUERY_DATABASE == query.Type)
			{
			  RollingLog.Log(ProcessIdPrefix + "Resolving database query " + query.Id);
				CyviVia.ManagementSuite.SoftwareDistribution.Apm.ApmQuery.ResolveDbQueryMachines(database, query.Id, out resolvedTargets);
			}
			else if (GlobalQueryTypes.QUERY_STATIC_GROUP == query.Type)
			{
				RollingLog.Log( ProcessIdPrefix + "Resolving database device group " + query.Id );
				CyviVia.ManagementSuite.SoftwareDistribution.Apm.ApmQuery.ResolveDeviceGroupMachines(database, query.Id, out resolvedTargets);
			}
			table.UpdateTargets(resolvedTargets, query.Type, query.Id);
			EQuery.UpdateLastResolvedDate(query.Id);
		}
		/// <summary>
		/// Internal so that code in the same assembly, such as the pool that receives this object,
		/// can call it. An exception from ResolveQuery is logged here instead of being passed on.
		/// </summary>
		internal void OnResolveQuery(CyviVia.ManagementSuite.Database.CyviViaDatabase database, CyviVia.ManagementSuite.SoftwareDistribution.Data.ScheduledQueriesTempTable table, TaskQuery query)
		{
			try
			{
				ResolveQuery(database, table, query);
			}
			catch(Exception ex)
			{
				RollingLog.Log( ProcessIdPrefix + "Exception resolving query: " + ex.ToString() );
			}
		}

		protected void ResolveAllQueries(string connectionString, CyviVia.ManagementSuite.SoftwareDistribution.Data.ScheduledQueriesTempTable table, TaskQuery [] queries)
		{
			// Settings are read on every call and decide between the thread pool, with its thread
			// count also taken from settings, and the serial loop below.
			if(Settings.UseThreadPoolForQueryResolution(connectionString))
			{
				QueryResolutionPool pool = new QueryResolutionPool(this, queries, table, connectionString, Settings.QueryResolutionThreadPoolSize(connectionString));
				pool.ResolveQueries();
			}
			else
			{
				DatabaseProvider databaseProvider = new DatabaseProvider(connectionString);
				// In the serial path, one database object serves every query and is disposed once
				// the loop finishes.
				using (CyviViaDatabase database = databaseProvider.Database)
				{
					foreach(TaskQuery query in queries)
					{
						// Each query's mutex is held while it is resolved, so another resolver
						// working on the same query waits for it.
						System.Threading.Mutex queryLock = query.Lock();
						try
						{
							ResolveQuery(database, table, query);
						}
						finally
						{
							queryLock.ReleaseMutex();
						}
					}
				}
			}
		}

		public bool ResolveDalQuery(int queryIdn)
		{
			// Resolves a single database query into the table. The task array is empty, so no task
			// is synchronized. The connection string comes from DB.db rather than from a
			// parameter.
			TaskQuery query = new TaskQuery( "type 1 id "+queryIdn, GlobalQueryTypes.QUERY_DATABASE, queryIdn);
			return ResolveTasks(DB.db.ConnectionString, new TaskQuery[]{query }, new int []{} );
		}

    protected bool ResolveTasks(string connectionString, TaskQuery[] queries, int[] tasks)
		{
			// Every query must be resolved into the table before any task is synchronized, because
			// the synchronization steps read their target sets from it.
			ScheduledQueriesTempTable table = new ScheduledQueriesTempTable(connectionString);
			ResolveAllQueries(connectionString, table, queries);
			int currProcessed = 0;
			foreach(int taskId in tasks)
			{
				try
				{
					// Counts tasks for the progress message; for example, the third of ten logs
					// "(3 of 10 total tasks)".
					currProcessed++;
					RollingLog.Log(ProcessIdPrefix + "Updating the targets for task " + taskId + " (" + currProcessed + " of " + tasks.Length + " total tasks).");
					// The machine step runs first, so the status-only rows it marks with value 5
					// exist when the LDAP step's last call removes unlinked rows marked with the
					// same value.
					SynchronizeMachines(table, taskId);
					SynchronizeLDAPObjects(table, taskId);

					if(Settings.RestoreApmLdapStatusInformation(connectionString))
					{
						RollingLog.Log(ProcessIdPrefix + "Restoring lost status for task " + taskId);
					 	MigratedAPMStatus.RestoreLostLdapStatus(connectionString, taskId);
					}
				}
				catch(Exception ex)
				{
					RollingLog.Log(ProcessIdPrefix + "Exception updating targets for task " + taskId + ": " + ex.ToString());
				}
			}
			// Always returns true. Failures on individual tasks show up only in the log.
			return true;
		}

		/// <summary>
		/// Synchronizes the relational table of machines for any task whose queries have changed, that is based on a query.
		/// This will not change machine tasks, cached task, etc.  This will not touch policies.  (As in Policies that are not also tasks)
		/// </summary>
		/// <param name="taskId">The task to update targets for.</param>
		protected void SynchronizeMachines(CyviVia.ManagementSuite.SoftwareDistribution.Data.ScheduledQueriesTempTable table, int taskId)
		{
			// Covers only database-query and static-group targets, in four steps: mark rows as
			// status-only, delete previous targets, insert new ones, then update their source
			// type. The values 5 and 4 are passed unchanged to every step that takes them.
			table.MarkMachinesAsStatusOnly(taskId, 5,
														 4, 
														 GlobalQueryTypes.QUERY_DATABASE,
														 GlobalQueryTypes.QUERY_STATIC_GROUP);
			table.DeletePreviouslyTargetedMachines(taskId,  	5,
																				4, 
																				GlobalQueryTypes.QUERY_DATABASE,
																				GlobalQueryTypes.QUERY_STATIC_GROUP);

			table.InsertNewlyTargetedMachines(taskId, GlobalQueryTypes.QUERY_DATABASE, GlobalQueryTypes.QUERY_STATIC_GROUP);
			table.UpdateSourceTypeAsNeeded(taskId, 5,
																				4, 
																				GlobalQueryTypes.QUERY_DATABASE,
																				GlobalQueryTypes.QUERY_STATIC_GROUP);
		}
		
		/// <summary>
		/// Synchronizes the relational table of ADObjects(user and group) for any task whose queries have changed, this is only for LDAP queries.
		/// This will not change machine tasks, cached task, etc.  This will not touch policies.  (As in Policies that are not also tasks)
		/// </summary>
		/// <param name="taskId">The task to update targets for.</param>
		protected void SynchronizeLDAPObjects(CyviVia.ManagementSuite.SoftwareDistribution.Data.ScheduledQueriesTempTable table, int taskId)
		{
			// Covers only LDAP-resolved objects: delete old links, insert new ones and update
			// their source type, then remove status-only machine rows that are left without a
			// link.
			table.DeletePreviouslyTargetedLDAPObjects(taskId, 4, GlobalQueryTypes.QUERY_LDAP);
			table.InsertNewlyTargetedLDAPObjects(taskId,  GlobalQueryTypes.QUERY_LDAP);
			table.UpdateLDAPSourceTypeAsNeeded(taskId, 4, GlobalQueryTypes.QUERY_LDAP);
			table.RemoveUnlinkedStatusOnlyMachines(taskId, 5);
		}
	}
}
