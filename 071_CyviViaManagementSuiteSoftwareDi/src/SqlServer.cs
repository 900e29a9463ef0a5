/*
 * Wraps the task database for software distribution. SqlServer holds raw SQL templates,
 * AllowedMachines and ScheduledQueryTable keep per-task target rows, and DirectoryManager manages
 * directory servers and queries. Database work goes through a DatabaseProvider whose Database is
 * opened in a using block for each operation, so no database object outlives a call. Most SQL is
 * looked up by index from SqlLibrary and run with positional ? parameters, so the argument order
 * must match the statement. Directory operations use APMAPI on that database for stored servers
 * and queries, and the drmanapiclassClass COM object for live directory calls, which need
 * credentials set before each lookup.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Database;
using System.Data.SqlClient;
using CyviVia.ManagementSuite.SoftwareDistribution.Data.DelegatedTasks;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
using Interop.DRMANAPILib;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	/// <summary>
	/// Holds SQL Server statement templates: {n} slots are filled with String.Format before
	/// execution, and ? marks a positional parameter.
	/// </summary>
	public class SqlServer : GenericSql
	{
		public SqlServer()
		{
		}

		/// <summary>
		/// The {0} slot takes a comma-separated list of computer ids. One DelegatedStatus row is
		/// inserted for each matching COMPUTER row, all sharing the four ? values and one getDate()
		/// timestamp. Ids with no COMPUTER row produce no row.
		/// </summary>
		public static string DelegatedStatusMachineInsert = "insert into DelegatedStatus select DELEGATEDTASK_IDN = ?, COMPUTER_IDN, MACHINESTATUS = ?, MACHINERETCODE = ?, STATUSTIME = getDate(), CUSTOMMESSAGE = ?, APM_POLICY_USERS_IDN = ? from COMPUTER where COMPUTER_IDN in ({0})";
		/// <summary>
		/// {0} is a table-name prefix written directly before proxytask.
		/// </summary>
		public static string ProxyTaskGetById = "select ld_task_idn, pmfUrl, pmfHash from {0}proxytask where ld_task_idn = ?";
		/// <summary>
		/// The task id is formatted into {1} as literal text, while the URL, hash and core stay
		/// parameters.
		/// </summary>
		public static string ProxyTaskAdd = "insert into {0}proxytask (ld_task_idn, pmfUrl, pmfHash, core) values ({1}, ?, ?, ?)";
		public static string ProxyTaskDelete = "delete from {0}proxytask where ld_task_idn = ?";

		/// <summary>
		/// The left outer join keeps servers that have no IP limits and returns them with null
		/// range columns. A server with several ranges appears once for each range.
		/// </summary>
		public static string GetAllPreferredServerNamesAndIPAddressRanges = "select ServerName, StartingIPAddress, EndingIPAddress from PreferredServer left outer join PreferredServerIPLimit on PreferredServer.PreferredServer_Idn = PreferredServerIPLimit.PreferredServer_Idn order by ServerName";
	}

	public class AllowedMachines 
	{
		/// <summary>
		/// Makes the task's allowed-machine rows match computerIdns by diffing instead of rewriting
		/// them. Stored ids that are also in the input are left alone, input ids that are missing
		/// are inserted, and stored ids absent from the input are deleted. For example, stored [3,
		/// 5, 8] and input [5, 9] keep 5, insert 9, and delete 3 and 8. A null or empty
		/// computerIdns deletes every stored row.
		/// </summary>
		public static void UpdateAllowedMachines(string connectionString, int taskId, int[] computerIdns)
		{
			DatabaseProvider provider = new DatabaseProvider(connectionString);

			object[] values = null;

			using (CyviViaDatabase database = provider.Database)
			{
				ArrayList existingIdns = null;
				DataTable data = database.ExecuteDataTableP(SqlLibrary.Get(database, SoftwareDistribution.Data.Sql.TaskAllowedMachinesSelect), taskId.ToString());
				// A null or empty result means the task has no allowed machines yet, so every
				// input id will be inserted.
				if (data == null || data.Rows == null || data.Rows.Count == 0)
				{
					existingIdns = new ArrayList();
				}
				else
				{
					existingIdns = new ArrayList(data.Rows.Count);
					foreach (DataRow row in data.Rows)
					{
						existingIdns.Add(Convert.ToInt32(row["Computer_Idn"]));
					}
				}

				// build up input values
				values = new object[] { taskId.ToString(), "0" };

				// When computerIdns is null this loop is skipped, so every stored id stays in
				// existingIdns and is deleted below.
				if (computerIdns != null)
				{
					// find new ones in the existing idns
					foreach (int idn in computerIdns)
					{
						// BinarySearch finds a match reliably only when existingIdns is in
						// ascending order. A found id is removed, so whatever remains after the
						// loop is exactly the set to delete. Duplicate input ids are not
						// collapsed: each occurrence that is not found causes its own insert.
						int index = existingIdns.BinarySearch(idn);

						if (index >= 0)
						{
							// already allowed, so remove it from existingIdns
							existingIdns.RemoveAt(index);
						}
						else
						{
							// insert it
							values[1] = idn.ToString();
							// values holds [taskId, idn] and is reused for every insert and
							// delete, with slot 1 overwritten before each call.
							database.ExecuteNonQueryP(SqlLibrary.Get(database, SoftwareDistribution.Data.Sql.TaskAllowedMachinesInsert), values);
						}
					}
				}

				// anything left over in the existing idns is no longer allowed
				foreach (int idn in existingIdns)
				{
					values[1] = idn.ToString();
					database.ExecuteNonQueryP(SqlLibrary.Get(database, SoftwareDistribution.Data.Sql.TaskAllowedMachinesDelete), values);
				}
			}
		}
	}

	public class TargetedTasksTable 
	{
		/// <summary>
		/// Returns the rows of FindTasksAssociatedWithQuery for one query type and id, passed as
		/// strings in that order. The table stays usable after the database is disposed.
		/// </summary>
		public static DataTable GetTasksByQuery(string connectionString, int queryType, int queryId)
		{
			DatabaseProvider provider = new DatabaseProvider(connectionString);

			object[] paramValues;

			DataTable returnTable = null;
			using (CyviViaDatabase database = provider.Database)
			{
				paramValues = new object[] { queryType.ToString(), queryId.ToString() };
				returnTable = database.ExecuteDataTableP(SqlLibrary.Get(database, SoftwareDistribution.Data.Sql.FindTasksAssociatedWithQuery), paramValues);
			}
			return returnTable;
		}
	}

	/// <summary>
	/// Reads and edits the ScheduledQueries rows of one task. The task id and provider are fixed at
	/// construction, and every method opens its own database.
	/// </summary>
	public class ScheduledQueryTable
	{
		protected string _connectionString = null;
		protected int _taskId = 0;
		protected DatabaseProvider _provider = null;

		public ScheduledQueryTable(string connectionString, int taskId)
		{
			_connectionString = connectionString;
			_taskId = taskId;
			_provider = new DatabaseProvider(connectionString);
		}

		public DataTable GetQueries()
		{
			DataTable queries;
			using (CyviViaDatabase database = _provider.Database)
			{
				queries = database.ExecuteDataTableP(SqlLibrary.Get(database, SoftwareDistribution.Data.Sql.GetScheduledQueries), _taskId.ToString());
			}
			return queries;
		}

		/// <summary>
		/// Inserts a (task, type, query) row only when QueryExists confirms the referenced query,
		/// so an unknown type or a missing query is ignored without error. No check for an
		/// identical existing row is made here.
		/// </summary>
		public void AddQuery(int type, int queryId)
		{
			if (QueryExists(type, queryId))
			{
				using (CyviViaDatabase database = _provider.Database)
				{
					string [] columns = {	"LD_TASK_IDN",
												"Query_Type",
												"Query_Idn" };

					object [] paramValues = {	_taskId,
													type,
													queryId	};
					database.ExecuteInsertP("ScheduledQueries", columns, paramValues);
				}
			}
		}
		
		/// <summary>
		/// Picks the existence statement by type code and treats a non-zero scalar as found. Codes
		/// other than 1, 2 and 3 fall through to false without running a query.
		/// </summary>
		private bool QueryExists(int type, int queryId)
		{
			using (CyviViaDatabase database = _provider.Database)
			{
				switch (type)
				{
					case 3: // device group
					{
						return (database.ExecuteScalarP(SqlLibrary.Get(database, SoftwareDistribution.Data.Sql.DeviceGroupExists), 0, queryId.ToString()) != 0);
					}
					case 1: // database query
					{
						return (database.ExecuteScalarP(SqlLibrary.Get(database, SoftwareDistribution.Data.Sql.DatabaseQueryExists), 0, queryId.ToString()) != 0);
					}
					case 2: // directory query
					{
						return (database.ExecuteScalarP(SqlLibrary.Get(database, SoftwareDistribution.Data.Sql.LDAPQueryExists), 0, queryId.ToString()) != 0);
					}
				}
			}

			return false;
		}
		
		/// <summary>
		/// Deletes by task, type and query id, so the same query scheduled for another task is
		/// untouched.
		/// </summary>
		public void RemoveQuery(int type, int queryId)
		{
			using (CyviViaDatabase database = _provider.Database)
			{
				database.ExecuteNonQueryP(SqlLibrary.Get(database, SoftwareDistribution.Data.Sql.RemoveScheduledQuery), _taskId.ToString(), type.ToString(), queryId.ToString());
			}
		}

		/// <summary>
		/// queryType is passed twice, then the task id, because the statement takes three
		/// positional parameters in that order. Convert.ToInt32 turns the scalar into the count.
		/// </summary>
		public int UnresolvedMachineQueryCount(int queryType)
		{
			int count = 0;
			using (CyviViaDatabase database = _provider.Database)
			{
				count = Convert.ToInt32(database.ExecuteScalarP(SqlLibrary.Get(database, SoftwareDistribution.Data.Sql.GetUnresolvedMachineQueryCount), 0, queryType.ToString(), queryType.ToString(), _taskId.ToString()));
			}
			return count;
		}

		/// <summary>
		/// Uses the same parameter order as UnresolvedMachineQueryCount, against the LDAP
		/// statement.
		/// </summary>
		public int UnresolvedLDAPQueryCount(int queryType)
		{
			int count = 0;
			using (CyviViaDatabase database = _provider.Database)
			{
				count = Convert.ToInt32(database.ExecuteScalarP(SqlLibrary.Get(database, SoftwareDistribution.Data.Sql.GetUnresolvedLDAPQueryCount), 0, queryType.ToString(), queryType.ToString(), _taskId.ToString()));
			}
			return count;
		}

		/// <summary>
		/// Static, so callers need no task id. The status filter is passed as a string.
		/// </summary>
		public static DataTable ScheduledQueriesByTaskStatus(string connectionString, int status)
		{
			DatabaseProvider provider = new DatabaseProvider(connectionString);
			DataTable returnTable;
			using (CyviViaDatabase database = provider.Database)
			{
				returnTable = database.ExecuteDataTableP(SqlLibrary.Get(database, SoftwareDistribution.Data.Sql.GetScheduledQueriesByTaskStatus), status.ToString());
			}
			return returnTable;
		}
	}

	/// <summary>
	/// Stores directory-server and directory-query definitions through APMAPI and runs live
	/// directory lookups through the COM class. Only the connection-string constructor sets
	/// _provider. After the parameterless one, ConnectionString and every database method
	/// dereference null.
	/// </summary>
	public class DirectoryManager
	{
		public DirectoryManager()
		{
		}

		public DirectoryManager(string connectionString)
		{
			// just use the connect string passed into the ctor
			_provider = new DatabaseProvider(connectionString);
		}

		private DatabaseProvider _provider;

		/// <summary>
		/// Reads and writes the provider's connection string, so later opens of Database use the
		/// new value.
		/// </summary>
		public string ConnectionString
		{
			get 
			{
				return _provider.ConnectionString;
			}
			set
			{
				_provider.ConnectionString = value;
			}
		}

		/// <summary>
		/// Returns the table from ApmQuery.LoadServers, and the database is disposed on return.
		/// Failures are logged to RollingLog and rethrown.
		/// </summary>
		public DataTable LoadLDAPServers()
		{
			try
			{
				using (CyviViaDatabase database = _provider.Database)
				{
					return ApmQuery.LoadServers(database);
				}
			}
			catch(Exception ex)
			{
				RollingLog.Log("Exception in LoadLDAPServers: {0}\n", ex.ToString());; 
				throw ex;
			}
		}
		
		/// <summary>
		/// Delegates with serverId -1 instead of an existing directory id.
		/// </summary>
		public bool AddLDAPServer(string url, string username, string password)
		{
			return AddLDAPServer(url, username, password, -1);	
		}
		
		/// <summary>
		/// Each call creates a new COM instance, and the check is made by the COM class, not the
		/// database.
		/// </summary>
		public bool IsLdapUser(string ldapType)
		{
			drmanapiclassClass c = new drmanapiclassClass();
			return c.IsLdapUser(ldapType);
		}
		
		public bool IsLdapMachine(string ldapType)
		{
			drmanapiclassClass c = new drmanapiclassClass();
			return c.IsLdapMachine(ldapType);
		}
		
		/// <summary>
		/// The COM class encrypts the password before it goes into LDAP_SERVER_DATA, so only the
		/// encrypted form reaches AddLdapServer. Security is always user and password. Returns true
		/// only when AddLdapServer returns a positive value; exceptions are logged and rethrown.
		/// </summary>
		public bool AddLDAPServer(string url, string username, string password, int serverId)
		{
			bool operationSuccess = false;
			try
			{
				drmanapiclassClass c = new drmanapiclassClass();
				password = c.EncryptPassword(password);
				
				LDAP_SERVER_DATA l = new LDAP_SERVER_DATA();
				l.urlData = url;
				l.ldap_user_name = username;
				l.ldap_user_passwd = password;
				l.ldap_server_id = serverId;
				l.ldap_security = (int)SECURITY_TYPE.SECURITY_TYPE_USERPASS;

				using (CyviViaDatabase database = _provider.Database)
				{
					APMAPI apiLib = new APMAPI(database);

					if (apiLib.AddLdapServer(l) > 0)
					{
						operationSuccess = true;
					}
				}
			}
			catch(Exception ex)
			{
				RollingLog.Log("Exception in AddLDAPServer: {0}\n", ex.ToString());; 
				throw ex;
			}
			return operationSuccess;
		}
		
		//integration methods
		public bool UpdateLDAPServer(int directoryId, string url, string username, string password)
		{
			bool operationSuccess = false;
			try
			{
				using (CyviViaDatabase database = _provider.Database)
				{
					//The API doesn't have an update method, we simply replace it with a new one.
					APMAPI apiLib = new APMAPI(database);
					// Passing directoryId as serverId makes AddLDAPServer store the new data under
					// the existing id. Callers must pass the plain password, since AddLDAPServer
					// encrypts whatever it receives.
					operationSuccess = AddLDAPServer(url, username, password, directoryId);
				}
			}
			catch(Exception ex)
			{
				RollingLog.Log("Exception in UpdateLDAPServer: {0}\n", ex.ToString());; 
				throw ex;
			}
			return operationSuccess;
		}

		/// <summary>
		/// The outputs start as empty strings and keep those values when GetLdapServer returns
		/// false. The password returned is the stored value, which AddLDAPServer wrote in encrypted
		/// form.
		/// </summary>
		public bool GetLDAPServer(int directoryId, out string server, out string user, out string password)
		{
			bool operationSuccess = false;
			server = user = password = "";
			try
			{
				LDAP_SERVER_DATA l = new LDAP_SERVER_DATA();
				APMAPI apiLib;
				using (CyviViaDatabase database = _provider.Database)
				{
					apiLib = new APMAPI(database);

					if (apiLib.GetLdapServer(directoryId, out l))
					{
						server = l.urlData;
						user = l.ldap_user_name;
						password = l.ldap_user_passwd;
						operationSuccess = true;
					}
				}
			}
			catch(Exception ex)
			{
				RollingLog.Log("Exception in GetLDAPServer: {0}\n", ex.ToString());; 
				throw ex;
			}
			return operationSuccess;
		}

		/// <summary>
		/// Deletes every query that points at this server before deleting the server itself, so no
		/// stored query is left naming a removed server.
		/// </summary>
		public void DeleteLDAPServer(int directoryId)
		{
			try
			{
				using (CyviViaDatabase database = _provider.Database)
				{
					APMAPI apiLib = new APMAPI(database);

					//Need to find all queries which use this LdapServer and remove them
					QUERY_APM_DATA q = new QUERY_APM_DATA();
					// The flag is the negation of the find result, so the loop runs while the last
					// FindFirstQuery or FindNextQuery call returned true and stops at the first
					// false.
					bool operationSuccess = !apiLib.FindFirstQuery(out q);
					while (!operationSuccess)
					{
						if (q.ldap_server_id == directoryId)
						{
							apiLib.DeleteQuery(q.queryid);
						}
						operationSuccess = !apiLib.FindNextQuery(out q);
					}

					apiLib.DeleteLdapServer(directoryId);
				}
			}
			catch(Exception ex)
			{
				RollingLog.Log("Exception in AddLDAPServer: {0}\n", ex.ToString());; 
				throw ex;
			}
		}
		
		//------------------------------------------------------------
		//-- Custom methods for provisioning the LDAP Directory 

		public bool ValidateConnection(string url, string userName, string password)
		{
			bool valid = false;
			string adsiName = "";
			drmanapiclassClass c = new drmanapiclassClass();
			// Credentials must be set on the COM object before GetADSIName resolves the URL with
			// them. A non-empty name counts as a valid connection.
			c.PutSourceType((int)SECURITY_TYPE.SECURITY_TYPE_USERPASS, userName, password);
			adsiName = c.GetADSIName(url);

			if (adsiName.Length > 0)
			{
				valid = true;
			}
			return valid;
		}


		/// <summary>
		/// Sets credentials with PutSourceTypeEx and returns the COM array of nodes under the given
		/// connection string.
		/// </summary>
		public Array ListSubNodes(string LDAPConnectionString, string userName, string password)
		{
			drmanapiclassClass c = new drmanapiclassClass();
			c.PutSourceTypeEx((int)SECURITY_TYPE.SECURITY_TYPE_USERPASS, userName, password);
			return c.ListTables(LDAPConnectionString);
		}

		public Array ListAttributes(string LDAPConnectionString, string userName, string password, string queryRoot)
		{
			drmanapiclassClass c = new drmanapiclassClass();
			c.PutSourceTypeEx((int)SECURITY_TYPE.SECURITY_TYPE_USERPASS, userName, password);
			return c.ListOptionalColumns(LDAPConnectionString, queryRoot);
		}


		/// <summary>
		/// Creates a type 2 query unless a query with the same name already exists. On failure it
		/// returns false and puts the reason in exception. The new record gets queryid -1 before
		/// AddQuery, and a return of 0 from AddQuery counts as failure.
		/// </summary>
		public bool SaveQuery(string connectionString, int serverId, string name, string LDAPRoot, string query, out string exception)
		{
			bool success = true;
			exception = ""; 

			using (CyviViaDatabase database = _provider.Database)
			{
				APMAPI apiLib = new APMAPI(database);
			
				QUERY_APM_DATA q = new QUERY_APM_DATA();
				if (!apiLib.GetQueryByName(name, out q))
				{
					q = new QUERY_APM_DATA();
					q.queryid = -1;
					q.query_type = 2;
					q.query_name = name;
					q.ldap_server_id = serverId;
					q.queryData = query;
					q.queryRootData = LDAPRoot;
					if (apiLib.AddQuery(q) == 0)
					{
						exception = "Failed to create query";
						success = false;
					}
				}
				else
				{
					exception = "Query name already exists";
					success = false;
				}
		
				return success;
			}
		}

		/// <summary>
		/// Walks every stored query and keeps the type 2 queries whose server matches, keyed by
		/// query id. HybridDictionary.Add throws on a repeated key, so ids must be unique across
		/// the walk.
		/// </summary>
		public HybridDictionary GetQueriesForLdapServer(string connectionString, int directoryId)
		{
			HybridDictionary queries = new HybridDictionary();
			using (CyviViaDatabase database = _provider.Database)
			{
				APMAPI apiLib = new APMAPI(database);

				QUERY_APM_DATA q = new QUERY_APM_DATA();
				bool operationSuccess = !apiLib.FindFirstQuery(out q);
				while (!operationSuccess)
				{
					if (q.query_type == 2 && directoryId == q.ldap_server_id)
					{
						queries.Add(q.queryid, q.query_name);
					}
					operationSuccess = !apiLib.FindNextQuery(out q);
				}
			}

			return queries;
		}

		/// <summary>
		/// Same walk as GetQueriesForLdapServer without the server filter, so it returns type 2
		/// queries for all servers.
		/// </summary>
		public HybridDictionary GetQueries(string connectionString)
		{
			HybridDictionary queries = new HybridDictionary();
			using (CyviViaDatabase database = _provider.Database)
			{
				APMAPI apiLib = new APMAPI(database);

				QUERY_APM_DATA q = new QUERY_APM_DATA();
				bool operationSuccess = !apiLib.FindFirstQuery(out q);
				while (!operationSuccess)
				{
					if (q.query_type == 2)
					{
						queries.Add(q.queryid, q.query_name);
					}
					operationSuccess = !apiLib.FindNextQuery(out q);
				}
			}

			return queries;
		}

		public void DeleteQuery(string connectionString, int queryId)
		{
			using (CyviViaDatabase database = _provider.Database)
			{
				APMAPI apiLib = new APMAPI(database);
				apiLib.DeleteQuery(queryId);
			}
		}

		/// <summary>
		/// The outputs are preset to empty strings and 0, then overwritten from whatever GetQuery
		/// leaves in q, whether or not it found the id.
		/// </summary>
		public void GetQuery(string connectionString, int queryId, out int LDAPServerId, out string queryName, out string queryRootData, out string queryData)
		{
			queryRootData = "";
			queryData  = "";	
			queryName =	"";
			LDAPServerId = 0;

			using (CyviViaDatabase database = _provider.Database)
			{
				APMAPI apiLib = new APMAPI(database);

				QUERY_APM_DATA q = new QUERY_APM_DATA();
				apiLib.GetQuery(queryId, out q);
				queryRootData = q.queryRootData;
				queryData = q.queryData;
				queryName = q.query_name;
				LDAPServerId = q.ldap_server_id;
			}
		}

		/// <summary>
		/// Reads the full record first, so only the name and query text change. The root, server
		/// and type are kept when ModifyQuery writes the record back.
		/// </summary>
		public void ModifyQuery(string connectionString, int queryId, string queryName, string queryData)
		{
			using (CyviViaDatabase database = _provider.Database)
			{
				APMAPI apiLib = new APMAPI(database);

				QUERY_APM_DATA q = new QUERY_APM_DATA();
				apiLib.GetQuery(queryId, out q);
				q.query_name = queryName;
				q.queryData = queryData;
				apiLib.ModifyQuery(q);
			}
		}

		/// <summary>
		/// Runs the query live against the directory with the given credentials and returns the COM
		/// result array. Nothing is read from or written to the database.
		/// </summary>
		public Array ShowQueryResults(string LDAPQueryRoot, string LDAPQuery, string userName, string password)
		{
			drmanapiclassClass c = new drmanapiclassClass();
			c.PutSourceTypeEx((int)SECURITY_TYPE.SECURITY_TYPE_USERPASS, userName, password);
			return c.ShowQueryResults(LDAPQueryRoot, LDAPQuery);
		}

		/// <summary>
		/// The value 2, the directory-query type, is formatted into the shared template, and the
		/// query id is the only parameter. The scalar is cast directly to int.
		/// </summary>
		public int GetTaskCountByQueryId(int queryId)
		{
			object[] paramValues;

			using (CyviViaDatabase database = _provider.Database)
			{
				paramValues = new Object[] { queryId };
				return (int)database.ExecuteScalarP(String.Format(GenericSql.GetTaskCountByQueryId, 2), paramValues);
			}
		}

		/// <summary>
		/// Cast to int for the COM credential calls and for ldap_security; only USERPASS is used in
		/// this class.
		/// </summary>
		private enum SECURITY_TYPE
		{
			SECURITY_TYPE_ANONYMOUS			= 0,
			SECURITY_TYPE_USERPASS			= 1
		};
	}
}
