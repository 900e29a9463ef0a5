/*
 * Reads the task file list and maps each row to a TaskFile, returning them as a typed array.
 */
using System;
using System.Data;
using CyviVia.ManagementSuite.Data;
using System.Collections;


namespace CyviVia.Scheduler.GlobalScheduler.Synchronization
{
	public class SynchronizeFileHash
	{
		#region METHODS

		public static TaskFile[] GetTaskFiles(string connectionString)
		{
			ArrayList taskArray = new ArrayList();
			try
			{
				DataTable taskFileTable = DB.db.ExecuteDataTable(Sql.GetTaskFiles);
				foreach(DataRow taskFileRow in taskFileTable.Rows)
				{
					TaskFile taskFile = new TaskFile();
					// Convert.ToInt32 throws on a DBNull id, while DBNull in a text column becomes
					// an empty string through ToString.
					taskFile.DelegatedTaskId = Convert.ToInt32(taskFileRow["DELEGATEDTASK_IDN"]);
					taskFile.DelegatingTaskId = Convert.ToInt32(taskFileRow["DELEGATINGTASK_IDN"]);
					taskFile.DelegatingCoreName = taskFileRow["DELEGATINGCORENAME"].ToString();
					taskFile.SourceUri = taskFileRow["SOURCEURI"].ToString();
					taskFile.DestinationPath = taskFileRow["DESTINATIONPATH"].ToString();
					taskFile.Hash = taskFileRow["HASH"].ToString();
					taskArray.Add(taskFile);
				}
			}
			catch(Exception ex)
			{
				ManagementSuite.Diagnostics.RollingLog.Log(String.Format("SynchronizeFileHash.GetTaskFiles - {0}", ex.Message));
				// Errors are logged and rethrown, so callers never get a partial list.
				throw ex;
			}

			// No rows give an empty array, not null.
			return (TaskFile[])taskArray.ToArray(typeof(TaskFile));
		}

		#endregion
	}
}
