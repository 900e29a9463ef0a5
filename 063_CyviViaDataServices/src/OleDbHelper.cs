/*
 * Wraps one OLE DB connection to SQL Server or Oracle and sends every query through the same
 * steps: build a command on the current connection, expand the SQL macros, fill positional
 * parameters, then hand it to a Local* executor that retries up to twice when the provider reports
 * a lost network link. Transactions nest through a counter guarded by a mutex, so only the
 * outermost begin opens the shared OleDbTransaction and only the call that brings the counter back
 * to zero commits or rolls it back. Schema requests branch on the provider: Oracle requests become
 * queries over the USER_* dictionary views, SQL Server foreign keys come from the sys catalog, and
 * all other requests go to the provider's schema rowsets. Insert, update and delete text is
 * generated from parameter names, and identity values are read back with @@IDENTITY or a per-table
 * sequence. Initialize must run first, because Connection, IsOracle and SchemaOwner all read the
 * stored connection.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Text;
using System.Threading;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.DataServices
{
	#region class OleDbHelper
	/// <summary>
	/// All state belongs to the instance: one connection, at most one open transaction shared by
	/// every nested BeginTransaction, and cached schema owner, link and collation strings that
	/// later queries splice into SQL text.
	/// </summary>
	public class OleDbHelper : IOleDbHelper
	{
       // The difference between an invalid Idn and a null Idn is the following:
       //    An Invalid Idn is a null or negative Idn thrown from an method that opperates
       //    on a valid Idn value such as a get method.  A null or negative value passed to a get
       //    method is considered invalid.  (Get methods should take valid Idn values)
       //    A Null Idn is a value passed to a setter method that can optionally be changed.
       //    This is common in our UIs because edit screens have fields that may or may not be present
       //    (such as non-required fields).  These Null values represent nonexistant data from
       //    the UI and should simply be passed straight to the BO so that the BO can set a value
       //    appropriately.  In setter methods of BOs a Null Idn will not throw an exception, because
       //    a validation error should have already been thrown from the verification logic, or the required
       //    field logic.
       //    Another interesting thing to note is that many Setter methods take a valid Idn (that represents
       //    an IDN from a parent object, not the one being set.)  To guard against setting invalid values
       //    we have the validity check.
       //    One last point is that an invalid Idn is 0, which represents a null Idn, but that is not always
       //    the case.  There are (very few in the system) cases where a null Idn is something other than
       //    0, and for that reason we have both of these checks that verify seperate things.
       private const int dbInvalidIdn = -1;
       /// <summary>
       /// Zero is the boundary for identifiers: IsValidIdnRange needs idn &gt; 0 and
       /// IsLegalIdnRange accepts idn &gt;= 0, while dbInvalidIdn (-1) is what InsertRowGetIdentity
       /// and GetIdentityValue return when no identity comes back.
       /// </summary>
       private const int dbNullIdn = 0;
       /// <summary>
       /// DateTime.MinValue marks an unset date: DateHelper returns it for null, DBNull or non-date
       /// values, and Parameter(name, DateTime) turns it back into a parameter with a null value,
       /// so a missing date survives a read and a write.
       /// </summary>
       private static readonly DateTime Epoch = DateTime.MinValue;

		/// <summary>
		/// The connection every command uses; Initialize replaces it, and the Connection getter
		/// reopens it when it is found closed.
		/// </summary>
		private OleDbConnection _connection;
		/// <summary>
		/// The single transaction shared by nested BeginTransaction calls; it is set only when the
		/// nesting count goes from 0 to 1 and cleared when the outermost commit, rollback or abort
		/// ends it.
		/// </summary>
		private OleDbTransaction _transaction;
		/// <summary>
		/// Replaced with the current culture's three-letter Windows language name only by
		/// Initialize(string); the overload that takes an existing connection leaves this default
		/// in place.
		/// </summary>
		private string _language = "ENU";
		/// <summary>
		/// Empty means the owner has not been looked up yet; SchemaOwner keeps querying on each
		/// read until a non-null result has been stored here.
		/// </summary>
		private string _owner = "";
		/// <summary>
		/// Qualified linked-server prefix set by BuildQualifiedLinkName; GetCommonColumnsWithLink
		/// returns null while it is empty, and ApplyLinkToTable prepends it to table names.
		/// </summary>
		private string _linkName = "";
		/// <summary>
		/// The [server].[database].[sys] prefix, set only on SQL Server; DoesLinkedTableExist
		/// returns false while it is empty.
		/// </summary>
		private string _sysLinkName = "";
		private string _collation = "";
		private string _linkCollation = "";
		/// <summary>
		/// Holds the " collate ..." clause that CollationString builds and returns; it stays empty
		/// on Oracle.
		/// </summary>
		private string _collationString = "";
		private static Hashtable UnicodeHash = new Hashtable();
		/// <summary>
		/// True only when Initialize built the connection from a string; CloseConnection closes
		/// only connections marked this way, so a connection handed in by the caller stays open
		/// when this object is disposed or re-initialized.
		/// </summary>
		private bool _isOurConnection = false;
		/// <summary>
		/// Seconds, applied as CommandTimeout to every command built in this class; the Timeout
		/// property can change it per instance.
		/// </summary>
		private static readonly int DEFAULT_TIMEOUT = 900; // 900 = 15 minutes
		private int _timeout = DEFAULT_TIMEOUT;
        private bool _isUnicode = true;
		/// <summary>
		/// Nesting depth of BeginTransaction calls; the outermost Begin creates _transaction and
		/// the end call that brings the depth back to 0 commits or rolls it back.
		/// </summary>
		private int _transaction_count = 0;
		private string _logPath = string.Empty;

        #region IDisposable Members


        /// <summary>
        /// implementation logic for public dispose method and protected finalizer
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Managed cleanup runs only from Dispose(); when called from the finalizer the
            // connection object may already have been finalized, so it is left alone.
            if (disposing)
            {
                CloseConnection();
            }
        }


        /// <summary>
        /// public Dispose() method; allows items to be cleaned
        /// </summary>
        public void Dispose()
        {
            // Disposes the managed resources, then suppresses finalization so the finalizer does
            // not run cleanup a second time.
            Dispose(true);
            GC.SuppressFinalize(this);
        }



        /// <summary>
        /// Protected Finalizer; if Dispoase() was not called cleanup
        /// </summary>
        ~OleDbHelper()
        {
            // Passes false so the finalizer does not touch the connection, which the garbage
            // collector may already have finalized.
            Dispose(false);
        }


        #endregion

        #region logging 

        /// <summary>
        /// Property to provide LogForNet with a path for the log file
        /// </summary>
        public string LogPath
        {
            get
            {
                return _logPath;
            }
            set
            {
                _logPath = value;
            }
        }

        private CyviVia.ManagementSuite.Diagnostics.ILog _log;

        /// <summary>
        /// Creates the logger on first use and caches it, so LogPath must be set before the first
        /// message is logged; changing LogPath after that point has no effect on the cached logger.
        /// </summary>
        private CyviVia.ManagementSuite.Diagnostics.ILog Log
        {
            get
            {
                if (_log == null)
                {
                    _log = LogForNet.GetLogger("DataServices.OleDbHelper", LogPath);
                }

                return _log;
            }
        }
        #endregion

        /// <summary>
        /// Closes any connection this instance owns, marks the new one as owned, opens it and
        /// records the culture's language. A failure to open throws out of Open, so the method
        /// never returns false; the returned true only means the connection is open.
        /// </summary>
        public bool Initialize(string connectionString) 
		{
			// Close the connection if it exists.
			this.CloseConnection();
			this._isOurConnection = true;

            // Persist Security Info=true makes the provider keep the credentials in
            // ConnectionString after Open, so the ConnectionString property returns them in full.
            connectionString = connectionString + ";Persist Security Info=true";

			// Initialize the connection.
			this._connection = new OleDbConnection(connectionString);
			this._connection.Open();
			this._language = System.Globalization.CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName;

			return true;
		}

		/// <summary>
		/// Adopts a connection the caller owns: _isOurConnection stays false, so CloseConnection
		/// and Dispose never close it. The connection is not opened here; the Connection getter
		/// opens it on first use if it is closed.
		/// </summary>
		public bool Initialize(OleDbConnection connection)
		{
			// Close the connection if it exists.
			this.CloseConnection();
			this._isOurConnection = false;
			// Goes through the setter, which only stores the reference without opening or checking
			// the connection.
			this.Connection = connection;

			return true;
		}

		/// <summary>
		/// Acts only on a connection that is open and owned by this instance; the field is cleared
		/// only after Close succeeds, so a closed or borrowed connection stays referenced.
		/// </summary>
		private void CloseConnection() 
		{
			// If the connection is already created, and it is ours to manage then release it.
			if (this._connection != null) 
			{
				if (this._connection.State == ConnectionState.Open && this._isOurConnection) 
				{
					try
					{
						this._connection.Close();
						this._connection = null;
					}
					catch (System.InvalidOperationException ex) 
					{
						// An InvalidOperationException from Close is logged at info level and
						// swallowed, leaving _connection set to the same object.
						this.Log.Info("CloseConnection(); attempting to close connection; message: "
						              + ex.Message);
					}
				}
			}
		}

		public OleDbConnection GetConnection() 
		{
			return this.Connection;
		}

		public OleDbTransaction Transaction
		{
			get { return this._transaction;  }
		}

		/// <summary>
		/// Starts a separate transaction and returns it without storing it or touching the nesting
		/// count, so the caller must commit or roll it back itself and pass it to the methods that
		/// take a transaction. Returns null when there is no connection.
		/// </summary>
		public OleDbTransaction GetTransaction() 
		{
			OleDbTransaction transaction = null;
			if (this.Connection != null) 
			{
				transaction = this.Connection.BeginTransaction();
			}
			return transaction;
		}

		/// <summary>
		/// With this value false, the else branches in BeginTransaction, CommitTransaction,
		/// RollbackTransaction and AbortTransaction are the paths that execute.
		/// </summary>
		private bool _USING_GOOD_TRANSACTION_MODEL = false;
        /// <summary>
        /// A Mutex is owned by a thread and can be taken again by its owner; every acquisition
        /// needs its own ReleaseMutex from that same thread, so a begin and its matching end call
        /// must run on the same thread.
        /// </summary>
        private Mutex _transaction_mutex = new Mutex();

		/// <summary>
		/// Blocks other threads until the current owner's matching end calls release the mutex;
		/// nested calls on the owning thread pass straight through because the mutex is re-entrant.
		/// </summary>
		public void BeginTransaction()
		{
			if (this._USING_GOOD_TRANSACTION_MODEL)
			{
				this._transaction_mutex.WaitOne();

				try
				{
					if (0 == this._transaction_count)
					{
						// Only the first, outermost Begin opens a transaction; nested calls just
						// increase the depth.
						this._transaction = this.GetTransaction();
					}

					this._transaction_count++;
				}
				catch (Exception ex)
				{
					// On failure the mutex taken above is released before rethrowing, so other
					// threads are not left blocked by a transaction that never started.
					this._transaction_mutex.ReleaseMutex();
					throw ex;
				}
			}
			else
			{
				// We will only perform the action if we are the owning thread...

				this._transaction_mutex.WaitOne();

				// Depth 0 means this is the outermost Begin, so a real transaction is opened;
				// reading Connection reopens the connection first if it was found closed.
				if (0 == this._transaction_count)
				{
					try
					{
						this._transaction = this.Connection.BeginTransaction();
					}
					catch (Exception ex)
					{
						this.Log.Error("BeginTransaction failed: " + ex.Message);
						// The mutex is released and the depth is not incremented, so after a
						// failed begin the state is back at depth 0 with no transaction.
						this._transaction_mutex.ReleaseMutex();
						throw ex;
					}
				}
				else
				{
					// We are in a nested transaction!
					this.Log.Debug(String.Format("Nested BeginTransaction counter = {0}", this._transaction_count));
				}

				// Incremented for outer and nested begins alike; for example Begin, Begin leaves
				// the depth at 2 and the mutex held twice by this thread.
				this._transaction_count++;
			}
		}

		/// <summary>
		/// Decrements the depth and commits only when it reaches 0. For example Begin, Begin,
		/// Commit leaves depth 1 and nothing committed; the next Commit reaches 0 and issues the
		/// real Commit. In the executed path every call releases one mutex acquisition, matching
		/// one Begin.
		/// </summary>
		public void CommitTransaction()
		{
			if (this._USING_GOOD_TRANSACTION_MODEL)
			{

				if (0 < this._transaction_count)
				{
					// Only commit on the highest nested (last) commit...

					this._transaction_count--;

					if (0 == this._transaction_count)
					{
						try
						{
							// Committing and clearing the field happen together, so a later Begin
							// at depth 0 opens a new transaction.
							this._transaction.Commit();
							this._transaction = null;
						}
						finally
						{
							this._transaction_mutex.ReleaseMutex();
						}
					}
				}
			}
			else
			{
				// Only commit on the highest nested (last) commit...
				this._transaction_count--;

				// Only the call that brings the depth to 0 commits; earlier calls only decrement
				// and release.
				if (0 == this._transaction_count)
				{
					try
					{
						this._transaction.Commit();
					}
					catch (Exception ex)
					{
						this.Log.Error("Commit failed: " + ex.Message);
						// On a failed commit the depth is already 0 and _transaction is still set;
						// the mutex is released before rethrowing so the thread's acquisition
						// count stays balanced.
						this._transaction_mutex.ReleaseMutex();
						throw ex;
					}

					// Cleared after a successful commit so AbortTransaction and later Begin calls
					// see no open transaction.
					this._transaction = null;
				}

				// Releases this call's acquisition; a nested commit releases its own too, matching
				// the acquisition its Begin made.
				this._transaction_mutex.ReleaseMutex();
			}
		}

        /// <summary>
        /// Written by ResetConnection to record whether the reset left the connection open; callers
        /// may read it after a retry and clear it through the setter.
        /// </summary>
        private bool _connection_reestablished = false;

        public bool ConnectionReestablished
        {
            get
            {
                return this._connection_reestablished;
            }
            set
            {
                this._connection_reestablished = value;
            }
        }

        /// <summary>
        /// A getter with side effects: it calls ResetState on the connection, then reads
        /// Connection, which reopens a connection found closed, records whether the result is Open
        /// in ConnectionReestablished and returns the connection. The Local* executors assign it to
        /// a failed command before retrying.
        /// </summary>
        public OleDbConnection ResetConnection
        {
            get
            {
                OleDbConnection aConnection = null;

                // ResetState refreshes State from the provider, so a connection whose link dropped
                // reports Closed and the Connection getter below tries to open it again.
                this._connection.ResetState();

                // get the current connection ...

                aConnection = this.Connection;

                this.ConnectionReestablished = (ConnectionState.Open == this._connection.State);

                return aConnection;
            }
        }


		/// <summary>
		/// Ends one nesting level; only the level that brings the depth to 0 rolls back, and that
		/// rollback undoes the work of every level. For example Begin, Begin, Rollback leaves depth
		/// 1 with nothing rolled back; the next Rollback reaches 0 and rolls back all of it.
		/// </summary>
		public void RollbackTransaction()
		{
			if (this._USING_GOOD_TRANSACTION_MODEL)
			{
				if (0 < this._transaction_count)
				{
					try
					{
						// Here the depth is set to 0 first, so a single rollback ends every
						// nesting level at once.
						this._transaction_count = 0;
						this._transaction.Rollback();
						this._transaction = null;
					}
					finally
					{
						this._transaction_mutex.ReleaseMutex();
					}
				}
			}
			else
			{                
                // Only rollback the transaction if we are the inner most transaction owner...
				this._transaction_count--;

				if (0 == this._transaction_count)
				{
					// Rollback the transaction...

					try
					{
						// Reached only at depth 0, so this rollback covers the work of every
						// nested level that came before it.
						this._transaction.Rollback();
					}
					catch (Exception ex)
					{
						this.Log.Error("RollbackTransaction failed: " + ex.Message);
						
						// Released before rethrowing so the failed rollback does not leave this
						// thread holding the mutex.
						this._transaction_mutex.ReleaseMutex();

						throw ex;
					}

					// Cleared so the next Begin at depth 0 opens a new transaction.
					this._transaction = null;

					// Release the transaction mutex...
					this._transaction_mutex.ReleaseMutex();
				}
				else if (0 > this._transaction_count)
				{
					// If we are in a nested transaction then do not rollback the count unless we are fully rolling back...
					this._transaction_count++;
				}
				else
				{
					// We are a nested transaction, but not yet ready to roll back.  Just release the mutex!
					this._transaction_mutex.ReleaseMutex();
				}
			}
		}

		/// <summary>
		/// Unlike RollbackTransaction, the executed path rolls back the whole transaction whatever
		/// the depth, resets the depth to 0 and then releases the mutex acquisition of every begin
		/// it ends; when no transaction is open it releases none.
		/// </summary>
		public void AbortTransaction()
		{
			// We only care about the microsoft rollback semantics! Just let RolllbackTransaction and CommitTransaction do their thing...
			if (this._USING_GOOD_TRANSACTION_MODEL)
			{
				this.RollbackTransaction();
			}
			else
			{
				// Taken as BeginTransaction takes it, so only the thread whose begins are open gets
				// past while they are; this acquisition and one for each open begin are released.
				this._transaction_mutex.WaitOne();
				int acquisitions = this._transaction_count + 1;

				// If a transaction exists, then rollback and mark the transaction as closed.  Otherwise, do nothing for abort!
				if (null != this._transaction)
				{
					// Rollback the transaction...
					this._transaction_count = 0;
					try
					{
						// The depth is already 0 at this point, so even a failed rollback leaves
						// the counter reset.
						this._transaction.Rollback();
					}
					catch (Exception ex)
					{
						this.Log.Error("AbortTransaction failed: " + ex.Message);
						
						for (; 0 < acquisitions; acquisitions--) this._transaction_mutex.ReleaseMutex();

						throw ex;
					}
					this._transaction = null;
				}

				// Releases this call's acquisition and those of the begins it ended.
				for (; 0 < acquisitions; acquisitions--) this._transaction_mutex.ReleaseMutex();
			}
		}

		#region Accessors

		#region DB Introspection
		/// <summary>
		/// Restrictions follow the OLE DB order: catalog, schema, table, then an entry that depends
		/// on the schema kind, such as table type or column name. Oracle requests are routed to
		/// dictionary queries and SQL Server foreign keys to a sys catalog query; everything else
		/// reaches the provider. Returns an empty table when there is no connection.
		/// </summary>
		public DataTable GetOleDbSchemaTable(Guid schema, Object[] parameters)
		{
			DataTable dt = new DataTable();

			if (null != this.Connection)
			{
				// IsOracle reads Connection.Provider, so it is only tested after the null check
				// above.
				if (IsOracle)
				{
					dt = GetOracleSchema(schema, parameters);
				}
				else if (OleDbSchemaGuid.Foreign_Keys == schema)
				{
					dt = GetSQLServerTableForeignKeys(parameters);
				}
				else
				{
					dt = this.Connection.GetOleDbSchemaTable(schema, parameters);
				}
			}

			return dt;
		}

        #region ORACLE
        /// <summary>
        /// Maps Tables, Columns, Indexes, Procedures and Foreign_Keys to queries over the USER_*
        /// views, which only list the connected user's objects; the table, column, index and
        /// procedure lookups therefore ignore the catalog and schema entries at positions 0 and 1.
        /// </summary>
        private DataTable GetOracleSchema(Guid schema, object[] parameters)
        {
            DataTable dt = null;

            if (OleDbSchemaGuid.Tables == schema)
            {
                dt = GetOracleSchemaTables(parameters);
            }
            else if (OleDbSchemaGuid.Columns == schema)
            {
                dt = GetOracleTableColumns(parameters);
            }
            else if (OleDbSchemaGuid.Indexes == schema)
            {
                dt = GetOracleTableIndexes(parameters);
            }
            else if (OleDbSchemaGuid.Procedures == schema)
            {
                dt = GetOracleTableProcedures(parameters);
            }
            else if (OleDbSchemaGuid.Foreign_Keys == schema)
            {
                dt = GetOracleTableForeignKeys(parameters);
            }
            else
            {
                dt = Connection.GetOleDbSchemaTable(schema, parameters);
            }

            return dt;
        }

        /// <summary>
        /// A fourth entry of "VIEW" in any case switches to USER_VIEWS and aliases VIEW_NAME to
        /// TABLE_NAME, so callers read one column name either way. For example {null, owner, "EMP",
        /// "VIEW"} gives SELECT VIEW_NAME as "TABLE_NAME" FROM USER_VIEWS WHERE VIEW_NAME = ? bound
        /// to "EMP", compared exactly as passed with no case change.
        /// </summary>
        private DataTable GetOracleSchemaTables(object[] parameters)
        {
            string tableName = string.Empty;
            string schemaLocation = "USER_TABLES";
            string columnName = "TABLE_NAME";
            object[] parameterCol = null;
            string sanitizedString;

            if (parameters.Length >= 4)
            {
                sanitizedString = parameters[3].ToString();
                if (sanitizedString.ToUpper().Equals("VIEW"))
                {
                    schemaLocation = "USER_VIEWS";
                    columnName = "VIEW_NAME";
                }
            }

            // The column and view names spliced in here come only from the two fixed choices
            // above; the caller's table name is always bound as a parameter.
            string strSQL = string.Format("SELECT {0} as \"TABLE_NAME\" FROM {1}", columnName, schemaLocation);


            // A null third entry means no name filter, so every table or view of the user is
            // returned.
            if (parameters.Length >= 3 && parameters[2] != null)
            {
                tableName = parameters[2].ToString();
                strSQL += string.Format(" WHERE {0} = ?", columnName);
                parameterCol = new object[] { tableName };
            }

            return ExecuteDataTable(strSQL, parameterCol);
        }

        /// <summary>
        /// Position 2 filters on TABLE_NAME and position 3 on COLUMN_NAME, added whenever the array
        /// is long enough. GetTableColumns passes three entries and gets WHERE TABLE_NAME = ?;
        /// DoesColumnExist passes four and gets WHERE TABLE_NAME = ? AND COLUMN_NAME = ?.
        /// </summary>
        private DataTable GetOracleTableColumns(object[] parameters)
        {
            ArrayList array = new ArrayList();
            ArrayList paramvals = new ArrayList();

            string strSQL = "SELECT COLUMN_ID AS ORDINAL_POSITION, COLUMN_NAME, TABLE_NAME FROM USER_TAB_COLUMNS";

            if (parameters.Length >= 3)
            {
                array.Add("TABLE_NAME");
                paramvals.Add(parameters[2]);
            }

            if (parameters.Length >= 4)
            {
                array.Add("COLUMN_NAME");
                paramvals.Add(parameters[3]);
            }

            // The first condition opens the WHERE clause and every later one is joined with AND;
            // GetOracleTableIndexes uses the same pattern.
            bool firstTime = true;
            foreach (string condition in array)
            {
                if (firstTime)
                {
                    strSQL += string.Format(" WHERE {0} = ?", condition);
                    firstTime = false;
                }
                else
                {
                    strSQL += string.Format(" AND {0} = ?", condition);
                }
            }

            // paramvals is in the same order as the placeholders were appended, which matters
            // because OLE DB binds ? markers by position, not by name.
            return ExecuteDataTable(strSQL, paramvals.ToArray());
        }

        /// <summary>
        /// Position 2 filters on INDEX_NAME and position 4 on TABLE_NAME, following the OLE DB
        /// index restriction order; with five entries the query becomes WHERE INDEX_NAME = ? AND
        /// TABLE_NAME = ?.
        /// </summary>
        private DataTable GetOracleTableIndexes(object[] parameters)
        {
            string strSQL = string.Empty;

            ArrayList columns = new ArrayList();
            ArrayList paramVals = new ArrayList();

            strSQL = "SELECT * FROM USER_INDEXES";

            if (parameters.Length >= 3)
            {
                paramVals.Add(parameters[2]);
                columns.Add("INDEX_NAME");
            }

            if (parameters.Length >= 5)
            {
                paramVals.Add(parameters[4]);
                columns.Add("TABLE_NAME");
            }

            bool firstTime = true;
            foreach (string condition in columns)
            {
                if (firstTime)
                {
                    strSQL += string.Format(" WHERE {0} = ?", condition);
                    firstTime = false;
                }
                else
                {
                    strSQL += string.Format(" AND {0} = ?", condition);
                }
            }

            return ExecuteDataTable(strSQL, paramVals.ToArray());
        }
        #endregion

        #region SQLSERVER
        /// <summary>
        /// Joins sys.foreign_keys to the referencing and referenced tables. With more than three
        /// entries the query also filters on the key name and the table name; placeholders appear
        /// as schema, key name, table name, which is the order GetForeignKeys binds its values in.
        /// </summary>
        private DataTable GetSQLServerTableForeignKeys(object[] parameters)
        {
            string sql = "";
            if (parameters.Length > 3)
            {
                sql = "SELECT a.name as FK_NAME, c.name as FK_TABLE_NAME, d.name as PK_TABLE_NAME FROM sys.foreign_keys a, sys.schemas b, sys.sysobjects c, sys.sysobjects d WHERE b.NAME = ? AND a.TYPE = 'F' AND a.NAME = ? AND a.PARENT_OBJECT_ID = c.ID AND c.NAME = ? AND c.TYPE = 'U' AND a.REFERENCED_OBJECT_ID = d.ID";
            }
            else
            {
                sql = "SELECT a.name as FK_NAME, c.name as FK_TABLE_NAME, d.name as PK_TABLE_NAME FROM sys.foreign_keys a, sys.schemas b, sys.sysobjects c, sys.sysobjects d WHERE b.NAME = ? AND a.TYPE = 'F' AND a.PARENT_OBJECT_ID = c.ID AND c.TYPE = 'U' AND a.REFERENCED_OBJECT_ID = d.ID";
            }
            return GetForeignKeys(sql, parameters);
        }
        #endregion

        #region ORACLE
        /// <summary>
        /// Pairs each referencing constraint with the constraint it points to through
        /// R_CONSTRAINT_NAME, so PK_TABLE_NAME is the referenced table; OWNER is bound from entry
        /// 1.
        /// </summary>
        private DataTable GetOracleTableForeignKeys(object[] parameters)
        {
            string sql = "";
            if (parameters.Length > 3)
            {
                sql = "SELECT a.CONSTRAINT_NAME AS FK_NAME, a.TABLE_NAME AS FK_TABLE_NAME, b.TABLE_NAME AS PK_TABLE_NAME FROM USER_CONSTRAINTS a, USER_CONSTRAINTS b WHERE a.OWNER = ? AND a.CONSTRAINT_NAME = ? AND a.TABLE_NAME = ? AND a.R_CONSTRAINT_NAME = b.CONSTRAINT_NAME";
            }
            else
            {
                sql = "SELECT a.CONSTRAINT_NAME AS FK_NAME, a.TABLE_NAME AS FK_TABLE_NAME, b.TABLE_NAME AS PK_TABLE_NAME FROM USER_CONSTRAINTS a, USER_CONSTRAINTS b WHERE a.OWNER = ? AND a.R_CONSTRAINT_NAME = b.CONSTRAINT_NAME";
            }
            return GetForeignKeys(sql, parameters);
        }
        

        /// <summary>
        /// Chooses the values for the placeholders of either query above; with three or fewer
        /// entries only entry 1, the schema or owner, is bound.
        /// </summary>
        private DataTable GetForeignKeys(string sql, object[] parameters)
        {
            object[] filters = null;
            if (parameters.Length > 3)
            {
                filters = new object[] { parameters[1], parameters[15], parameters[2] };
            }
            else
            {
                filters = new object[] { parameters[1] };
            }
                
            return ExecuteDataTable(sql, filters);
        }

        private DataTable GetOracleTableProcedures(object[] parameters)
        {
            bool needsWhere = false;
            string versionSql, strSQL;
            ArrayList columns, paramvals;

            needsWhere = false;
            columns = new ArrayList();
            paramvals = new ArrayList();

            versionSql = "SELECT VERSION FROM V$INSTANCE";
            string sVersion = (string)ExecuteScalar(versionSql);
            string[] versionComponents = sVersion.Split(new char[] { '.' });

            //check version with components of version to get the first digit
            if (Convert.ToInt32(versionComponents[0]) >= 11)
            {
                strSQL = "SELECT OBJECT_NAME AS PROCEDURE_NAME FROM USER_PROCEDURES WHERE OBJECT_TYPE = ?";
                paramvals.Add("PROCEDURE");
            }
            else
            {
                needsWhere = true;
                strSQL = "SELECT OBJECT_NAME AS PROCEDURE_NAME FROM USER_PROCEDURES";
            }

            if (parameters.Length >= 3)
            {
                paramvals.Add(parameters[2]);
                columns.Add("OBJECT_NAME");
            }

            // needsWhere is true only for the older-version query, which has no WHERE yet when the
            // first column is appended.
            for (int i = 0; i < columns.Count; i++)
            {
                if (needsWhere && i == 0)
                {
                    strSQL += string.Format(" WHERE {0} = ?", columns[i].ToString());
                }
                else
                {
                    strSQL += string.Format(" AND {0} = ?", columns[i].ToString());
                }
            }
            return ExecuteDataTable(strSQL, paramvals.ToArray());
        }
        #endregion



		/// <summary>
		/// Passes SchemaOwner as the schema restriction; the first read of SchemaOwner may run a
		/// query, and on Oracle the restriction is ignored by GetOracleTableColumns.
		/// </summary>
		public DataTable GetTableColumns(string tableName)
        {
			return GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, this.SchemaOwner, tableName });
        }

		/// <summary>
		/// True when at least one row comes back; a null table counts as missing. On Oracle the
		/// name is compared exactly as passed.
		/// </summary>
		public bool DoesTableExist(string tableName)
		{
			DataTable dt = GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, this.SchemaOwner, tableName });
			return !(null == dt || 0 >= dt.Rows.Count);
		}

		public bool DoesColumnExist(string tableName, string columnName)
		{
			DataTable dt = GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, this.SchemaOwner, tableName, columnName });
			return !(null == dt || 0 >= dt.Rows.Count);
		}

		/// <summary>
		/// Needs BuildQualifiedLinkName to have set _sysLinkName on SQL Server; it counts matching
		/// names in the linked database's sys.tables, and only a count of exactly 1 counts as
		/// existing.
		/// </summary>
		public bool DoesLinkedTableExist(string tableName)
		{
			bool exist = false;

			if (this._sysLinkName.Length > 0)
			{
                // _sysLinkName ends in [sys], so {0}.tables resolves to
                // [server].[database].[sys].tables on the linked server.
                string strSQL = string.Format("SELECT COUNT(*) FROM {0}.tables where name = ?", this._sysLinkName);

                object scalar = ExecuteScalar(strSQL, new OleDbParameter("table", tableName));

				if (1 == Convert.ToInt32(scalar))
				{
					exist = true;
				}
			}

			return exist;
		}

		/// <summary>
		/// On Oracle both sides are upper-cased, so the match ignores case; on SQL Server names are
		/// compared as given and case sensitivity follows the database collation. Any count above
		/// zero returns true.
		/// </summary>
		public bool DoesConstraintExist(string tableName, string constraintName)
		{
            object scalar = 0;
            if (this.IsOracle)
            {
                string strSQL = "SELECT COUNT(*) FROM USER_CONSTRAINTS WHERE UPPER(CONSTRAINT_NAME) = ? AND UPPER(TABLE_NAME) = ?";
                scalar = ExecuteScalar(strSQL, new object[] { constraintName.ToUpper(), tableName.ToUpper() });
            }
            else
            {
                string strSQL = "SELECT COUNT(*) FROM SYS.SYSCONSTRAINTS a, SYS.SYSOBJECTS b, SYS.SYSOBJECTS c WHERE a.ID = c.ID AND a.CONSTID = b.ID AND b.NAME = ? AND c.NAME = ?";
                scalar = ExecuteScalar(strSQL, new object[] { constraintName, tableName });
            }
            return (0 < Convert.ToInt32(scalar));
		}

        /// <summary>
        /// Only Oracle is queried; on SQL Server scalar stays 0 and the result is false. The name
        /// is upper-cased to match how Oracle stores unquoted names.
        /// </summary>
        public bool DoesSequenceExist(string sequenceName)
        {
            object scalar = 0;
            if (this.IsOracle)
            {
                string strSQL = "SELECT COUNT(*) FROM USER_SEQUENCES WHERE SEQUENCE_NAME = ?";
                scalar = ExecuteScalar(strSQL, new object[] { sequenceName.ToUpper() });
            }
            return (0 < Convert.ToInt32(scalar));
        }

        /// <summary>
        /// Same shape as DoesSequenceExist: Oracle only, name upper-cased, false on SQL Server.
        /// </summary>
        public bool DoesTriggerExist(string triggerName)
        {
            object scalar = 0;
            if (this.IsOracle)
            {
                string strSQL = "SELECT COUNT(*) FROM USER_TRIGGERS WHERE TRIGGER_NAME = ?";
                scalar = ExecuteScalar(strSQL, new object[] { triggerName.ToUpper() });
            }
            return (0 < Convert.ToInt32(scalar));
        }

        /// <summary>
        /// On SQL Server the name is matched with LIKE, so % and _ in indexName act as wildcards;
        /// when nothing matches the scalar is null, which Convert.ToInt32 turns into 0 and so
        /// false.
        /// </summary>
        public bool DoesIndexExist(string indexName)
        {
            object scalar = 0;
            if (this.IsOracle)
            {
                string strSQL = "SELECT COUNT(*) FROM USER_INDEXES WHERE UPPER(INDEX_NAME) = ?";
                scalar = ExecuteScalar(strSQL, new object[] { indexName.ToUpper() });
            }
            else
            {
                string strSQL = "SELECT * FROM SYS.INDEXES WHERE NAME LIKE ?";
                scalar = ExecuteScalar(strSQL, new object[] { indexName });
            }
            return (0 < Convert.ToInt32(scalar));
        }

		/// <summary>
		/// Returns the parameter names in the same order as the array.
		/// </summary>
		public string[] ColumnNamesHelper(OleDbParameter[] parameters)
		{
			string[] names = new string[parameters.Length];

			for (int i = 0; i < parameters.Length; i++)
				names[i] = parameters[i].ParameterName;
			return names;
		}

        /// <summary>
        /// Only a boxed int or decimal counts, and any non-zero value gives true; everything else,
        /// including bool, short, long, strings, null and DBNull, gives false. For example 1 gives
        /// true, 0m gives false and "1" gives false.
        /// </summary>
        public bool BooleanHelper(object item)
        {
            if (null != item && DBNull.Value != item)
            {
                Type itemType = item.GetType();
                if (typeof(int) == itemType || typeof(Decimal) == itemType)
                {
                    return !(0 == IntHelper(item) ? true : false);
                }
            }

            return false;
        }
        public bool BooleanHelper(IDataRecord record, int index)
        {
            return this.BooleanHelper(record.GetValue(index));
        }

        /// <summary>
        /// Converts only a boxed int or decimal and returns 0 for anything else, including long
        /// values, null and DBNull. Convert.ToInt32 rounds decimals to the nearest even integer, so
        /// 2.5m gives 2 and 3.5m gives 4, and throws OverflowException outside the int range.
        /// </summary>
        public int IntHelper(object item)	
		{
			if (null != item && DBNull.Value != item) 
			{
				Type itemType = item.GetType();
				if (typeof(int) == itemType || typeof(Decimal) == itemType) 
				{
					return Convert.ToInt32(item);
				}
			}

			return 0;
		}

		public int IntHelper(IDataRecord record, int index)	
		{
			object item = record.GetValue(index);
			return IntHelper(item);
		}

		/// <summary>
		/// Turns a null from StringNullHelper into an empty string, so callers never see null.
		/// </summary>
		public string StringHelper(IDataRecord record, int index)
		{
			string s = StringNullHelper(record, index);
			if (null == s)
				s = String.Empty;
			return s;
		}

		/// <summary>
		/// Accepts only values whose runtime type is exactly string; anything else, including
		/// DBNull, gives null.
		/// </summary>
		public string StringNullHelper(object item)
		{
			if (null != item && DBNull.Value != item && typeof(string) == item.GetType())
			{
				return (string) item;
			}
			return null;
		}

		public string StringNullHelper(IDataRecord record, int index)
		{
			object item = record.GetValue(index);
			return StringNullHelper(item);
		}
        
		/// <summary>
		/// Returns Epoch for null, DBNull or any non-DateTime value, so IsNullDate can detect a
		/// missing date afterwards.
		/// </summary>
		public DateTime DateHelper(object item)
		{
			if (null != item && DBNull.Value != item && typeof(DateTime) == item.GetType()) 
            {
				return (DateTime) item;
			}
			return Epoch;
		}

        /// <summary>
        /// Dedicated helper for getting binary data from the 
        /// column of an IDataRecord field
        /// </summary>
        /// <param name="record"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public byte[] ByteHelper(IDataRecord record, int index)
        {
            byte[] toReturn = null;
            //first obtaine the size of the byte array data
            int size = (int)record.GetBytes(index, 0, null, 0, 0);

            //data is present to be read, get it
            if (size > 0)
            {
                toReturn = new byte[size];
                record.GetBytes(index, 0, toReturn, 0, size);
            }

            return toReturn;
        }

		public DateTime DateHelper(IDataRecord record, int index)
		{
			object item = record.GetValue(index);
			return DateHelper(item);
		}
		
		/// <summary>
		/// CompareTo compares ticks only, so a MinValue with any DateTimeKind counts as unset.
		/// </summary>
		public bool IsNullDate(DateTime val)
		{
			return 0 == val.CompareTo(Epoch);
		}

		public bool IsSetDate(DateTime val)
		{
			return 0 != val.CompareTo(Epoch);
		}

		/// <summary>
		/// IsFrozen and NotFrozen repeat IsSetDate and IsNullDate: a set date counts as frozen.
		/// </summary>
		public bool IsFrozen(DateTime val)
		{
			return IsSetDate(val);
		}

		public bool NotFrozen(DateTime val)
		{
			return IsNullDate(val);
		}

		/// <summary>
		/// An unset date passes through unchanged, because converting MinValue in a zone ahead of
		/// UTC would move it off Epoch and IsNullDate would no longer match it.
		/// </summary>
		public DateTime LocalTime(DateTime val)
		{
			if (IsSetDate(val))
				return val.ToLocalTime();
			return val;
		}

		/// <summary>
		/// An insert must affect at least one row to count as good.
		/// </summary>
		public bool IsGoodInsertReturnValue(int rv) 
		{
			return (0 < rv);
		}

		/// <summary>
		/// An update must also affect at least one row; 0 rows means the target was not found.
		/// </summary>
		public bool IsGoodUpdateReturnValue(int rv) 
		{
			return (0 < rv);
		}

		/// <summary>
		/// A delete that removes 0 rows still counts as good; only a negative count fails.
		/// </summary>
		public bool IsGoodDeleteReturnValue(int rv) 
		{
			return (0 <= rv);
		}

		/// <summary>
		/// Any non-zero count is good, including -1, which ExecuteNonQuery returns for statements
		/// that report no row count.
		/// </summary>
		public bool IsGoodNonQueryReturnValue(int rv) 
		{
			return (0 != rv);
		}

		/// <summary>
		/// 0 is the null identifier, so valid means strictly positive: 5 is valid, while 0 and -1
		/// are not.
		/// </summary>
		public bool IsValidIdnRange(int idn)
		{
			return (dbNullIdn < idn);
		}

		/// <summary>
		/// Legal also allows the null identifier 0: 0 is legal, -1 is not.
		/// </summary>
		public bool IsLegalIdnRange(int idn)
		{
			return (dbNullIdn <= idn);
		}

		/// <summary>
		/// Case-insensitive substring test on the provider name, so "OraOLEDB.Oracle" counts as
		/// Oracle and "SQLOLEDB" does not. It goes through the Connection getter on every call,
		/// which may reopen the connection, and it needs a connection to be set.
		/// </summary>
		public bool IsOracle
		{
			get
			{
				const string oracle = "ORACLE";
				return (-1 != this.Connection.Provider.ToUpper().IndexOf(oracle));
			}
		}

		public string Language
		{
			get { return this._language; }
		}

		/// <summary>
		/// Looks the owner up once and caches it. On Oracle it is the user name of the current
		/// session; on SQL Server it is the user that owns a fixed table found through sysobjects
		/// and sysusers. A null result leaves the cache empty, so the lookup runs again on the next
		/// read.
		/// </summary>
		public String SchemaOwner
		{
			get 
			{
				if (string.Empty == this._owner)
				{
                    if(this.IsOracle)
                    {
                        object result = ExecuteScalar("select username from v$session where audsid = userenv('sessionid')");
                        if (null != result)
                        {
                            this._owner = result.ToString();
                        }
                    }
                    else
                    {
                        string sqlServer = "SELECT name FROM dbo.sysusers WHERE uid = (SELECT uid FROM dbo.sysobjects WHERE name = ?)";
                        object result = this.ExecuteScalar(sqlServer, new object[] { "METASYSTEMS" });
                        if (null != result)
                        {
                            this._owner = result.ToString();
                        }
                    }

				}

				return this._owner;
			}
		}

		public string ConnectionString
		{
			get { return (null == this.Connection) ? "" : this.Connection.ConnectionString;  }
		}

		public bool IsUnicode
		{
			get { return this._isUnicode; }
			set { this._isUnicode = value; }
		}

		public String LinkName
		{
			get { return this._linkName; }
		}

		public String LinkCollation
		{
			get { return this._linkCollation; }
			set { this._linkCollation = value; }
		}

		public String Collation
		{
			// Queries the current database's collation on every read; on Oracle it returns an
			// empty string.
			get
			{
				String coll = "";

				if (!this.IsOracle)
				{
					string sqlServer = "";

					sqlServer = "select convert(sysname, databasepropertyex(?, 'collation'))";
					coll = ExecuteScalar(sqlServer, new object[] { this.Connection.Database }).ToString();
				}

				return coll;
			}
			set
			{
				this._collation = value;
			}
		}

		/// <summary>
		/// When the local collation differs from LinkCollation, the clause " collate &lt;local&gt;"
		/// is built and spliced into GetCommonColumnsWithLink so column names from both servers can
		/// be compared. For example Collation "Latin1_General_CI_AS" with LinkCollation "" gives "
		/// collate Latin1_General_CI_AS". Each read runs the Collation query.
		/// </summary>
		private String CollationString
		{
			get
			{
				if (!this.IsOracle)
				{
					if (this.Collation != this.LinkCollation)
					{
						this._collationString = String.Format(" collate {0}", this.Collation);
					}
				}
				return this._collationString;
			}
		}

		public int Timeout
		{
			get { return this._timeout; }
			set { this._timeout = value; }
		}

		#endregion

		#region Parameter Helpers

		public OleDbParameter Parameter(string name, int val)
		{
			return new OleDbParameter(name, val);
		}

		/// <summary>
		/// 0 is the null identifier, so it produces a parameter whose Value is null instead of the
		/// number 0.
		/// </summary>
		public OleDbParameter ParameterNull(string name, int val)
		{
			OleDbParameter parameter = null;
			if (0 == val)
			{
				parameter = new OleDbParameter(name, null);
			}
			else
			{
				parameter = new OleDbParameter(name, val);
			}
			return parameter;
		}	

		public OleDbParameter Parameter(string name, String val)
		{
			return new OleDbParameter(name, val);
		}

		/// <summary>
		/// A null or empty string produces a parameter whose Value is null, so empty UI fields are
		/// not written as ''.
		/// </summary>
		public OleDbParameter ParameterNull(string name, String val)
		{
			OleDbParameter parameter = null;
			if (null == val || 0 >= val.Length)
			{
				parameter = new OleDbParameter(name, null);
			}
			else
			{
				parameter = new OleDbParameter(name, val);
			}
			return parameter;
		}	

		public OleDbParameter Parameter(string name, bool val)
		{
            // Booleans are stored as 1 or 0, the same integer form BooleanHelper reads back.
            return new OleDbParameter(name, val ? 1 : 0);
		}

		/// <summary>
		/// An unset date gives a parameter whose Value is null; any other value is sent as given,
		/// without time-zone conversion, and typed as OleDbType.Date.
		/// </summary>
		public OleDbParameter Parameter(string name, DateTime valUTC)
		{
			OleDbParameter parameter = null;
			if (IsNullDate(valUTC))
			{
				parameter = new OleDbParameter(name, null);
			}
			else
			{
                parameter = new OleDbParameter(name, valUTC);
                parameter.OleDbType = OleDbType.Date;
			}

			return parameter;
		}	

        public OleDbParameter Parameter(string name, byte[] val)
        {
            return new OleDbParameter(name, val);
        }




        /// <summary>
        /// A single ArrayList argument is unwrapped into its items first. OleDbParameter items are
        /// added as they are and other values are wrapped under the fixed name "name", which works
        /// because OLE DB binds ? markers by position. An OleDbParameter can only belong to one
        /// parameter collection at a time.
        /// </summary>
        public void FillParameters(object[] parameters, OleDbParameterCollection oleDbParameters)
        {
            if (null != parameters)
            {
                //if the length equals one and it is an ArrayList
                //it is possible for an old framewrok code path
                //to add values this way.  Remove their encapsulating ArrayList 
                if(parameters.Length == 1 && parameters[0] is ArrayList)
                {
                    parameters = (parameters[0] as ArrayList).ToArray();
                }

                foreach(Object item in parameters)
                {
                    if (item is OleDbParameter)
                        oleDbParameters.Add(item);
                    else
                        oleDbParameters.Add(new OleDbParameter("name", item));
                }
            }
        }

		#endregion

		#region Column and Value Helpers

		/// <summary>
		/// Names each value after the column at the same index, so columns must have at least as
		/// many entries as values. For example columns {"A","B"} and values {1, "x"} give
		/// parameters A=1 and B="x"; items that are already parameters keep their own names.
		/// </summary>
		public OleDbParameter[] GetParameters(ArrayList columns, object[] values)
		{
			OleDbParameter[] parameteres = new OleDbParameter[values.Length];

			int i = 0;
			foreach (Object item in values)
			{
				if (item is OleDbParameter)
					parameteres[i] = (OleDbParameter)item;
				else if (null != columns)
					parameteres[i] = new OleDbParameter(columns[i].ToString(), item);
				else
					parameteres[i] = new OleDbParameter("name", item);
				i++;
			}

			return parameteres;
		}

		#endregion

		#region Generic SQL Building used Internally

		/// <summary>
		/// Column names come from the parameter names and every value becomes a positional marker;
		/// for example parameters NAME and AGE on table T give INSERT INTO T(NAME,AGE) VALUES(?,?).
		/// </summary>
		public String GetGenericInsert(String tableName, params OleDbParameter[] parameters) 
		{
			string columna = "", columnb = "";

			foreach (OleDbParameter parameter in parameters)
			{
				if (0 < columna.Length)
				{
					columna += ",";
					columnb += ",";
				}
				columna += parameter.ParameterName;
				columnb += "?"; 
			}
			return String.Format("INSERT INTO {0}({1}) VALUES({2})", tableName, columna, columnb);
		}

		/// <summary>
		/// The identifier is written into the text as a literal integer rather than bound; for
		/// example table T, column ID, id 7 and parameters A and B give UPDATE T SET A = ?,B = ?
		/// WHERE ID = 7. An empty where-column name leaves out the WHERE clause entirely.
		/// </summary>
		public String GetGenericUpdateByID(String tableName, String columnWhereName, int columnWhereID, params OleDbParameter[] parameters) 
		{
			string columna = "", columnb = "";

			foreach (OleDbParameter parameter in parameters)
			{
				if (0 < columna.Length)
				{
					columna += ",";
				}
				columna += parameter.ParameterName + " = ?";
			}

			if (0 < columnWhereName.Length)
			{
				columnb = String.Format("WHERE {0} = {1}", columnWhereName, columnWhereID);
			}
			return String.Format("UPDATE {0} SET {1} {2}", tableName, columna, columnb);
		}

		/// <summary>
		/// Each parameter name becomes "name = ?" in the WHERE clause; for example one parameter ID
		/// on table T gives DELETE FROM T WHERE ID = ?.
		/// </summary>
		public String GetGenericDelete(String tableName, params OleDbParameter[] parameters)
		{
			string columna = "";

			foreach (OleDbParameter parameter in parameters)
			{
				if (0 < columna.Length)
				{
					columna += " AND ";
				}
				columna += parameter.ParameterName + " = ?";
			}

			return String.Format("DELETE FROM {0} WHERE {1}", tableName, columna);
		}

		// Generic way to get back an identity from a table.
		private String GetGenericIdentity(String tableName) 
		{
			// Oracle expects a sequence named after the table plus SEQ, so "ORDERS" gives SELECT
			// ORDERSSEQ.CURRVAL FROM DUAL, and CURRVAL only works once NEXTVAL has run on that
			// sequence in the same session. SQL Server reads @@IDENTITY, the last identity
			// produced on this connection.
			String commandFormat;

			if (this.IsOracle)
				commandFormat = "SELECT {0}SEQ.CURRVAL FROM DUAL";
			else
				commandFormat = "Select @@IDENTITY";

			String command = String.Format(commandFormat, tableName);
			return command;
		}

		#endregion

		#region Core Data Action Methods

		public int ExecuteNonQuery(String commandText)
		{
			return ExecuteNonQuery(null, CommandType.Text, commandText, null);
		}

		public int ExecuteNonQuery(String commandText, params OleDbParameter[] commandParameters)
		{
			return ExecuteNonQuery((OleDbTransaction) null, CommandType.Text, commandText, (object[]) commandParameters);
		}

		public int ExecuteNonQuery(String commandText, params object[] commandParameters)
		{
			return ExecuteNonQuery(null, CommandType.Text, commandText, commandParameters);
		}

		/// <summary>
		/// The one place the non-query overloads meet: it builds the command on the current
		/// connection with the given transaction, expands macros and applies the timeout. The retry
		/// count of 2 allows up to three attempts, and a retry only happens when transaction is
		/// null.
		/// </summary>
		public int ExecuteNonQuery(OleDbTransaction transaction, CommandType commandType, String commandText, params object[] commandParameters)
		{
			int returnValue = 0;

			using (OleDbCommand cmd = new OleDbCommand())
			{
				cmd.Connection = this.Connection;
				cmd.Transaction = transaction;
				cmd.CommandText = ExpandMacros(commandText);
				cmd.CommandType = commandType;
				cmd.CommandTimeout = this.Timeout;

				if (null != commandParameters) 
				{
					this.FillParameters(commandParameters, cmd.Parameters);                    
				}

				returnValue = LocalExecuteNonQuery(cmd, 2);
			}

			return returnValue;
		}

		public object ExecuteScalar(String commandText)
		{
			return ExecuteScalar(null, CommandType.Text, commandText, null);
		}

		public object ExecuteScalar(String commandText, params object[] parameters)
		{
			return ExecuteScalar(null, CommandType.Text, commandText, parameters);
		}

		/// <summary>
		/// FillParameters itself ignores a null array, so no null check is needed before filling
		/// here.
		/// </summary>
		public object ExecuteScalar(OleDbTransaction transaction, CommandType commandType, String commandText, params object[] parameters)
		{
			object val = null;

			using (OleDbCommand cmd = new OleDbCommand())
			{
				cmd.Connection = this.Connection;
				cmd.Transaction = transaction;
				cmd.CommandText = ExpandMacros(commandText);
				cmd.CommandType = commandType;
				cmd.CommandTimeout = this.Timeout;

                this.FillParameters(parameters, cmd.Parameters);

				val = LocalExecuteScalar(cmd, 2);
			}

			return val;
		}

		public object ExecuteInsertScalar(String tableName, String commandText) 
		{
			return ExecuteInsertScalar(null, tableName, CommandType.Text, commandText, (object[]) null);
		}

		public object ExecuteInsertScalar(String tableName, String commandText, params object[] commandParameters)
		{
			return ExecuteInsertScalar(null, tableName, CommandType.Text, commandText, commandParameters);
		}

		/// <summary>
		/// Runs the insert, then reads the new identity on the same connection and transaction. On
		/// Oracle the insert must have advanced the TABLE+SEQ sequence in this session, otherwise
		/// CURRVAL fails.
		/// </summary>
		public object ExecuteInsertScalar(OleDbTransaction transaction, String tableName, CommandType commandType, String commandText, params object[] commandParameters)
		{
			ExecuteNonQuery(transaction, commandType, commandText, commandParameters);

            // We need to recall the insert statement AND the assignment to the scope identity to do this...
            // This is a tad bit tough hse the SQLOLEDB works very well in managed code, but SQL is not particularly memory safe and therefore 
            // suffers horrible performance.  :(

            if (this.IsOracle)
            {
                return ExecuteScalar(transaction, CommandType.Text, String.Format("SELECT {0}SEQ.CURRVAL FROM DUAL", tableName), (object[]) null);
            }
            else
            {
                // Query the identity of that insert operation...
                return ExecuteScalar(transaction, CommandType.Text, "SELECT @@IDENTITY", (object[]) null);
            }
		}

		public DataTable ExecuteDataTable(String commandText) 
		{
			return ExecuteDataTable(CommandType.Text, commandText, null);
		}

		public DataTable ExecuteDataTable(String commandText, params object[] commandParameters)
		{
			return ExecuteDataTable(CommandType.Text, commandText, commandParameters);
		}

		public DataTable ExecuteDataTable(CommandType commandType, String commandText, params object[] commandParameters)
		{
			return ExecuteDataTable(commandType, false, commandText, commandParameters);
		}

		/// <summary>
		/// With SchemaOnly true the adapter's FillSchema returns only the result's column
		/// definitions and no rows; otherwise the table is filled with every row. No transaction is
		/// assigned to this command.
		/// </summary>
		public DataTable ExecuteDataTable(CommandType commandType, Boolean SchemaOnly, String commandText, params object[] commandParameters)
		{
			using (OleDbCommand cmd = new OleDbCommand())
			{
				cmd.Connection = this.Connection;
				cmd.CommandText = ExpandMacros(commandText);
				cmd.CommandType = commandType;
				cmd.CommandTimeout = this.Timeout;

				if (null != commandParameters)
				{
					FillParameters(commandParameters, cmd.Parameters);
				}

				return LocalExecuteDataTable(cmd, SchemaOnly, 2);
			}
		}

		public DataRow ExecuteDataRow(String commandText) 
		{
			return ExecuteDataRow(CommandType.Text, commandText, null);
		}

		public DataRow ExecuteDataRow(String commandText, params object[] parameters)
		{
			return ExecuteDataRow(CommandType.Text, commandText, parameters);
		}

		/// <summary>
		/// Loads the whole result and returns its first row, or null when there are no rows.
		/// </summary>
		public DataRow ExecuteDataRow(CommandType commandType, String commandText, params object[] parameters)
		{
			DataRow row = null;
			DataTable table = ExecuteDataTable(commandType, commandText, parameters);
			if (null != table && 0 < table.Rows.Count)
			{
				row = table.Rows[0];
			}
			return row;
		}

		public DataSet ExecuteDataSet(String commandText) 
		{
			return ExecuteDataSet(CommandType.Text, commandText, null);
		}

		public DataSet ExecuteDataSet(String commandText, params object[] commandParameters) 
		{
			return ExecuteDataSet(CommandType.Text, commandText, commandParameters);
		}

		public DataSet ExecuteDataSet(CommandType commandType, String commandText, params object[] commandParameters)
		{
			using (OleDbCommand cmd = new OleDbCommand())
			{
				cmd.Connection = this.Connection;
				cmd.CommandText = ExpandMacros(commandText);
				cmd.CommandType = commandType;
				cmd.CommandTimeout = this.Timeout;

				if (null != commandParameters)
				{
					FillParameters(commandParameters, cmd.Parameters);
				}

				return LocalExecuteDataSet(cmd, 2);
			}
		}

		/// <summary>
		/// Delegates with no parameters; the reader it returns has to be closed by the caller.
		/// </summary>
		public IDataReader ExecuteReader(String commandText)
		{
            // CAUTION:  Care must be taken when using OleDbDataReaders.  They CHOKE application performance when used
            // in this context.  (The very least of their flaws).  It is a better idea to use a DataTable (managed copy)
            // to DataReaders(not managed by weird ICR Safe Harbors experiment!)...

			return ExecuteReader(CommandType.Text, commandText, null);
		}

        public IDataReader ExecuteReader(CommandType commandType, String commandText)
        {
            // CAUTION:  Care must be taken when using OleDbDataReaders.  They CHOKE application performance when used
            // in this context.  (The very least of their flaws).  It is a better idea to use a DataTable (managed copy)
            // to DataReaders(not managed by weird ICR Safe Harbors experiment!)...

            return ExecuteReader(commandType, commandText, null);
        }

		public IDataReader ExecuteReader(String commandText, params object[] commandParameters)
		{
            // CAUTION:  Care must be taken when using OleDbDataReaders.  They CHOKE application performance when used
            // in this context.  (The very least of their flaws).  It is a better idea to use a DataTable (managed copy)
            // to DataReaders(not managed by weird ICR Safe Harbors experiment!)...

			return ExecuteReader(CommandType.Text, commandText, commandParameters);
		}

		/// <summary>
		/// The command is disposed when the using block ends, but the reader it produced is
		/// returned still open on the connection, so the caller must close it. It can be null when
		/// LocalExecuteReader swallowed a completed-transaction error.
		/// </summary>
		public IDataReader ExecuteReader(CommandType commandType, String commandText, params object[] commandParameters)
		{
            // CAUTION:  Care must be taken when using OleDbDataReaders.  They CHOKE application performance when used
            // in this context.  (The very least of their flaws).  It is a better idea to use a DataTable (managed copy)
            // to DataReaders(not managed by weird ICR Safe Harbors experiment!)...

            IDataReader returnValue = null;

			using (OleDbCommand cmd = new OleDbCommand())
			{
				cmd.Connection = this.Connection;
				cmd.CommandText = ExpandMacros(commandText);
				cmd.CommandType = commandType;
				cmd.CommandTimeout = this.Timeout;

				if (null != commandParameters)
				{
					FillParameters(commandParameters, cmd.Parameters);
				}

				returnValue = LocalExecuteReader(cmd, 2);
			}

			return returnValue;
		}

		#endregion

		#region Insert Operations
		public Int32 InsertRowGetIdentity(String tableName, ArrayList columns, object[] values) 
		{
			return InsertRowGetIdentity(null, tableName, columns, values);
		}

		/// <summary>
		/// Turns column names and values into named parameters with GetParameters, then uses the
		/// parameter overload.
		/// </summary>
		public Int32 InsertRowGetIdentity(OleDbTransaction transaction, String tableName, ArrayList columns, object[] values) 
		{
			OleDbParameter[] parameters = GetParameters(columns, values);
			return InsertRowGetIdentity(transaction, tableName, parameters);
		}

		public Int32 InsertRowGetIdentity(OleDbTransaction transaction, String tableName, params OleDbParameter[] parameters) 
		{
			if (tableName == null || tableName.Length <= 0)
			{
				throw new ArgumentException("Bad or missing parameter", "tableName");
			}

			if (parameters == null || parameters.Length <= 0) 
			{
				throw new ArgumentException("Bad or missing parameter", "parameters");
			}

			int idn = dbInvalidIdn;

            try
            {
                if (InsertRow(transaction, tableName, parameters))
                {
                    // This way is more safe and thread friendly
                    idn = (GetIdentityValue(transaction, tableName));
                }
            }
            catch (OleDbException ex)
            {
                this.Log.Error("InsertRowGetIdentity(); Exception: " + ex.ToString());
            }
			return (idn);
		}

		public bool InsertRow(String tableName, ArrayList columns, params object[] values)
		{
			return InsertRow(null, tableName, columns, values);
		}

		public bool InsertRow(OleDbTransaction transaction, String tableName, ArrayList columns, params object[] values)
		{
			OleDbParameter[] parameters = GetParameters(columns, values);
			return InsertRow(transaction, tableName, parameters);
		}

		public bool InsertRow(String tableName, params OleDbParameter[] parameters)
		{
			return InsertRow(null, tableName, parameters);
		}

		/// <summary>
		/// Builds the generic INSERT and runs it with retries; the parameters are already
		/// OleDbParameter objects, so FillParameters adds them unchanged. Returns true only when at
		/// least one row was affected, so a completed-transaction error swallowed by
		/// LocalExecuteNonQuery, which yields 0, gives false.
		/// </summary>
		public bool InsertRow(OleDbTransaction transaction, String tableName, params OleDbParameter[] parameters)
		{
			if (tableName == null || tableName.Length <= 0)
			{
				throw new ArgumentException("Bad or missing parameter", "tableName");
			}

			if (parameters == null || parameters.Length <= 0) 
			{
				throw new ArgumentException("Bad or missing parameter", "parameters");
			}

			string command = GetGenericInsert(tableName, parameters);
			int retval = 0;

			using (OleDbCommand cmd = new OleDbCommand())
			{
				cmd.CommandText = ExpandMacros(command);
				cmd.CommandType = CommandType.Text;
				cmd.Connection = this.Connection;
				cmd.Transaction = transaction;
				cmd.CommandTimeout = this.Timeout;

				// parameters was checked above and is never null here, so this guard always
				// passes.
				if (null != parameters) 
				{
					this.FillParameters(parameters, cmd.Parameters);
				}

				retval = LocalExecuteNonQuery(cmd, 2);
			}

			return IsGoodInsertReturnValue(retval);
		}

		public int GetIdentityValue(String tableName)
		{
			return GetIdentityValue(null, tableName);
		}

		public int GetIdentityValue(OleDbTransaction transaction, String tableName) 
		{
			if (tableName == null || tableName.Length <= 0)
			{
				throw new ArgumentException("Bad or missing parameter", "tableName");
			}

			string command = GetGenericIdentity(tableName);

			object identity = null;
			using (OleDbCommand cmd = new OleDbCommand())
			{
				cmd.CommandText = this.ExpandMacros(command);
				cmd.CommandType = CommandType.Text;
				cmd.Connection = this.Connection;
				cmd.Transaction = transaction;
				cmd.CommandTimeout = this.Timeout;

				identity = LocalExecuteScalar(cmd, 2);
			}

			if (identity != null && identity != DBNull.Value) 
			{
				return Convert.ToInt32(identity);
			}
			return dbInvalidIdn;
		}

		#endregion

		#region Update Operations

		public int UpdateRowByIdn(String tableName, String idnColumnName, int idnValue, ArrayList columns, object[] values) 
		{
			OleDbParameter[] parameters = GetParameters(columns, values);
			return UpdateRowByIdn(null, tableName, idnColumnName, idnValue, parameters);
		}

		public int UpdateRowByIdn(OleDbTransaction transaction, String tableName, String idnColumnName, int idnValue, ArrayList columns, object[] values) 
		{
			OleDbParameter[] parameters = GetParameters(columns, values);
			return UpdateRowByIdn(transaction, tableName, idnColumnName, idnValue, parameters);
		}

		public int UpdateRowByIdn(String tableName, String idnColumnName, int idnValue, params OleDbParameter[] parameters) 
		{
			return UpdateRowByIdn(null, tableName, idnColumnName, idnValue, parameters);
		}

		/// <summary>
		/// Validates like InsertRow, builds the UPDATE with the identifier written into the text
		/// and returns the raw affected-row count; for example 1 when the row exists and 0 when it
		/// does not. This command reads the _connection field directly rather than the Connection
		/// property.
		/// </summary>
		public int UpdateRowByIdn(OleDbTransaction transaction, String tableName, String idnColumnName, int idnValue, params OleDbParameter[] parameters) 
		{
			if (tableName == null || tableName.Length <= 0)
			{
				throw new ArgumentException("Bad or missing parameter", "tableName");
			}

			if (parameters == null || parameters.Length <= 0)
			{
				throw new ArgumentException("Bad or missing parameter", "parameters");
			}

            int returnValue = 0;

			string command = GetGenericUpdateByID(tableName, idnColumnName, idnValue, parameters);
			using (OleDbCommand cmd = new OleDbCommand())
			{
				cmd.CommandText = this.ExpandMacros(command);
				cmd.CommandType = CommandType.Text;
				cmd.Connection = this._connection;
				cmd.Transaction = transaction;
				cmd.CommandTimeout = this.Timeout;

				if (null != parameters)
				{
					this.FillParameters(parameters, cmd.Parameters);
				}

				returnValue = LocalExecuteNonQuery(cmd, 2);
			}

			return returnValue;
		}

		/// <summary>
		/// Expands macros and runs the statement with retries and no transaction, returning the
		/// affected-row count, or 0 when a completed-transaction error was swallowed.
		/// </summary>
		public int ExecuteUpdate(String sql, params object[] parameters)
		{
            int returnValue = 0;

			using (OleDbCommand cmd = new OleDbCommand())
			{
				cmd.CommandText = ExpandMacros(sql);
				cmd.CommandType = CommandType.Text;
				cmd.Connection = this.Connection;
				cmd.CommandTimeout = this.Timeout;

				if (null != parameters)
					this.FillParameters(parameters, cmd.Parameters);

				returnValue = LocalExecuteNonQuery(cmd, 2);
			}

			return returnValue;
		}

		#endregion

		#region Delete Operations

		private bool DeleteRow(String tableName, params OleDbParameter[] parameters)
		{
			return DeleteRow(null, tableName, parameters);
		}

		/// <summary>
		/// Builds the DELETE from the parameter names and binds the same parameters positionally; 0
		/// deleted rows still returns true through IsGoodDeleteReturnValue.
		/// </summary>
		private bool DeleteRow(OleDbTransaction transaction, String tableName, params OleDbParameter[] parameters)
		{
			string command = GetGenericDelete(tableName, parameters);

			int result = ExecuteNonQuery(transaction, CommandType.Text, command, parameters);

			return IsGoodDeleteReturnValue(result);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Applies a fixed limit of 2048 characters to the literal.
		/// </summary>
		public string Prep(string s)
		{
            // Magic number alert!  Yikes!
            // We probably should not want to apply length restrictions to query text
            // The SQL Server tool must not verify length length restrictions, but rather
            // includes a string wide hack for string concatenation that solves this issue...
			return Prep(s, 2048);
		}

		/// <summary>
		/// Makes a quoted SQL literal: null becomes the bare keyword null, blank text becomes '',
		/// and other text is trimmed, cut to length and has single quotes doubled. For example "
		/// O'Brien " gives 'O''Brien'. Cutting happens before doubling, so no escape pair is split,
		/// but the result can be longer than length.
		/// </summary>
		internal static string Prep(string s, int length)
		{
			if (null == s)
				return "null";
			s = s.Trim();
			if (0 == s.Length)
				return "''";
			if (s.Length > length)
				s = s.Substring(0, length);
			s = s.Replace("'", "''");
			return '\'' + s + '\'';
		}

		#endregion

		#region Linked Server methods

		/// <summary>
		/// On Oracle the link name is kept as given. On SQL Server the linked server's catalog is
		/// read from sys.servers and two prefixes are built: link "LEG", catalog "OldDb" and owner
		/// "dbo" give [LEG].[OldDb].[dbo] and [LEG].[OldDb].[sys]. It must run before
		/// ApplyLinkToTable, GetCommonColumnsWithLink and DoesLinkedTableExist.
		/// </summary>
		public void BuildQualifiedLinkName(string legacyDBLinkName)
		{
            if (IsOracle)
            {
                this._linkName = String.Format("{0}", legacyDBLinkName);
            }
            else
            {
                string linkedDB = GetLinkedDBName(legacyDBLinkName);
                this._linkName = String.Format("[{0}].[{1}].[{2}]", legacyDBLinkName, linkedDB, this.SchemaOwner);
                this._sysLinkName = String.Format("[{0}].[{1}].[sys]", legacyDBLinkName, linkedDB);
            }
		}

        /// <summary>
        /// Reads the default catalog of the named linked server from sys.servers; on Oracle it
        /// returns an empty string without querying.
        /// </summary>
        private string GetLinkedDBName(string legacyDatabaseName)
        {
            string databaseName = "";

            if (!IsOracle)
            {
                string sqlServer = "select catalog from sys.servers where name = ?";

                object result = ExecuteScalar(sqlServer, new OleDbParameter("linkname", legacyDatabaseName));
                databaseName = result.ToString();
            }

            return databaseName.ToString();
        }

		/// <summary>
		/// Oracle appends the link after @ and SQL Server prepends the qualified prefix; for
		/// example EMP with link LEG gives EMP@LEG on Oracle and [LEG].[OldDb].[dbo].EMP on SQL
		/// Server.
		/// </summary>
		public string ApplyLinkToTable(string tableName)
		{
			string linkedName = "";
			if (IsOracle)
			{
				linkedName = string.Format("{0}@{1}", tableName, this.LinkName);
			}
			else
			{
				linkedName = string.Format("{0}.{1}", this.LinkName, tableName);
			}
			return (linkedName);
		}

		/// <summary>
		/// Joins the local and linked column catalogs on table and column name and returns each
		/// shared column with its local type and length beside the source type and length. It
		/// returns null when no link has been built. On SQL Server, CollationString is applied to
		/// the name comparison, and the table name is bound twice, once for each side.
		/// </summary>
		public DataTable GetCommonColumnsWithLink(String tableName)
		{
			DataTable dt = null;

			string command = "";
			object[] paramVals = null;

			if (!string.Empty.Equals(this.LinkName))
			{
				if (IsOracle)
				{
					command = String.Format("SELECT a.COLUMN_NAME, a.DATA_TYPE, a.DATA_LENGTH as \"COLUMN_LENGTH\", b.DATA_TYPE as \"SOURCE_TYPE\", b.DATA_LENGTH as \"SOURCE_LENGTH\" FROM USER_TAB_COLUMNS a, USER_TAB_COLUMNS@{0} b WHERE a.TABLE_NAME = b.TABLE_NAME AND a.TABLE_NAME = ? AND a.COLUMN_NAME = b.COLUMN_NAME", this.LinkName);
					paramVals = new object[] { tableName };
				}
				else
				{
					command = String.Format("SELECT d.NAME as \"COLUMN_NAME\", e.NAME as \"DATA_TYPE\", d.length as \"COLUMN_LENGTH\", f.NAME as \"SOURCE_TYPE\", b.length as \"SOURCE_LENGTH\" FROM {0}.SYSOBJECTS a, {0}.SYSCOLUMNS b, SYSOBJECTS c, SYSCOLUMNS d, SYSTYPES e, {0}.SYSTYPES f WHERE a.NAME = ? AND a.ID = b.ID AND c.NAME = ? AND c.ID = d.ID AND b.NAME = d.NAME{1} AND d.XTYPE = e.XTYPE AND d.XUSERTYPE = e.XUSERTYPE AND b.XTYPE = f.XTYPE AND b.XUSERTYPE = f.XUSERTYPE", this.LinkName, this.CollationString);
					paramVals = new object[] { tableName, tableName };
				}
			}
			if (0 < command.Length) 
			{
				dt = ExecuteDataTable(command, paramVals);
			}

			return (dt);
		}

		/// <summary>
		/// Returns the current database's locale identifier on SQL Server and 0 on Oracle.
		/// </summary>
		public int GetLCID()
		{
			Int32 lcid = 0;

			if (!IsOracle)
			{
				lcid = Convert.ToInt32(ExecuteScalar("SELECT DATABASEPROPERTYEX(?, 'LCID')", new object[] { this.Connection.Database }));
			}

			return lcid;
		}

		#endregion

		#region Core Helper methods for executing commands

		/// <summary>
		/// Every Execute* and Local path uses this overload, which picks the macro form from the
		/// live provider.
		/// </summary>
		private string ExpandMacros(string sql)
		{
			return ExpandMacros(IsOracle, sql);
		}

        /// <summary>
        /// Replaces #DATABASE_OWNER# with SchemaOwner; the Execute* methods do not call it, so
        /// callers must expand this token themselves before executing.
        /// </summary>
        public string ExpandFunctionMacros(string sql)
        {
            StringBuilder sb = new StringBuilder(sql);
            sb = sb.Replace("#DATABASE_OWNER#", this.SchemaOwner);

            return sb.ToString();
        }

        /// <summary>
        /// Replaces provider-neutral tokens with provider SQL. For example "SELECT #CURRENTDATE#
        /// FROM T #NOLOCK#" becomes "SELECT GETDATE() AS CURRENTDATE  FROM T (nolock)" on SQL
        /// Server, while on Oracle it becomes SYSDATE with the lock hint removed.
        /// </summary>
        public static string ExpandMacros(bool IsOracle, string sql)
        {
            StringBuilder sb = new StringBuilder(sql);
            sb = sb.Replace("#CURRENT_DATE#", (IsOracle ? "SYSDATE" : "GETDATE()"));
            sb = sb.Replace("#CURRENTDATE#", (IsOracle ? "SYSDATE AS CURRENTDATE " : "GETDATE() AS CURRENTDATE "));
            sb = sb.Replace("#NO_LOCK#", (IsOracle ? "" : "(nolock)"));
            sb = sb.Replace("#NOLOCK#", (IsOracle ? "" : "(nolock)"));

            //Replace @@identity while were at it
            if(sql.Contains("#IDENTITY - "))
            {
                // The marker replaces the whole statement, not just the token: everything left
                // after removing "#IDENTITY - " is taken as the table name, so "#IDENTITY -
                // ORDERS" gives SELECT ORDERSSEQ.CURRVAL FROM DUAL on Oracle. Because it reads the
                // original sql, any other macro in the same text is dropped.
                string seqTableName = sql.Replace("#IDENTITY - ", "");
                if(IsOracle)
                {
                    sb = new StringBuilder("SELECT " + seqTableName + "SEQ.CURRVAL FROM DUAL");
                }
                else
                    sb = new StringBuilder("SELECT @@IDENTITY");
            }

            return sb.ToString();
        }

		/// <summary>
		/// Returns the distinct tables that tableName's foreign keys point to. Oracle matches 'R'
		/// constraints on the upper-cased name and reads the referenced constraint's table; SQL
		/// Server matches user tables and excludes self-references through rkeyid != fkeyid.
		/// </summary>
		public DataTable GetParentTables(string tableName)
		{
			string sql = "";
			object[] parameters = null;
			if(IsOracle)
			{
				sql = "select distinct b.table_name as \"tablename\" from user_constraints a, user_cons_columns b where a.constraint_type = ? AND UPPER(a.table_name) = ? and a.r_constraint_name = b.constraint_name";
				parameters = new object[] { "R", tableName.ToUpper() };
			}
			else
			{
				sql = "select distinct a.name as [tablename] from sysobjects a, sysobjects b, sysforeignkeys c where a.id = c.rkeyid and c.fkeyid = b.id and b.name = ? and b.xtype = ? and c.rkeyid != c.fkeyid";
				parameters = new object[] { tableName, "U" };
			}
			return ExecuteDataTable(sql, parameters);
		}

		/// <summary>
		/// For a given DataTable, insert the DataTable rows using the given SQL insert statement
		/// </summary>
		/// <param name="dt"></param>
		/// <param name="insertSQL"></param>
		public void ExecuteBulkInsert(DataTable dt, String insertSQL)
		{
			using (OleDbCommand cmd = new OleDbCommand())
			{
				// Based upon the DataColumns defined in the DataTable, 
				// add a parameter-for-update for each one 
				foreach(DataColumn dc in dt.Columns)
				{
					switch (dc.DataType.FullName)
					{
                        case "System.Int32":
                        case "System.Decimal":
                            // Decimal columns are bound as a 4-byte integer, the same as Int32
                            // columns.
                            cmd.Parameters.Add(dc.ColumnName, OleDbType.Integer, 4, dc.ColumnName);
                            break;
                        case "System.String":
                            // The size comes from the column's MaxLength, which is -1 when the
                            // DataTable sets no limit.
                            cmd.Parameters.Add(dc.ColumnName, OleDbType.VarWChar, dc.MaxLength, dc.ColumnName);
                            break;
                        case "System.DateTime":
                            // We send DateTimes in UTC but the way that our core is designed, it must be saved as a
                            // local DateTime anyway.  :(
                            cmd.Parameters.Add(dc.ColumnName, OleDbType.Date, dc.MaxLength, dc.ColumnName);
                            break;
                        default:
                            break;
                    }
				}

				// Execute the ExecuteBulkInsert
				cmd.Connection = this.Connection;
				cmd.CommandType = CommandType.Text;
				cmd.CommandTimeout = this.Timeout;

				cmd.CommandText = insertSQL;

				LocalExecuteBulkInsert(cmd, dt, 2);
			}
		}

		/// <summary>
		/// Reads a column's type from USER_TAB_COLUMNS with both names upper-cased; on SQL Server,
		/// or when no row matches, it returns an empty string.
		/// </summary>
		public string GetColumnDataType(string tableName, string columnName)
		{
			string val = "";
			if (IsOracle)
			{
				string sql = "SELECT DATA_TYPE FROM USER_TAB_COLUMNS WHERE TABLE_NAME = ? AND COLUMN_NAME = ?";
				object obj = ExecuteScalar(sql, new object[] { tableName.ToUpper(), columnName.ToUpper() });
				if (null != obj && DBNull.Value != obj)
				{
					val = obj.ToString();
				}
			}
			return val;
		}

		#endregion

		#region Connection services

		/// <summary>
		/// When the connection is found closed it forces a garbage collection, then reopens it if
		/// it is still closed. An InvalidOperationException from Open is logged and the closed
		/// connection is returned; other exceptions, such as an OleDbException when the server
		/// cannot be reached, propagate. Only the Closed state triggers a reopen.
		/// </summary>
		public OleDbConnection Connection 
		{
			get 
			{
				if (this._connection != null) 
				{
					try 
					{
 						if (ConnectionState.Closed == this._connection.State) 
						{
							GC.Collect();
							// The connection attempted to close itself.  Try to reset it.
							if (ConnectionState.Closed == this._connection.State) 
							{
								this._connection.Open();
							}
						}
					}
					catch (System.InvalidOperationException ex)
					{
						this.Log.Error("Connection - Trying to re-establish the connection caused an InvalidOperationException; message: "
						               + ex.Message);
					}
				}
				return this._connection;
			}
			set 
			{
				this._connection = value;
			}
		}

		/// <summary>
		/// Opens a separate connection just to test the string and closes it at once. The finally
		/// block only closes it, so a failure to open propagates as an exception instead of
		/// returning false.
		/// </summary>
		public bool TestConnection(String connectionString)
		{
			bool result = false;

			using (OleDbConnection conn = new OleDbConnection(connectionString))
			{
				try 
				{
					conn.Open();
					result = true;
				}
				finally
				{
					conn.Close();
				}
			}

			return result;
		}

		#endregion

		/// <summary>
		/// Counts user tables owned by anyone other than dbo and returns true when the count is 0;
		/// on Oracle, or without a connection, the count stays 0 and the result is true.
		/// </summary>
		public bool DoesDBOOwnAllTables()
		{
			int nMoreThanDbo = 0;

			if (null != this.Connection && !this.IsOracle)
			{
				string sql = "SELECT COUNT(*) FROM sysobjects a, sysusers b WHERE xtype = ? AND a.uid = b.uid AND b.name != ?";
				object nResult = ExecuteScalar(sql, new object[] { "U", "dbo" });
				if (DBNull.Value != nResult)
				{
					nMoreThanDbo = Convert.ToInt32(nResult);
				}
			}
			return 0 == nMoreThanDbo;
		}

        /// <summary>
        /// On Oracle it looks for database links whose name contains serverName in any case, then
        /// counts rows of a fixed table through each link; the first non-zero count means the
        /// server exists, and a query through an unreachable link throws and ends the search. On
        /// SQL Server it needs an exact name in sys.servers marked as linked.
        /// </summary>
        public bool DoesLinkedServerExist(String serverName)
        {
            bool doesExist = false;
            object result = null;

            if (this.IsOracle)
            {
                string sql = "SELECT * FROM ALL_DB_LINKS WHERE UPPER(DB_LINK) LIKE ?";
                DataTable links = ExecuteDataTable(sql, new object[] { String.Format("%{0}%", serverName.ToUpper()) });

                if (null != links && 0 < links.Rows.Count)
                {
                    string db_link = String.Empty;
                    for (int i = 0; i < links.Rows.Count; i++)
                    {
                        if (null != links.Rows[i]["DB_LINK"])
                        {
                            db_link = links.Rows[i]["DB_LINK"].ToString();
                            result = this.ExecuteScalar(string.Format("SELECT COUNT(*) from METASYSTEMS@{0}", db_link));
                            if (DBNull.Value != result && 0 != Convert.ToInt32(result))
                            {
                                doesExist = true;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                string sql = "SELECT COUNT(server_id) FROM sys.servers WHERE name = ? AND is_linked = ?";
                result = ExecuteScalar(sql, new object[] { serverName, 1 });
                if (DBNull.Value != result && 0 != Convert.ToInt32(result))
                {
                    doesExist = true;
                }
            }

            return doesExist;
        }

        /// <summary>
        /// On Oracle it walks role grants from the user down through nested roles with CONNECT BY,
        /// looking for the CREATE DATABASE LINK privilege, which needs read access to the DBA_*
        /// views. On SQL Server it needs exactly one matching login with the sysadmin flag set.
        /// </summary>
        public bool HasSysAdminRight(String userName)
        {
            bool hasSys = false;
            object result = null;

            if (this.IsOracle)
            {
                string sql = "select count(granted_role) from (select null grantee, username granted_role from dba_users where username = ? union select grantee, granted_role from dba_role_privs union select grantee, privilege from dba_sys_privs ) where granted_role = ? start with grantee is null connect by grantee = prior granted_role";
                result = ExecuteScalar(sql, new object[] { userName.ToUpper(), "CREATE DATABASE LINK" });
                if (DBNull.Value != result)
                {
                    hasSys = Convert.ToInt32(result) > 0;
                }
            }
            else
            {
                string sql = "SELECT COUNT(sid) FROM sys.syslogins WHERE sysadmin = ? and name = ?";
                result = ExecuteScalar(sql, new object[] { 1, userName });
                if (DBNull.Value != result)
                {
                    hasSys = (1 == Convert.ToInt32(result));
                }
            }

            return hasSys;
        }

        #endregion

        /// <summary>
        /// Returns true only for commands without a transaction, so work inside a transaction is
        /// never re-run on a reopened connection. It matches two provider messages, compared in
        /// upper case, that are raised when the network link is lost.
        /// </summary>
        private bool ServerSideConnectionException(Exception ex, OleDbCommand cmd)
        {
            //check for a server side exception (type:System.Data.OleDb.OleDbException)
            //these get thrown when the network socket goes down
            //it has to be a OleDbException because we don't have access to the Connection
            //objects ErrorsCollection to determine which exception was thrown
            bool returnValue = false;

            //check for errors associated with the broken connection
            if (null == cmd.Transaction)
            {
                //SQL SERVER
                if(!returnValue)
                    returnValue = ex.Message.ToUpper().Contains("[DBNETLIB][CONNECTIONWRITE (SEND()).]GENERAL NETWORK ERROR");
                
                //ORACLE
                if(!returnValue)
                    returnValue = ex.Message.ToUpper().Contains("ORA-03113: END-OF-FILE ON COMMUNICATION CHANNEL");
            }

            return returnValue;
        }

        /// <summary>
        /// Matches, in upper case, the message raised when a command runs against a transaction
        /// that has already completed; the Local executors swallow this case and return their
        /// default result.
        /// </summary>
        private bool ServerSideTransactionException(System.Exception ex)
        {
            //check for connection exceptions in Managed code, especially for the System.InvalidOperation Exception sometimes
            //the connection can still be open even though you know the connection is dead.
            //and a query on the connection will execute against an OleDbTransaction that is null!!!

            bool returnValue = false;

            // Case 43485: This is a WHACK way of assessing a connection error.  The Common CyviVia Diagnostics
            // project must be updated to include a type for these exceptions for us to handle them consistently!!!
            returnValue = ex.Message.ToUpper().Contains("THIS OLEDBTRANSACTION HAS COMPLETED; IT IS NO LONGER USABLE");

            return returnValue;
        }


		#region Private execution helper methods to encaspulate management of external resources

		/// <summary>
		/// On a recognized network drop with retries left, it assigns ResetConnection to the
		/// command and calls itself with one fewer retry, so a starting value of 2 gives at most
		/// three attempts. A completed-transaction error is swallowed and 0 is returned; every
		/// other error is rethrown with its original stack trace.
		/// </summary>
		internal int LocalExecuteNonQuery(OleDbCommand cmd, int retry)
		{
			int result = 0;

			try
			{
				result = cmd.ExecuteNonQuery();
			}
			catch(OleDbException ex)
			{
				// The retry re-runs the same command object, so its text and parameters are kept;
				// only the connection is replaced.
				if (this.ServerSideConnectionException(ex, cmd) && 0 < retry)
				{
					// ensure that the connection is open :: NOTE SIDE EFFECT

					cmd.Connection = this.ResetConnection;

					// Retry again with the previously dead connection ...

					result = LocalExecuteNonQuery(cmd, --retry);
				}
				else
				{
					throw;
				}
			}
			catch(System.InvalidOperationException ex)
			{
				if (!this.ServerSideTransactionException(ex))
				{
					throw; // Just rethrow when not server side transaction trouble...
				}
			}

			return result;
		}

		/// <summary>
		/// Same retry scheme as LocalExecuteNonQuery; a swallowed completed-transaction error
		/// returns null, which callers see as no result.
		/// </summary>
		internal object LocalExecuteScalar(OleDbCommand cmd, int retry)
		{
			object value = null;

			try
			{
				value = (cmd.ExecuteScalar());
			}
			catch (OleDbException ex)
			{
				if (this.ServerSideConnectionException(ex, cmd) && 0 < retry)
				{
					// ensure that the connection is open :: NOTE SIDE EFFECT

					cmd.Connection = this.ResetConnection;

					// Retry again with the previously dead connection ...

					value = LocalExecuteScalar(cmd, --retry);
				}
				else
				{
					throw;
				}
			}
            catch(System.InvalidOperationException ex)
            {
                if (!this.ServerSideTransactionException(ex))
                {
                    throw; // Just rethrow when not server side transaction trouble...
                }
            }

			return value;
		}

		/// <summary>
		/// Same retry scheme; FillSchema returns the table it filled. A swallowed
		/// completed-transaction error returns the table as it stood when the error was raised,
		/// which may be empty.
		/// </summary>
		internal DataTable LocalExecuteDataTable(OleDbCommand cmd, bool SchemaOnly, int retry)
		{
			OleDbDataAdapter da = new OleDbDataAdapter();
			DataTable dt = new DataTable();

			da.SelectCommand = cmd;
			try
			{
				if (SchemaOnly)
				{
					dt = da.FillSchema(dt, SchemaType.Source);
				}
				else
				{
					da.Fill(dt);
				}
			}
			catch (OleDbException ex)
			{
				if (this.ServerSideConnectionException(ex, cmd) && 0 < retry)
				{
					// ensure that the connection is open :: NOTE SIDE EFFECT

					cmd.Connection = this.ResetConnection;

					// Retry again with the previously dead connection ...

					dt = LocalExecuteDataTable(cmd, SchemaOnly, --retry);
				}
				else
				{
					throw;
				}
			}
            catch(System.InvalidOperationException ex)
            {
                if (!this.ServerSideTransactionException(ex))
                {
                    throw; // Just rethrow when not server side transaction trouble...
                }
            }

			return dt;
		}

		/// <summary>
		/// Same retry scheme; the adapter fills one table per result set returned by the command,
		/// and a swallowed completed-transaction error returns the DataSet as it stood.
		/// </summary>
		internal DataSet LocalExecuteDataSet(OleDbCommand cmd, int retry)
		{
			OleDbDataAdapter da = new OleDbDataAdapter();
			DataSet ds = new DataSet();

			da.SelectCommand = cmd;
			try
			{
				da.Fill(ds);
			}
			catch (OleDbException ex)
			{
				if (this.ServerSideConnectionException(ex, cmd) && 0 < retry)
				{
					// ensure that the connection is open :: NOTE SIDE EFFECT

					cmd.Connection = this.ResetConnection;

					// Retry again with the previously dead connection ...

					ds = LocalExecuteDataSet(cmd, --retry);
				}
				else
				{
					throw;
				}
			}
            catch (System.InvalidOperationException ex)
            {
                if (!this.ServerSideTransactionException(ex))
                {
                    throw; // Just rethrow when not server side transaction trouble...
                }
            }

			return ds;
		}

		/// <summary>
		/// Same retry scheme; a swallowed completed-transaction error returns null, so callers must
		/// check before reading.
		/// </summary>
		internal IDataReader LocalExecuteReader(OleDbCommand cmd, int retry)
		{
			IDataReader rdr = null;
			
			try
			{
				rdr = cmd.ExecuteReader();
			}
			catch (OleDbException ex)
			{
				if (this.ServerSideConnectionException(ex, cmd) && 0 < retry)
				{
					// ensure that the connection is open :: NOTE SIDE EFFECT

					cmd.Connection = this.ResetConnection;

					// Retry again with the previously dead connection ...

					rdr = LocalExecuteReader(cmd, --retry);
				}
				else
				{
					throw;
				}
			}
            catch (System.InvalidOperationException ex)
            {
                if (!this.ServerSideTransactionException(ex))
                {
                    throw; // Just rethrow when not server side transaction trouble...
                }
            }

			return rdr;
		}

		/// <summary>
		/// Same retry scheme, but nothing is returned. Because the adapter accepts each row after
		/// it is inserted, a retry after a drop sends again only the rows still in the Added state.
		/// </summary>
		internal void LocalExecuteBulkInsert(OleDbCommand cmd, DataTable dt, int retry)
		{
			OleDbDataAdapter da = new OleDbDataAdapter();
			da.InsertCommand = cmd;

			try
			{
				da.Update(dt);
			}
			catch (OleDbException ex)
			{
				if (this.ServerSideConnectionException(ex, cmd) && 0 < retry)
				{
					// ensure that the connection is open :: NOTE SIDE EFFECT

					cmd.Connection = this.ResetConnection;

					// Retry again with the previously dead connection ...

					LocalExecuteBulkInsert(cmd, dt, --retry);
				}
				else
				{
					throw;
				}
			}
            catch (System.InvalidOperationException ex)
            {
                if (!this.ServerSideTransactionException(ex))
                {
                    throw; // Just rethrow when not server side transaction trouble...
                }
            }
		}

		#endregion
	}
	#endregion
}
