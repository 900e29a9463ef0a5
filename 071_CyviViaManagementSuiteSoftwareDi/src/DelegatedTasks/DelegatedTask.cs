/*
 * Stores and reads tasks handed over from another core server, with their status and PXE queue
 * state. A row can be found by its own DelegatedTask_Idn, or by the delegating core's name plus
 * that core's task id; Insert depends on the second lookup to return the row it has just written.
 * Each static method opens its own connection from the connection string and passes parameters as
 * strings, in the order of the placeholders in the SQL that SqlLibrary returns. An instance wraps
 * one DataRow, so Status and GetTaskData show the values as they were when the row was read.
 */
using System;
using System.Data;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Database.Tasks;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data.DelegatedTasks
{
	/// <summary>
	/// Data for a delegated task.
	/// </summary>
	public class DelegatedTask
	{
		/// <summary>
		/// Cached from the row when the instance is built, so Id never changes later.
		/// </summary>
		protected int _id;
		/// <summary>
		/// Snapshot of the database row; later status updates don't change it.
		/// </summary>
		protected DataRow _row;

		
		/// <summary>
		/// Insert a new delegated task.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="delegatingCore"></param>
		/// <param name="delegatingTaskId"></param>
		/// <returns></returns>
		public static DelegatedTask Insert(string connectionString,
		                                   string delegatingCore,
		                                   int delegatingTaskId,
		                                   string delegatingUser,
		                                   string delegatingTaskName,
		                                   string delegatingDescription,
		                                   bool limitedToAllowedMachines)
		{
			DatabaseProvider dp = new DatabaseProvider(connectionString);
			DelegatedTask result = null;
			using (CyviViaDatabase ldd = dp.Database)
			{
				int delegatedTaskId = 1;
				string limited = "0";
				if (limitedToAllowedMachines)
					limited = "1";

				// Positional values for the insert statement; their order must match its
				// placeholders, and the flag goes in as "0" or "1".
				object[] values = new object[8];
				values[0] = delegatedTaskId.ToString();
				values[1] = "0";
				values[2] = delegatingCore;
				values[3] = delegatingTaskId.ToString();
				values[4] = delegatingUser;
				values[5] = delegatingTaskName;
				values[6] = delegatingDescription;
				values[7] = limited;

				ldd.ExecuteNonQueryP(SqlLibrary.Get(ldd, Sql.InsertDelegatedTask), values);

				// Reads the row back by core name and task id, so the caller gets the id the
				// database assigned; the result is null if that lookup finds nothing.
				result = DelegatedTask.Find(connectionString, delegatingCore, delegatingTaskId);
			}

			return result;
		}


		/// <summary>
		/// Find a delegated task given its delegated task id.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="delegatedTaskId"></param>
		/// <returns></returns>
		public static DelegatedTask Find(string connectionString, int delegatedTaskId)
		{
			DatabaseProvider dp = new DatabaseProvider(connectionString);
			DelegatedTask result = null;
			using (CyviViaDatabase ldd = dp.Database)
			{
				DataRow row = ldd.ExecuteRowP(SqlLibrary.Get(ldd, Sql.FindDelegatedTaskById), delegatedTaskId.ToString());
				// Returns null when nothing matches; the using block still disposes the connection
				// on this early return.
				if (row == null)
					return null;

				result = new DelegatedTask(row);
			}

			return result;
		}


		/// <summary>
		/// This function will find an existing task that was inserted by the
		/// specified user.
		/// </summary>
		/// <param name="delegatingCore"></param>
		/// <param name="delegatingTaskId"></param>
		/// <returns></returns>
		public static DelegatedTask Find(string connectionString, string delegatingCore, int delegatingTaskId)
		{
			DatabaseProvider dp = new DatabaseProvider(connectionString);
			DelegatedTask result = null;
			using (CyviViaDatabase ldd = dp.Database)
			{
				DataRow row = ldd.ExecuteRowP(SqlLibrary.Get(ldd, Sql.FindDelegatedTaskByDelegator), delegatingCore, delegatingTaskId.ToString());

				if (row == null)
					return null;

				result = new DelegatedTask(row);
			}

			return result;
		}


		/// <summary>
		/// This function is meant to be used when a new package is ready to insert.  It has
		/// been known to jam packages because of a straggler that hasn't gotten in.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="delegatedTaskIdn"></param>
		public static void ResetPXEHoldingQueue(string connectionString, int delegatedTaskIdn)
		{
			DatabaseProvider dp = new DatabaseProvider(connectionString);

			using( CyviViaDatabase ldd = dp.Database )
			{
				// The two statements run in this order on one connection, with no transaction
				// around them: machines are added first, and then the status is set to "Out" for
				// the same delegated task id.
				ldd.ExecuteNonQueryP(SqlLibrary.Get(ldd, Sql.DelegatedTaskPxeStatusAddMachines), delegatedTaskIdn.ToString());
				ldd.ExecuteNonQueryP(SqlLibrary.Get(ldd, Sql.DelegatedTaskPxeStatusUpdate), "Out", delegatedTaskIdn.ToString());
			}
		}


		public static void SetTaskStatus(string connectionString, int delegatedTaskIdn, int status)
		{
			DatabaseProvider dp = new DatabaseProvider(connectionString);
			using (CyviViaDatabase ldd = dp.Database)
			{
				// Status comes before the id, following the statement's placeholder order.
				ldd.ExecuteNonQueryP(SqlLibrary.Get(ldd, Sql.DelegatedTaskUpdateStatus), status.ToString(), delegatedTaskIdn.ToString());
			}
		}
		
		
		/// <summary>
		/// This version won't change the status if it was set to 'STATUS_CANCELED'.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="delegatedTaskIdn"></param>
		/// <param name="status"></param>
		public static void SetTaskStatusPreservingCancel(string connectionString, int delegatedTaskIdn, int status)
		{
			DatabaseProvider dp = new DatabaseProvider(connectionString);
			using (CyviViaDatabase ldd = dp.Database)
			{
				// Passed as the third parameter, after the new status and the id.
				int TASK_STATUS_CANCELED = 14;
				ldd.ExecuteNonQueryP(SqlLibrary.Get(ldd, Sql.DelegatedTaskUpdateNonCanceledStatus),
					status.ToString(), delegatedTaskIdn.ToString(), TASK_STATUS_CANCELED.ToString());
			}
		}


		public static bool IsDelegatedTask(int taskId)
		{
			// The int is cast to uint, so a negative id wraps around, for example -1 becomes
			// 4294967295.
			return TaskDelegation.IsDelegatedTask((uint) taskId);
		}


		public static int TaskIdToDelegatedTaskId(int taskId)
		{
			// The unsigned result is cast back to int.
			return (int) TaskDelegation.DelegatedTaskId(taskId);
		}
	

		public static int DelegatedTaskIdToTaskId(int delegatedTaskId)
		{
			return (int) TaskDelegation.TaskIdForDelegatedTask(delegatedTaskId);
		}


		/// <summary>
		/// Protected, so instances come only from the Find methods; if DelegatedTask_Idn is DBNull,
		/// Convert.ToInt32 throws.
		/// </summary>
		protected DelegatedTask(DataRow row)
		{
			_row = row;
			_id = Convert.ToInt32(_row["DelegatedTask_Idn"]);
		}


		public int Id
		{
			get
			{
				return _id;
			}
		}


		/// <summary>
		/// Read from the snapshot row on every call; a DBNull status throws.
		/// </summary>
		public int Status
		{
			get
			{
				return Convert.ToInt32(_row["TaskStatus"]);
			}
		}

		
		/// <summary>
		/// Fills the caller's variables from the snapshot row; ref parameters must be assigned
		/// before the call.
		/// </summary>
		public void GetTaskData(
			ref int delegatedTaskIdn,
		    ref int status,
		    ref int skeletonComplete,
		    ref string delegatingCore,
		    ref int delegatingTask,
			ref string delegatingUser)
		{
			delegatedTaskIdn = _id;
			status = Status;
			skeletonComplete = Convert.ToInt32(_row["SkeletonComplete"]);
			delegatingCore = Convert.ToString(_row["DelegatingCoreName"]);
			delegatingTask = Convert.ToInt32(_row["DelegatingTask_IDN"]);
			delegatingUser = Convert.ToString(_row["DelegatingUserName"]);
		}


		public void UpdateTaskInformation(
			string connectionString,
		    string delegatingUser,
		    string delegatingTaskName,
		    string description,
			bool limitedToAllowedMachines)
		{
			DatabaseProvider dp = new DatabaseProvider(connectionString);
			using (CyviViaDatabase ldd = dp.Database)
			{
				string limited = "0";
				if (limitedToAllowedMachines)
					limited = "1";
				// The id comes last, after the four new values, following the update's placeholder
				// order.
				object[] values = { delegatingUser, delegatingTaskName, description, limited, this.Id.ToString() };

				ldd.ExecuteNonQueryP(SqlLibrary.Get(ldd, Sql.UpdateDelegatedTask), values);
			}
		}


		public static int[] GetAllRelatedPolicyTasks(string connectionString, int delegatedTaskIdn)
		{
			DatabaseProvider dp = new DatabaseProvider(connectionString);

			// The id is paired with the scheduler delegation type to find the tasks that belong to
			// the same policy.
			object[] values = { delegatedTaskIdn.ToString(), ((int) TaskDelegation.DelegationType.scheduler).ToString() };

			using (CyviViaDatabase ldd = dp.Database)
			{
				DataTable dt = ldd.ExecuteDataTableP(SqlLibrary.Get(ldd, Sql.DelegatedTaskAllTasksForPolicy), values);
				// When nothing matches, the given id is still returned alone, for example 7 gives
				// {7}, so callers always get at least one id.
				if (dt == null || dt.Rows == null || dt.Rows.Count == 0)
					return new int[] { delegatedTaskIdn };

				// Collects the ids from the rows; ToArray(typeof(int)) builds a typed int array
				// that the cast can accept.
				System.Collections.ArrayList al = new System.Collections.ArrayList();
				foreach(DataRow dr in dt.Rows)
					al.Add(Convert.ToInt32(dr["DelegatedTask_Idn"]));

				return (int[]) al.ToArray(typeof(int));
			}
		}

		public static bool UpdateDelegatedTask(string connectionString, int ApmFrequency, int ApmPeriodicPeriod, int ApmType,
			string PackageApmGuid, string PackageDescription, string PackageName, string PackagePrimaryFile,
			string PackagePrimaryFileHash, int PackageType, int nDelegatedTaskID)
		{

		// Every exception, including the NullReferenceException from calling ToString on a null
		// string argument, is logged and turned into false; true means the statement ran without
		// throwing.
		try
		{
			using( CyviViaDatabase ldd = CyviViaDatabase.NewOpen(connectionString) )
			{
					object[] values = {	ApmFrequency.ToString(), ApmPeriodicPeriod.ToString(), ApmType.ToString(), PackageApmGuid.ToString(),
										PackageDescription.ToString(), PackageName.ToString(), PackagePrimaryFile.ToString(),
										PackagePrimaryFileHash.ToString(), PackageType.ToString(), nDelegatedTaskID.ToString()
									  };

					ldd.ExecuteNonQueryP(SqlLibrary.Get(ldd, Sql.DelegatedTaskUpdate), values);
					return true;
			}
		}
		catch(Exception ex)
		{
			Diagnostics.RollingLog.Log("Failed UpdateDelegatedTask:" + ex.Message);
			return false;
		}
		}

		public static void SetRemoteOperationInfo(string connectionString, int taskIdn, string objectName, string hash)
		{
			// Unlike UpdateDelegatedTask, nothing is caught here, so failures reach the caller;
			// taskIdn is passed as an int after the name and the hash.
			using (CyviViaDatabase ldd = CyviViaDatabase.NewOpen(connectionString))
			{
				object[] values = { objectName, hash, taskIdn };

				ldd.ExecuteNonQueryP(SqlLibrary.Get(ldd, Sql.DelegatedTaskRemoteOperationUpdate), values);
			}
		}
	}
}
