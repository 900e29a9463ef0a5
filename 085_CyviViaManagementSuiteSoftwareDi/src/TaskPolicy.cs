/*
 * Holds a distribution task's scheduling policy and stores it in the TaskPolicy table, one row per
 * LD_TASK_IDN. SetTaskPolicy flattens a policy into parallel column and value arrays through
 * GetDataColumns. It then inserts a new row, or updates the existing one if a row for the task id
 * is found. LoadTaskPolicy reads that row back through the DataRow constructor, which uses the
 * same column names, and DeleteTaskPolicy hands removal to APMAPI.
 */
using System;
using System.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Apm
{
	public class TaskPolicy
	{
		/// <summary>
		/// Each public field is written to one TaskPolicy column, and taskId is the LD_TASK_IDN key
		/// that every lookup uses.
		/// </summary>
		public int taskId;
		public string policyName;
		public string policyDescription;
		public string guid;
		public string legacyCmdLine;
		public string fullPath;
		public string hash;
		public int apmType;
		public int apmFrequency;
		public int apmPeriod;

		/// <summary>
		/// Create an empty policy, public so that proper policies can be set
		/// </summary>
		public TaskPolicy()
		{
		}

		/// <summary>
		/// Create a simple policy
		/// </summary>
		/// <param name="taskId">Identifier of the policy.</param>
		/// <param name="name">Policy name.</param>
		/// <param name="description">Policy description.</param>
		/// <param name="guid">Reference to executor policy Guid.</param>
		/// <param name="cmdLine">Policy argument list.</param>
		/// <param name="type">Background or daily task.</param>
		/// <param name="frequency">Periodic or once a day.</param>
		/// <param name="period">Frequency of periodic tasks.</param>
		public TaskPolicy( int taskId, string name, string description, string guid, string cmdLine,
						   int type, int frequency, int period )
		{
			// fullPath and hash are not set here, so they stay null unless assigned before saving.
			this.taskId = taskId;
			this.policyName = name;
			this.policyDescription = description;
			this.guid = guid;
			this.legacyCmdLine = cmdLine;
			this.apmType = type;
			this.apmFrequency = frequency;
			this.apmPeriod = period;
		}

		/// <summary>
		/// Rebuild a policy from a database row
		/// </summary>
		/// <param name="row">Row of the TaskPolicy table</param>
		internal TaskPolicy( DataRow row )
		{
			// These column names must match the ones written by GetDataColumns, so each field
			// reads the column that SetTaskPolicy wrote it to.
			this.taskId = RowUtility.Int32( row, "LD_TASK_IDN" );
			this.policyName = RowUtility.String( row, "Name" );
			this.policyDescription = RowUtility.String( row, "Description" );
			this.guid = RowUtility.String( row, "Guid" );
			this.legacyCmdLine = RowUtility.String( row, "LegacyApmCmdLine" );
			this.fullPath = RowUtility.String( row, "FULL_PATH" );
			this.hash = RowUtility.String( row, "HASH" );
			this.apmType = RowUtility.Int32( row, "APMType" );
			this.apmFrequency = RowUtility.Int32( row, "APMFrequency" );
			this.apmPeriod = RowUtility.Int32( row, "APMPeriodicPeriod" );
		}

		/// <summary>
		/// Fill in the policy columns.
		/// </summary>
		/// <param name="columns">List of columns to update</param>
		/// <param name="values">List of values for columns</param>
		internal void GetDataColumns( out string[] columns, out object[] values )
		{
			// The two arrays are parallel, with columns[i] naming the column for values[i], so a
			// new field must be added at the same position in both.
			columns = new string[]{	"LD_TASK_IDN", "Name", "Description", "Guid", "LegacyApmCmdLine",
									  "FULL_PATH", "HASH", "APMType", "APMFrequency", "APMPeriodicPeriod" };
			// The task id goes in as a string, matching how the lookup queries pass it, while the
			// three APM numbers go in as boxed integers.
			values = new object[]{  taskId.ToString(), policyName, policyDescription, guid, legacyCmdLine,
									  fullPath, hash, apmType, apmFrequency, apmPeriod };
		}

		/// <summary>SQL to find the task policy</summary>
		protected static string sqlFindTaskPolicy =
			@"select TaskPolicy_Idn from TaskPolicy where LD_TASK_IDN = ?";
		/// <summary>Table holding the task policies</summary>
		protected static string sqlTaskPolicyTable = "TaskPolicy";

		/// <summary>
		/// Find out if the task policy has already been added.
		/// </summary>
		/// <param name="database">Database to search.</param>
		/// <param name="taskId">Identifier of the task.</param>
		/// <returns>Zero if no task policy is in the database, TaskPolicy_Idn if a corresponding policy is found.</returns>
		protected static int FindTaskPolicyId( CyviViaDatabase database, int taskId )
		{
			object[] args = new object[]{ taskId.ToString() };
			System.Data.DataRow dbRow = database.ExecuteRowP( sqlFindTaskPolicy, args );
			// A null row means no policy exists yet, reported as 0, which SetTaskPolicy takes as
			// the signal to insert.
			if( dbRow == null )
			{
				return 0;
			}
			return Convert.ToInt32( dbRow["TaskPolicy_Idn"] );
		}

		/// <summary>
		/// Add a task policy to the database
		/// </summary>
		public static void SetTaskPolicy( CyviViaDatabase database, TaskPolicy policyInfo )
		{
			string[] columns = null;
			object[] values = null;
			policyInfo.GetDataColumns( out columns, out values );
			
			// The lookup runs before writing, so a second save for the same task updates its row
			// instead of adding another.
			int architecturePolicyId = FindTaskPolicyId( database, policyInfo.taskId );
			// If there is no task policy defined, create one
			if( 0 == architecturePolicyId )
			{
				// The new row carries LD_TASK_IDN among its columns, so a later FindTaskPolicyId
				// call finds it.
				database.ExecuteInsertP( sqlTaskPolicyTable, columns, values );
				return;
			}
			// Update the policy entry
			database.ExecuteUpdateP( sqlTaskPolicyTable, columns, values, architecturePolicyId );
		}

		protected static string sqlTaskPolicyDelete = @"delete from TaskPolicy where LD_TASK_IDN = ?";

		/// <summary>
		/// Remove a task policy.
		/// </summary>
		/// <param name="database">Database to use</param>
		/// <param name="taskId">Identifier of the task</param>
		public static void DeleteTaskPolicy( CyviViaDatabase database, int taskId )
		{
			CyviVia.ManagementSuite.Database.APMAPI.DeleteTaskPolicy( database, taskId );
		}

		protected static string sqlFindTaskPolicyData = @"select * from TaskPolicy where LD_TASK_IDN = ?";

		/// <summary>
		/// Load the policy data for a task
		/// </summary>
		/// <param name="database">Database to load from</param>
		/// <param name="taskId">Identifier of the task</param>
		/// <returns>null if task policy is not found, TaskPolicy if found</returns>
		public static TaskPolicy LoadTaskPolicy( CyviViaDatabase database, int taskId )
		{
			object[] args = new object[]{ taskId.ToString() };
			// Selecting every column supplies all ten that the DataRow constructor reads, and a
			// null row yields null instead of a policy.
			DataRow row = database.ExecuteRowP( sqlFindTaskPolicyData, args );
			if( row == null )
			{
				return null;
			}
			return new TaskPolicy( row );
		}
	}
}
