/*
 * Runs SQL against a core database through one lazily created OLE DB helper, and picks SQL Server
 * or Oracle syntax by asking that helper. Connection details are parsed from a connection string
 * into five parts and rebuilt from them, and the helper is built from the rebuilt string unless a
 * connection was injected. Insert, update and delete place ? placeholders in the SQL and run
 * inside their own begin/commit transaction, rolling back on failure. Queries and scalars lock on
 * the instance and join whatever transaction the helper holds. Link creation repoints the instance
 * at each connection string in turn.
 */
namespace CyviVia.DataServices.Database
{
	using System;
	using System.Data;
	using System.Collections;
	using System.Diagnostics;
	using System.Runtime.InteropServices;					// For GUIDs
	using System.Collections.Generic;						// has List
	using System.Globalization;
	using System.Threading;
    using CyviVia.ManagementSuite.Diagnostics;


	/// <summary>
	/// Instantiable implementation of IDatabase.  Supports writing in a transactional format, supports bulk DataTable insert.
	/// Is ITemporary so that it can clean up any connections it had to create or return any connections injected 
	/// into it when the owner has finished with this instance.
	/// </summary>
	internal class Database : IDatabase, ITemporary
	{
        #region Constants
        /// <summary>
        /// Appended to a table name to form its default key column, so table Computer maps to
        /// Computer_Idn in ExecuteUpdate and ExecuteRow.
        /// </summary>
        private const string IdentitySuffix = "_Idn";
        #endregion Constants
		#region Fields
		/// <summary>
		/// Shared by every statement method; it is created by OleDBHelper, replaced by the
		/// Connection setter and cleared by SetConnectionString and Dispose.
		/// </summary>
		private IOleDbHelper _oleDbHelper;
		private ISchema _schema;
		private ILog _log = null;
        /// <summary>
        /// Set by InjectConnection and never cleared; while true, Dispose leaves the helper alone
        /// and SetConnection does not build one from a string.
        /// </summary>
        private bool _injected_connection;
		private string _corename = string.Empty;
		private string _databasename = string.Empty;
		private string _datasource = string.Empty;
		private string _password = string.Empty;
		private string _provider = string.Empty;
		private string _user = string.Empty;
		private string _logPath = "";
		/// <summary>
		/// Fixed en-US formats keep PrepDateTime output independent of the thread culture.
		/// </summary>
		private DateTimeFormatInfo _englishDateFormat = new CultureInfo("en-US").DateTimeFormat;
		/// <summary>
		/// Holds the last answer read by IsOracle; that getter always asks the helper again.
		/// </summary>
		private bool _isoracle;
		#endregion Fields

		#region Construction, Disposal
		/// <summary>
		/// ctor.
		/// </summary>
		public Database()
		{
		}

		/// <summary>
		/// Dispose for both Finalize AND Dispose.
		/// </summary>
		/// <param name="disposing"></param>
		private void Dispose(bool disposing)
		{
			// Uses the same monitor as the query methods, so disposal waits for a running
			// ExecuteDataTable, ExecuteNonQuery, scalar or bulk insert to finish.
			lock(this)
			{
				// An injected helper belongs to the caller and is left open; an owned one is
				// disposed and cleared, so a later property read would lazily build a new one.
				if (!_injected_connection && _oleDbHelper != null)
				{
					_oleDbHelper.Dispose();
					_oleDbHelper = null;
				}
				if (_schema != null)
				{
					_schema.Dispose();
					_schema = null;
				}
			}
		}

		/// <summary>
		/// Dispose() public so IDisposing clients can call it explicitly
		/// </summary>
		public void Dispose()
		{
			// Suppressing finalization first keeps the finalizer from running the release a second
			// time.
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		/// <summary>
		/// Finalize for GC
		/// </summary>
		~Database()
		{
			Dispose(false);
		}
		#endregion Construction, Disposal

		#region Connections
		/// <summary>
		/// Injects a connection into this implementation.  The caller is responsible 
        /// for disposal of the connection it gives this implementation.
        /// It will not be disposed by this implementation when it is released.
		/// </summary>
		/// <param name="connection"></param>
		public void InjectConnection(OleDbConnection connection)
		{
            // Marks the helper built below as caller-owned, so Dispose skips it and SetConnection
            // will not rebuild it from a connection string.
            this._injected_connection = true;

			// The Connection setter disposes any current helper and wraps this connection in a new
			// one.
			this.Connection = connection;
		}

		/// <summary>
		/// Sets the connection string and, unless a connection was injected, opens the helper.
		/// </summary>
		/// <param name="connection_string"></param>
		private void SetConnection(string connection_string)
		{
			// For an owned connection the string is parsed into parts, and reading OleDBHelper
			// builds a helper from them if none exists; an existing helper is kept even if the
			// string differs.
			if (!_injected_connection)
			{
				ConnectionString = connection_string;

				IOleDbHelper oleDbHelper = this.OleDBHelper;	// force connection 
			}

			// The parts are set again whenever the helper reports a connection; for an injected
			// connection this is the only place they are recorded.
			if (this.Connection != null)
			{
				ConnectionString = connection_string;
			}
		}

        public void Connect(string core_name)
        {
            // Setting CoreName resolves the core's connection string and connects through
            // SetConnection.
            this.CoreName = core_name;
        }

        public void DeferredConnect(string core_name)
        {
            // Stores only the name and skips the DbConnection lookup.
            _corename = core_name;

            // The read below queries MetaSystems through the current helper, building one from the
            // current connection string if needed; the property turns any failure into an empty
            // string.
            string cStr = ConnectionStringFromConnection;
        }
		#endregion Connections

		#region Properties
		public string CoreName
		{
            get
            {
                // An empty stored name falls back to DbConnection's default core name on every
                // read; nothing is cached.
                if (_corename != string.Empty)
                    return _corename;
                else
                    return DbConnection.GetCoreName();
            }
            set
            {
                // A null value is ignored, and an empty one selects the default core name; each
                // accepted set builds a new DbConnection and connects with its string.
                if (value != null)
                {
                    _corename = value != string.Empty ? value : DbConnection.GetCoreName();

                    DbConnection connection = new DbConnection(_corename);
                    if (connection != null)
                    {
                        SetConnection(connection.ConnectionString);
                    }
                }
            }
		}

        public int TimeOut
        {
            get
            {
                // Reading or writing this creates the helper from the current ConnectionString if
                // none exists yet.
                return OleDBHelper.Timeout;
            }
            set
            {
                OleDBHelper.Timeout = value;
            }
        }

		public string DatabaseName
		{
			get { return _databasename; }
			set { _databasename = value; }
		}

		public string DataSource
		{
			get { return _datasource; }
			set { _datasource = value; }
		}
		
		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}

		public string Provider
		{
			get { return _provider; }
			set { _provider = value; }
		}
		
		public string User
		{
			// Returned in upper case, so "sa" reads as "SA" in ConnectionString and in link names,
			// while the stored value keeps its case.
			get { return _user.ToUpper(); }
			set { _user = value; }
		}

        /// <summary>
        /// Get or set the current connection of the underlying OLEDB helper.
        /// </summary>
        public OleDbConnection Connection
        {
            get
            {
                // Lazily creates the helper before asking it for its connection.
                return OleDBHelper.GetConnection();
            }

            set
            {
                // replace the current OLEDB helper and its connection
                // with the connection object
                // assume the connection is open!

                if (_oleDbHelper != null)
                {
                    _oleDbHelper.Dispose();
                    _oleDbHelper = null;
                }

                // A new helper is built every time, even when the same connection is assigned
                // again.
                _oleDbHelper = new OleDbHelper();

                _oleDbHelper.Initialize(value);             // pure injection. 
            }
        }

        // assume this won't be called in transactions. Leave unlocked in this interest.
        public string CurrentLanguage
        {
            get
            {
                return this.OleDBHelper.Language;
            }
        }

        /// <summary>
        /// Lazy Get the current OleDBHelper based on the current connection string
        /// </summary>
        private IOleDbHelper OleDBHelper
        {
            get
            {
                // The helper is built from the rebuilt ConnectionString, so only provider, data
                // source, catalog, user id and password carry over, and Pooling=true is always
                // added.
                if (_oleDbHelper == null)
                {
                    _oleDbHelper = new OleDbHelper();

                    _oleDbHelper.Initialize(this.ConnectionString);
                }

                return _oleDbHelper;
            }
        }
		/// <summary>
		/// Get the log, creating it on first use
		/// </summary>
		private ILog Log
		{
			get
			{
				if (this._log == null)
				{
					// The logger is fetched once, with LogPath as it stands at first use; later
					// LogPath changes do not reach it.
					_log = LogForNet.GetLogger("DataServices.Database", this.LogPath);
				}

				return this._log;
			}
		}

		/// <summary>
		/// Lazy Get 
		/// </summary>
		public ISchema Schema
		{
			get
			{
				if (this._schema == null)
				{
					// Before the first schema use, a non-empty ConnectInfo read from MetaSystems
					// replaces the parsed parts; the lookup runs twice, once to test and once to
					// assign.
					if (!string.IsNullOrEmpty(this.ConnectionStringFromConnection))
					{
						this.ConnectionString = this.ConnectionStringFromConnection;
					}

					// The schema is created once and bound to the connection string of that
					// moment; later connection changes do not rebind it.
					this._schema = DBProvider.GetSchemaInstance();

					this._schema.InitializeConnection(this.ConnectionString);

				}

				return this._schema;
			}
		}

		/// <summary>
		/// The path where the log for this DB lives.
		/// </summary>
		public string LogPath
		{
			get
			{
				return this._logPath;
			}
			set
			{
				this._logPath = value;
			}
		}
		#endregion Properties

		#region Statement generation and execution
		/// <summary>
		/// Strings of comma separated IDs.
		/// </summary>
		/// <param name="ids"></param>
		/// <param name="maxPerList"></param>
		/// <returns></returns>
		public string[] GenerateCommaList(int[] ids, uint maxPerList)
		{
			ArrayList cstrs = new ArrayList();
			System.Text.StringBuilder sid = new System.Text.StringBuilder();
			// Splits ids into runs of maxPerList and joins each run with commas; for example,
			// {1,2,3,4,5} with 2 gives "1,2", "3,4" and "5", and an empty array gives an empty
			// result.
			for (uint i = 0; i < ids.Length; i += maxPerList)
			{
				// One builder is reused and cleared for each run.
				sid.Remove(0, sid.Length);
				for (uint j = i; j < ids.Length && (j < i + maxPerList); j++)
					sid.AppendFormat("{0},", ids[j]);

				// remove last comma!
				if (sid[sid.Length - 1] == ',')
					sid.Remove(sid.Length - 1, 1);

				cstrs.Add(sid.ToString());
			}

			return (string[])cstrs.ToArray(typeof(string));
		}
		/// <summary>
		/// Implementation of IDatabase.
		/// </summary>
		/// <param name="table"></param>
		/// <param name="identity"></param>
		public void ExecuteDelete(string table, int identity)
		{
			ExecuteDelete(table, new int[] { identity });
		}

		/// <summary>
		/// Implementation of IDatabase
		/// </summary>
		/// <param name="table"></param>
		/// <param name="identities"></param>
		public void ExecuteDelete(string table, int[] identities)
		{
			// Deletes every row whose <table>_Idn is in identities, with one positional ? per id;
			// for example, {4, 9} gives DELETE FROM T WHERE T_Idn IN (?, ? ).
			string sql = "DELETE FROM " + table;

			string wclause = " WHERE " + table + "_Idn IN (";

			ArrayList parms = new ArrayList();

			Monitor.Enter(this);

			try
			{
				for (int i = 0; i < identities.Length; i++)
				{
					wclause += "?";

					if (i < identities.Length - 1)
					{
						wclause += ", ";
					}

					// OLE DB binds ? placeholders by position, so the parameters need no name,
					// only the same order as the ids.
					parms.Add(new OleDbParameter("", identities[i]));
				}

				wclause += " ) ";

				sql += wclause;

				// Its own transaction makes the delete apply fully on commit or be rolled back in
				// the catch.
				this.OleDBHelper.BeginTransaction();

				this.OleDBHelper.ExecuteNonQuery(this.OleDBHelper.Transaction, CommandType.Text, sql, parms.ToArray());

				this.OleDBHelper.CommitTransaction();
			}
			catch (Exception ex)
			{
				this.OleDBHelper.RollbackTransaction();

				throw ex; 
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Determine if values such as strings are null 
		/// for purposes of determining the correct syntax of the 
		/// statement with which to execute inserts. 
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		private bool IsNull(object o)
		{
			// CLR null and DBNull both count, and such values become a literal NULL instead of a
			// bound parameter.
			bool result = (o == null || (DBNull.Value == o));

			return result;
		}
		/// <summary>
		/// Implementation of IDatabase.
		/// </summary>
		/// <param name="table"></param>
		/// <param name="columns"></param>
		/// <param name="values"></param>
		/// <returns></returns>
		public int ExecuteInsert(string table, string[] columns, object[] values)
		{
			// For columns {A, B, C} and values {1, null, "x"}, this builds INSERT INTO T ( A, B, C
			// ) VALUES ( ?, NULL, ? ) and binds two parameters, 1 and "x", in that order; nulls
			// are skipped in both the text and the list, so they stay aligned.
			string sql = "INSERT INTO " + table;

			string columnclause = " ( ";

			string valuesclause = " VALUES ( ";

			// Stays -1 when the table has no identity column.
			int ret_identity = -1;

			ArrayList parms = new ArrayList();

			Monitor.Enter(this);

			try
			{
				for (int i = 0; i < columns.Length; i++)
				{
                    columnclause += columns[i];

					valuesclause += IsNull(values[i])? "NULL" : "?";

					if (i < columns.Length - 1)
					{
						columnclause += ", ";

						valuesclause += ", ";
					}

					// PrepP turns a bool into 1 or 0 and a VarString into its string before
					// binding.
					if (!IsNull(values[i]))
						parms.Add(PrepP(values[i]));
				}

				columnclause += " ) ";

				valuesclause += " ) ";

				sql += columnclause + valuesclause;
                this.OleDBHelper.BeginTransaction();

                this.OleDBHelper.ExecuteNonQuery(this.OleDBHelper.Transaction, CommandType.Text, sql, parms.ToArray());

                // get the identity of the new row inside the transaction if the table has one
                if (!string.IsNullOrEmpty(Schema.GetIdentityColumn(table)))
                {
                    // The first Schema read happens here, inside the open transaction, and it can
                    // run the MetaSystems lookup on the same helper.
                    ret_identity = this.OleDBHelper.GetIdentityValue(this.OleDBHelper.Transaction,  table);
                }
 
                this.OleDBHelper.CommitTransaction();
            }
			catch (InvalidOperationException ioe)
			{
                // When the helper reports that it re-established the connection, the flag is
                // reset before the transaction is rolled back and the exception rethrown.
                if (this.OleDBHelper.ConnectionReestablished)
                {
                    // the connection was retested and is live again, so clear the flag
                    this.OleDBHelper.ConnectionReestablished = false;

                    this.OleDBHelper.RollbackTransaction();

                    throw ioe;
                }
                else
                {
                    // in the normal case we roll back and get rid of things
                    this.OleDBHelper.RollbackTransaction();

                    throw ioe;
                }
            }
			catch (Exception ex)
			{
				this.OleDBHelper.RollbackTransaction();

				throw ex; 
			}
			finally
			{
				Monitor.Exit(this);
			}

			return ret_identity;
		}

		/// <summary>
		/// Implementation of IDatabase.
		/// </summary>
		/// <param name="table"></param>
		/// <param name="column"></param>
		/// <param name="val"></param>
		/// <param name="identity"></param>
		public void ExecuteUpdate(string table, string column, object val, int identity)
		{
			ExecuteUpdate(table, new string[] { column }, new object[] { val }, identity);
		}

		/// <summary>
		/// Utility method for IDatabase.
		/// </summary>
		/// <param name="table"></param>
		/// <param name="columns"></param>
		/// <param name="values"></param>
		/// <param name="identity"></param>
		public void ExecuteUpdate(string table, string[] columns, object[] values, int identity)
		{
			// Uses <table>_Idn as the key column.
			ExecuteUpdate(table, columns, values, identity, table + IdentitySuffix);
		}
		/// <summary>
		/// Implementation of IDatabase.
		/// </summary>
		/// <param name="table"></param>
		/// <param name="columns"></param>
		/// <param name="values"></param>
		/// <param name="identity"></param>
        /// <param name="identity_column"></param>
		public void ExecuteUpdate(string table, string[] columns, object[] values, int identity, string identity_column)
		{
			// For columns {Name, Flag}, values {"a", null} and identity 7 on T_Idn, this builds
			// UPDATE T SET Name = ?, Flag = NULL WHERE T_Idn = ? and binds "a" then 7.
			string sql = "UPDATE " + table + " SET ";

            string wsql = string.Empty;

			ArrayList parms = new ArrayList();

			Monitor.Enter(this);

			try
			{
				int i;
				for (i = 0; i < columns.Length; i++)
				{
					wsql += columns[i];

                    wsql += IsNull(values[i]) ? " = NULL" : " = ?";

					if (i < columns.Length - 1)
					{
						wsql += ", ";
					}
					if (!IsNull(values[i]))
						parms.Add(PrepP(values[i]));
				}

				wsql += " ";

				string where = string.Format(" WHERE {0} = ?", identity_column);

				// The key is added last because its ? comes after every SET placeholder.
				parms.Add(new OleDbParameter(identity_column, identity));

				sql += wsql + where;
                this.OleDBHelper.BeginTransaction();

				this.OleDBHelper.ExecuteNonQuery(this.OleDBHelper.Transaction, CommandType.Text, sql, parms.ToArray());

                this.OleDBHelper.CommitTransaction();
			}
			catch (Exception ex)
			{
				this.OleDBHelper.RollbackTransaction();

				throw ex; 
			}
			finally
			{
				Monitor.Exit(this);
			}
		}
		/// <summary>
		/// A generic execution method for SQL SELECT statements only: 
		/// ExecuteNonQuery handles all other statements. Implementation
		/// of IDatabase.
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public DataTable ExecuteDataTable(string sql, params object[] parameters)
		{
			return ExecuteDataTable(sql, false, parameters);
		}

		/// <summary>
		/// Implementation of IDatabase.
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="schemaOnly"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public DataTable ExecuteDataTable(string sql, bool schemaOnly, params object[] parameters)
		{
			DataTable table = null;
			ArrayList parms = new ArrayList();

			// Plain values are wrapped into OleDbParameters before the lock is taken, and a null
			// array adds nothing.
			FillParameters(parameters, parms);

			try
			{
				// Serializes threads that share this instance and its single helper; the finally
				// always releases the monitor.
				Monitor.Enter(this);

				table = this.OleDBHelper.ExecuteDataTable(CommandType.Text, schemaOnly, sql, parms.ToArray());
			}
			catch (Exception ex)
			{
				// Logged at info level; the bare throw keeps the original stack trace.
				Log.Info("ExecuteDataTable", ex);
				throw;
			}
			finally
			{
				Monitor.Exit(this);
			}

			return table;
		}

		/// <summary>
		/// Implementation of IDatabase.
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public int ExecuteNonQuery(string sql, params object[] parameters)
		{
			return ExecuteNonQuery(CommandType.Text, sql, parameters);
		}

		/// <summary>
		/// Implementation of IDatabase.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="sql"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public int ExecuteNonQuery(CommandType type, string sql, params object[] parameters)
		{
			int cntRecordsAffected = 0;

			try
			{
				ArrayList parms = new ArrayList();

				this.FillParameters(parameters, parms);

				Monitor.Enter(this);

				// Passes the helper's current Transaction, so a statement issued between
				// BeginTransaction and CommitTransaction runs inside it; this method neither
				// begins nor commits.
				cntRecordsAffected = this.OleDBHelper.ExecuteNonQuery(this.OleDBHelper.Transaction, type, sql, parms.ToArray());
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				Monitor.Exit(this);
			}

			return cntRecordsAffected;
		}

		/// <summary>
		/// Implementation of IDatabase.
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public DataRow ExecuteRow(string sql, params object[] parameters)
		{
			DataTable table = ExecuteDataTable(sql, false, parameters);
			// Gives only the first row, or null when nothing matched.
			if ((table == null) || (table.Rows.Count == 0))
				return null;

			return table.Rows[0];
		}

		/// <summary>
		/// Utility method for IDatabase.
		/// </summary>
		/// <param name="table"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		public DataRow ExecuteRow(string table, int id)
		{
			return ExecuteRow(table, id, table + IdentitySuffix);
		}

		/// <summary>
		/// Utility method for IDatabase.
		/// </summary>
		/// <param name="table"></param>
		/// <param name="id"></param>
		/// <param name="identityColumn"></param>
		/// <returns></returns>
		public DataRow ExecuteRow(string table, int id, string identityColumn)
		{
			// The values go straight into the text and are not bound; for example, ("Computer",
			// 12) gives select * from Computer where Computer_Idn = 12.
			string sql = string.Format("select * from {0} where {1} = {2}", table, identityColumn, id);

			return ExecuteRow(sql);
		}
		/// <summary>
		/// Implementation of IDatabase.
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		public DataRow ExecuteRow(string sql)
		{
			DataTable table = ExecuteDataTable(sql);
				
			if ((table == null) || (table.Rows.Count == 0))
				return null;

			return table.Rows[0];
		}
		/// <summary>
		/// Implementation of IDatabase.
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public DataRow ExecuteRowParameters(string sql, ArrayList parameters)
		{
			// ExecuteDataTableParameters turns errors into null, so a failed query and an empty
			// result both come back as null here.
			DataTable table = this.ExecuteDataTableParameters(sql, parameters);

			if ((table == null) || (table.Rows.Count == 0))
				return null;

			return table.Rows[0];
		}

		/// <summary>
		/// Implementation of IDatabase.
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public DataTable ExecuteDataTableParameters(string sql, ArrayList parameters)
		{
			try
			{
				// Unlike ExecuteDataTable, errors are written to Trace and return null; a null
				// list binds no parameters.
				return ExecuteDataTable(sql, false, (parameters == null) ? null : parameters.ToArray());
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex);

				return null;
			}
		}

		/// <summary>
		/// Implementation of IDatabase.
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public object ExecuteScalar(string sql, params object[] parameters)
		{
			// The default is 0, and exceptions propagate because ExecuteScalarP does not catch
			// them.
			return ExecuteScalarP(sql, 0, parameters);
		}

		/// <summary>
		/// Executes a scalar query; returns the default when the result is null.
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="defaultOnException"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public object ExecuteScalarP(string sql, int defaultOnException, params object[] parameters)
		{
			// A null or DBNull result becomes defaultOnException as a boxed int, so callers get 0
			// rather than null; errors are left to the wrappers below.
			ArrayList parms = new ArrayList();

			FillParameters(parameters, parms);

			try
			{
				Monitor.Enter(this);

				object result = this.OleDBHelper.ExecuteScalar(this.OleDBHelper.Transaction, CommandType.Text, sql, parms.ToArray());

				if (result == DBNull.Value || result == null)
					return defaultOnException;

				return result;
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		public object ExecuteScalar(string sql)
		{
			// Overload resolution picks the (string, int) method below over the params form, so
			// errors are logged and 0 returned.
			return ExecuteScalar(sql, 0);
		}

		public object ExecuteScalar(string sql, int defaultOnException)
		{
			try
			{
				return ExecuteScalarP(sql, defaultOnException, new object[0]);
			}
			catch (Exception ex)
			{
				// Both the exception and the statement are logged before the default is returned,
				// so callers see only the default.
				this.Log.Error(string.Format("Execute Scalar exception {0}", ex));
				this.Log.Error(string.Format("Sql statement {0}", sql));

				return defaultOnException;
			}
		}

		public object ExecuteScalarStringParameters(string sql, int defaultOnException, ArrayList strings)
		{
			try
			{
				// Each string is wrapped as a positional parameter; errors are logged and yield
				// the default.
				return ExecuteScalarP(sql, defaultOnException, (strings == null) ? null : strings.ToArray());
			}
			catch (Exception ex)
			{
				this.Log.Error(ex);

				return defaultOnException;
			}
		}

		public object ExecuteScalarWithOleDBParameters(string sql, int defaultOnException, ArrayList parameters)
		{
			try
			{
				// Ready-made OleDbParameters pass through FillParameters unchanged, and plain
				// values are wrapped; errors go to Trace and yield the default.
				return ExecuteScalarP(sql, defaultOnException, (parameters == null) ? null : parameters.ToArray());
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex);

				return defaultOnException;
			}
		}

		/// <summary>
		/// Bulk inserts the rows of a DataTable using the given insert statement.
		/// </summary>
		/// <param name="dt"></param>
		/// <param name="insertSQL"></param>
		public void ExecuteBulkInsert(DataTable dt, string insertSQL)
		{
			// The statement is logged at debug level before the lock is taken.
			this.Log.Debug(string.Format("CyviVia.DataServices.Database.BulkInsert: {0}", insertSQL));

			try
			{
				Monitor.Enter(this);

				this.OleDBHelper.ExecuteBulkInsert(dt, insertSQL);
			}
			catch (Exception ex)
			{
				this.Log.Info("ExecuteBulkInsert", ex);
				throw;
			}
			finally
			{
				Monitor.Exit(this);
			}
		}


		/// <summary>
		/// Converts a value for binding: null becomes DBNull, a VarString becomes its string, true
		/// becomes 1 and false 0, and anything else is unchanged.
		/// </summary>
		protected object PrepP(object val)
		{
			if (val == null) return DBNull.Value;
			if (val is VarString) return val.ToString();
			if (val is bool) return ((bool)val) ? 1 : 0;
			return val;
		}

		/// <summary>
		/// Renders a value as inline SQL text; strings are quoted and capped at 2048 characters,
		/// dates use the server's syntax, and other unsupported types throw.
		/// </summary>
		private string Prep(object val)
		{
			if (val == null) return "null";
			if (val is System.DBNull) return "null";
			if (val is string) return Prep((string)val);
			if (val is bool)
			{
				if ((bool)val == false) return "0"; else return "1";
			}
			// Asking IsOracle here goes to the helper and creates it if needed.
			if (val is DateTime) return PrepDateTime((DateTime)val, this.IsOracle);
			if (val is int || val is uint) return val.ToString();
			if (val is long) return ((long)val).ToString();
			if (val is decimal) return ((decimal)val).ToString();
			if (val is double) return ((double)val).ToString();
			if (val is Enum) return ((int)val).ToString();
			// Byte arrays cannot be written inline, so a ? is left in the text for a bound
			// parameter.
			if (val is byte[]) return "?";
			throw new Exception("Data format not supported.");
		}

		/// <summary>
		/// Converts strings into database appropriate versions.  Uses 2K as
		/// the test size.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string Prep(string s)
		{
			return Prep(s, 2048);
		}


		/// <summary>
		/// Converts strings into database appropriate versions.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		internal static string Prep(string s, int length)
		{
			// Trims, returns '' when empty, cuts to length, then doubles quotes; for example, "
			// O'Neil " gives 'O''Neil'. The cut comes before doubling, so the result can exceed
			// length plus the two quotes.
			if (s == null) return "null";

			s = s.Trim();
			if (s.Length == 0) return "''";

			if (s.Length > length)
				s = s.Substring(0, length);

			s = s.Replace("'", "''");
			return "'" + s + "'";
		}

		public string PrepDateTime(DateTime date)
		{
			return PrepDateTime(date, this.IsOracle);
		}

		public string PrepDateTime(DateTime date, bool isOracle)
		{
			// Oracle gets to_date('yyyy-MM-dd HH:mm:ss', 'yyyy-mm-dd hh24:mi:ss') and SQL Server
			// gets the ODBC escape {ts '...'}; fractions of a second are dropped in both.
			string ret = isOracle? string.Format("to_date({0}, 'yyyy-mm-dd hh24:mi:ss')", Prep(date.ToString("yyyy-MM-dd HH:mm:ss", _englishDateFormat))) 
                : string.Format("{{ts {0}}}", Prep(date.ToString("yyyy-MM-dd HH:mm:ss", _englishDateFormat)));
			return ret;
		}

		/// <summary>
		/// Escapes single quotes in a string.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		internal static string PrepContents(string s)
		{
			// Unlike Prep it does not trim, cut or add outer quotes, so the result fits inside a
			// literal the caller is building; null still gives the text null.
			if (s == null) return "null";
			if (s.Length == 0) return "";

			s = s.Replace("'", "''");
			return s;
		}

		internal static string Clean(string s)
		{
			// Replace makes a single non-overlapping pass, so four spaces shrink to two, not one.
			s = s.Replace("  ", " ");
			s = s.Trim();
			return s;
		}

		public int GetIdentity(string table)
		{
            string command = string.Empty;
            // On Oracle the sequence name is the table name plus SEQ with no separator; on SQL
            // Server, @@IDENTITY is the session's last identity value from any scope.
            if (this.IsOracle)
            {
                command = "SELECT " + table + "SEQ.CURRVAL FROM DUAL";
            }
            else
            {
                command = "SELECT @@IDENTITY";
            }

            DataRow row = this.ExecuteRow(command);

			// No row or a null value gives 0.
			if (row != null && !row.IsNull(0))
			{
				return Convert.ToInt32(row[0]);
			}

			return 0;
		}

		/// <summary>
		/// Set the current connectionString for this implementation. When
		/// bOpenNewConnection is set and the string differs from the current one,
		/// the current helper is disposed and a new one is created.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="bOpenNewConnection"></param>
		private void SetConnectionString(string connectionString, bool bOpenNewConnection)
		{
			// The comparison is against the rebuilt string, so a raw string with other key names
			// or order counts as different even when it points at the same place.
			bool bDifferent = (this.ConnectionString != connectionString);

			this.ConnectionString = connectionString;

			if (bOpenNewConnection)
			{
				if (bDifferent && this._oleDbHelper != null)
				{
					_oleDbHelper.Dispose();
					_oleDbHelper = null;
				}

				// Reading the property builds a helper from the new parts when the old one was
				// cleared; when the string is unchanged, the existing helper stays.
				IOleDbHelper helper = this.OleDBHelper;				// force the _oleDbHelper to be configured
			}

		}

		private string GetCallStack()
		{
			string retVal = string.Empty;

			StackTrace t = new StackTrace();

			if (t != null)
			{
				// Indices count from GetCallStack's own frame, so the two innermost and the two
				// outermost frames are left out, and file and line are included where symbols
				// exist.
				for (int i = 2; i < t.FrameCount - 2; i++)
				{
					StackFrame frame = new StackFrame(i, true);
					 
					if (frame != null)
					{
						retVal += frame.ToString();
					}
				}
			}
			return retVal;
		}

		#region Logging
		private void LogStatementAndParameters(string method, string statement, object[] parameters)
		{
			this.Log.Debug(method);
			this.Log.Debug(statement);
			for (int i = 0; i < parameters.Length; i++)
			{
				this.Log.Debug(" parameter[" + i + "]" + ": " + parameters[i].ToString());
			}
		}
		#endregion Logging
		/// <summary>
		/// Adds the parameters to an OleDbParameterCollection, wrapping plain values.
		/// </summary>
		/// <param name="parameters"></param>
		/// <param name="oleDbParameters"></param>
		public void FillParameters(object[] parameters, OleDbParameterCollection oleDbParameters)
		{
			if (parameters != null)
			{
				// Ready-made OleDbParameters are added as given; other values go through PrepP
				// under the name "name", which does not matter because OLE DB binds by position.
				foreach (object parameter in parameters)
				{
					if (parameter is OleDbParameter)
						oleDbParameters.Add(parameter);
					else
						oleDbParameters.Add(new OleDbParameter("name", PrepP(parameter)));
				}
			}
		}

		public void FillParameters(object[] parameters, ArrayList transformed_parameters)
		{
			if (parameters != null)
			{
				// Same rules as the overload above, but collecting into the list that the Execute
				// methods pass to the helper.
				foreach (object parameter in parameters)
				{
					if (parameter is OleDbParameter)
						transformed_parameters.Add(parameter);
					else
						transformed_parameters.Add(new OleDbParameter("name", PrepP(parameter)));
				}
			}
		}
		private void ReportUnicodeError(string sql, int infraction)
		{
			System.Text.StringBuilder b = new System.Text.StringBuilder();
			// Writes the statement and the position at error level between fixed start and end
			// markers.
			b.Append(string.Format("UNICODEERROR\r\nThe following SQL statement has a parameterization error\r\n{0}\r\nAt position ({1})\r\n",
				sql, infraction));
			b.Append("\"\r\n");
			b.Append("END UNICODE ERROR\r\n");
			this.Log.Error(b.ToString());
		}
		#endregion Statement generation and execution

		#region Transactions
		/// <summary>
		/// Controls the helper's single transaction; ExecuteNonQuery and the scalar methods join
		/// it, while ExecuteInsert, ExecuteUpdate and ExecuteDelete begin and commit their own.
		/// </summary>
		public void BeginTransaction()
		{
			this.OleDBHelper.BeginTransaction();
		}

		public void CommitTransaction()
		{
			this.OleDBHelper.CommitTransaction();
		}

		public void RollbackTransaction()
		{
			this.OleDBHelper.RollbackTransaction();
		}

		public OleDbTransaction Transaction
		{
			get { return this.OleDBHelper.Transaction; }
			// Assignments are ignored, so a transaction can only come from BeginTransaction.
			set { }
		}
		#endregion Transactions

		#region Database links
		public string GetCollation(string connectionString)
		{
			// Reads the collation from whichever connection the helper currently holds.
			return this.OleDBHelper.Collation;
		}

		public int GetLCID(string connectionString)
		{
			return this.OleDBHelper.GetLCID();
		}

		/// <summary>
		/// Creates a link in the database of dbWithLinkConnectionString to the database
		/// of dbToLinkConnectionString unless a link of that name already exists.
		/// </summary>
		/// <param name="dbToLinkConnectionString"></param>
		/// <param name="dbWithLinkConnectionString"></param>
		/// <param name="newLinkName"></param>
		/// <returns>the name of the link</returns>
		public string CreateDatabaseLink(string dbToLinkConnectionString, string dbWithLinkConnectionString, string newLinkName)
		{
			if (string.IsNullOrEmpty(newLinkName))
			{
				// Without a name, the default is built from the current DatabaseName, or from the
				// upper-cased User when there is no catalog.
				newLinkName = !string.IsNullOrEmpty(this.DatabaseName) ? string.Format("ldmsupgrade_{0}", this.DatabaseName) : string.Format("ldmsupgrade_{0}", this.User);
			}

			this.Log.Info(string.Format("Link name: {0}", newLinkName));

			// If either connection string is empty, no link is made, but the name is still
			// returned.
			if (!string.IsNullOrEmpty(dbToLinkConnectionString) && !string.IsNullOrEmpty(dbWithLinkConnectionString))
			{
				string createSql = "";
				string loginSql = "";
				string existsSql = "";
				OleDbParameter[] existsParameters = null;

				// read the credentials of the database to link to
				SetConnectionString(dbToLinkConnectionString, true);
				// These come from the parts parsed from dbToLinkConnectionString, which
				// SetConnectionString also opened.
				string linkUser = this.User;
				string linkPassword = this.Password;
				string linkDataSource = this.DataSource;
				string linkDatabase = this.DatabaseName;

				// the link is created in the other database
				SetConnectionString(dbWithLinkConnectionString, true);
				// From here on the instance and its helper stay pointed at the database that
				// receives the link, even after return.
				IOleDbHelper helper = this.OleDBHelper;

				if (helper.IsOracle)
				{
					// The link name and password go in double-quoted form and the data source as
					// an upper-cased string literal; EscapeQuotedName and EscapeLiteral double the
					// quote characters inside them.
					createSql = string.Format("CREATE DATABASE LINK \"{0}\" CONNECT TO {1} IDENTIFIED BY \"{2}\" USING '{3}'",
						EscapeQuotedName(newLinkName), linkUser.ToUpper(), EscapeQuotedName(linkPassword), EscapeLiteral(linkDataSource.ToUpper()));

					// The check uses the upper-cased user of the receiving database as owner and
					// the upper-cased link name, so "link1" is looked up as "LINK1".
					existsSql = "select count(*) from all_db_links where owner = ? and db_link LIKE ?";
					existsParameters = new OleDbParameter[]
					{
						new OleDbParameter("Owner Name", this.User.ToUpper()),
						new OleDbParameter("Link Name", string.Format("{0}", newLinkName.ToUpper()))
					};
				}
				else
				{
					// sp_addlinkedserver points at the linked data source and catalog through
					// SQLOLEDB, and then sp_addlinkedsrvlogin maps all local logins (@locallogin
					// NULL) to the remote user and password.
					createSql = string.Format("sp_addlinkedserver @server='{0}', @provider='SQLOLEDB.1', @datasrc='{1}', @provstr='provider=sqloledb.1', @catalog='{2}', @srvproduct='DALSALOR Link'",
						EscapeLiteral(newLinkName), EscapeLiteral(linkDataSource), EscapeLiteral(linkDatabase));
					loginSql = string.Format("sp_addlinkedsrvlogin @rmtsrvname='{0}', @useself=false, @locallogin=NULL, @rmtuser='{1}', @rmtpassword='{2}'",
						EscapeLiteral(newLinkName), EscapeLiteral(linkUser), EscapeLiteral(linkPassword));

					existsSql = "select count(*) from sys.servers where name = ?";
					existsParameters = new OleDbParameter[] { new OleDbParameter("Link Name", newLinkName) };
				}

				// Only a count of 0 creates the link; an existing link of that name is left as it
				// is, whatever its credentials.
				int count = Convert.ToInt32(helper.ExecuteScalar(existsSql, existsParameters));

				if (count == 0)
				{
					helper.ExecuteNonQuery(createSql);

					// On Oracle the credentials are part of CREATE DATABASE LINK, so loginSql
					// stays empty there.
					if (!string.IsNullOrEmpty(loginSql))
					{
						helper.ExecuteNonQuery(loginSql);
					}
				}
			}

			return newLinkName;
		}

		/// <summary>
		/// Drops a database link; returns true if the drop succeeded.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="linkName"></param>
		/// <returns></returns>
		public bool DropDatabaseLink(string connectionString, string linkName)
		{
			bool dropped = false;

			// An empty connection string returns false without doing anything; a failed drop is
			// logged at info level and also returns false.
			if (!string.IsNullOrEmpty(connectionString))
			{
				string sql = "";

				SetConnectionString(connectionString, true);
				IOleDbHelper helper = this.OleDBHelper;

				if (helper.IsOracle)
				{
					sql = string.Format("DROP DATABASE LINK \"{0}\"", EscapeQuotedName(linkName));
				}
				else
				{
					// @droplogins removes the server's login mappings together with the server.
					sql = string.Format("sp_dropserver @server='{0}', @droplogins='droplogins'", EscapeLiteral(linkName));
				}

				try
				{
					helper.ExecuteNonQuery(sql);
					dropped = true;
				}
				catch (Exception ex)
				{
					this.Log.Info("CyviVia.DataServices.Database", ex);
				}
			}

			return dropped;
		}

		private static string EscapeLiteral(string s)
		{
			// Doubles single quotes for use inside '...' literals, so O'Brien becomes O''Brien.
			return s == null ? s : s.Replace("'", "''");
		}

		private static string EscapeQuotedName(string s)
		{
			// Doubles double quotes for use inside "..." identifiers.
			return s == null ? s : s.Replace("\"", "\"\"");
		}
		#endregion Database links

		#region Misc
		public bool IsUnicode
		{
			get { return true; }					// Assume unicode to being with.
		}
		#endregion Misc

		#region Utilities


        public bool IsOracle
        {
            get
            {
                // Asks the helper every time, creating it if needed.
                _isoracle = this.OleDBHelper.IsOracle;
                return _isoracle;
            }
        }

		private string ConnectionStringFromConnection
		{
			get
			{
                string connectionString = null;
				try
				{
                    // Reads ConnectInfo for system_idn 0 through the params ExecuteScalar, on the
                    // helper's current transaction, and any exception becomes an empty string.
                    string query = "select ConnectInfo from MetaSystems where system_idn = ?";
                    connectionString = (this.ExecuteScalar(query, new object[] { 0 }) as string) ?? string.Empty;
                    connectionString = connectionString.Trim();
				}
				catch (Exception)
				{
                    connectionString = string.Empty;
				}

                return connectionString;
			}
		}

		private string ConnectionString2
		{
			get
			{
				// The catalog is written only when DatabaseName is non-empty; for example,
				// provider P, data source S and user u give provider=P;data
				// source=S;Pooling=true;user id=U;password=p.
				if (this.DatabaseName == "")
				{
					return string.Format("provider={0};data source={1};Pooling=true;user id={2};password={3}", Provider, DataSource, User, Password);
				}
				else
				{
					return string.Format("provider={0};data source={1};initial catalog={2};Pooling=true;user id={3};password={4}", Provider, DataSource, DatabaseName, User, Password);
				}

			}
		}

		/// <summary>
		/// Get the connection string built from the parts, or set it and parse it into the parts.
		/// </summary>
		public string ConnectionString
		{
			get
			{
				return ConnectionString2;
			}
			set
			{
				// All five parts are cleared first, so keys missing from the new string end up
				// empty.
				this._provider = string.Empty;
				this._datasource = string.Empty;
				this._databasename = string.Empty;
				this._user = string.Empty;
				this._password = string.Empty;


				if (!string.IsNullOrEmpty(value))
				{
					// Keys are matched case-insensitively and unknown keys are ignored; for
					// example, Provider=X;Server=db1;Database=core;UID=u;PWD=p fills all five
					// parts.
					string[] parts = value.Split(';');
					foreach (string part in parts)
					{
						string[] innerParts = part.Split(new char[] { '=' }, 2);

						switch (innerParts[0].ToLower())
						{
							case "provider":
								this._provider = innerParts[1];
								break;

							case "server":
							case "data source":
								this._datasource = innerParts[1];
								break;

							case "database":
							case "initial catalog":
								this._databasename = innerParts[1];
								break;

							case "uid":
							case "user id":
								this._user = innerParts[1];
								break;

							case "pwd":
							case "password":
								this._password = innerParts[1];
								break;

						}
					}
				}
			}
		}

		protected bool IsBlob(object val)
		{
			return (val is System.Byte[]);
		}
		#endregion Utilities


		/// <summary>
        /// Get the current date of the database server
        /// </summary>
        /// <returns></returns>
		public DateTime GetDate()
        {
            // Reads the server clock with SYSDATE or GETDATE(); any error or a missing row returns
            // DateTime.MinValue.
            DateTime result = DateTime.MinValue;
            try
            {
                DataRow workrow;

                if (this.IsOracle)
                    workrow = this.ExecuteRow("SELECT SYSDATE as curdate FROM DUAL");
                else
                    workrow = this.ExecuteRow("SELECT GETDATE() as curdate");

                if (workrow != null)
                    result = Convert.ToDateTime(workrow["curdate"]);
            }
            catch (Exception) { }

            return result;

        }


    }

}
