/*
 * Chooses the SQL for task-log operations. For a delegated task, each of five task-log statement
 * indexes is swapped for its delegated counterpart, while other tasks use the index unchanged. The
 * map is built on first use and then shared statically.
 */
using System;
using System.Collections;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data.DelegatedTasks
{
	public class DelegatedSql
	{
		protected static Hashtable _sqlMap;
		protected static Hashtable SqlMappingTable
		{
			get
			{
				if(_sqlMap == null)
				{
					Hashtable map = new Hashtable();
					map.Add(Sql.TaskLogGetByTaskId, Sql.DelegatedTaskLogGetByTaskId);
					map.Add(Sql.TaskLogDeleteEntry, Sql.DelegatedTaskLogDeleteEntry);
					map.Add(Sql.ComputersWithLogsByTaskId, Sql.DelegatedComputersWithLogsByTaskId);
					map.Add(Sql.TaskLogUpdateByTaskId, Sql.DelegatedTaskLogUpdateByTaskId);
					map.Add(Sql.TaskLogInsertByTaskId, Sql.DelegatedTaskLogInsertByTaskId);
					System.Threading.Thread.MemoryBarrier();
					_sqlMap = map;
				}

				return _sqlMap;
			}
		}

		/// <summary>
		/// A delegated task with an index outside the map throws ArgumentException instead of
		/// falling back to the normal statement.
		/// </summary>
		public static string GetSql(CyviViaDatabase database, int taskId, Sql sqlIndex)
		{
			if(DelegatedTask.IsDelegatedTask(taskId))
			{
				if(SqlMappingTable.Contains(sqlIndex))
				{
					sqlIndex = (Sql)SqlMappingTable[sqlIndex];
				}
				else
				{
					throw new ArgumentException("The sql index " + sqlIndex.ToString() + " is not in the map");
				}
			}

			return SqlLibrary.Get(database, sqlIndex);
		}
	}
}
