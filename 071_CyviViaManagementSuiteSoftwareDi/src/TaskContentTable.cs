/*
 * Keeps the rows that link a task to content items by content type and id, each with an order, all
 * through the shared DB.db connection; the constructor ignores its connection string.
 * SetTaskContent inserts a link or updates its order, the Remove and Purge methods delete links,
 * and the readers return the ordered content or check whether a content item is in use.
 */
using System;
using System.Data;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;


namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	/// <summary>
	/// This is a wrapper for LD_TASK_CONTENT.  This table keeps track
	/// of what is associated with a task.
	/// </summary>
	public class TaskContentTable
	{
		public TaskContentTable(string connectionString)
		{
		}


		public void SetTaskContent(int taskId, string contentType, int contentIdn, int order)
		{
			object[] values = { taskId.ToString(), contentType, contentIdn.ToString() };
			// A result of 0 is taken to mean no link exists for this task, type and content id;
			// any other value is the id of the existing row.
			int taskContentIdn = DB.db.ExecuteScalarP(SqlLibrary.Get(DB.db, Sql.DoesTaskContentExist), 0, values);

			// Setting the same item twice, first with order 1 and then with order 3, inserts once
			// and then changes the stored order to 3, so no duplicate row is made.
			if (taskContentIdn == 0)
			{
				values = new object[] { taskId.ToString(), contentType, contentIdn.ToString(), order.ToString() };
				DB.db.ExecuteNonQueryP(SqlLibrary.Get(DB.db, Sql.InsertTaskContent), values);
			}
			else
			{
				values = new object[] { order.ToString(), taskContentIdn.ToString() };
				DB.db.ExecuteNonQueryP(SqlLibrary.Get(DB.db, Sql.UpdateTaskContent), values);
			}
		}


		public void RemoveTaskContent(int taskId, string contentType)
		{
			object[] values = { taskId.ToString(), contentType };
			DB.db.ExecuteNonQueryP(SqlLibrary.Get(DB.db, Sql.DeleteTaskContentByType), values);
		}


		public void RemoveAllTaskContent(int taskId)
		{
			DB.db.ExecuteNonQueryP(SqlLibrary.Get(DB.db, Sql.DeleteAllTaskContent), taskId.ToString());
		}


		public void PurgeTaskContent(int taskId, string contentType, int[] validContentIdArray)
		{
			// A null or empty keep list means nothing of this type is kept, so every link of that
			// type is removed.
			if (validContentIdArray == null || validContentIdArray.Length == 0)
			{
				this.RemoveTaskContent(taskId, contentType);
			}
			else
			{
				// The kept ids are formatted into the SQL text as an IN list, while the task id
				// and type stay bound parameters.
				string sql = string.Format(SqlLibrary.Get(DB.db, Sql.PurgeTaskContentType),
					SqlLibrary.InClauseFromIntArray(validContentIdArray));
				object[] values = { taskId.ToString(), contentType };
				DB.db.ExecuteNonQueryP(sql, values);
			}
		}


		public DataTable GetTaskContent(int taskId)
		{
			return DB.db.ExecuteDataTableP(SqlLibrary.Get(DB.db, Sql.GetOrderedTaskContent), taskId.ToString());
		}


		public static void GetTaskContentData(DataRow row,
			ref string type, ref int contentIdn, ref int order)
		{
			// Convert.ToInt32 throws on a DBNull id or order.
			type = Convert.ToString(row["ContentType"]);
			contentIdn = Convert.ToInt32(row["ContentIdn"]);
			order = Convert.ToInt32(row["ContentOrder"]);
		}


		public bool IsContentUsedByTask(string contentType, int contentIdn)
		{
			object[] values = { contentType, contentIdn.ToString() };
			// Any nonzero result counts as the item being used by at least one task.
			return (0 != DB.db.ExecuteScalarP(SqlLibrary.Get(DB.db, Sql.TaskContentUsageCheck), 0, values));
		}
	}
}
