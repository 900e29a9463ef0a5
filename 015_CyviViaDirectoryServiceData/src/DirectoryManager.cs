/*
 * Manages directory server records and saved directory queries in the management database, and
 * browses live directories through a COM object. The database methods each open their own handle
 * from _provider inside a using block and work through an APMAPI wrapper, so no handle outlives
 * one call. The COM methods each create a fresh drmanapiclassClass, pass the user name and
 * password to it first, and only then ask it to list, validate or query. Saved queries are written
 * with query type 2, and the listing and task-count methods filter on that same value. Deleting a
 * server first deletes the queries bound to it.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using Interop.DRMANAPILib;


namespace CyviVia.DirectoryService.Data
{
	public class DirectoryManager
	{
		/// <summary>
		/// Leaves _provider null, so only the COM-backed methods and the static GetTasksByQuery
		/// work on an instance built this way; every database method dereferences _provider.
		/// </summary>
		public DirectoryManager()
		{
		}

		/// <summary>
		/// Builds the provider that every instance database method opens its handle from.
		/// </summary>
		public DirectoryManager(string connectionString)
		{
			_provider = new DatabaseProvider(connectionString);
		}

        /// <summary>
        /// Loads the LDAP servers.
        /// </summary>
		public DataTable LoadLDAPServers()
		{
			try
			{
				// The handle is disposed when the using block exits, including on the return path.
				// Errors are logged and rethrown, so callers still see the failure.
				using (CyviViaDatabase db = _provider.Database)
				{
					return APMAPI.LoadServers(db);
				}
			}
			catch(Exception e)
			{
				// Logs the full exception text before rethrowing, so the failure is recorded even
				// if the caller swallows it.
				RollingLog.Log("Exception in CyviVia.DirectryService.Data.DirectoryManager.LoadLDAPServers: {0}\n", e.ToString());
				throw e;
			}
		}

        /// <summary>
        /// Adds the LDAP server.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
		public bool AddLDAPServer(string url, string username, string password)
		{
			// This class passes -1 when no existing record is meant; UpdateLDAPServer calls the
			// same four-argument overload with a real id instead.
			return AddLDAPServer(url, username, password, -1);

		}

        public bool IsLdapUser(string ldapType)
        {
            // A new COM object is created for each call, and ldapType is handed to it unchanged;
            // the answer comes only from the COM object.
            drmanapiclassClass drmanAPIObj = new drmanapiclassClass();
            return drmanAPIObj.IsLdapUser(ldapType);
        }

        public bool IsLdapMachine(string ldapType)
        {
            // Same pattern as IsLdapUser, one throwaway COM object per call.
            drmanapiclassClass drmanAPIObj = new drmanapiclassClass();
            return drmanAPIObj.IsLdapMachine(ldapType);       
        }

        /// <summary>
        /// Adds the LDAP server.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="serverId">The server id.</param>
        public bool AddLDAPServer(string url, string username, string password, int serverId)
        {
            // Stays false unless AddLdapServer reports a positive result; a zero or negative
            // result returns false without throwing.
            bool okay = false;

            try
            {

                drmanapiclassClass drmanAPIObj = new drmanapiclassClass();
                // The password is replaced by the COM object's encrypted form before it goes into
                // the record, so the stored record gets that form rather than the caller's text.
                password = drmanAPIObj.EncryptPassword(password);

                LDAP_SERVER_DATA ldapServer = new LDAP_SERVER_DATA();
                ldapServer.urlData = url;
                ldapServer.ldap_user_name = username;
                ldapServer.ldap_user_passwd = password;
                ldapServer.ldap_server_id = serverId;
                // The security mode is set to user and password on every add or update made here,
                // even when the user name is empty.
                ldapServer.ldap_security = (int)SECURITY_TYPE.SECURITY_TYPE_USERPASS;


                using (CyviViaDatabase db = _provider.Database)
                {
                    APMAPI api = new APMAPI(db);
                    // Both the new-record case (id -1) and the update case (a real id) go through
                    // this one call; only a result above zero counts as success.
                    int result = api.AddLdapServer(ldapServer);
                    if (result > 0)
                    {
                        okay = true;
                    }
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("Exception in AddLDAPServer: {0}\n", e.ToString());
                throw e;
            }
            return okay;
        }

        /// <summary>
        /// Updates the LDAP server.
        /// </summary>
        /// <param name="directoryId">The directory id.</param>
        /// <param name="url">The URL.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
		public bool UpdateLDAPServer(int directoryId, string url, string username, string password)
		{
            bool okay = false;
            try
            {
                using (CyviViaDatabase db = _provider.Database)
                {
                    APMAPI api = new APMAPI(db);
                    // An update is a full rewrite through AddLDAPServer with directoryId as the
                    // server id, so the URL, user name and password are all replaced and the
                    // password is encrypted again.
                    okay = AddLDAPServer(url, username, password, directoryId);
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("Exception in UpdateLDAPServer: {0}\n", e.ToString());
                throw e;
            }
            return okay;
		}

        /// <summary>
        /// Gets the LDAP server.
        /// </summary>
        /// <param name="directoryId">The directory id.</param>
        /// <param name="server">The server.</param>
		public bool GetLDAPServer(int directoryId, out string server)
		{
			bool okay = false;
			// Set before any database work, so a false return hands the caller an empty string
			// rather than null.
			server = "";
            try
            {
                using (CyviViaDatabase db = _provider.Database)
                {
                    APMAPI api = new APMAPI(db);

                    LDAP_SERVER_DATA ldap = new LDAP_SERVER_DATA();
                    // GetLdapServer fills the struct by reference and returns false when the id
                    // isn't found; only the URL is passed back out.
                    if (api.GetLdapServer(directoryId, out ldap))
                    {
                        server = ldap.urlData;
                        okay = true;
                    }
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("Exception in GetLDAPServer: {0}\n", e.ToString());
                throw e;
            }
            return okay;
		}

        /// <summary>
        /// Deletes the LDAP server.
        /// </summary>
        /// <param name="directoryId">The directory id.</param>
		public void DeleteLDAPServer(int directoryId)
		{
			try
			{
				using (CyviViaDatabase db = _provider.Database)
				{
					APMAPI api = new APMAPI(db);
                    // Walks every saved query and deletes those bound to this server before the
                    // server row itself goes, so no query is left pointing at a removed server id.
                    QUERY_APM_DATA iter = new QUERY_APM_DATA();
                    // The cursor idiom runs FindFirstQuery once and then FindNextQuery until
                    // either returns false; iter is reused by reference, so each step overwrites
                    // the previous record.
                    for (
                        bool finished = !api.FindFirstQuery(out iter);
                        !finished;
                        finished = !api.FindNextQuery(out iter))
                    {
                        if (iter.ldap_server_id == directoryId)
                        {
                            api.DeleteQuery(iter.queryid);
                        }
                    }
                    // The server row is removed only after its queries.
                    api.DeleteLdapServer(directoryId);
				}
			}
			catch(Exception e)
			{
				RollingLog.Log("Exception in AddLDAPServer: {0}\n", e.ToString());
				throw e;
			}
		}

        /// <summary>
        /// Validates the connection.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
		public bool ValidateConnection(string url, string userName, string password)
		{
			bool okay = false;
			string source = "";
			// No try block here, so COM errors reach the caller instead of producing a false
			// result.
			drmanapiclassClass drmanAPIObj = new drmanapiclassClass();
			drmanAPIObj.PutSourceType(1, userName, password);
			source = drmanAPIObj.GetADSIName(url);
			// A connection counts as valid only when GetADSIName returns a non-empty string for
			// the URL under the credentials just set.
			if(source.Length>0) okay = true;
			return okay;
		}
        /// <summary>
        /// Lists the sub nodes.
        /// </summary>
        /// <param name="LDAPConnectionString">The LDAP connection string.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
		public Array ListSubNodes(string LDAPConnectionString, string userName, string password)
		{
			drmanapiclassClass drmanAPIObj = new drmanapiclassClass();
			// The credentials must be set on this COM instance before ListTables, because each
			// method uses its own new object.
			drmanAPIObj.PutSourceTypeEx(1, userName, password);
			return drmanAPIObj.ListTables(LDAPConnectionString);
		}
        /// <summary>
        /// Lists the attributes.
        /// </summary>
        /// <param name="LDAPConnectionString">The LDAP connection string.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="queryRoot">The query root.</param>
		public Array ListAttributes(string LDAPConnectionString, string userName, string password, string queryRoot)
		{
			drmanapiclassClass drmanAPIObj = new drmanapiclassClass();
			drmanAPIObj.PutSourceTypeEx(1, userName, password);
			return drmanAPIObj.ListOptionalColumns(LDAPConnectionString, queryRoot);
		}
	
        /// <summary>
        /// Saves the query.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="serverId">The server id.</param>
        /// <param name="name">The name.</param>
        /// <param name="LDAPRoot">The LDAP root.</param>
        /// <param name="query">The query.</param>
        /// <param name="exception">The exception.</param>
		public bool SaveQuery(string connectionString, int serverId, string name, string LDAPRoot, string query, out string exception)
        {
			// The out message is empty on success; on failure it says which of the two checks
			// failed.
			exception ="";
			bool okay = true;
			
			using (CyviViaDatabase db = _provider.Database)
			{
				APMAPI api = new APMAPI(db);

                QUERY_APM_DATA exists = new QUERY_APM_DATA();
                // Name uniqueness is checked against every stored query, not only those for
                // serverId, so the same name can't be saved under two servers.
                if (!api.GetQueryByName(name, out exists))
                {
                    QUERY_APM_DATA add = new QUERY_APM_DATA();
                    // An id of -1 marks a new record, and type 2 is the value that GetQueries,
                    // GetQueriesForLdapServer and GetTaskCountByQueryId all filter on.
                    add.queryid = -1;
                    add.query_type = 2;
                    add.query_name = name;
                    add.ldap_server_id = serverId;
                    add.queryData = query;
                    add.queryRootData = LDAPRoot;
                    // An AddQuery result of zero is treated as failure; database exceptions are
                    // not caught here and propagate.
                    if (api.AddQuery(add) == 0)
                    {
                        exception = "Failed to create query";
                        okay = false;
                    }
                }
                else
                {

                    exception = "Query name already exists";
                    okay = false;
                }
                return okay;
			}
		}

        public HybridDictionary GetQueriesForLdapServer(string connectionString, int directoryId)
        {
            // Maps each query id to its name; HybridDictionary.Add throws if the cursor ever
            // yields the same id twice.
            HybridDictionary queries = new HybridDictionary();
            using (CyviViaDatabase db = _provider.Database)
            {
                APMAPI api = new APMAPI(db);
                QUERY_APM_DATA iter = new QUERY_APM_DATA();
                for(
                    bool finished = !api.FindFirstQuery(out iter);
                    !finished;
                    finished = !api.FindNextQuery(out iter))
                {
                    // Keeps only type-2 queries whose server id matches. For example, with
                    // directoryId 5, a type-2 query on server 5 is kept, while a type-2 query on
                    // server 6 is skipped.
                    if (iter.query_type == 2 
                        && directoryId == iter.ldap_server_id)
                    {
                        queries.Add(iter.queryid, iter.query_name);
                    }
                }
            }
            return queries;
        }
		
		
        /// <summary>
        /// Gets the queries.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
		public HybridDictionary GetQueries(string connectionString)
		{
			// Same walk as GetQueriesForLdapServer, but it keeps every type-2 query regardless of
			// server.
			HybridDictionary queries = new HybridDictionary();
			using (CyviViaDatabase db = _provider.Database)
			{
				APMAPI api = new APMAPI(db);
                QUERY_APM_DATA iter = new QUERY_APM_DATA();
                for (
                    bool finished = !api.FindFirstQuery(out iter);
                    !finished;
                    finished = !api.FindNextQuery(out iter))
                {
                    if (iter.query_type == 2 )
                    {
                        queries.Add(iter.queryid, iter.query_name);
                    }
                }
			}
			return queries;
		}

        /// <summary>
        /// Deletes the query.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="queryId">The query id.</param>
        public void DeleteQuery(string connectionString, int queryId)
        {
            using (CyviViaDatabase db = _provider.Database)
            {
                APMAPI api = new APMAPI(db);
                // Removes just this query row; GetTaskCountByQueryId can show whether scheduled
                // tasks still reference the id.
                api.DeleteQuery(queryId);
            }
        }

        /// <summary>
        /// Gets the query.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="queryId">The query id.</param>
        /// <param name="LDAPServerId">The LDAP server id.</param>
        /// <param name="queryName">Name of the query.</param>
        /// <param name="queryRootData">The query root data.</param>
        /// <param name="queryData">The query data.</param>
        public void GetQuery(string connectionString, int queryId, out int LDAPServerId, out string queryName,
            out string queryRootData, out string queryData )
        {
            queryRootData = "";
            queryData = "";
            queryName = "";
            LDAPServerId = 0;
            using (CyviViaDatabase db = _provider.Database)
            {
                APMAPI api = new APMAPI(db);
                // Reads the stored record into a fresh struct and copies its root, filter text,
                // name and server id into the out parameters.
                QUERY_APM_DATA query = new QUERY_APM_DATA();
                api.GetQuery(queryId, out query);
                queryRootData = query.queryRootData;
                queryData = query.queryData;
                queryName = query.query_name;
                LDAPServerId = query.ldap_server_id;
            }
        }

        /// <summary>
        /// Modifies the query.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="queryId">The query id.</param>
        /// <param name="queryName">Name of the query.</param>
        /// <param name="queryData">The query data.</param>
        public void ModifyQuery(string connectionString, int queryId, string queryName, string queryData)
        {
            using (CyviViaDatabase db = _provider.Database)
            {
                APMAPI api = new APMAPI(db);
                QUERY_APM_DATA query = new QUERY_APM_DATA();
                // A read-modify-write: the whole record is loaded and only the name and filter
                // text are changed, so the server id, root and type survive the ModifyQuery call.
                api.GetQuery(queryId, out query);
                query.query_name = queryName;
                query.queryData = queryData;
                api.ModifyQuery(query);
            }
        }

        /// <summary>
        /// Shows the query results.
        /// </summary>
        /// <param name="LDAPQueryRoot">The LDAP query root.</param>
        /// <param name="LDAPQuery">The LDAP query.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
		public Array ShowQueryResults(string LDAPQueryRoot, string LDAPQuery, string userName, string password)
		{
			drmanapiclassClass drmanAPIObj = new drmanapiclassClass();
			// Credentials go to this COM instance first, then the filter runs under the given root
			// and the COM object returns the matching results as an Array.
			drmanAPIObj.PutSourceTypeEx(1, userName, password);		
			return drmanAPIObj.ShowQueryResults(LDAPQueryRoot, LDAPQuery);
		}
        /// <summary>
        /// Gets the task count by query id.
        /// </summary>
        /// <param name="queryId">The query id.</param>
		public int GetTaskCountByQueryId(int queryId)
		{
			// Starts at -1, which the scalar result replaces.
			int count = -1;
			using (CyviViaDatabase db = _provider.Database)
			{
				// The two values bind in order to the ? placeholders; the type is fixed at 2, the
				// same value SaveQuery writes.
				count = db.ExecuteScalarP("SELECT COUNT(*) FROM LD_TASK WHERE QUERY_TYPE = ? AND QUERY_IDN = ?", 2, queryId);
			}
			
			return count;

		}

        /// <summary>
        /// Gets the names of the tasks scheduled for a query.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="queryType">Type of the query.</param>
        /// <param name="queryId">The query id.</param>
		public static DataTable GetTasksByQuery(string connectionString, int queryType, int queryId)
		{
			// Static, so it builds its own provider from the connection string and needs no
			// instance.
			DatabaseProvider provider = new DatabaseProvider(connectionString);
			DataTable table = null;
			using (CyviViaDatabase db = provider.Database)
			{
				// Joins each ScheduledQueries row to its task by LD_TASK_IDN and returns one
				// TASK_NAME row per schedule entry. Unlike GetTaskCountByQueryId, the caller
				// chooses the query type.
				string cmd = "select T.TASK_NAME from LD_TASK T, ScheduledQueries S where S.Query_Type = ? and S.Query_Idn = ? and S.LD_TASK_IDN = T.LD_TASK_IDN";
				table = db.ExecuteDataTableP(cmd, queryType, queryId);
			}
			return table;
		}

        /// <summary>
        /// Cast to int for the server record's ldap_security field; only the user-and-password
        /// value is written by this class.
        /// </summary>
        private enum SECURITY_TYPE
        {
            SECURITY_TYPE_ANONYMOUS = 0x00000000,
            SECURITY_TYPE_USERPASS = 0x00000001
        }

		/// <summary>
		/// Shared by all instance database methods, each of which opens and disposes its own handle
		/// from it; assigned only by the connection-string constructor.
		/// </summary>
		private DatabaseProvider _provider;
	}
}
