/*
 * Opens Database connections for a core server from stored connection settings. A core name that
 * is null or empty falls back to this machine's name. Local connections load settings through
 * DbConnection.ReadDebugCoreConnect, and reporting connections through ReadReporting. NewOpen then
 * splits the resulting connection string into provider, server, database, user and password. It
 * builds a Database from those parts, applies the core name and creates the data service instance
 * for that connection.
 */
using System;

namespace CyviVia.ManagementSuite.Database
{
    public sealed class CyviViaConnection : Database
    {
        private CyviViaConnection(string provider, string server, string database, string user, string password)
            : base(provider, server, database, user, password)
        {
        }

        // NewOpen must be passed a connection string.
        // Typically this is obtained via the GetLocalConnectionString or GetReportingConnectionString methods.
        // If this method (and the variants) do not suit your needs you can create your own exclusively using the 
        // Database class and open it once you have done your connection string handling.
        private static Database NewOpen(string connectionString, string core_name)
        {
            // Every part starts empty, so a key missing from the string stays "".
            string Provider = "";
            string Server = "";
            string DataSource = "";
            string DatabaseName = "";
            string User = "";
            string Password = "";

            // Tear apart the connection string
            foreach (string Item in connectionString.Split(";".ToCharArray()))
            {
                // Each name=value segment is split at "=", and only the text after the first "="
                // is kept as the value.
                string[] MyItem = Item.Split("=".ToCharArray(), 2);
                // Names are lower-cased so matching ignores case. Segments with an unrecognised
                // name, including the empty one after a trailing ";", are ignored.
                switch (MyItem[0].ToLower())
                {
                    case "provider":
                        Provider = MyItem[1];
                        break;
                    case "server":
                        Server = MyItem[1];
                        break;
                    case "data source":
                        DataSource = MyItem[1];
                        break;
                    case "database":
                    // Both spellings of each setting fill the same field.
                    case "initial catalog":
                        DatabaseName = MyItem[1];
                        break;
                    case "uid":
                    case "user id":
                        User = MyItem[1];
                        break;
                    case "pwd":
                    case "password":
                        Password = MyItem[1];
                        break;
                }
            }

            // For example, "Data Source=HOST;Initial Catalog=DB" has no Server part, so Server
            // becomes HOST.
            if (Server == "")
                Server = DataSource;

            // Create a new Database instance
            Database Result = new Database(Provider, Server, DatabaseName, User, Password);
            // A null or empty core_name keeps the CoreName the Database already has.
            Result.CoreName = String.IsNullOrEmpty(core_name) ? Result.CoreName : core_name;
            // Create a DataService Instance for this database connection
            Result.CreateDataServiceInstance(Result.Connection, Result.CoreName);
            return Result;
        }

        public static Database GetLocalConnection(string core_name)
        {
            CyviVia.ManagementSuite.Database.DbConnection dbCon = ConnectionFromRegistry(core_name);
            // Passes dbCon.core, the resolved name, rather than the raw argument.
            return NewOpen( dbCon.ConnectionString, dbCon.core );
        }

        public static string GetLocalConnectionString(string core_name)
        {
            CyviVia.ManagementSuite.Database.DbConnection dbCon = ConnectionFromRegistry(core_name);
            return dbCon.ConnectionString;
        }

        public static Database GetReportingConnection(string core_name)
        {
            CyviVia.ManagementSuite.Database.DbConnection dbCon = ConnectionFromRegistryEx(core_name);
            return NewOpen( dbCon.ConnectionString, dbCon.core );
        }

        public static string GetReportingConnectionString(string core_name)
        {
            CyviVia.ManagementSuite.Database.DbConnection dbCon = ConnectionFromRegistryEx(core_name);
            return dbCon.ConnectionString;
        }

        public static Database GetLocalConnection()
        {
            // The parameterless overloads use the machine name, which gives the same result as
            // passing null or "".
            return GetLocalConnection( System.Environment.MachineName );
        }

        public static string GetLocalConnectionString()
        {
            return GetLocalConnectionString( System.Environment.MachineName );
        }

        public static Database GetReportingConnection()
        {
            return GetReportingConnection( System.Environment.MachineName );
        }

        public static string GetReportingConnectionString()
        {
            return GetReportingConnectionString( System.Environment.MachineName );
        }

        /// <summary>
        /// For example, null or "" gives Environment.MachineName, while "CORE2" stays "CORE2".
        /// </summary>
        private static string CoreServerName(string core_name)
        {
            string result = System.Environment.MachineName;
            if(!String.IsNullOrEmpty(core_name))
            {
                result = core_name;
            }
            return result;
        }

        private static CyviVia.ManagementSuite.Database.DbConnection ConnectionFromRegistry(string core_name)
        {
            // Local settings receive the core name through the constructor before
            // ReadDebugCoreConnect runs.
            CyviVia.ManagementSuite.Database.DbConnection dbCon = new CyviVia.ManagementSuite.Database.DbConnection( CoreServerName( core_name ) );
            dbCon.ReadDebugCoreConnect();
            return dbCon;
        }

        private static CyviVia.ManagementSuite.Database.DbConnection ConnectionFromRegistryEx(string core_name)
        {
            // Reporting settings have the core field set before ReadReporting runs.
            CyviVia.ManagementSuite.Database.DbConnection dbCon = new CyviVia.ManagementSuite.Database.DbConnection();
            dbCon.core = CoreServerName( core_name );
            dbCon.ReadReporting();
            return dbCon;
        }
    }

}
