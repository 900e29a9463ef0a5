using System;
using Microsoft.Win32;
using System.IO;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.DataServices.Upgrade
{
    /// <summary>
    /// Instances carry only settings: IsRollup is handed to the data transfer and LogPath to the
    /// logger, so both must be set before calling an upgrade method.
    /// </summary>
    public class UpgradeSchema : IUpgrade, IDisposable
    {
        /// <summary>
        /// Created on the first read of Log unless assigned beforehand; the same logger is passed
        /// on to TranslateData and TranslateQuery.
        /// </summary>
        private ILog _log;
        private bool _isRollup = false;
        private string _logPath = "";
        private string _targetLanguage = "";

        // ctor
        public UpgradeSchema()
        {
            
        }

        void IDisposable.Dispose()
        {
            this.Dispose();
        }

        /// <summary>
        /// Holds no unmanaged resources of its own, because the database helpers are disposed
        /// inside the methods that create them; all this does is stop the finalizer from running.
        /// </summary>
        public void Dispose()
        {
            System.GC.SuppressFinalize(this);
        }

        ~UpgradeSchema()
        {
            Dispose();
        }

        public string LogPath
        {
            get { return _logPath; }
            set { _logPath = value; }
        }

        /// <summary>
        /// Builds the logger from LogPath the first time it is read. If LogPath was empty at that
        /// point, it is then filled with a log folder beside the application base, which only
        /// affects later reads of LogPath.
        /// </summary>
        public ILog Log
        {
            get
            {
                if (_log == null)
                {
                    _log = LogForNet.GetLogger("DataServices", LogPath);
                    if (string.IsNullOrEmpty(LogPath))
                    {
                        LogPath = Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ApplicationBase) + @"\log";
                    }
                }
                return _log;
            }
            set { _log = value; }
        }

        public bool IsRollup
        {
            get { return _isRollup; }
            set { _isRollup = value; }
        }

        public string TargetLanguage
        {
            get { return _targetLanguage; }
            set { _targetLanguage = value; }
        }

        /// <summary>
        /// Returns false only when one of the two connections fails to open; once both are open,
        /// the transfer, translation and registry switch run and true is returned.
        /// </summary>
        public bool UpgradeLegacyDBToUnicode(string unicodeConnectionString, string legacyConnectionString, string legacyDBLinkName, string legacyLanguage)
        {
            bool result = true;
            // OraOLEDB connection strings, detected case-insensitively, get ChunkSize=65535
            // appended, with a separating semicolon added if absent. For example,
            // "Provider=OraOLEDB.Oracle;Data Source=X" becomes "Provider=OraOLEDB.Oracle;Data
            // Source=X;ChunkSize=65535". Other providers are left unchanged.
            if (unicodeConnectionString.ToUpper().Contains("ORAOLEDB"))
            {
                if (!unicodeConnectionString.EndsWith(";")) { unicodeConnectionString += ";"; }
                unicodeConnectionString += "ChunkSize=65535";
            }
            if (legacyConnectionString.ToUpper().Contains("ORAOLEDB"))
            {
                if (!legacyConnectionString.EndsWith(";")) { legacyConnectionString += ";"; }
                legacyConnectionString += "ChunkSize=65535";
            }
            IOleDbHelper unicodeDB = new OleDbHelper();
            // Each step runs only while result is still true, so the legacy connection is
            // attempted only after the Unicode one has opened; any failure is logged as fatal and
            // skips the upgrade.
            if (result)
            {
                result = unicodeDB.Initialize(unicodeConnectionString);
                if (!result)
                {
                    Log.Fatal("Can't connect to the new Unicode database");
                }
            }
            IOleDbHelper legacyDB = new OleDbHelper();
            if (result)
            {
                result = legacyDB.Initialize(legacyConnectionString);
                if (!result)
                {
                    Log.Fatal("Can't connect to the legacy 8.8 database");
                }
            }
            if (result)
            {
                // set the link name
                Log.Info("Building a qualified link name");
                unicodeDB.BuildQualifiedLinkName(legacyDBLinkName);

                // set the dest DB collation to that of the unicode database
                unicodeDB.Collation = unicodeDB.Collation;

                // set the link collation to that of the legacy database
                unicodeDB.LinkCollation = legacyDB.Collation;

                // set the timeout
                unicodeDB.Timeout = 14400;
                // The 14400 default is replaced by a Timeout value under the Core key when that
                // value parses as an integer. For example, "600" gives 600, while a value such as
                // "abc" throws inside the try and leaves 14400 in place.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\CyviVia\ManagementSuite\Core");
                if (key != null && key.GetValue("Timeout") != null)
                {
                    try { unicodeDB.Timeout = int.Parse(key.GetValue("Timeout").ToString()); }
                    catch (Exception) { }
                }
                if (key != null) { key.Close(); }

                try
                {
                    DoLegacyUpgrade(unicodeDB, legacyDB, legacyLanguage);
                }
                catch
                {
                    unicodeDB.Dispose();
                    legacyDB.Dispose();
                    throw;
                }
            }
            // Both helpers are disposed on every path, including when a connection failed to open.
            unicodeDB.Dispose();
            legacyDB.Dispose();
            return result;
        }

        /// <summary>
        /// Failures are only logged and the caller gets no result; errors raised during the fix
        /// itself are caught and logged inside TranslateQuery.
        /// </summary>
        public void FixMemoryQueries(string connectionString)
        {
            IOleDbHelper unicodeDB = new OleDbHelper();
            bool success = unicodeDB.Initialize(connectionString);
            if (!success)
            {
                Log.Fatal("Can't connect to the oledb database");
            }
            else
            {
                DoMemoryFix(unicodeDB);
            }
            unicodeDB.Dispose();
        }
        
        #region Dowork

        /// <summary>
        /// All three steps always run, because &amp;= evaluates TranslateQueries even after a
        /// failed transfer, and the registry switch follows regardless. The returned flag is true
        /// only if both the transfer and the translation succeeded.
        /// </summary>
        private bool DoLegacyUpgrade(IOleDbHelper unicodeDB, IOleDbHelper legacyDB, string legacyLanguage)
        {
            bool result = true;

            // transfer the data
            result = TransferData(unicodeDB, legacyDB);

            // translate the queries
            result &= TranslateQueries(unicodeDB, legacyDB.GetLCID(), legacyLanguage);

            // switch the registry entry
            UpgradeRegistry();

            return result;
        }

        /// <summary>
        /// Uses a new TranslateData per call, sharing this logger and the rollup flag, and returns
        /// whatever its Translate reports.
        /// </summary>
        private bool TransferData(IOleDbHelper unicodeDB, IOleDbHelper legacyDB)
        {
            // do the translation
            bool success = false;

            Log.Info("Transferring data from the legacy database the new Unicode database.");
            TranslateData td = new TranslateData();
            td.Log = Log;
            td.IsRollup = IsRollup;

            success = td.Translate(unicodeDB, legacyDB);

            return success;
        }

        /// <summary>
        /// The legacy LCID chooses the language loaded into the translator, while legacyLanguage is
        /// passed through unchanged to each individual translation call.
        /// </summary>
        private bool TranslateQueries(IOleDbHelper unicodeDB, int legacyLCID, string legacyLanguage)
        {
            bool success = false;

            Log.Info("Translating the queries");
            TranslateQuery tq = new TranslateQuery();
            tq.Log = Log;

            success = tq.Translate(unicodeDB, legacyLCID, legacyLanguage);

            return success;
        }

        private void DoMemoryFix(IOleDbHelper db)
        {
            TranslateQuery tq = new TranslateQuery();
            tq.Log = Log;
            tq.FixMemoryQueries(db);
        }

        #endregion

        #region Registry

        /// <summary>
        /// Copies the values under Connections\Unicode onto Connections\Local, then removes the
        /// Unicode subkey only when both the read and the write succeeded. A missing Unicode or
        /// Local key therefore leaves the registry untouched.
        /// </summary>
        private void UpgradeRegistry()
        {
            string rootKey = @"Software\CyviVia\ManagementSuite\Core\Connections";
            object oracle, server, database, user, password, passwordEncrypted, rollup;
            bool readSuccess = ReadRegistry(rootKey, out oracle, out server, out database, out user, out password, out passwordEncrypted, out rollup);
            bool writeSuccess = readSuccess && WriteRegistry(rootKey, oracle, server, database, user, password, passwordEncrypted, rollup);
            if (readSuccess && writeSuccess)
            {
                // finally, delete the Unicode key
                DeleteUnicodeKey(rootKey);
            }
        }

        /// <summary>
        /// Returns false when the Unicode subkey does not exist, and the defaults assigned in that
        /// case are never written because UpgradeRegistry stops at a failed read. When the key
        /// exists, any absent value comes back as null from GetValue.
        /// </summary>
        private bool ReadRegistry(string rootKey, out object oracle, out object server, out object database, out object user, out object password, out object passwordEncrypted, out object rollup)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(rootKey + @"\Unicode");
            oracle = key == null ? "false" : key.GetValue("IsOracle");
            server = key == null ? "" : key.GetValue("Server");
            database = key == null ? "" : key.GetValue("Database");
            user = key == null ? "" : key.GetValue("User");
            password = key == null ? null : key.GetValue("Password");
            passwordEncrypted = key == null ? 0 : key.GetValue("PWD Encrypted");
            rollup = key == null ? 0 : key.GetValue("Rollup");
            if (key != null) { key.Close(); }
            return (key != null);
        }

        /// <summary>
        /// Null values fall back to defaults before writing: a null password is stored as empty
        /// text with its encrypted flag forced to 1, and a missing IsOracle or Rollup becomes 0.
        /// Returns false when the Local subkey does not exist.
        /// </summary>
        private bool WriteRegistry(string rootKey, object oracle, object server, object database, object user, object password, object passwordEncrypted, object rollup)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(rootKey + @"\Local", RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (key != null)
            {
                key.SetValue("IsOracle", oracle == null ? 0 : oracle);
                key.SetValue("Server", server == null ? "" : server);
                key.SetValue("Database", database == null ? "" : database);
                key.SetValue("User", user == null ? "" : user);
                key.SetValue("Password", password == null ? "" : password);
                key.SetValue("PWD Encrypted", password == null ? 1 : passwordEncrypted);
                key.SetValue("Rollup", rollup == null ? 0 : rollup);
                key.Close();
            }
            return (key != null);
        }

        /// <summary>
        /// Removes the whole Unicode subtree under Connections. DeleteSubKeyTree throws if that
        /// subkey is absent, but UpgradeRegistry only calls this after ReadRegistry has found it.
        /// </summary>
        private void DeleteUnicodeKey(string rootKey)
        {
            Log.Info("Opening Core\\Connections\\Local key");
            RegistryKey key = Registry.LocalMachine.OpenSubKey(rootKey, RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (key != null)
            {
                Log.Info("Deleting Unicode key");
                key.DeleteSubKeyTree("Unicode");
                key.Close();
            }
        }

        #endregion
    }
}
