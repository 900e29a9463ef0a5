/*
 * Declares the OLE DB helper contract that the schema and table interfaces receive. It covers
 * connection and transaction control, query execution, row insert and update helpers, existence
 * checks on schema objects, parameter builders, and converters for reader values. Most execution
 * methods come in families that differ only in whether a transaction, a CommandType or a parameter
 * array is passed. Initialize takes a connection string or an open connection, and Dispose is
 * declared directly because the interface does not extend IDisposable.
 */
namespace CyviVia.DataServices {
    using CyviVia.ManagementSuite;
    using System;
    using System.Data;

    #region Interface definition
    /// <summary>
    /// Logical interface specific to our use of the OLE DB Provider
    /// </summary>
    public interface IOleDbHelper {
        /// <summary>
        /// Abort a transaction. <see langword="bool"/>
        /// </summary>

        void AbortTransaction(); // overloaded


        /// <summary>
        /// The object overload converts a value already taken from a row, while the IDataRecord
        /// overload reads the column at index from the record itself. DateHelper, IntHelper and
        /// StringNullHelper follow the same pairing.
        /// </summary>
        bool BooleanHelper(object item);
        bool BooleanHelper(IDataRecord record, int index);

        /// <summary>
        /// Begin a transaction. <see langword="bool"/>
        /// </summary>
        // a created connection needs to be passed or the object must have a connection
        //    the connection will be disposed on termination
        // a connection, can be passed to this object
        //  the object will not be disposed
        void BeginTransaction();

        /// <summary>
        /// Only the record and index form exists for byte arrays.
        /// </summary>
        byte[] ByteHelper(IDataRecord record, int index);

        /// <summary>
        /// Return the current connection. <see langword="OleDbConnection"/>
        /// </summary>
        OleDbConnection GetConnection();

        /// <summary>
        /// Return the current transaction. <see langword="OleDbTransaction"/>
        /// </summary>
        OleDbTransaction GetTransaction();

        /// <summary>
        /// Returns a schema table. <see cref="DataTable"/>
        /// </summary>
        DataTable GetOleDbSchemaTable(Guid schema, object[] parameters);

        /// <summary>
        /// Returns the DataTable containing the available columns for the specified table, or an empty DataTable if the table does not exist in the database. <see cref="DataTable"/>
        /// </summary>
        DataTable GetTableColumns(string tableName);

        /// <summary>
        /// Return a DataTable with the names of all the columns that a table has in common with the linked server
        /// </summary>
        /// <param name="tableName">The name of the table for which to check the column names</param>
        /// <returns>A DataTable containing all the read fields
        /// If the error value is still set on return the specified table does not exist on the legacy DB.  If any
        /// column exists on legacy, but not on unicode the property NotOnUnicodeAry will be appended with the name of
        /// the column.</returns>
        DataTable GetCommonColumnsWithLink(string tableName);


        /// <summary>
        /// See if the specified table exists in the database
        /// </summary>
        /// <param name="tableName">The table to look for</param>
        /// <returns>True if the tableName is in the DB</returns>
        bool DoesTableExist(string tableName);

        /// <summary>
        /// See if the specified column exists in the table.
        /// </summary>
        /// <param name="tableName">The name of the table to look in</param>
        /// <param name="columnName">The name of the column to look for</param>
        /// <returns>True if the column exists, false otherwise</returns>
        bool DoesColumnExist(string tableName, string columnName);

        /// <summary>
        /// See if the specified table exists through the database link.
        /// </summary>
        /// <param name="tableName">The name of the table to look for</param>
        bool DoesLinkedTableExist(string tableName);

        /// <summary>
        /// See if the specified constraint exists on table. Note:  This has only been tested on Oracle.  May fail with other 
        /// providers
        /// </summary>
        /// <param name="tableName">The name of the table to look in</param>
        /// <param name="constraintName">The name of the constraint to look for</param>
        /// <returns>True if the constraint exists</returns>
        bool DoesConstraintExist(string tableName, string constraintName);

        /// <summary>
        /// See if the specified sequence exists.
        /// </summary>
        /// <param name="sequenceName">The name of the sequence to look for</param>
        /// <returns>True if the sequence exists, false otherwise</returns>
        bool DoesSequenceExist(string sequenceName);

        /// <summary>
        /// See if the specified trigger exists.
        /// </summary>
        /// <param name="triggerName">The name of the trigger to look for</param>
        /// <returns>True if the trigger exists, false otherwise</returns>
        bool DoesTriggerExist(string triggerName);

        /// <summary>
        /// See if the specified index exists.
        /// </summary>
        /// <param name="indexName">The name of the index to look for</param>
        /// <returns>True if the index exists, false otherwise</returns>
        bool DoesIndexExist(string indexName);

        /// <summary>
        /// Returns an array of strings (column names) <see cref="string[]"/>
        /// </summary>
        string[] ColumnNamesHelper(OleDbParameter[] parameters);

        /// <summary>
        /// Commit a transaction. <see langword="bool"/>
        /// </summary>
        void CommitTransaction();

        DateTime DateHelper(object item);
        DateTime DateHelper(IDataRecord record, int index);

        /// <summary>
        /// Dispose the interface
        /// </summary>
        void Dispose();

        /// <summary>
        /// Use this for an insert, update or delete that returns a scalar value. <see cref="DataRow"/>
        /// </summary>
        DataRow ExecuteDataRow(string commandText, params object[] parameters);
        /// <summary>
        /// The overload without parameters takes the command text alone, and the CommandType
        /// overload lets the caller pick any CommandType, such as StoredProcedure.
        /// </summary>
        DataRow ExecuteDataRow(string commandText);
        DataRow ExecuteDataRow(CommandType commandType, string commandText, params object[] parameters);

        /// <summary>
        /// Use this for a normal insert, update or select. <see langword="DataSet"/>
        /// </summary>
        DataSet ExecuteDataSet(CommandType commandType, string commandText, params object[] commandParameters);
        /// <summary>
        /// Same three shapes as ExecuteDataRow: CommandType first with parameter values, text with
        /// parameter values, or text alone.
        /// </summary>
        DataSet ExecuteDataSet(string commandText, params object[] commandParameters);
        DataSet ExecuteDataSet(string commandText);

        /// <summary>
        /// Use this for a normal insert, update or select. <see langword="DataTable"/>
        /// </summary>
        DataTable ExecuteDataTable(string commandText, params object[] commandParameters);
        /// <summary>
        /// The DataTable family has the same three shapes plus the schemaOnly form below, which
        /// adds a flag between CommandType and the command text.
        /// </summary>
        DataTable ExecuteDataTable(string commandText);
        DataTable ExecuteDataTable(CommandType commandType, string commandText, params object[] commandParameters);

        /// <summary>
        /// Returns rows from a query. If schemaOnly is true, returns the table schema (i.e. "Select * from User where 1=0").
        /// </summary>
        DataTable ExecuteDataTable(CommandType commandType, bool schemaOnly, string commandText, params object[] commandParameters );

        /// <summary>
        /// Use this for an insert that will return a scalar value. <see cref="IDataReader"/>
        /// </summary>
        object ExecuteInsertScalar(string tableName, string commandText);
        /// <summary>
        /// Every ExecuteInsertScalar overload takes the table name ahead of the command text, and
        /// only the longest adds a transaction and a CommandType.
        /// </summary>
        object ExecuteInsertScalar(string tableName, string commandText, params object[] commandParameters);
        object ExecuteInsertScalar(OleDbTransaction transaction, string tableName, CommandType commandType, string commandText, params object[] commandParameters);

        /// <summary>
        /// Use this for an insert, update, select or delete in which you do not need to retrieve a scalar value. <see langword="int"/>
        /// </summary>
        int ExecuteNonQuery(OleDbTransaction transaction, CommandType commandType, string commandText, params object[] commandParameters);
        /// <summary>
        /// These two params overloads differ only in element type, OleDbParameter objects or plain
        /// object values. With arguments after the text, the compiler picks by their static type:
        /// an OleDbParameter variable selects the first form, an int selects the second, and text
        /// alone selects the single-argument overload.
        /// </summary>
        int ExecuteNonQuery(string commandText, params OleDbParameter[] commandParameters);
        int ExecuteNonQuery(string commandText, params object[] commandParameters);
        int ExecuteNonQuery(string commandText); // overloaded
        int ExecuteUpdate(string commandText, params object[] commandParameters);

        /// <summary>
        /// Use this for a normal select. <see langword="IDataReader"/>
        /// </summary>
        IDataReader ExecuteReader(string commandText);
        /// <summary>
        /// The returned IDataReader extends IDataRecord, so it can be passed with a column index to
        /// the helper methods that take a record.
        /// </summary>
        IDataReader ExecuteReader(string commandText, params object[] commandParameters);
        IDataReader ExecuteReader(CommandType commandType, string commandText); // overloaded

        /// <summary>
        /// Use this for an insert, update or delete that returns a scalar value. <see cref="Object"/>
        /// </summary>
        object ExecuteScalar(OleDbTransaction transaction, CommandType commandType, string commandText, params object[] parameters);
        object ExecuteScalar(string commandText, params object[] parameters);
        object ExecuteScalar(string commandText); // overloaded

        /// <summary>
        /// Initialize parameters with module parameters. <see langword="void"/>
        /// </summary>
        void FillParameters(object[] parameters, OleDbParameterCollection oleDbParameters);

        /// <summary>
        /// Create a generic delete statement
        /// </summary>
        string GetGenericDelete(string tableName, params OleDbParameter[] parameters);

        /// <summary>
        /// Create a generic insert statement
        /// </summary>
        string GetGenericInsert(string tableName, params OleDbParameter[] parameters);

        /// <summary>
        /// Create a generic update statement
        /// </summary>
        string GetGenericUpdateByID(string tableName, string columnWhereName, int columnWhereID, params OleDbParameter[] parameters);

        /// <summary>
        /// Returns the ID from the last insert statement. <see langword="int"/>
        /// </summary>
        int GetIdentityValue(string tableName);
        /// <summary>
        /// The overload with an OleDbTransaction mirrors the one without; InsertRowGetIdentity and
        /// UpdateRowByIdn offer the same optional transaction.
        /// </summary>
        int GetIdentityValue(OleDbTransaction transaction, string tableName);

        /// <summary>
        /// Returns an array of parameters from provided column names and values. <see langword="int"/>
        /// </summary>
        OleDbParameter[] GetParameters(System.Collections.ArrayList columns, object[] values );

        /// <summary>
        /// Two ways to set up the helper, from a connection string or from an existing
        /// OleDbConnection, each returning a bool; the note at BeginTransaction covers how
        /// ownership of the connection differs.
        /// </summary>
        bool Initialize(string connectionString);

        bool Initialize(OleDbConnection connection);

        /// <summary>
        /// The four InsertRow shapes cross two choices: with or without a transaction, and columns
        /// given as OleDbParameter objects or as an ArrayList of names with a matching values
        /// array.
        /// </summary>
        bool InsertRow(OleDbTransaction transaction, string tableName, params OleDbParameter[] parameters);
        bool InsertRow (string tableName, params OleDbParameter[] parameters);
        bool InsertRow(OleDbTransaction transaction, string tableName, System.Collections.ArrayList columns, params object[] values);
        bool InsertRow(string tableName, System.Collections.ArrayList columns, params object[] values);

        /// <summary>
        /// Same choices as InsertRow, but the new identity comes back as an int instead of a
        /// success flag; only the transaction overload takes OleDbParameter objects.
        /// </summary>
        int InsertRowGetIdentity(string tableName, System.Collections.ArrayList columns, object[] values);
        int InsertRowGetIdentity(OleDbTransaction transaction, string tableName, System.Collections.ArrayList columns, object[] values);
        int InsertRowGetIdentity(OleDbTransaction transaction, string tableName, params OleDbParameter[] parameters);

        int IntHelper(object item);
        int IntHelper(IDataRecord record, int index);
        bool IsFrozen(DateTime val);
        /// <summary>
        /// Each of these four takes an int return value, one for each statement kind: delete,
        /// insert, non-query and update.
        /// </summary>
        bool IsGoodDeleteReturnValue(int rv);
        bool IsGoodInsertReturnValue(int rv);
        bool IsGoodNonQueryReturnValue(int rv);
        bool IsGoodUpdateReturnValue(int rv);
        /// <summary>
        /// Check to see if an ID is in a wide range. <see langword="int"/>
        /// </summary>
        bool IsLegalIdnRange(int idn);
        bool IsNullDate(DateTime val);
        bool IsOracle { get; }
        bool IsSetDate(DateTime val);
        /// <summary>
        /// IsLegalIdnRange and IsValidIdnRange both take an int identity and return a bool; the
        /// summary above belongs only to the first.
        /// </summary>
        bool IsValidIdnRange(int idn);
        bool IsUnicode { get; set; }
        string Language { get; }
        DateTime LocalTime(DateTime val);

        bool NotFrozen(DateTime val);
        /// <summary>
        /// Overload resolution picks the builder from the static type of the value, so an int
        /// variable gets the int form and a string the string form; the DateTime form names its
        /// argument valUTC.
        /// </summary>
        OleDbParameter Parameter(string name, byte[] val);
        OleDbParameter Parameter(string name, DateTime valUTC);
        OleDbParameter Parameter(string name, string val);
        OleDbParameter Parameter(string name, int val);
        OleDbParameter Parameter(string name, bool val);

        /// <summary>
        /// Sticks the value for db.null as opposed to string.empty if its null to start with.
        /// </summary>
        OleDbParameter ParameterNull(string name, string val);

        /// <summary>
        /// Sticks the value for db.null as opposed to 0 if its null to start with.
        /// </summary>
        OleDbParameter ParameterNull(string name, int val);

        /// <summary>
        /// Prepend the 'N' prefix in unicode.  Sometimes the provider doesn't do this correctly.
        /// </summary>
        string Prep(string s);

        /// <summary>
        /// Pairs with BeginTransaction and CommitTransaction; AbortTransaction is declared
        /// separately at the top of the interface.
        /// </summary>
        void RollbackTransaction();

        /// <summary>
        /// Returns SchemaOwner <see langword="string"/>
        /// </summary>
        string SchemaOwner { get; }

        /// <summary>
        /// Read-only here, unlike ITemporary.ConnectionString, which also has a setter.
        /// </summary>
        string ConnectionString { get; }

        /// <summary>
        /// StringHelper reads only by record and index, while StringNullHelper also accepts a loose
        /// object.
        /// </summary>
        string StringHelper(IDataRecord record, int index);
        string StringNullHelper(object item);
        string StringNullHelper(IDataRecord record, int index);

        /// <summary>
        /// Attempts to connect to the specified dbms
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        bool TestConnection(string connectionString);

        /// <summary>
        /// Returns only if a transaction is active.  <see langword="OleDbTransaction"/>
        /// </summary>
        OleDbTransaction Transaction { get; }


        /// <summary>
        /// The four UpdateRowByIdn shapes follow InsertRow: an optional transaction, and columns as
        /// an ArrayList with values or as OleDbParameter objects. The row is picked by the identity
        /// column name and its int value, and an int is returned.
        /// </summary>
        int UpdateRowByIdn(OleDbTransaction transaction, string tableName, string idnColumnName, int idnValue, System.Collections.ArrayList columns, object[] values);
        int UpdateRowByIdn(string tableName, string idnColumnName, int idnValue, System.Collections.ArrayList columns, object[] values);
        int UpdateRowByIdn(string tableName, string idnColumnName, int idnValue, params OleDbParameter[] parameters);
        int UpdateRowByIdn(OleDbTransaction transaction, string tableName, string idnColumnName, int idnValue, params OleDbParameter[] parameters);

        /// <summary>
        /// Set up the fully qualified server[\instance name] and database/name to the link
        /// </summary>
        /// <param name="legacyDBLinkName">A legacy database link name</param>
        /// <remarks>This will have no affect on an Oracle server.  A valid link name is required.</remarks>
        void BuildQualifiedLinkName(string legacyDBLinkName);

        /// <summary>
        /// Get a qualified link from the server/database/link
        /// </summary>
        string LinkName { get; }

        /// <summary>
        /// Applies the linked and schema name to the table name
        /// </summary>
        /// <param name="tableName">a simple table name</param>
        /// <returns>returns a full link and schema table name</returns>
        string ApplyLinkToTable(string tableName);

        /// <summary>
        /// CodePage of the collation specified for the database link to a legacy (non-unicode) database server
        /// </summary>
        string LinkCollation { get; set; }

		/// <summary>
		/// CodePage of the primary surveyed database server.
		/// </summary>
        string Collation { get; set; }

        /// <summary>
        /// Set or Get the command timeout value used for Ole Db commands
        /// </summary>
        int Timeout { get; set; }

        bool ConnectionReestablished { get; set; }

        /// <summary>
        /// Parameterless here, unlike IDatabase.GetLCID, which takes a connection string.
        /// </summary>
        int GetLCID();

        /// <summary>
        /// Fill a DataTable with all the child tables for a DBMS
        /// </summary>
        /// <param name="tableName">Name of the table to find the children off of</param>
        /// <returns>DataTable with the name of the children tables in the column ChildTables</returns>
        DataTable GetParentTables(string tableName);

        /// <summary>
        /// Same signature as IDatabase.ExecuteBulkInsert: the rows come as a DataTable and the
        /// insert statement as SQL text.
        /// </summary>
        void ExecuteBulkInsert(DataTable dt, string insertSQL);

        /// <summary>
        /// Get the right column type based on the database type. 
        /// </summary>
        /// <param name="columnName">The column name being looked up.</param>
        /// <returns>They type converted so it will work on the database.</returns>
        string GetColumnDataType(string tableName, string columnName);

        /// <summary>
        /// Check to see if the DBO user is schema owner for all the tables
        /// </summary>
        /// <returns></returns>
        bool DoesDBOOwnAllTables();

        /// <summary>
        /// Check to see if legacy DB link exists
        /// </summary>
        /// <param name="serverName">The legacy DB link name</param>
        /// <returns>True or false</returns>
        bool DoesLinkedServerExist(string serverName);

        /// <summary>
        /// Matches ISchema.HasSysAdminRight, whose comment describes the result for each database
        /// type.
        /// </summary>
        bool HasSysAdminRight(string userName);

        string ExpandFunctionMacros(string sql); 
    }
    #endregion
}
