using System;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace SqlServerOleDb
{
    /// <summary>
    /// An OLE DB connection to SQL Server, opened on the PostgreSQL server named by the same
    /// settings: Data Source (host[,port][\instance]), Initial Catalog, User ID and Password.
    /// The OLE DB connection string is kept as given, so Provider, Database and ConnectionString
    /// read back as the callers wrote them.
    /// </summary>
    public sealed class OleDbConnection : DbConnection, ICloneable
    {
        static OleDbConnection()
        {
            // SQL Server's datetime carries no zone: DateTime values of any Kind are stored as given.
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        }

        private string _connectionString = "";
        internal NpgsqlConnection Inner;
        /// <summary>The transaction in progress, if any.</summary>
        internal OleDbTransaction Current;

        public OleDbConnection() { }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                if (State != ConnectionState.Closed)
                    throw new InvalidOperationException("Not allowed to change the 'ConnectionString' property. The connection's current state is open.");
                _connectionString = value ?? "";
                if (Inner != null) { Inner.Dispose(); Inner = null; }
            }
        }

        private string Part(params string[] keys)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = _connectionString };
            foreach (string key in keys)
            {
                object value;
                if (builder.TryGetValue(key, out value) && value != null) return value.ToString();
            }
            return "";
        }

        public string Provider { get { return Part("Provider"); } }
        public override string Database { get { return Part("Initial Catalog", "Database"); } }
        public override string DataSource { get { return Part("Data Source", "Server", "Address"); } }
        public override int ConnectionTimeout
        {
            get { int t; return int.TryParse(Part("Connect Timeout", "Connection Timeout"), out t) ? t : 15; }
        }

        public override string ServerVersion
        {
            get
            {
                if (State != ConnectionState.Open) throw new InvalidOperationException("Invalid operation. The connection is closed.");
                return Inner.ServerVersion;
            }
        }

        public override ConnectionState State
        {
            get { return Inner == null ? ConnectionState.Closed : Inner.State; }
        }

        /// <summary>The Npgsql settings for the OLE DB ones; a string already in Npgsql's form passes as it is.</summary>
        internal static string ToNpgsql(string oleDb)
        {
            var source = new DbConnectionStringBuilder { ConnectionString = oleDb };
            if (source.ContainsKey("Host")) return oleDb;
            // No enlisting in an ambient System.Transactions transaction: the suite opens none, and Mono's
            // WCF leaves one on a thread that made a WSHttpBinding channel, whose writes would never commit.
            var target = new NpgsqlConnectionStringBuilder { Enlist = false };
            foreach (string key in source.Keys)
            {
                string value = Convert.ToString(source[key]);
                switch (key.ToLowerInvariant())
                {
                    case "data source": case "server": case "address": case "addr": case "network address":
                        string host = value.Split('\\')[0];
                        int comma = host.IndexOf(',');
                        if (comma >= 0) { target.Port = int.Parse(host.Substring(comma + 1).Trim()); host = host.Substring(0, comma); }
                        host = host.Trim();
                        if (host.StartsWith("tcp:", StringComparison.OrdinalIgnoreCase)) host = host.Substring(4);
                        if (host == "." || host == "" || host.Equals("(local)", StringComparison.OrdinalIgnoreCase)
                            || host.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase)) host = "127.0.0.1";
                        target.Host = host;
                        break;
                    case "initial catalog": case "database": target.Database = value; break;
                    // SQL Server logins match without case; the server's roles are lower case.
                    case "user id": case "uid": case "user": target.Username = value.ToLowerInvariant(); break;
                    case "password": case "pwd": target.Password = value; break;
                    case "connect timeout": case "connection timeout": target.Timeout = int.Parse(value); break;
                }
            }
            return target.ConnectionString;
        }

        public override void Open()
        {
            if (State == ConnectionState.Open) throw new InvalidOperationException("The connection is already Open (state=Open).");
            if (Inner == null) Inner = new NpgsqlConnection(ToNpgsql(_connectionString));
            try { Inner.Open(); }
            catch (NpgsqlException e) when (e.Message.Contains("pool has been exhausted"))
            {
                // As the framework's pools do, take back the connections of objects dropped unclosed (see Dispose).
                GC.Collect();
                GC.WaitForPendingFinalizers();
                try { Inner.Open(); }
                catch (NpgsqlException again) { throw new OleDbException(again); }
            }
            catch (NpgsqlException e) { throw new OleDbException(e); }
        }

        public override void Close()
        {
            Current = null;
            if (Inner != null) Inner.Close();
        }

        /// <summary>State is always read from the live connection, so there is nothing to refresh.</summary>
        public void ResetState() { }

        public override void ChangeDatabase(string databaseName)
        {
            Inner.ChangeDatabase(databaseName);
        }

        public new OleDbTransaction BeginTransaction()
        {
            return BeginTransaction(IsolationLevel.ReadCommitted);
        }

        public new OleDbTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            if (State != ConnectionState.Open) throw new InvalidOperationException("BeginTransaction requires an open and available Connection. The connection's current state is closed.");
            try { Current = new OleDbTransaction(this, Inner.BeginTransaction(isolationLevel == IsolationLevel.Unspecified ? IsolationLevel.ReadCommitted : isolationLevel)); }
            catch (InvalidOperationException e) { throw new InvalidOperationException("OleDbConnection does not support parallel transactions.", e); }
            return Current;
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return BeginTransaction(isolationLevel);
        }

        public new OleDbCommand CreateCommand()
        {
            return new OleDbCommand(null, this);
        }

        protected override DbCommand CreateDbCommand()
        {
            return CreateCommand();
        }

        /// <summary>Tables, Columns, Procedures and Indexes, answered from the server's catalog.</summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            if (State != ConnectionState.Open) throw new InvalidOperationException("GetOleDbSchemaTable requires an open and available Connection.");
            return SchemaRowsets.Get(this, schema, restrictions ?? new object[0]);
        }

        public object Clone()
        {
            return new OleDbConnection(_connectionString);
        }

        public static void ReleaseObjectPool()
        {
            NpgsqlConnection.ClearAllPools();
        }

        protected override void Dispose(bool disposing)
        {
            // Finalized unclosed, the connection goes back to the pool (not at shutdown, when the pool goes too).
            if (Inner != null && (disposing || !Environment.HasShutdownStarted)) { Inner.Dispose(); Inner = null; }
            base.Dispose(disposing);
        }
    }

    public sealed class OleDbTransaction : DbTransaction
    {
        private readonly OleDbConnection _connection;
        internal readonly NpgsqlTransaction Inner;

        internal OleDbTransaction(OleDbConnection connection, NpgsqlTransaction inner)
        {
            _connection = connection;
            Inner = inner;
        }

        public new OleDbConnection Connection { get { return Inner.Connection == null ? null : _connection; } }
        protected override DbConnection DbConnection { get { return Connection; } }
        public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }
        public override void Commit() { Wrap(Inner.Commit); }
        public override void Rollback() { Wrap(Inner.Rollback); }

        private void Wrap(Action action)
        {
            if (_connection.Current == this) _connection.Current = null;
            try { action(); }
            catch (NpgsqlException e) { throw new OleDbException(e); }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _connection.Current == this) _connection.Current = null;
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>An error the server reported, with its message (and SQLSTATE as the error code).</summary>
    [Serializable]
    public sealed class OleDbException : DbException
    {
        internal OleDbException(Exception inner) : base(inner.Message, inner)
        {
            var pg = inner as PostgresException;
            if (pg != null) HResult = unchecked((int)0x80040E14);
            SqlState = pg == null ? "" : pg.SqlState;
        }

        public string SqlState { get; private set; }
    }
}
