/*
 * Connections to the core database, one a thread, and the statements the data layer runs on them:
 * the thread that made the object runs its statements on the connection opened then, any other
 * thread on one of its own opened on its first statement. SQL takes positional ? markers filled
 * from the given values in order. Every statement joins the transaction that its thread opened by
 * BeginTransaction until it is committed or rolled back. Inserts return the
 * identity of the new row; updates, deletes and single-row reads key on the table's <Table>_Idn
 * column unless another column is named. Schema files are created and dropped through the data
 * service's schema component.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using CyviVia.DataServices;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.Database
{
    public class Database : IDisposable
    {
        private const string IdentitySuffix = "_Idn";
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static ILog _log;

        private readonly string _provider;
        private readonly string _server;
        private readonly string _database;
        private readonly string _user;
        private readonly string _password;
        private ThreadLocal<OleDbConnection> _connection;
        private readonly ThreadLocal<OleDbTransaction> _transaction = new ThreadLocal<OleDbTransaction>();
        private readonly ThreadLocal<int> _transactionDepth = new ThreadLocal<int>();
        private string _coreName;
        private OleDbConnection _dataServiceConnection;
        private IDatabase _dataService;

        public Database(string provider, string server, string database, string user, string password)
        {
            _provider = provider;
            _server = server;
            _database = database;
            _user = user;
            _password = password;
            _coreName = DbConnection.GetCoreName();
            if (String.IsNullOrEmpty(_coreName))
                _coreName = Environment.MachineName;
            Timeout = 30;
            _connection = new ThreadLocal<OleDbConnection>(OpenConnection);
            _connection.Value = OpenConnection();
        }

        private OleDbConnection OpenConnection()
        {
            OleDbConnection connection = new OleDbConnection(ConnectionString);
            connection.Open();
            return connection;
        }

        public static ILog Log
        {
            get
            {
                if (_log == null)
                    _log = LogForNet.GetLogger("Database");
                return _log;
            }
        }

        /// <summary>
        /// This thread's connection, or null once it has closed (CyviViaDatabase.Get then opens anew).
        /// </summary>
        public OleDbConnection Connection
        {
            get { return _connection != null && _connection.Value.State == ConnectionState.Open ? _connection.Value : null; }
        }

        public string ConnectionString
        {
            get
            {
                return String.Format("Provider={0};Data Source={1};Initial Catalog={2};User ID={3};Password={4}",
                    _provider, _server, _database, _user, _password);
            }
        }

        public string CoreName
        {
            get { return _coreName; }
            set { _coreName = value; }
        }

        public bool IsOracle
        {
            get { return _provider != null && _provider.ToLower().Contains("ora"); }
        }

        /// <summary>
        /// Oracle or SQL Server, by the connection's provider.
        /// </summary>
        public DatabaseType DatabaseType
        {
            get { return IsOracle ? DatabaseType.Oracle : DatabaseType.SqlServer; }
        }

        public bool IsUnicode { get; set; }

        public bool IsRollup { get; set; }

        public bool IsCore
        {
            get { return String.Compare(_coreName, Environment.MachineName, StringComparison.OrdinalIgnoreCase) == 0; }
        }

        public int Timeout { get; set; }

        /// <summary>
        /// The schema version the core's database was built with (row 0 of METASYSTEMS).
        /// </summary>
        public string CoreVersion
        {
            get { return Convert.ToString(ExecuteScalarObject("select MDVERSION from METASYSTEMS where SYSTEM_IDN = 0", null)).Trim(); }
        }

        /// <summary>
        /// True while a plain statement still runs on the connection.
        /// </summary>
        public bool CanAccess
        {
            get
            {
                try
                {
                    ExecuteScalar("select 1");
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public DateTime DatabaseDateNow
        {
            get { return GetDate(); }
        }

        public DateTime GetDate()
        {
            return Convert.ToDateTime(ExecuteScalarObject(IsOracle ? "select sysdate from dual" : "select getdate()", new object[0]));
        }

        /// <summary>
        /// The schema owner the tables are listed under: the user for Oracle, dbo otherwise.
        /// </summary>
        public string GetOwner()
        {
            return IsOracle ? _user.ToUpper() : "dbo";
        }

        public string GetLDMainPath(string fileName)
        {
            return Path.Combine(CyviVia.ManagementSuite.Diagnostics.Utility.SetupPath ?? String.Empty, fileName);
        }

        #region Data service and schema

        public void CreateDataServiceInstance(OleDbConnection connection, string coreName)
        {
            _dataServiceConnection = connection;
            _coreName = coreName;
            _dataService = null;
        }

        /// <summary>
        /// The data service on this connection, made on first use.
        /// </summary>
        public IDatabase DataService
        {
            get
            {
                if (_dataService == null)
                    _dataService = DBProvider.GetDatabaseInstance(_dataServiceConnection ?? _connection.Value, _coreName);
                return _dataService;
            }
        }

        /// <summary>
        /// Whether Create applies the schema's translations (the schema builder's setting of that name).
        /// </summary>
        public bool ApplyTranslations { get; set; } = true;

        public void Create(string xmlFile)
        {
            ISchema schema = DBProvider.GetSchemaInstance();
            System.Reflection.PropertyInfo translations = schema.GetType().GetProperty("ApplyTranslations");
            if (translations != null)
                translations.SetValue(schema, ApplyTranslations, null);
            schema.CreateDatabase(xmlFile, ConnectionString);
        }

        public void DropTablesInXML(string xmlFile)
        {
            DBProvider.GetSchemaInstance().DropDatabase(ConnectionString, xmlFile);
        }

        #endregion

        #region Transactions

        /// <summary>
        /// Transactions nest, as callers begin one inside another (096's scan results): only the
        /// outermost begin opens one and only the outermost commit commits; a rollback at any depth
        /// rolls the whole transaction back, and the commits still pending after it do nothing.
        /// </summary>
        public void BeginTransaction()
        {
            if (_transactionDepth.Value == 0)
                _transaction.Value = _connection.Value.BeginTransaction();
            _transactionDepth.Value++;
        }

        public void CommitTransaction()
        {
            if (_transactionDepth.Value > 0 && --_transactionDepth.Value == 0)
            {
                _transaction.Value.Commit();
                _transaction.Value = null;
            }
        }

        public void RollbackTransaction()
        {
            if (_transactionDepth.Value > 0)
            {
                _transactionDepth.Value = 0;
                _transaction.Value.Rollback();
                _transaction.Value = null;
            }
        }

        /// <summary>
        /// Rolls back the open transaction, if any.
        /// </summary>
        public void AbortTransaction()
        {
            if (_transaction.Value != null)
                RollbackTransaction();
        }

        #endregion

        #region Statements

        private OleDbCommand NewCommand(string sql, IEnumerable parameters)
        {
            // The suite's date token, as its SQL formatter turns it for SQL Server.
            sql = sql.Replace("#CURRENT_DATE#", "GETDATE()");
            OleDbCommand command = new OleDbCommand(sql, _connection.Value, _transaction.Value);
            command.CommandTimeout = Timeout;
            // Callers also hand the values as one array (an ArrayList's ToArray(Type)).
            object[] values = parameters as object[];
            if (values != null && values.Length == 1 && values[0] is Array && !(values[0] is byte[]))
                parameters = (Array)values[0];
            if (parameters != null)
            {
                foreach (object item in parameters)
                {
                    // Callers also pass ready OLE DB parameter objects: their values are bound.
                    object value = item is System.Data.Common.DbParameter ? ((System.Data.Common.DbParameter)item).Value : item;
                    OleDbParameter parameter = command.CreateParameter();
                    // An enum goes in as its number, as OLE DB takes it.
                    parameter.Value = value == null ? DBNull.Value : value is Enum ? Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())) : value;
                    command.Parameters.Add(parameter);
                }
            }
            return command;
        }

        private DataTable Fill(string sql, IEnumerable parameters)
        {
            using (OleDbCommand command = NewCommand(sql, parameters))
            using (OleDbDataAdapter adapter = new OleDbDataAdapter(command))
            {
                DataTable table = new DataTable();
                adapter.Fill(table);
                return table;
            }
        }

        private static DataRow FirstRow(DataTable table)
        {
            return table.Rows.Count > 0 ? table.Rows[0] : null;
        }

        private object ExecuteScalarObject(string sql, IEnumerable parameters)
        {
            using (OleDbCommand command = NewCommand(sql, parameters))
                return command.ExecuteScalar();
        }

        private static int ToInt(object value, int defaultValue)
        {
            return (value == null || value == DBNull.Value) ? defaultValue : Convert.ToInt32(value);
        }

        public int ExecuteNonQuery(string sql)
        {
            return ExecuteNonQueryP(sql);
        }

        /// <summary>
        /// Callers may put a command timeout in seconds before the values (-1 keeps Timeout):
        /// a leading int followed by an array of values, or with one value more than the statement
        /// has ? markers, is that timeout.
        /// </summary>
        public int ExecuteNonQueryP(string sql, params object[] parameters)
        {
            int timeout = Timeout;
            if (parameters.Length == 2 && parameters[0] is int && parameters[1] is object[])
            {
                if ((int)parameters[0] >= 0)
                    timeout = (int)parameters[0];
                parameters = (object[])parameters[1];
            }
            else if (parameters.Length > 0 && parameters[0] is int && parameters.Length == CountMarkers(sql) + 1)
            {
                if ((int)parameters[0] >= 0)
                    timeout = (int)parameters[0];
                object[] values = new object[parameters.Length - 1];
                Array.Copy(parameters, 1, values, 0, values.Length);
                parameters = values;
            }
            using (OleDbCommand command = NewCommand(sql, parameters))
            {
                command.CommandTimeout = timeout;
                return command.ExecuteNonQuery();
            }
        }

        private static int CountMarkers(string sql)
        {
            int count = 0;
            bool quoted = false;
            foreach (char c in sql)
            {
                if (c == '\'')
                    quoted = !quoted;
                else if (c == '?' && !quoted)
                    count++;
            }
            return count;
        }

        public int ExecuteNonQueryStringParameters(string sql, ArrayList parameters)
        {
            using (OleDbCommand command = NewCommand(sql, parameters))
                return command.ExecuteNonQuery();
        }

        public DataTable ExecuteDataTable(string sql)
        {
            return Fill(sql, null);
        }

        public DataTable ExecuteDataTableP(string sql, params object[] parameters)
        {
            return Fill(sql, parameters);
        }

        /// <summary>As ExecuteDataTableP; unless throwOnError, a failing statement is logged and gives an empty table.</summary>
        public DataTable ExecuteDataTableP(string sql, bool throwOnError, params object[] parameters)
        {
            try
            {
                return Fill(sql, parameters);
            }
            catch (Exception e) when (!throwOnError)
            {
                Log.Error(e.Message);
                return new DataTable();
            }
        }

        public DataTable ExecuteDataTableParameters(string sql, ArrayList parameters)
        {
            return Fill(sql, parameters);
        }

        /// <summary>093's name: the values of ready OLE DB parameter objects are bound in order.</summary>
        public DataTable ExecuteDataTableWithOleDBParameters(string sql, ArrayList parameters)
        {
            return Fill(sql, parameters);
        }

        public DataSet ExecuteDataSet(string sql)
        {
            DataSet set = new DataSet();
            set.Tables.Add(Fill(sql, null));
            return set;
        }

        public IDataReader ExecuteReaderP(string sql, params object[] parameters)
        {
            return NewCommand(sql, parameters).ExecuteReader();
        }

        public DataRow ExecuteRowP(string sql, params object[] parameters)
        {
            return FirstRow(Fill(sql, parameters));
        }

        public DataRow ExecuteRowParameters(string sql, ArrayList parameters)
        {
            return FirstRow(Fill(sql, parameters));
        }

        public DataRow ExecuteRow(string sql)
        {
            return FirstRow(Fill(sql, null));
        }

        /// <summary>
        /// The row of tableName whose tableName_Idn is identity, or null.
        /// </summary>
        public DataRow ExecuteRow(string tableName, int identity)
        {
            return ExecuteRowP(String.Format("select * from {0} where {0}{1} = ?", tableName, IdentitySuffix), identity);
        }

        public int ExecuteScalar(string sql)
        {
            return ToInt(ExecuteScalarObject(sql, null), 0);
        }

        /// <summary>
        /// The first column of the first row as an int, or defaultValue when there is none.
        /// </summary>
        public int ExecuteScalar(string sql, int defaultValue)
        {
            return ToInt(ExecuteScalarObject(sql, null), defaultValue);
        }

        /// <summary>
        /// Callers may put the value for no row before the values: a leading int with one value
        /// more than the statement has ? markers is that default.
        /// </summary>
        public int ExecuteScalarP(string sql, params object[] parameters)
        {
            if (parameters != null && parameters.Length > 0 && parameters[0] is int && parameters.Length == CountMarkers(sql) + 1)
            {
                object[] values = new object[parameters.Length - 1];
                Array.Copy(parameters, 1, values, 0, values.Length);
                return ExecuteScalarP(sql, (int)parameters[0], values);
            }
            return ToInt(ExecuteScalarObject(sql, parameters), 0);
        }

        /// <summary>
        /// The first column of the first row as an int, or defaultValue when there is none.
        /// </summary>
        public int ExecuteScalarP(string sql, int defaultValue, object[] parameters)
        {
            return ToInt(ExecuteScalarObject(sql, parameters), defaultValue);
        }

        /// <summary>
        /// The first column of the first row as an int, or defaultValue when there is none.
        /// </summary>
        public int ExecuteScalarStringParameters(string sql, int defaultValue, ArrayList parameters)
        {
            return ToInt(ExecuteScalarObject(sql, parameters), defaultValue);
        }

        /// <summary>
        /// Inserts one row and returns its identity.
        /// </summary>
        public int ExecuteInsertP(string tableName, string[] columnNames, params object[] columnValues)
        {
            StringBuilder markers = new StringBuilder();
            for (int i = 0; i < columnNames.Length; i++)
                markers.Append(i == 0 ? "?" : ", ?");
            string sql = String.Format("insert into {0} ({1}) values ({2})", tableName, String.Join(", ", columnNames), markers);
            ExecuteNonQueryP(sql, columnValues);
            return ToInt(ExecuteScalarObject("select @@IDENTITY", null), 0);
        }

        /// <summary>
        /// The identity of the row last inserted on this connection (the table is the one it went to).
        /// </summary>
        public int GetIdentity(string tableName)
        {
            return ToInt(ExecuteScalarObject("select @@IDENTITY", null), 0);
        }

        public int ExecuteInsert(string tableName, string[] columnNames, object[] columnValues)
        {
            return ExecuteInsertP(tableName, columnNames, columnValues);
        }

        public void ExecuteUpdateP(string tableName, string columnName, object columnValue, int identity)
        {
            ExecuteUpdateP(tableName, new string[] { columnName }, new object[] { columnValue }, identity);
        }

        public void ExecuteUpdateP(string tableName, string[] columnNames, object[] columnValues, int identity)
        {
            ExecuteUpdateP(tableName, columnNames, columnValues, identity, tableName + IdentitySuffix);
        }

        public void ExecuteUpdateP(string tableName, string[] columnNames, object[] columnValues, int identity, string identityColumn)
        {
            string[] sets = new string[columnNames.Length];
            for (int i = 0; i < columnNames.Length; i++)
                sets[i] = columnNames[i] + " = ?";
            object[] values = new object[columnValues.Length + 1];
            columnValues.CopyTo(values, 0);
            values[columnValues.Length] = identity;
            ExecuteNonQueryP(String.Format("update {0} set {1} where {2} = ?", tableName, String.Join(", ", sets), identityColumn), values);
        }

        public void ExecuteUpdate(string tableName, string[] columnNames, object[] columnValues, int identity)
        {
            ExecuteUpdateP(tableName, columnNames, columnValues, identity);
        }

        public void ExecuteDelete(string tableName, int identity)
        {
            ExecuteNonQueryP(String.Format("delete from {0} where {0}{1} = ?", tableName, IdentitySuffix), identity);
        }

        public void ExecuteDelete(string tableName, int[] identities)
        {
            foreach (int identity in identities)
                ExecuteDelete(tableName, identity);
        }

        /// <summary>
        /// Writes the added rows of table through insertCommand and the changed ones through
        /// updateCommand; each command parameter takes the row column named as its source column.
        /// </summary>
        public void InsertDataTable(DataTable table, OleDbCommand insertCommand)
        {
            InsertDataTable(table, insertCommand, null);
        }

        /// <summary>
        /// A command made as the framework's own OLE DB class goes through an equal stand-in command.
        /// </summary>
        public void InsertDataTable(DataTable table, System.Data.OleDb.OleDbCommand insertCommand)
        {
            OleDbCommand command = new OleDbCommand(insertCommand.CommandText);
            foreach (System.Data.OleDb.OleDbParameter parameter in insertCommand.Parameters)
                command.Parameters.Add(parameter.ParameterName, parameter.OleDbType, parameter.Size, parameter.SourceColumn);
            InsertDataTable(table, command, null);
        }

        public void InsertDataTable(DataTable table, OleDbCommand insertCommand, OleDbCommand updateCommand)
        {
            using (OleDbDataAdapter adapter = new OleDbDataAdapter())
            {
                insertCommand.Connection = _connection.Value;
                insertCommand.Transaction = _transaction.Value;
                adapter.InsertCommand = insertCommand;
                if (updateCommand != null)
                {
                    updateCommand.Connection = _connection.Value;
                    updateCommand.Transaction = _transaction.Value;
                    adapter.UpdateCommand = updateCommand;
                }
                adapter.Update(table);
            }
        }

        #endregion

        #region Dates

        public static DateTime TimeTToDateTime(int timeT)
        {
            return Epoch.AddSeconds(timeT).ToLocalTime();
        }

        public static int DateTimeToTimeT(DateTime dateTime)
        {
            return (int)Math.Max(0, (dateTime.ToUniversalTime() - Epoch).TotalSeconds);
        }

        /// <summary>
        /// A date as a literal for the given SQL dialect.
        /// </summary>
        public static string PrepDateTime(DateTime dateTime, bool isOracle, bool isUnicode)
        {
            string text = dateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            if (isOracle)
                return String.Format("TO_DATE('{0}', 'YYYY-MM-DD HH24:MI:SS')", text);
            return String.Format(isUnicode ? "N'{0}'" : "'{0}'", text);
        }

        public string PrepToString(DateTime dateTime)
        {
            return PrepDateTime(dateTime, IsOracle, IsUnicode);
        }

        #endregion

        public void Dispose()
        {
            if (_transaction.Value != null)
                AbortTransaction();
            if (_dataService != null)
            {
                _dataService.Dispose();
                _dataService = null;
            }
            if (_connection != null)
            {
                // Other threads' connections go back to the pool when they are collected.
                if (_connection.IsValueCreated)
                    _connection.Value.Dispose();
                _connection.Dispose();
                _connection = null;
            }
        }
    }
}
