namespace CyviVia.DataServices {
    using CyviVia.ManagementSuite;
    using System;
    using System.Data;

    #region Interface definition

	/// <summary>
	/// Describes the methods/properties that the Provider should implement
	/// </summary>
	public interface IDatabase : IDisposable
	{
		/// <summary>
		/// Connects to a given core server
		/// </summary>
		/// <param name="core_name">Name of the Core</param>
		/// <remarks>
		/// Connect assumes that the connection string associated with the core
		/// is to a local database
		/// </remarks>
		void Connect( string core_name );

		/// <summary>
        /// Name of the Core you are connected to. This assumes[!] that you the connection string associated
        /// with the core contains a SCHEMA OWNER, which is not the case for a local access to an mdb file or
        /// any situation where the database schema is knowable by the server or service.
		/// </summary>
		string CoreName {get;set;}

        /// <summary>
        /// Defaults to 30 seconds. Set this prior to connection.
        /// </summary>
        int TimeOut { get; set; }

        /// <summary>
        /// Type of database we are connected to
        /// </summary>
        bool IsOracle { get; }

        /// <summary>
        /// "Injects" connection object that is already open
        /// </summary>
        /// <param name="connection"></param>
        void InjectConnection(OleDbConnection connection);

        /// <summary>
        /// Returns a transaction only if one is active or null
        /// </summary>
        OleDbTransaction Transaction { get; }

        /// <summary>
        /// Returns highest language supported
        /// </summary>
        string CurrentLanguage { get; }

        /// <summary>
        /// Place where to place log files for methods that support this feature
        /// </summary>
        string LogPath { set; }

        /// <summary>
        /// Begin a transaction. <see langword="bool"/>
        /// </summary>
        void BeginTransaction();

        /// <summary>
        /// Commit a transaction.  <see langword="bool"/>
        /// </summary>
        void CommitTransaction();

        /// <summary>
        /// Rollback a transaction. <see langword="bool"/>
        /// </summary>
        void RollbackTransaction();

        /// <summary>
        /// Execute a SQL statement, returning a DataTable.
        /// </summary>
        /// <param name="sql">SQL query with parameter placeholders.</param>
        /// <param name="parameters">The parameter values.</param>
        /// <returns>A disconnected DataTable containing query results.</returns>
        DataTable ExecuteDataTable(string sql, params object[] parameters);

        /// <summary>
        /// Execute a SQL DELETE statement. Uses named ?.
        /// </summary>
        /// <param name="tableName">Table to delete from</param>
        /// <param name="identity">Identity of the row to delete</param>
        void ExecuteDelete(string tableName, int identity);

        /// <summary>
        /// Execute a SQL DELETE statement. Uses named ?.
        /// </summary>
        /// <param name="tableName">Table to delete from</param>
        /// <param name="identities">List of identities to delete</param>
        void ExecuteDelete(string tableName, int[] identities);

        /// <summary>
        /// Execute a SQL INSERT statement returning newly created identity
        /// </summary>
        /// <param name="tableName">Table to perform the insert to</param>
        /// <param name="columnNames">Columns to insert</param>
        /// <param name="columnValues">Values to insert, one per column</param>
        /// <returns></returns>
        int ExecuteInsert(string tableName, string[] columnNames, object[] columnValues);

        /// <summary>
        /// Execute a SQL statement, returning the number of affected rows.
        /// </summary>
        /// <param name="sql">SQL query with parameter placeholders.</param>
        /// <param name="parameters">The query parameter values.</param>
        int ExecuteNonQuery(string sql, params object[] parameters);

        /// <summary>
        /// Execute a SQL statement, returning the number of affected rows.
        /// </summary>
        /// <param name="commandType">Normal SQL or stored procedure</param>
        /// <param name="sql">SQL query with parameter placeholders.</param>
        /// <param name="parameters">The query parameter values.</param>
        int ExecuteNonQuery(CommandType commandType, string sql, params object[] parameters);

        /// <summary>
        /// Execute a SQL statement, returning a single row.
        /// </summary>
        /// <param name="sql">SQL query with parameter placeholders.</param>
        /// <param name="parameters">The query parameter values.</param>
        /// <returns>The first row of the query results.</returns>
        DataRow ExecuteRow(string sql, params object[] parameters);

        /// <summary>
        /// Execute a command and return a single value. If the query returns more than one
        /// column/row, all but the first are ignored.
        /// </summary>
        /// <param name="sql">SQL query with parameter placeholders.</param>
        /// <param name="parameters">The query parameter values.</param>
        /// <returns></returns>
        object ExecuteScalar(string sql, params object[] parameters);

        /// <summary>
        /// Execute a SQL UPDATE statement. NOTE: Update the "CVK_StatusTimestamp" on success
        /// </summary>
        /// <param name="table">Table to update</param>
        /// <param name="column">Column to update</param>
        /// <param name="val">Value to update column to</param>
        /// <param name="identity">The ID of the row to update</param>
        void ExecuteUpdate(string table, string column, object val, int identity);

        /// <summary>
        /// Execute a SQL UPDATE statement. NOTE: Update the "CVK_StatusTimestamp" on success
        /// Note that you cannot update the "identity" (it won't work at all on Mysql)
        /// </summary>
        /// <param name="table">Table to update</param>
        /// <param name="columns">Columns to update</param>
        /// <param name="values">Values to update each column to, one per column</param>
        /// <param name="identity">The ID of the row to update</param>
        void ExecuteUpdate(string table, string[] columns, object[] values, int identity);

        /// <summary>
        /// Execute a SQL UPDATE statement. NOTE: Update the "CVK_StatusTimestamp" on success
        /// Note that you cannot update the "identity" (it won't work at all on Mysql)
        /// Note that the identity column can have any name in the table
        /// </summary>
        /// <param name="tableName">Table to update</param>
        /// <param name="columnNames">Columns to update</param>
        /// <param name="columnValues">Values to update each column to, one per column</param>
        /// <param name="identity">The ID of the row to update</param>
        /// <param name="identityColumn">The name of the column which the identity is in</param>
        void ExecuteUpdate(string tableName, string[] columnNames, object[] columnValues, int identity, string identityColumn);

        /// <summary>
        /// Executes a create routine.  First part is for Oracle.  Second part for SQL
        /// </summary>
        /// <param name="dbToLinkConnString">Oracle - The db to link to.  SQL - The db to which its linked</param>
        /// <param name="dbWithLinkConnString">Oracle - The db with the link.  SQL - The db that holds the link</param>
        /// <param name="newLinkName">The new link that is to be created</param>
        /// <returns>The qualified name of the new link</returns>
        string CreateDatabaseLink(string dbToLinkConnString, string dbWithLinkConnString, string newLinkName);

        /// <summary>
        /// Read the collation from the database
        /// </summary>
        /// <param name="connectionString">Database to be read from</param>
        /// <returns>The collation of the database</returns>
        string GetCollation(string connectionString);

        /// <summary>
        /// Get the current time in UTC on the db server
        /// </summary>
        /// <returns></returns>
        System.DateTime GetDate();

        /// <summary>
        /// Drop database link
        /// </summary>
        /// <param name="connectionString">Database to be read from</param>
        /// <param name="linkName">The link that is to be dropped</param>
        /// <returns>Success of drop operation</returns>
        bool DropDatabaseLink(string connectionString, string linkName);

        /// <summary>
        /// High performance insert of a data table (must have same schema as target table)
        /// </summary>
        /// <param name="dt"></param>
        void ExecuteBulkInsert(DataTable dt, string insertSQL);

        /// <summary>
        /// Connects to a given core server, this is a non-blocking operation.
        /// </summary>
        /// <param name="core_name">Name of the Core</param>
        /// <remarks>
        /// Connect assumes that the connection string associated with the core
        /// is to a local database.
        /// </remarks>
        void DeferredConnect(string core_name);

        /// <summary>
        /// Get LCID of the language being used by the server or -1 on failure.
        /// </summary>
        /// <param name="connectionString">Put a valid database connection string here.</param>
        /// <returns>LCID of the language being used by the server.</returns>
        int GetLCID(string connectionString);
    }
    #endregion
}
