/*
 * Reads, writes and deletes the log text stored for one task on one computer, using the TaskId and
 * ComputerId properties the caller sets first. Every query opens a database from the provider
 * built in the constructor, sends the task id as a string through TaskIdToString, and gets its
 * statement from DelegatedSql.GetSql with the task id and a Sql identifier. DoesLogExist both
 * reports whether a row exists and stores that row's key in TaskLogId. WriteLog uses it to choose
 * update or insert, and DeleteLog relies on the key it leaves behind.
 */
using System;
using System.Data;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Data.DelegatedTasks;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	/// <summary>
	/// Provides the database abstraction to get and set task log
	/// text.
	/// </summary>
	public class TaskLog
	{
		/// <summary>
		/// Task and computer ids must be set through the properties before any log call, because
		/// every query reads them instead of taking arguments.
		/// </summary>
		private int _taskId;
		/// <summary>
		/// Filled in by DoesLogExist from the id column of the found row; it keeps its previous
		/// value when no row is found.
		/// </summary>
		private int _taskLogId;
		private int _computerId;
		private DatabaseProvider _provider;
		/// <summary>
		/// Class constructor
		/// </summary>
		public TaskLog(string connectionString)
		{
			// Only the provider is kept; each method opens its own database from it in a using
			// block, which disposes it when the call ends.
			_provider = new DatabaseProvider( connectionString );
		}

		/// <summary>
		/// Returns the string value of the passed id.  Converts
		/// passed in delegated taskIds back to the core taskIds.
		/// </summary>
		protected string TaskIdToString(int taskId)
		{
			// Delegated ids are converted with TaskIdToDelegatedTaskId before being sent as query
			// parameters; a core id such as 42 is simply sent as "42".
			if( DelegatedTask.IsDelegatedTask( taskId ) )
				return DelegatedTask.TaskIdToDelegatedTaskId(taskId).ToString();

			return taskId.ToString();
		}

		/// <summary>
		/// Returns the proper id column based upon the taskId.
		/// </summary>
		/// <param name="taskId"></param>
		/// <returns></returns>
		protected string IdColumnName(int taskId)
		{
			// The chosen name must match the key column of the row read by GetTaskLogRow, since
			// DoesLogExist indexes that row by it.
			if( DelegatedTask.IsDelegatedTask( taskId ) )
				return "DelegatedTaskMachineLog_Idn";
			else
				return "DistributionTaskLog_Idn";
		}

		/// <summary>
		/// Read/Write registered taskId
		/// </summary>
		public int TaskId
		{
			get
			{
				return _taskId;
			}

			set
			{
				_taskId = value;
			}
		}

		/// <summary>
		/// Read/Write registered taskLogId
		/// </summary>
		public int TaskLogId
		{
			get
			{
				return _taskLogId;
			}

			set
			{
				_taskLogId = value;
			}
		}

		/// <summary>
		/// Read/Write registered computerId
		/// </summary>
		public int ComputerId
		{
			get
			{
				return _computerId;
			}

			set
			{
				_computerId = value;
			}
		}

		private DataRow GetTaskLogRow()
		{
			using (CyviViaDatabase database = _provider.Database)
			{
				// Parameters are positional and passed as strings, task id first and then computer
				// id; callers treat a null row as no log.
				object[] parameters = new object[2] {
														TaskIdToString( TaskId ),
														ComputerId.ToString() };

				return database.ExecuteRowP( DelegatedSql.GetSql(database, TaskId, Sql.TaskLogGetByTaskId),
					parameters );
			}
		}

		/// <summary>
		/// This function will return a boolean to state whether a
		/// log entry exists for a specific task.  This call will
		/// additionally set the TaskLogId property if it exists
		/// which is esential info for a future calls to user.
		/// </summary>
		public bool DoesLogExist()
		{
			bool logExists = false;

			DataRow row = GetTaskLogRow();

			if( row != null )
			{
				TaskLogId = Convert.ToInt32( row[IdColumnName( TaskId )]  );
				logExists = true;
			}
			return logExists;
		}

		/// <summary>
		/// This function will take a task id and return all the
		/// computers that have task log entries.
		/// </summary>
		/// <returns>DataTable where all the computers with log
		/// entries are present.
		/// 
		/// Note: the return table is composed of one column named "id_idn"
		/// </returns>
		public DataTable GetComputersWithLogsByTaskId(int taskId)
		{	

			using (CyviViaDatabase database = _provider.Database)
			{
				object[] parameters = new object[1] { TaskIdToString( taskId ) };

				string sql = DelegatedSql.GetSql(database, taskId, Sql.ComputersWithLogsByTaskId);

				return database.ExecuteDataTableP(sql, parameters);
			}
		}

		/// <summary>
		/// This function will take a camma seporated string and
		/// pass it along to the registered taskId and computerId.
		/// </summary>
		/// <param name="log">
		/// Camma seporated value of log information.
		/// </param>
		public void WriteLog( string log )
		{
			using (CyviViaDatabase database = _provider.Database)
			{
				string sql = "";
				object[] parameters = null;
			
				if( DoesLogExist() )
				{
					// Update and insert take the same three values in different orders, and each
					// order must match the placeholders of the statement chosen beside it.
					parameters = new object[3] {
												log,
												TaskIdToString( TaskId ),
												ComputerId.ToString() };

					sql = DelegatedSql.GetSql(database, TaskId, Sql.TaskLogUpdateByTaskId);
				}
				else
				{
					parameters = new object[3] {
												TaskIdToString( TaskId ),
												ComputerId.ToString(),
												log };

					sql = DelegatedSql.GetSql(database, TaskId, Sql.TaskLogInsertByTaskId);
				}

				database.ExecuteNonQueryP( sql, parameters );
			}
		}

		/// <summary>
		/// This function returns the log text as one string.
		/// </summary>
		public string GetLog()
		{
			string log = "";
			DataRow row = GetTaskLogRow();

			if( row != null )
			{
				log = row["LogData"].ToString();
			}

			return log;
		}

		/// <summary>
		/// This function deletes a log entry by logid.
		/// </summary>
		public void DeleteLog()
		{
			// DoesLogExist must run first because it refreshes TaskLogId, the delete's only
			// parameter.
			if( DoesLogExist() )
			{	
				using (CyviViaDatabase database = _provider.Database)
				{
					object[] parameters = new object[1] { TaskLogId.ToString() };
					database.ExecuteNonQueryP( DelegatedSql.GetSql(database, TaskId, Sql.TaskLogDeleteEntry),
												parameters );
				}
			}
		}
	}
}
