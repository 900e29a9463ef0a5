using System;
using System.Data;
using System.Data.Common;
using System.Reflection;
using VistaDB.Diagnostic;

namespace VistaDB.Provider
{
    /// <summary>
    /// A connection to a VistaDB database file, named by the connection string's Data Source; the
    /// file is opened as a SQLite database (Mono's Mono.Data.Sqlite, taken from the GAC at run time).
    /// Like VistaDB, a missing file is an error. Other keys (Open Mode, ...) are accepted and ignored.
    /// </summary>
    public sealed class VistaDBConnection : IDisposable
    {
        private const string SqliteAssembly = "Mono.Data.Sqlite, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756";
        private static DbProviderFactory factory;

        internal DbConnection Inner;

        public VistaDBConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public ConnectionState State
        {
            get { return Inner == null ? ConnectionState.Closed : Inner.State; }
        }

        public void Open()
        {
            DbConnectionStringBuilder given = new DbConnectionStringBuilder();
            given.ConnectionString = ConnectionString;
            object file;
            if (!given.TryGetValue("Data Source", out file) && !given.TryGetValue("DataSource", out file))
                throw new VistaDBDataTableException("The connection string names no Data Source.", null);
            if (!System.IO.File.Exists(file.ToString()))
                throw new VistaDBDataTableException("Database file not found: " + file, null);
            Inner = Factory.CreateConnection();
            // No enlisting in an ambient transaction, which Mono's WCF leaves on a thread (its writes would never commit).
            Inner.ConnectionString = "Data Source=" + file + ";Enlist=N";
            Inner.Open();
        }

        public void Close()
        {
            if (Inner != null)
                Inner.Close();
        }

        public void Dispose()
        {
            if (Inner != null)
                Inner.Dispose();
            Inner = null;
        }

        private static DbProviderFactory Factory
        {
            get
            {
                if (factory == null)
                    factory = (DbProviderFactory)Assembly.Load(SqliteAssembly).GetType("Mono.Data.Sqlite.SqliteFactory").GetField("Instance").GetValue(null);
                return factory;
            }
        }
    }
}
