/*
 * Stores and reads one block of macro text per task. Ordinary tasks use the TaskBnfMacros table,
 * and tasks that TaskDelegation reports as delegated use DelegatedBnfMacros. GetSql picks the
 * statement for the right table, and TaskIdToString supplies the matching id as a string.
 * SetBnfMacros counts existing rows inside a transaction, then inserts or updates. GetBnfMacros
 * returns an empty string when nothing is stored.
 */
using System;
using System.Data;

namespace CyviVia.ManagementSuite.Database.Tasks
{
	/// <summary>
	/// Task BNF macros handling
	/// </summary>
	public class TaskBnfMacros
	{
		/// <summary>
		/// Convenience method to show either delegated or nondelegated task id as a string
		/// </summary>
		/// <param name="taskId">The task id to check</param>
		/// <returns></returns>
		internal static string TaskIdToString(int taskId)
		{
			// A delegated task is keyed by its converted id, so every statement for the delegated
			// table must be bound with this value rather than the raw id.
			if (TaskDelegation.IsDelegatedTask(taskId))
			{
				return TaskDelegation.DelegatedTaskId(taskId).ToString();
			}

			return taskId.ToString();
		}

		protected enum TaskBnfSql
		{
			CheckForBnfMacros,
			InsertNewBnfMarcos,
			UpdateBnfMacros,
			SelectBnfMacros
		}

		/// <summary>
		/// Parameter order differs between statements: insert takes the id then the text, while
		/// update takes the text then the id, so callers must build their arrays to match.
		/// </summary>
		protected static string GetSql(int taskId, TaskBnfSql sqlIndex)
		{
			switch (sqlIndex)
			{
				case TaskBnfSql.CheckForBnfMacros:
					if (!TaskDelegation.IsDelegatedTask(taskId))
						return "select count(*) from TaskBnfMacros where LD_TASK_IDN = ?";
					else
						return "select count (*) from DelegatedBnfMacros where DelegatedTask_Idn = ?";

				case TaskBnfSql.InsertNewBnfMarcos:
					if (!TaskDelegation.IsDelegatedTask(taskId))
						return "insert into TaskBnfMacros (LD_TASK_IDN, BnfMacros) values (?, ?)";
					else
						return "insert into DelegatedBnfMacros (DelegatedTask_Idn, BnfMacros) values (?, ?)";
					
				case TaskBnfSql.UpdateBnfMacros:
					if (!TaskDelegation.IsDelegatedTask(taskId))
						return "update TaskBnfMacros set BnfMacros = ? where LD_TASK_IDN  = ?";
					else
						return "update DelegatedBnfMacros set BnfMacros = ? where DelegatedTask_Idn = ?";

				case TaskBnfSql.SelectBnfMacros:
					if (!TaskDelegation.IsDelegatedTask(taskId))
						return "select BnfMacros from TaskBnfMacros where LD_TASK_IDN = ?";
					else
						return "select BnfMacros from DelegatedBnfMacros where DelegatedTask_Idn = ?";
			
				default:
					// Reached only for a value outside the four members, such as an integer cast
					// to the enum.
					throw new ArgumentException("The SQL requested (" + sqlIndex.ToString() + ")was not valid.");
			}
		}
		
		public static void SetBnfMacros(CyviViaDatabase database, int taskId, string bnfMacros)
		{
			try
			{
				// The count and the write share one transaction, so the insert-or-update choice is
				// made and applied together.
				database.BeginTransaction();
				Object[]	parameters;
				// First, check to see if we should write it or update it
				string	sql = GetSql(taskId, TaskBnfSql.CheckForBnfMacros);
				parameters = new Object[]	{ TaskBnfMacros.TaskIdToString(taskId) };

				// A count of zero means no row exists for this task yet, so a new row is inserted;
				// otherwise the existing row is updated.
				if (database.ExecuteScalarP(sql, 0, parameters) == 0)
				{
					parameters = new Object[]	{ TaskBnfMacros.TaskIdToString(taskId), bnfMacros };
					sql = GetSql(taskId, TaskBnfSql.InsertNewBnfMarcos);
					
					database.ExecuteNonQueryP(sql, parameters);
				}
				else 
				{
					parameters = new Object[]	{ bnfMacros, TaskBnfMacros.TaskIdToString(taskId) };
					sql = GetSql(taskId, TaskBnfSql.UpdateBnfMacros);

					database.ExecuteNonQueryP(sql, parameters);
				}
				
				database.CommitTransaction();
			}
			catch (Exception e)
			{
				// Undoes any partial write before passing the exception on to the caller.
				database.RollbackTransaction();
				throw e;
			}
		}
		
		public static string GetBnfMacros(CyviViaDatabase database, int taskId)
		{
			string	sql	= GetSql(taskId, TaskBnfSql.SelectBnfMacros);
			Object[] parameters = new Object[] {TaskBnfMacros.TaskIdToString(taskId)};
			DataRow	row	= database.ExecuteRowP(sql, parameters);
			
			// A missing row gives "", and a NULL column also converts to "", so callers cannot
			// tell the two apart.
			if (row == null)
				return "";
			
			return Convert.ToString(row["BnfMacros"]);
		}
	}
}
