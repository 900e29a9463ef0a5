/*
 * Looks up the APM command line stored for a task and a client version. GetCommandLineByVersion
 * picks the table and the id: a delegated task uses its own table and its mapped delegated id.
 * GetCommandLineForVersion then runs the parameterized query and reads the cmdLine column.
 */
using System;
using System.Collections;
using System.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Database.Tasks;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;

namespace CyviVia.ManagementSuite.SoftwareDistribution.ApmService
{
	/// <summary>Reads the APM command line stored for a task and client version.</summary>
	public class CommandLineGetter
	{
		/// <summary>
		/// This value only labels the performance log entry, and it stays 0 if never set.
		/// </summary>
		public int ComputerId { set {_computerId = value; } }

		private string GetCommandLineForVersion(CyviVia.ManagementSuite.Database.Database database, string sql, int taskId, SWDVersions version)
		{
			string result;
			using ( PerformanceLogging logging = PerformanceLogging.GetInstance(_computerId + " getting command line -- " + sql) )
			{
				// Both values are passed as strings in placeholder order: the task id first, then
				// the version as its integer value.
				string[] ids = {taskId.ToString(), Convert.ToInt32(version).ToString()};
				ArrayList parameters = new ArrayList(ids);

				DataRow row = database.ExecuteRowParameters(sql, parameters);
				if ( null != row)
				{
					result = Convert.ToString(row["cmdLine"]);
				}
				else
				{
					// When no row matches, the result is an empty string, which ApmCommandLine
					// treats as a cue to try the next lower version.
					result = String.Empty;
				}
			}
			return result;
		}

		/// <summary>
		/// GetCommandLineByVersion will get the command line assocuated with version
		/// </summary>
		public virtual string GetCommandLineByVersion(CyviVia.ManagementSuite.Database.Database database, int taskId, SWDVersions version)
		{
			if ( TaskDelegation.IsDelegatedTask(taskId) )
			{
				return GetCommandLineForVersion(database, "select cmdLine from DelegatedApmCmds where DelegatedTask_IDN = ? and version = ?", TaskDelegation.DelegatedTaskId(taskId), version);
			}
			else
			{
				return GetCommandLineForVersion(database, "select cmdLine from ApmCommandLines where LD_TASK_IDN = ? and version = ?", taskId, version);
			}
		}

		private int _computerId;
	}
}
