using System;
using System.Collections.Generic;
using System.Diagnostics;
using CyviVia.ManagementSuite;
using System.Data;
using Microsoft.Win32;

namespace CyviVia.ManagementSuite.Database
{
    /// <summary>
    /// Overview tries to emulate the core's use of IDAL - using static reference to a CyviViaDatabase instance.
    /// Create the instance via Open(), then use Get() for access.
    /// </summary>
    public sealed class CyviViaDatabase : CyviVia.ManagementSuite.Database.Database
    {
        private static CyviViaDatabase _database = null;
        
        IDALLib.IDALRecordsetClass _idal = null;

        private string _coreLanguageToUse = null;

        private string _language = "ENU";
        private string _legacyLanguage = "ENU";

        /// <summary>
        /// Constructor
        /// </summary>
        private CyviViaDatabase(string provider, string server, string database, string user, string password) : 
            base(provider, server, database, user, password)
        {
        
        }

       
        /// <summary>
        /// Closes the connection to the database and any associated IDAL object
        /// </summary>
        public static void Close()
        {

            if (_database != null)
            {
                ((IDisposable)_database).Dispose();
                _database = null;
            }
        }

        /// <summary>
        /// Gets whether there's an open connection
        /// </summary>
        public static bool IsOpen
        {
            get { return _database != null; }
        }

        /// <summary>
        /// Establishes a database connection.
        /// </summary>
        /// <param name="connectionString">the connection string</param>
        public static void Open(string connectionString)
        {           
            if (_database != null)
            {
                Close();
            }

            _database = NewOpen(connectionString);
        }


        /// <summary>
        /// Establishes a database connection.
        /// </summary>
        /// <param name="connectionString">the connection string</param>
        /// <param name="coreName">the core server name</param>
        public static void Open(string connectionString, string coreName)
        {
            if (_database != null)
            {
                Close();
            }

            _database = NewOpen(connectionString, coreName);
        }


        /// <summary>
        /// Establishes a database connection.
        /// </summary>
        /// <param name="connectionString">the connection string</param>
        /// <param name="coreName">the core server name</param>
        /// <param name="language">the language to use</param>
        public static void Open(string connectionString, string coreName, string language)
        {
            if (_database != null)
            {
                Close();
            }

            _database = NewOpen(connectionString, coreName, language);
        }
        

        /// <summary>
        /// Returns a new connection to the database
        /// </summary>
        /// <param name="connectionString">the connection string</param>
        public static CyviViaDatabase NewOpen(string connectionString)
        {
            return NewOpen(connectionString, String.Empty, String.Empty);
        }

        /// <summary>
        /// Returns a new connection to the database
        /// </summary>
        /// <param name="connectionString">the connection string</param>
        /// <param name="coreName">the core server name</param>
        public static CyviViaDatabase NewOpen(string connectionString, string coreName)
        {
            return NewOpen(connectionString, coreName, String.Empty);
        }


        /// <summary>
        /// Returns a new connection to the database
        /// </summary>
        /// <param name="connectionString">the connection string</param>
        /// <param name="coreName">the core server name</param>
        /// <param name="language">the language to use</param>
        public static CyviViaDatabase NewOpen(string connectionString, string coreName, string language)
        {
            string provider = "";
            string server = "";
            string dataSource = "";
            string database = "";
            string user = "";
            string password = "";

            string[] connectionParts = connectionString.Split(';');
            foreach (string part in connectionParts)
            {
                string[] namevalue = part.Split(new char[] { '=' }, 2);

                switch (namevalue[0].ToLower())
                {
                    case "provider": provider = namevalue[1]; break;
                    case "server": server = namevalue[1]; break;
                    case "data source": dataSource = namevalue[1]; break;
                    case "database": database = namevalue[1]; break;
                    case "initial catalog": database = namevalue[1]; break;
                    case "uid": user = namevalue[1]; break;
                    case "user id": user = namevalue[1]; break;
                    case "pwd": password = namevalue[1]; break;
                    case "password": password = namevalue[1]; break;
                }
            }

            if (server == "")
            {
                server = dataSource;
            }

            // Creates a new object.  The
            // IDAL object is delayed to be created.
            CyviViaDatabase db = new CyviViaDatabase(provider, server, database, user, password);
            db.CoreName = string.IsNullOrEmpty(coreName) ? db.CoreName : coreName;
            db.CreateDataServiceInstance(db.Connection, db.CoreName);
            if (language != null && !language.Equals(string.Empty))
            {
                db.CurrentLanguage = language;
            }
            else
            {
                SetCurrentLanguageSetting(db);
            }
            CyviViaDatabase.SetPre90LanguageSetting(db);
            return db;
        }



        /// <summary>
        /// Returns the static instance of the CyviViaDatabase
        /// </summary>
        public static CyviViaDatabase Get() 
        {
            if (_database == null || _database.Connection == null)
            {
                if (!OpenFromRegistry())
                {
                    throw new DatabaseException("Not connected to the database.  Use CyviViaDatabase.Open to connect.");
                }
            }

            return _database;
        }


        /// <summary>
        /// Returns a new instance of CyviViaDatabase initialized with the CCM Core's connection.
        /// </summary>
        public static CyviViaDatabase GetFresh()
        {
            if( CyviViaDatabase._database == null)
            {
                // try to connect from the registry settings
                CyviViaDatabase.Get();
            }

            CyviViaDatabase db = NewOpen(CyviViaDatabase._database.ConnectionString, CyviViaDatabase._database.CoreName);

            return db;
        }

        /// <summary>
        /// Returns the instance of the IDAL object.
        /// </summary>
        public IDALLib.IDALRecordsetClass IDal
        {
            get
            {
                if (_idal != null)
                {
                    // this test is here because the core can actually shut down out from under us and we need to deal with that.
                    try
                    {
                        // reading this value throws InvalidComObjectException when the wrapper is no longer valid.
                        string unused = _idal.ConnectionString;
                    }
                    catch (System.Runtime.InteropServices.InvalidComObjectException)
                    {
                        CyviViaDatabase.Log.Error("The runtime callable wrapper for the IDAL COM object is no longer valid, recreating the object.");
                        _idal = null;
                    }
                    catch (Exception ex)
                    {
                        CyviViaDatabase.Log.Error("Unexpected exception accessing the IDAL object, recreating the object.");
                        CyviViaDatabase.Log.Error(ex.ToString());
                        _idal = null;
                    }
                }

                if (_idal == null)
                {
                    _idal = new IDALLib.IDALRecordsetClass();
                    _idal.LoadLanguage(this.ConnectionString, this.CurrentLanguage);
                    _idal.ConnectionString = this.ConnectionString;
                    _idal.CoreServer = this.CoreName;
                }

                return _idal;
            }
        }


        /// <summary>
        /// Uses local registry settings to open a new instance of CyviViaDatabase
        /// </summary>
        public static bool OpenFromRegistry()
        {
            DbConnection dbCon = new DbConnection(Environment.MachineName);
            dbCon.ReadDebugCoreConnect();

            if (dbCon.database != "" || (dbCon.isOracle == true && dbCon.server != ""))
            {
                Open(dbCon.ConnectionString, dbCon.core);
                SetCurrentLanguageSetting(_database);

                return (_database != null);    
            }

            return false;
        }

        /// <summary>
        /// Gets the language used by the database
        /// </summary>
        public string CurrentLanguage
        {
            get { return _language; }
            set { _language = value; }
        }

        public string Pre90CoreLangauge
        {
            get { return _legacyLanguage; }
            set { _legacyLanguage = value; }
        }

        public string CoreLanguageToUse
        {
            get {
                if (_coreLanguageToUse == null)
                {
                    DatabaseInformationTurbo dit = new DatabaseInformationTurbo(this);
                    List<string> columns = dit.GetColumnsForTable("METAOBJECTS");
                    foreach (string column in columns)
                    {
                        if (column.Length == 3 && column.ToUpper() != "DEF" && column.ToUpper() == this.CurrentLanguage.ToUpper())
                        { 
                            _coreLanguageToUse = this.CurrentLanguage;
                            break;
                        }
                    }
                    
                    // Don't have metas for this language so fall back to "ENU"
                    if (_coreLanguageToUse == null)
                    {
                        _coreLanguageToUse = "ENU";
                    }

                    _coreLanguageToUse = _coreLanguageToUse.ToUpper();
                }

                return _coreLanguageToUse;
            }
        }

        /// <summary>
        /// Resets the database to a state prior to any content being installed.  Typically, this is done
        /// immediately after the database is restored using a full SQL Server-based database restore.  In
        /// such cases, the database is typically in a newly installed core state.
        /// </summary>
        /// <exception cref="DatabaseException">thrown if this instance of 
        /// CyviViaDatabase is not connected to the database</exception>
        public static void Reset()
        {
            if (_database == null)
            {
                throw new DatabaseException("Not connected to the database.  Use CyviViaDatabase.Open to connect.");
            }

            //dbreset must be cleared first (because of foreign key constraints)
            DeleteTableRecords("DbReset");
            DeleteTableRecords("NetworkAdapter");
            DeleteTableRecords("Alias");
            DeleteTableRecords("ProductDowngrade");
            DeleteTableRecords("ProductLicense");
            DeleteTableRecords("ProductFile");
            DeleteTableRecords("ProductGroupScope");
            DeleteTableRecords("CustomGroupProduct");
            DeleteTableRecords("ProductHash");

            DeleteTableRecords("ProductComputer");
            DeleteTableRecords("Product");

            // 'NetworkSoftwarePart' is left over in 8.8, no longer used. 
            DeleteTableRecords("FileInfoInstance");
            DeleteTableRecords("FileInfo");

            //now clear tables in reverse order they are created
            DeleteTableRecords("BoundAdapter");
            DeleteTableRecords("TCP");
            DeleteTableRecords("NetworkSoftware");
            DeleteTableRecords("CustomGroupComputer");
            DeleteTableRecords("CustomGroupQuery");
            DeleteTableRecords("CustomGroupReport");
            DeleteTableRecords("CustomGroupScript");
            DeleteTableRecords("CustomGroupPackage");
            try {
                DeleteTableRecords("CustomGroupVuln");
            } catch {}
            DeleteTableRecords("CustomGroup");

            DeleteTableRecords("Cyvivia");
            DeleteTableRecords("Services");
            DeleteTableRecords("OSAIX");
            DeleteTableRecords("OS95");
            DeleteTableRecords("OS98");
            DeleteTableRecords("OSNT");
            DeleteTableRecords("Operating_System");
            DeleteTableRecords("NetworkAdapter");

            //vulnerabilities
            DeleteTableRecords("CVResults");
            DeleteTableRecords("CVDetected");
            DeleteTableRecords("BehaviorInfo");

            DeleteTableRecords("Computer");
            DeleteTableRecords("Report");
            DeleteTableRecords("QueryFields");
            DeleteTableRecords("QuerySort");
            DeleteTableRecords("Query");
            DeleteTableRecords("Script");
            DeleteTableRecords("CoreConfiguration");
            DeleteTableRecords("RCLog");
        }


        /// <summary>
        /// Removes records from a table.  Used to reset the database to a default state.
        /// </summary>
        /// <param name="table">the table to clear</param>
        static private void DeleteTableRecords(string table)
        {
            try
            {
                _database.ExecuteNonQuery(String.Format("delete {0}", table));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Gets a language name from the registry.  If not found, the default 'ENU'
        /// is returned.
        /// </summary>
        /// <param name="database">the database instance</param>
        /// <param name="stringName">the name of the the string to retrieve</param>
        /// <returns>if found the string is returned, otherwise 'ENU' is returned</returns>
        static private string GetLanguage(CyviViaDatabase database, string stringName)
        {
            RegistryKey rk = null;
            object Value = null;
            string cyvivia = @"Software\CyviVia\ManagementSuite";
            string cyviviaWow = @"Software\Wow6432Node\CyviVia\ManagementSuite";
            
            try
            {
                if (database.CoreName.ToUpper() == Environment.MachineName.ToUpper())
                {
                    rk = Registry.LocalMachine.OpenSubKey(cyvivia);
                    if (rk == null)
                        rk = Registry.LocalMachine.OpenSubKey(cyviviaWow);
                }
                else
                {
                    try
                    {
                        using (RegistryKey hk = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, database.CoreName))
                        {
                            // Try 64 bit OS key
                            rk = hk.OpenSubKey(cyvivia);

                            // If the key was found, but the value wasn't then
                            // Close the 64 bit OS key and try the WoW64 key
                            if (rk != null)
                            {
                                Value = rk.GetValue(stringName);
                                if (Value == null)
                                {
                                    rk.Close();
                                    rk = null;
                                }
                            }

                            // If the 64 bit OS key wasn't found, try the WoW64 key
                            if (rk == null)
                                rk = hk.OpenSubKey(cyviviaWow);
                        }
                    }
                    catch
                    {
                    }
                }

                if (rk != null)
                {
                    Value = rk.GetValue(stringName);
                    rk.Close();
                }
            }
            finally
            {
                if (rk != null)
                    rk.Close();
            }

            if (Value == null)
                return "ENU";
            else
                return Value.ToString();
        }


        /// <summary>
        /// Sets the current Core language
        /// </summary>
        /// <param name="database">the database instance</param>
        static private void SetCurrentLanguageSetting(CyviViaDatabase database)
        {
            database.CurrentLanguage = GetLanguage(database, "CurrentLanguage");
        }


        /// <summary>
        /// Gets the core's previously used language setting.
        /// </summary>
        /// <param name="database">the database instance</param>
        static private void SetPre90LanguageSetting(CyviViaDatabase database)
        {
            database.Pre90CoreLangauge = GetLanguage(database, "LegacyLanguage");
        }
    }

} // namespace CyviVia.ManagementSuite.Database
