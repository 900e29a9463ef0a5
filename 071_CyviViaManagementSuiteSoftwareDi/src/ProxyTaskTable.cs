/*
 * Reads and writes proxy task rows, each holding a task id, pmfUrl and pmfHash, through statements
 * from SqlLibrary. Statements with a {0} slot are filled with the link text that Task.GetLinkInfo
 * returns for the core passed to the first constructor. The parameterless constructor reads the
 * connection from DbConnection and leaves that text empty. Each call opens and disposes its own
 * database from the provider.
 */
using System;
using System.Collections;
using System.Data;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Database.Tasks;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	public class ProxyTaskTable
	{
		/// <summary>
		/// Throws ConnectionStringNotProvidedException when no provider was set.
		/// </summary>
		public string ConnectionString
		{
			get
			{
				if (_provider == null)
				{
					throw new ConnectionStringNotProvidedException();
				}
				return _provider.ConnectionString;
			}
		}
		
		DatabaseProvider _provider;
		private string _databaseLinkInfo = string.Empty;

		public ProxyTaskTable(string core, string connectionString) 
		{
			CommonInit(connectionString);
			using (CyviViaDatabase ldDatabase = _provider.Database)
			{
				_databaseLinkInfo = Task.GetLinkInfo(ldDatabase, core);
			}
		}
		public ProxyTaskTable()
		{
			DbConnection conn = new DbConnection();
			conn.Read();
			CommonInit(conn.ConnectionString);
		}

		private void CommonInit(string connectionString)
		{
			_provider = new CyviVia.ManagementSuite.Data.DatabaseProvider(connectionString);
		}

		public ICollection Load()
		{
			using (CyviViaDatabase ldDatabase = _provider.Database)
			{
				string sql = SqlLibrary.Get(ldDatabase, Sql.ProxyTaskGet);
				return Load(sql);
			}
		}
		/// <summary>
		/// Runs the SQL text exactly as given. It returns null when no table comes back and
		/// otherwise a list, which may be empty. Rows must carry ld_task_idn, pmfUrl and pmfHash.
		/// </summary>
		public ICollection Load(string sql)
		{
			using (CyviViaDatabase ldDatabase = _provider.Database)
			{
				DataTable dt = ldDatabase.ExecuteDataTable(sql);
				if (null == dt)
				{
					return null;
				}

				IList proxyTasks = new ArrayList();
				foreach (DataRow dr in dt.Rows)
				{
					proxyTasks.Add(ProxyTaskFromRow(dr));
				}

				return proxyTasks;
			}
		}

		public ProxyTask Load(int taskId)
		{
			using (CyviViaDatabase ldDatabase = _provider.Database)
			{
				string sql = string.Format(SqlLibrary.Get(ldDatabase, Sql.ProxyTaskGetById), _databaseLinkInfo);
				DataTable dt = ldDatabase.ExecuteDataTableP(sql, taskId);

				// Returns null for a missing id; when several rows match, only the first is used.
				if (null == dt || null == dt.Rows || dt.Rows.Count < 1)
				{
					return null;
				}

				return ProxyTaskFromRow(dt.Rows[0]);
			}
		}

		public int GetTaskCount()
		{
			using (CyviViaDatabase ldDatabase = _provider.Database)
			{
				return ldDatabase.ExecuteScalar(SqlLibrary.Get(ldDatabase, Sql.ProxyTaskGetCount));
			}
		}

		public void Add(ProxyTask task)
		{
			using (CyviViaDatabase ldDatabase = _provider.Database)
			{
				// The task id is formatted into the text as {1}. The URL, the hash and this
				// machine's name are bound as parameters in that order.
				string sql = string.Format(SqlLibrary.Get(ldDatabase, Sql.ProxyTaskAdd), _databaseLinkInfo, task.TaskId.ToString());
				ldDatabase.ExecuteNonQueryP(sql, task.PmfUrl, task.PmfHash, Environment.MachineName );
			}
		}
		public void Delete(ProxyTask task)
		{
			try 
			{
				using (CyviViaDatabase ldDatabase = _provider.Database)
				{
					string sql = string.Format(SqlLibrary.Get(ldDatabase, Sql.ProxyTaskDelete), _databaseLinkInfo);
					ldDatabase.ExecuteNonQueryP(sql, task.TaskId);
				}
			}
			catch (Exception e) {
				// The failure is logged and then rethrown, so callers still see it.
				RollingLog.Log("Exception: {0}\n", e.ToString());
				throw;
			}
		}

		private ProxyTask ProxyTaskFromRow(DataRow row)
		{
			return new ProxyTask(Convert.ToInt32(row["ld_task_idn"]), Convert.ToString(row["pmfUrl"]), Convert.ToString(row["pmfHash"]));
		}

	}
}
