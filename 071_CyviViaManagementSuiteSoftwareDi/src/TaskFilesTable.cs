/*
 * Stores and edits the file entries of a distribution task with parameterised SQL. Every method
 * sends the task id through GetSql, which fills table and id column names into a SqlLibrary
 * template and picks the delegated-files table for delegated ids. TaskIdToString turns the id into
 * the matching key.
 */
using System.Data;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Database;

using CyviVia.ManagementSuite.SoftwareDistribution.Data.DelegatedTasks;
namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	public class TaskFilesTable
	{
		protected DatabaseProvider _provider;
		protected DatabaseProvider Provider { get { return _provider; } }

		/// <summary>
		/// Delegated ids become their delegated task number, so the key matches the table GetSql
		/// picks for the same id.
		/// </summary>
		protected string TaskIdToString(int taskId)
		{
			if (DelegatedTask.IsDelegatedTask(taskId))
				return DelegatedTask.TaskIdToDelegatedTaskId(taskId).ToString();

			return taskId.ToString();
		}

		protected string GetSql(CyviViaDatabase database, int taskId, Sql sqlIndex)
		{
			string tableName = "TaskFiles";
			string taskIdColName = "LD_TASK_IDN";

			if (DelegatedTask.IsDelegatedTask(taskId))
			{
				tableName = "DelegatedTaskFiles";
				taskIdColName = "DelegatedTask_IDN";
			}

			// Placeholder {0} takes the table name and {1} the id column, both from fixed
			// literals.
			return string.Format(SqlLibrary.Get(database, sqlIndex), tableName, taskIdColName);
		}

		public TaskFilesTable(string connectionString)
		{
			_provider = new DatabaseProvider(connectionString);
		}

		/// <summary>
		/// Opens and disposes a database per call; parameters are positional, so each array's order
		/// must match its statement.
		/// </summary>
		protected void ExecuteQuery(int taskId, Sql sqlIndex, string[] parameters)
		{
			using (CyviViaDatabase database = Provider.Database)
			{
				string sql = GetSql(database, taskId, sqlIndex);

				System.Collections.ArrayList newParameters = new System.Collections.ArrayList(parameters);
				database.ExecuteNonQueryP(sql, (object[])newParameters.ToArray(typeof(object)));
			}
		}

		public System.Data.DataTable Load(int taskId)
		{
			using (CyviViaDatabase database = Provider.Database)
			{
				return database.ExecuteDataTableP(GetSql(database, taskId, Sql.TaskFilesSelectForTask), new object[]{TaskIdToString(taskId)});
			}
		}

		public void Update(int taskId, string sourceUri, string destinationPath, string hash)
		{
			// Unlike Insert, the new destination and hash come first, then the id and source that
			// locate the row.
			ExecuteQuery(taskId, Sql.TaskFilesUpdate,  new string[]{destinationPath, hash, TaskIdToString(taskId), sourceUri});
		}

		public void Insert(int taskId, string sourceUri, string destinationPath, string hash)
		{
			ExecuteQuery(taskId, Sql.TaskFilesInsert, new string[]{TaskIdToString(taskId), sourceUri, destinationPath, hash});
		}

		public void Delete(int taskId, string sourceUri)
		{
			ExecuteQuery(taskId, Sql.TaskFilesDelete, new string[]{TaskIdToString(taskId), sourceUri});
		}

		public void DeleteAll(int taskId)
		{
			ExecuteQuery(taskId, Sql.TaskFilesDeleteTask, new string[]{TaskIdToString(taskId)});
		}
	}
}
