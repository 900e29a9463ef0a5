/*
 * Loads four component assemblies from the setup folder, or from the folder holding this assembly,
 * and creates service objects from them by type name, cast to shared interfaces. Each assembly is
 * loaded on first request and kept in a static field for later calls. The database factories also
 * choose which core to connect to. A per-thread override map falls back to a process-wide default,
 * and changing the default clears every override.
 */
using System.Data.OleDb;
using System.Reflection;
using System.Reflection.Emit;
using System.IO;
using System;
using System.Collections.Generic;
using CyviVia.ManagementSuite.Diagnostics;
using System.Threading;

namespace CyviVia.DataServices
{
    public class DBProvider
    {
        private static Assembly _SchemaDll = null;
        private static Assembly _DatabaseDll = null;
        private static Assembly _UpgradeDll = null;
        private static Assembly _SLMDll = null;
        /// <summary>
        /// Read once, when the class is first used; the later default comes only from
        /// SetDefaultCore.
        /// </summary>
        private static string _default_core_name = DbConnection.GetCoreName();
        /// <summary>
        /// Keyed by the Thread object and also used as the lock for the default. Entries go away
        /// only when the default is reset, all at once.
        /// </summary>
        private static Dictionary<Thread, string> _thread_to_core_name = new Dictionary<Thread, string>();

        private static Assembly SchemaDll
        {
            get
            {
                // The first access loads the file and later accesses return the stored assembly.
                if (_SchemaDll == null)
                {
                    _SchemaDll = DBProvider.LoadDLL("CyviVia.DataServices.Schema.dll");
                }
                return _SchemaDll;
            }
        }

        private static Assembly DatabaseDll
        {
            get
            {
                if (_DatabaseDll == null)
                {
                    _DatabaseDll = DBProvider.LoadDLL("CyviVia.DataServices.Database.dll");
                }
                return _DatabaseDll;
            }
        }

        private static Assembly UpgradeDll
        {
            get
            {
                if (_UpgradeDll == null)
                {
                    _UpgradeDll = DBProvider.LoadDLL("CyviVia.DataServices.Upgrade.dll");
                }
                return _UpgradeDll;
            }
        }

        private static Assembly SLMDll
        {
            get
            {
                if (_SLMDll == null)
                {
                    _SLMDll = DBProvider.LoadDLL("CyviVia.DataServices.SLM.dll");
                }
                return _SLMDll;
            }
        }

        private static Assembly LoadDLL(string szDllName)
        {
            try
            {
                string szPath = CyviVia.ManagementSuite.Diagnostics.Utility.SetupPath;
                if (string.IsNullOrEmpty(szPath))
                {
                    // When no setup path is configured, the search falls back to the directory
                    // this assembly was loaded from.
                    szPath = Path.GetDirectoryName(Assembly.GetAssembly(typeof(DBProvider)).CodeBase);
                    // CodeBase is a URI, so the directory string starts with a six-character
                    // "file:\" prefix, which is dropped to leave a plain path.
                    szPath = szPath.Remove(0, 6);
                }
                // Any failure, whether from the path or from the load, is rethrown with the file
                // name so the caller can see which component failed.
                return Assembly.LoadFrom(Path.Combine(szPath, szDllName));
            }
            catch (Exception ex)
            {
                // Highly recommend not using DiagnosticsHelper here as the static constructor might bomb.
                throw new Exception(string.Format("Attempting to load '{0}'.", szDllName), ex);
            }
        }

        public static IComputer GetComputerInstance()
        {
            // Assembly.CreateInstance returns null for an unknown type name, and "as" yields null
            // for a type without the interface. Either way these factories hand back null instead
            // of throwing.
            return DatabaseDll.CreateInstance("CyviVia.DataServices.Database.Computer") as IComputer;
        }

        public static ICoreDbUtil GetCoreDBUtilInstance()
        {
            return DatabaseDll.CreateInstance("CyviVia.DataServices.Database.CoreDbUtil") as ICoreDbUtil;
        }

        public static IDatabase GetDatabaseInstance()
        {
            // Connects to whatever core the calling thread currently resolves to.
            return GetDatabaseInstance(CoreName);
        }

        // Set core_name to empty string to use the default core
        public static IDatabase GetDatabaseInstance(string core_name)
        {
            IDatabase database = DatabaseDll.CreateInstance("CyviVia.DataServices.Database.Database") as IDatabase;

            // Only a non-empty name that differs from the current core is stored, and it is stored
            // as this thread's override. For example, with default "A" and no override, passing
            // "B" maps the thread to "B", so later parameterless calls on that thread also get
            // "B".
            if (!String.IsNullOrEmpty(core_name) && String.Compare(core_name, CoreName) != 0)
                SetThisThreadsCore(core_name);

            // CoreName is read after the override is set, so the connection goes to the requested
            // core.
            database.Connect(CoreName);
            return database;
        }

        public static IDatabase GetDatabaseInstance(OleDbConnection connection, string core_name)
        {
            IDatabase database = DatabaseDll.CreateInstance("CyviVia.DataServices.Database.Database") as IDatabase;
            database.InjectConnection(connection);
            // Unlike the overload above, this leaves the thread map untouched and turns a null
            // name into an empty string.
            database.DeferredConnect(string.IsNullOrEmpty(core_name) ? string.Empty : core_name);
            return database;
        }

        /// <summary>
        /// This also discards every thread's override, because the setter clears the map.
        /// </summary>
        public static void SetDefaultCore(string core_name)
        {
            // Use this call to set the default core to connect to
            CoreName = core_name;
        }

        internal static string CoreName
        {
            get
            {
                string core_name = _default_core_name;
                string this_thread_core_name;

                lock (_thread_to_core_name)
                {
                    // The thread's own entry wins over the default.
                    if (_thread_to_core_name.TryGetValue(Thread.CurrentThread, out this_thread_core_name))
                        core_name = this_thread_core_name;
                }

                return core_name;
            }
            set
            {
                lock (_thread_to_core_name)
                {
                    _default_core_name = value;
                    // Clearing makes every thread fall back to the new default.
                    _thread_to_core_name.Clear();
                }
            }
        }

        internal static void SetThisThreadsCore(string core_name)
        {
            lock (_thread_to_core_name)
            {
                // The indexer replaces any earlier entry for this thread.
                _thread_to_core_name[Thread.CurrentThread] = core_name;
            }
        }

        public static IKeyValue GetKeyValueInstance()
        {
            return DatabaseDll.CreateInstance("CyviVia.DataServices.Database.KeyValue") as IKeyValue;
        }

        public static IQuery GetQueryInstance()
        {
            return DatabaseDll.CreateInstance("CyviVia.DataServices.Database.Query") as IQuery;
        }

        public static ISchema GetSchemaInstance()
        {
            // Schema, upgrade and SLM objects each come from their own assembly, which is loaded
            // on the first such call.
            return SchemaDll.CreateInstance("CyviVia.DataServices.Schema.Schema") as ISchema;
        }

        public static IUpgrade GetUpgradeInstance()
        {
            return UpgradeDll.CreateInstance("CyviVia.DataServices.Upgrade.UpgradeSchema") as IUpgrade;
        }

        public static ITableValue GetTableValueInstance()
        {
            return DatabaseDll.CreateInstance("CyviVia.DataServices.Database.TableValue") as ITableValue;
        }

        public static ISLM GetSLMInstance()
        {
            return SLMDll.CreateInstance("CyviVia.DataServices.SLM.SLM") as ISLM;
        }
    }
}
