/*
 * Copies every table of a legacy database into an empty Unicode target on SQL Server or Oracle
 * through OLE DB helpers, after first repairing known data problems in the source. Translate
 * drives one fixed sequence. It clears orphaned queries, reads table lists from both databases and
 * loads the exclusion and large-table lists from XML files beside the assembly. It then creates
 * source-only custom tables in the target, builds a statement list per table, empties the target,
 * transfers each table, fills binary columns row by row and applies follow-up updates. The
 * statement lists carry a marker string that the transfer loops interpret instead of executing,
 * and the binary-column queue is filled while statements are built but read only after the
 * transfer. The OleDBHelper setter must run before anything touches Schema, because it opens the
 * schema connection that Dispose releases at the end.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Reflection;
using System.Xml;
using CyviVia.ManagementSuite.Diagnostics;
using Microsoft.Win32;
using System.Text;
using System.Collections.Generic;
using System.Data.OleDb;

namespace CyviVia.DataServices.Upgrade
{
    /// <summary>
    /// Holds per-run state: the target and source helpers, the exclusion and big-table sets, and
    /// the pending binary columns. All of it is set up inside Translate, but Log must be assigned
    /// before Translate is called because every step writes to it.
    /// </summary>
    class TranslateData
    {
        /// <summary>
        /// Copied from the target helper at the start of Translate and used to pick Oracle or SQL
        /// Server syntax while statements are generated; the transfer loops read
        /// OleDBHelper.IsOracle directly instead.
        /// </summary>
        private bool _isOracle = false;
        private ISchema _schema;
        private IOleDbHelper _oleDbHelper;
        private IOleDbHelper _oleDbHelperLegacyDB;
        private ILog _log;
        /// <summary>
        /// Set by the caller before Translate; it changes which exclusion entries apply in
        /// LoadExcludedTables and whether MoveBehaviorInfo runs.
        /// </summary>
        private bool _isRollup = false;
        /// <summary>
        /// Keys are upper-case table names. A value of true skips the table both when creating
        /// custom tables and when deleting or transferring data, while false keeps the table in the
        /// run even though it is listed.
        /// </summary>
        private Dictionary<string, bool> _excludedTables;
        /// <summary>
        /// Upper-case names of the tables that UpgradeBigTable copies in identity ranges rather
        /// than in one statement.
        /// </summary>
        private HashSet<string> _bigTables;

        /// <summary>
        /// Filled with ImageLongRawTable entries while BuildUpgradeSQL runs and drained by
        /// UpgradeBinaryColumnsFromList after TransferData, because those columns are left out of
        /// the bulk INSERT and can only be written once the rows exist.
        /// </summary>
        private ArrayList _ImageLongRawTables = new ArrayList();

        #region Constructor

        public TranslateData()
        {
        }

        /// <summary>
        /// Releases only the target schema object; legacy schema instances are disposed where they
        /// are created. Setting the field to null makes a second call do nothing.
        /// </summary>
        private void Dispose()
        {
            if (_schema != null)
            {
                _schema.Dispose();
                _schema = null;
            }
        }
        #endregion

        #region Override properties
        private bool IsOracle
        {
            get { return _isOracle; }
            set { _isOracle = value; }
        }

        /// <summary>
        /// Assigning the target helper also creates and connects the schema object used by
        /// GetAllTableDependencies, HasIdentity and ResetOracleSequence, so it must be assigned
        /// before any of those run. Each assignment replaces the previous schema object without
        /// disposing it.
        /// </summary>
        private IOleDbHelper OleDBHelper
        {
            get { return _oleDbHelper; }
            set
            {
                _oleDbHelper = value;
                _schema = DBProvider.GetSchemaInstance();
                _schema.InitializeConnection(_oleDbHelper.ConnectionString);
            }
        }

        private IOleDbHelper OleDBHelperLegacyDB
        {
            get { return _oleDbHelperLegacyDB; }
            set { _oleDbHelperLegacyDB = value; }
        }

        private ISchema Schema
        {
            get { return _schema; }
        }

        public ILog Log
        {
            get { return _log; }
            set { _log = value; }
        }

        public bool IsRollup
        {
            get { return _isRollup; }
            set { _isRollup = value; }
        }

        private Dictionary<string, bool> ExcludedTables
        {
            get { return _excludedTables; }
            set { _excludedTables = value; }
        }

        private HashSet<string> BigTables
        {
            get { return _bigTables; }
            set { _bigTables = value; }
        }

        #endregion

        /// <summary>
        /// The lookup ignores case for the caller because both the stored names and the argument
        /// are upper-cased; for example "computer" matches an entry written as "Computer" in
        /// LargeTables.xml.
        /// </summary>
        private bool IsBigTable(string tableName)
        {
            if (!BigTables.Contains(tableName.ToUpper()))
                return false;

            return true;
        }

        #region Public
        /// <summary>
        /// Returns false when any ordinary transfer statement fails. Those failures are logged and
        /// the run continues, while failures in the later follow-up steps do not affect the result.
        /// An exception from a step without its own handler leaves this method before Dispose runs.
        /// </summary>
        public bool Translate(IOleDbHelper unicodeDB, IOleDbHelper legacyDB)
        {
            bool success = true;

            IsOracle = unicodeDB.IsOracle;
            OleDBHelper = unicodeDB;
            OleDBHelperLegacyDB = legacyDB;

            Log.Info("Check for orphaned queries");
            // Runs against the source database, so the deleted queries and their dependent rows
            // are already gone when the copy statements read it.
            RemoveAllOrphanedQueries(legacyDB);

            Log.Info("Get the list of all the tables in the pre-9.0 database");
            // This list decides which custom tables are created and whether AMP_TENANT is present;
            // it is read through a short-lived schema object on the legacy connection.
            ArrayList all88Tables = GetListOfLegacyTablesByDependency(legacyDB);
            Log.Info("Get the list of all the tables in the database");
            // Read before CreateMissing90Tables, so it lists only the tables the target already
            // had; the newly created custom tables reach GenerateSQLForTables through newTables
            // instead.
            DataTable dtTables = GetListOfTables();

            // get the list of tables to exclude
            LoadExcludedTables();
            // LoadExcludedTables must come before HandleAMP, which adds to the dictionary it
            // builds. Both lists must be loaded before any step that calls ShouldIgnoreTable or
            // IsBigTable.
            LoadBigTables();
            HandleAMP(all88Tables);

            Log.Info("Creating customer defined pre-9.0 tables in the 9.0 database");
            Dictionary<string, int> newTables = CreateMissing90Tables(unicodeDB, legacyDB, all88Tables, dtTables);

            Log.Info("Generating the transfer SQL");
            Dictionary<string, ArrayList> tableSQL = GenerateSQLForTables(dtTables, newTables);

            Log.Info("Building a table dependency list");
            ArrayList dependencies = GetAllTableDependencies();

            Log.Info("Remove all the existing data from the Unicode database so we can make sure we keep all the identity columns consistent");
            // Runs after the dependency list is built and before any insert; METASYSTEMS and
            // tables excluded with a true value keep their rows.
            RemoveExistingData(dependencies);

            Log.Info("Tweak software");
            // These repairs change the source database, so they must run before TransferData reads
            // it. Each call merges rows stored under the first file name into matching rows stored
            // under the second.
            UpdateSourceSoftware(legacyDB, "FILEINFO", "OBCLNT³2.EXE", "OBCLNT32.EXE");
            UpdateSourceSoftware(legacyDB, "FILEINFO", "ÆGIS.VSHOST.EXE", "AEGIS.VSHOST.EXE");

            Log.Info("Tweak agent behavior");
            UpdateAgentBehavior(legacyDB);

            Log.Info("Tweak vulnerability revision");
            UpdateVulnerabilityRevision(legacyDB);

            Log.Info("Tweak Storage cards");
            // Renames the identity columns of the two storage card tables in the source schema
            // before the data is read.
            UpdateStorageCards(legacyDB);

            Log.Info("Transfer the data");
            // The only step whose outcome feeds the return value.
            success = TransferData(tableSQL, dependencies);

            Log.Info("Upgrading tables with IMAGE or LONG RAW type columns");
            // Must follow TransferData, because each binary value is written with an UPDATE keyed
            // on the identity column, and that UPDATE matches nothing until the row has been
            // inserted.
            UpgradeBinaryColumnsFromList();

            Log.Info("UpgradeVirtualHost");
            UpgradeVirtualHost();
            // MoveBehaviorInfo inserts a second set of BEHAVIORINFO rows with rewritten identity
            // values; it only runs for a rollup.
            if (IsRollup)
            {
                Log.Info("MoveBehaviorInfo");
                MoveBehaviorInfo(legacyDB);
            }
            Log.Info("UpgradeKeyValueCoreSettings");
            // The remaining steps adjust rows that TransferData inserted into the target, so they
            // must stay after it.
            UpgradeKeyValueCoreSettings(legacyDB);
            Log.Info("UpgradeLDTask");
            UpgradeLDTask();
            Log.Info("UpgradeSLMLicensing");
            UpgradeSLMLicensing();
            Log.Info("UpgradeSLMCustomGroups");
            UpgradeSLMCustomGroups();
            Log.Info("Upgrade the Package.Uninstall_Idn column");
            UpgradeUninstallID();
            Log.Info("Upgrade the Memory from KB to MB");
            UpgradeMemoryColumnsToMB();
            Log.Info("Upgrade the SLM discovered flag in the Product table");
            UpgradeSLMDiscovered();
            Log.Info("Upgrade the LPM_Data table and change the name of the web service");
            UpgradeLPMData();
            Log.Info("Upgrade the DeviceGroupInfo table");
            UpgradeDeviceGroupInfo();

            Log.Info("90 Transfer finished");

            // Releases the target schema opened by the OleDBHelper setter; this is skipped when an
            // earlier step throws.
            Dispose();

            return success;
        }
        #endregion

        #region Excluded tables
        /// <summary>
        /// Builds the exclusion map from Exclude90Upgrade.xml in the assembly folder, and a missing
        /// file leaves an empty map so no table is excluded. Each excludedTables/exclude element
        /// needs a non-empty tableName. Outside a rollup, a rollupOnly value of exactly "1" stores
        /// false, so that table is then treated as not excluded. Dictionary.Add throws when two
        /// entries differ only by case.
        /// </summary>
        private void LoadExcludedTables()
        {
            Dictionary<string, bool> excludedTables = new Dictionary<string, bool>();
            string xmlFile = string.Format("{0}\\Exclude90Upgrade.xml", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            if (File.Exists(xmlFile))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(xmlFile);
                XmlNodeList exludeNodes = xmlDoc.SelectNodes("excludedTables/exclude");

                XmlAttribute attribute;
                XmlAttribute rollupAttribute;
                bool tableToUpgrade;
                foreach (XmlNode excludeNode in exludeNodes)
                {
                    attribute = excludeNode.Attributes["tableName"];
                    rollupAttribute = excludeNode.Attributes["rollupOnly"];
                    if (attribute != null && attribute.Value.Length > 0)
                    {
                        tableToUpgrade = true;
                        // Example: tableName="LOGTABLE" with rollupOnly="1" stores LOGTABLE=false
                        // when IsRollup is false and LOGTABLE=true during a rollup; without
                        // rollupOnly the value is always true.
                        if( !IsRollup && rollupAttribute != null && rollupAttribute.Value.Length>0 &&  rollupAttribute.Value.Equals("1"))
                        {
                            tableToUpgrade = false;
                        }
                        excludedTables.Add(attribute.Value.ToUpper(), tableToUpgrade);
                    }
                }
            }
            else
            {
                Log.Info("Exclude90Upgrade.xml doesn't exist");
            }
            ExcludedTables = excludedTables;
        }

        /// <summary>
        /// Reads LargeTables.xml from the assembly folder into an upper-case set. Entries with a
        /// missing or empty tableName are skipped and duplicates collapse. A missing file leaves
        /// the set empty, so every table is copied in one statement.
        /// </summary>
        private void LoadBigTables()
        {
            HashSet<string> bigTables = new HashSet<string>();
            string xmlFile = string.Format("{0}\\LargeTables.xml", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            if (File.Exists(xmlFile))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(xmlFile);
                XmlNodeList tableNodes = xmlDoc.SelectNodes("tablesWithLotsOfRows/table");

                XmlAttribute attribute;
                foreach (XmlNode node in tableNodes)
                {
                    attribute = node.Attributes["tableName"];
                    if (attribute != null && attribute.Value.Length > 0)
                    {
                        bigTables.Add(attribute.Value.ToUpper());
                    }
                }
            }
            else
            {
                Log.Info("LargeTables.xml doesn't exist");
            }
            BigTables = bigTables;
        }

        #endregion

        #region Table info for target database
        /// <summary>
        /// Asks the OLE DB provider for the tables owned by the target schema owner, with the
        /// catalog left open. Each row carries TABLE_NAME, which GetExtra88Tables and
        /// GenerateSQLForTables read.
        /// </summary>
        private DataTable GetListOfTables()
        {
            return OleDBHelper.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new Object[] { null, OleDBHelper.SchemaOwner });
        }

        #endregion

        #region Table info for source database
        /// <summary>
        /// Opens a separate schema object on the source connection and disposes it after reading,
        /// so Translate's target schema is not touched. The returned list keeps whatever dependency
        /// order GetTableDependencies produces.
        /// </summary>
        private ArrayList GetListOfLegacyTablesByDependency(IOleDbHelper legacyDB)
        {
            ISchema legacySchema = DBProvider.GetSchemaInstance();
            legacySchema.InitializeConnection(legacyDB.ConnectionString);
            ArrayList tables = legacySchema.GetTableDependencies();
            legacySchema.Dispose();
            return tables;
        }
        #endregion

        #region PreProcessing
        /// <summary>
        /// Deletes, in the source, every query whose CONSOLEUSER_IDN matches no CONSOLEUSER row,
        /// together with its custom group membership, sort and field rows. The QUERY delete must
        /// come last. Each statement finds the orphans by re-running the join against QUERY, so
        /// deleting QUERY first would leave the child rows unmatched and undeleted.
        /// </summary>
        private void RemoveAllOrphanedQueries(IOleDbHelper legacyDB)
        {
            legacyDB.ExecuteNonQuery("DELETE FROM CUSTOMGROUPQUERY WHERE MEMBER_IDN IN (SELECT DISTINCT a.QUERY_IDN FROM QUERY a LEFT OUTER JOIN CONSOLEUSER b ON a.CONSOLEUSER_IDN = b.CONSOLEUSER_IDN WHERE b.CONSOLEUSER_IDN IS NULL)");
            legacyDB.ExecuteNonQuery("DELETE FROM QUERYSORT WHERE QUERY_IDN IN (SELECT DISTINCT a.QUERY_IDN FROM QUERY a LEFT OUTER JOIN CONSOLEUSER b ON a.CONSOLEUSER_IDN = b.CONSOLEUSER_IDN WHERE b.CONSOLEUSER_IDN IS NULL)");
            legacyDB.ExecuteNonQuery("DELETE FROM QUERYFIELDS WHERE QUERY_IDN IN (SELECT DISTINCT a.QUERY_IDN FROM QUERY a LEFT OUTER JOIN CONSOLEUSER b ON a.CONSOLEUSER_IDN = b.CONSOLEUSER_IDN WHERE b.CONSOLEUSER_IDN IS NULL)");
            legacyDB.ExecuteNonQuery("DELETE FROM QUERY WHERE QUERY_IDN IN (SELECT DISTINCT a.QUERY_IDN FROM QUERY a LEFT OUTER JOIN CONSOLEUSER b ON a.CONSOLEUSER_IDN = b.CONSOLEUSER_IDN WHERE b.CONSOLEUSER_IDN IS NULL)");
        }

        /// <summary>
        /// Both renames run on a fresh schema connection to the source. Afterwards the identity
        /// column of STORAGECARD is STORAGECARD_IDN and that of STORAGECARDS is STORAGECARDS_IDN,
        /// the two names having swapped between the tables.
        /// </summary>
        private static void UpdateStorageCards(IOleDbHelper legacyDB)
        {
            ISchema legacySchema = DBProvider.GetSchemaInstance();
            legacySchema.InitializeConnection(legacyDB.ConnectionString);
            legacySchema.RenameColumn("STORAGECARD", "STORAGECARDS_IDN", "STORAGECARD_IDN");
            legacySchema.RenameColumn("STORAGECARDS", "STORAGECARD_IDN", "STORAGECARDS_IDN");
            legacySchema.Dispose();
        }
        #endregion

        #region Extra 88 Tables

        // these are tables that are created by the customer and we may or may not have schemas for them in core 90
        private Dictionary<string, int> CreateMissing90Tables(IOleDbHelper unicodeDB, IOleDbHelper legacyDB, ArrayList all88Tables, DataTable dtTables)
        {
            // The returned map is also the list of custom tables that GenerateSQLForTables adds on
            // top of the target's own tables; its int values are always 1.
            Dictionary<string, int> extra88TablesInDB = GetExtra88Tables(all88Tables, dtTables);
            CreateExtraTables(unicodeDB, legacyDB, extra88TablesInDB);
            return extra88TablesInDB;
        }
        
        /// <summary>
        /// Returns the pre-9.0 tables that do not exist in the 9.0 database
        /// </summary>
        /// <param name="all88Tables"></param>
        /// <param name="dt90Tables"></param>
        /// <returns></returns>
        private Dictionary<string, int> GetExtra88Tables(ArrayList all88Tables, DataTable dt90Tables)
        {
            // Starts from every source table that is not filtered out, then strips the names that
            // already exist in the target. A table is filtered out by a true exclusion entry, by a
            // name starting with BIN$ on Oracle, or by a name starting with AM_ or TOAD_ on either
            // platform. Names are compared upper-case, and Add throws if two source tables differ
            // only by case.
            Dictionary<string, int> extra88Tables = new Dictionary<string, int>();

            // all the pre-9.0 tables stored in our ArrayList
            for (int i = all88Tables.Count - 1; i >= 0; i--)
            {
                string preTableName = all88Tables[i].ToString();
                bool ignoreTable = false;
                // TryGetValue leaves ignoreTable false for unlisted tables, so only entries whose
                // value is true drop a table here.
                ExcludedTables.TryGetValue(preTableName.ToUpper(), out ignoreTable);
                if (!ignoreTable && IsOracle && preTableName.ToUpper().StartsWith("BIN$"))
                {
                    // skip Oracle temporary recycling tables
                    ignoreTable = true;
                }
                
                if (preTableName.ToUpper().StartsWith("AM_")
                    || preTableName.ToUpper().StartsWith("TOAD_"))
                {
                    ignoreTable = true;
                }
                if (!ignoreTable)
                {
                    extra88Tables.Add(preTableName.ToUpper(), 1);
                }
            }

            // all the 9.0 tables stored in a DataTable
            // remove the 9.0 tables from the pre-9.0 list, what we're left with
            // is the extra pre-9.0 tables
            string dtTableName;
            foreach (DataRow dr in dt90Tables.Rows)
            {
                // Example: source tables COMPUTER and MYTABLE, with COMPUTER present in the
                // target, leave only MYTABLE, which CreateExtraTables then builds.
                dtTableName = dr["TABLE_NAME"].ToString().ToUpper();
                if (extra88Tables.ContainsKey(dtTableName))
                    extra88Tables.Remove(dtTableName);
            }
            return extra88Tables;
        }

        /// <summary>
        /// Builds each custom table in the target from its source definition, running every
        /// statement SchemaGeneration returns in order. A failing statement throws and stops
        /// Translate, since nothing here catches it.
        /// </summary>
        private void CreateExtraTables(IOleDbHelper unicodeDB, IOleDbHelper legacyDB, Dictionary<string, int> extra88Tables)
        {
            Dictionary<string, int>.Enumerator tablesEnum = extra88Tables.GetEnumerator();
            SchemaGeneration schemaGen = new SchemaGeneration();
            while (tablesEnum.MoveNext())
            {
                string tableName = tablesEnum.Current.Key;
                Log.Info(string.Format("Creating custom table: {0}", tableName));
                ArrayList tableSQL = schemaGen.GetCreateTableSQL(legacyDB, tableName);
                foreach (string sql in tableSQL)
                {
                    unicodeDB.ExecuteNonQuery(sql);
                }
            }
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Generates a list of SQL commands to transfer the data from 88 to 9.0
        /// </summary>
        /// <param name="dtTables"></param>
        /// <param name="new90Tables"></param>
        /// <returns></returns>
        private Dictionary<string, ArrayList> GenerateSQLForTables(DataTable dtTables, Dictionary<string, int> new90Tables)
        {
            // Maps each upper-case table name to its statement list, first for the target's
            // existing tables and then for the newly created custom tables. Tables with no
            // statements are left out, so TransferData skips them. The two passes do not overlap
            // because newTables holds only names missing from dtTables.
            Dictionary<string, ArrayList> tableSQL = new Dictionary<string, ArrayList>();
            foreach (DataRow dr in dtTables.Rows)
            {
                string tableName = dr["TABLE_NAME"].ToString().ToUpper();
                Log.Info(string.Format("Generating the SQL for table {0}", tableName));
                ArrayList upgradeSQL = GetUpgradeSQL(tableName);
                if (upgradeSQL.Count > 0)
                {
                    tableSQL.Add(tableName, upgradeSQL);
                }
            }

            // now do the new tables
            Dictionary<string, int>.Enumerator tableEnum = new90Tables.GetEnumerator();
            while (tableEnum.MoveNext())
            {
                Log.Info(string.Format("Generating the SQL for table {0}", tableEnum.Current.Key));
                ArrayList upgradeSQL = GetUpgradeSQL(tableEnum.Current.Key);
                if (upgradeSQL.Count > 0)
                {
                    tableSQL.Add(tableEnum.Current.Key, upgradeSQL);
                }
            }
            return tableSQL;
        }

        /// <summary>
        /// Create a list of strings that contain SQL parts to create the upgrade SQL
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private ArrayList GetUpgradeSQL(string tableName)
        {
            // GetCommonColumnsWithLink supplies the columns to copy, with their target and source
            // types and lengths. A null result gives an empty list, and the table is then not
            // transferred.
            ArrayList retVal = new ArrayList();
            DataTable dtColumns = (DataTable)OleDBHelper.GetCommonColumnsWithLink(tableName);
            if (dtColumns != null)
            {
                retVal = BuildUpgradeSQL(tableName, dtColumns);
            }

            return retVal;
        }

        /// <summary>
        /// Find out if a tableName can be upgraded return the SQL bits needed if it can
        /// </summary>
        /// <param name="tableName"></param>
        private ArrayList BuildUpgradeSQL(string tableName, DataTable dtColumns)
        {
            // Turns the column rows into an ordered list of statements for TransferData: columns
            // are selected first, then a wrapper is chosen by identity and platform. LONG RAW and
            // IMAGE source columns are kept out of the INSERT and queued for
            // UpgradeBinaryColumnsFromList, special-case columns are dropped, and CLOB source
            // columns are held back for later UPDATEs. The list stays empty when no column remains
            // for the SELECT.
            string retVal = "";
            string selectCols = "";
            string forCols = "";
            string idColName = "";
            string fullSelectCols = "";
            ArrayList retArray = new ArrayList();
            ArrayList clobRetArray = new ArrayList();
            bool shouldQuoteString = false, forColsHaveOracle = false;
            // idColName is also the key used for the queued binary columns and the CLOB updates,
            // so a table without an identity column gets an empty key there.
            bool hasIdentity = HasIdentity(tableName, out idColName);
            string modifyTable = "";
            string modifyColumn = "";

            // For some reason these two need to be modified before they will insert.
            if (tableName.Equals("LPM_DATA"))
            {
                // The named column is made nullable before the insert and NOT NULL again
                // afterwards, but only in the Oracle identity branch below.
                modifyTable = tableName;
                modifyColumn = "FIELDCONTEXT";
            }
            else if (tableName.Equals("ACTIVEDIRECTORY"))
            {
                modifyTable = tableName;
                modifyColumn = "SECUREDATA";
            }


            foreach (DataRow dr in dtColumns.Rows)
            {
                string columnName = dr["COLUMN_NAME"].ToString().ToUpper();
                string columnType = dr["DATA_TYPE"].ToString().ToUpper();
                int columnLength = Convert.ToInt32(dr["COLUMN_LENGTH"]);
                string sourceType = dr["SOURCE_TYPE"].ToString().ToUpper();
                int sourceLength = Convert.ToInt32(dr["SOURCE_LENGTH"]);

                // Both checks look at the source type, so a binary source column is queued even
                // when the target type differs. convertToString is set when the target is NVARCHAR
                // or CLOB, and the bytes are then written as UTF-8 text.
                if (sourceType.ToUpper().Equals("LONG RAW") || sourceType.ToUpper().Equals("IMAGE"))
                {
                    if (idColName == "" && tableName == "PROV_SWD_SNIPPET")
                    {
                        // Special override for the rolled-up PROV_SWD_SNIPPET table which does not have an IDN column.
                        idColName = "PROV_ACTION_DEF_IDN";
                    }

                    bool convertToString = (columnType.ToUpper().Equals("NVARCHAR") || columnType.ToUpper().Equals("CLOB"));
                    // One entry is queued per binary column, so a table with two such columns is
                    // updated row by row twice.
                    ImageLongRawTable imageLongRawTable = new ImageLongRawTable(tableName, idColName, columnName, convertToString);
                    _ImageLongRawTables.Add(imageLongRawTable);
                }
                else if (IsSpecialCaseColumn(tableName, columnName))
                {
                    // columns that we handle in special ways
                    Log.Info("IsSpecialCaseColumn() is skipping: " + tableName + " - " + columnName);

                    // don't reference the column otherwise we break our idea of how many columns
                    // exist in the SQL statements
                }
                else
                {
                    // only LONG RAW columns are in this bucket now
                    if (columnType.Equals("LONG RAW"))
                    {
                        forColsHaveOracle = true;
                    }

                    // handle Clobs here
                    if (sourceType.Equals("CLOB"))
                    {
                        // CLOB columns never enter selectCols or forCols, which keeps the INSERT's
                        // column list and the SELECT list the same length.
                        clobRetArray.Add(columnName);
                    }
                    else
                    {
                        // selectCols, forCols and fullSelectCols grow in step, so position n in
                        // each list refers to the same column.
                        if (selectCols.Length > 0)
                        {
                            selectCols += ", ";
                            forCols += ", ";
                            fullSelectCols += ", ";
                        }
                        selectCols += GetColumnUpgradeSQL(tableName, columnName, columnType, columnLength, sourceLength, out shouldQuoteString);
                        forCols += columnName;
                        // Builds a piece of a PL/SQL string literal that splices the fetched value
                        // into the dynamic INSERT. With shouldQuoteString the piece for NAME is
                        // q''[' || rc.NAME || ']'', which becomes q'[value]' in the executed text,
                        // so embedded quotes need no escaping. Other columns get ''' || rc.X ||
                        // ''' and end up as 'value'.
                        fullSelectCols += string.Format("{1} || rc.{0} || {2}", columnName, shouldQuoteString ? "q''['" : "'''", shouldQuoteString ? "']''" : "'''");
                    }
                }
            }
            if (selectCols.Length > 0)
            {
                // The source alias a is what later suffixes rely on: joins and WHERE clauses
                // reference it, and UpgradeBigTable and ParseOracleSQL search for the text " a" to
                // insert identity ranges.
                retVal = string.Format("INSERT INTO {2} ({3}) SELECT {0} FROM {1} a", selectCols, OleDBHelper.ApplyLinkToTable(tableName), tableName, forCols);

                // delete any records with an invalid foreign key, for example in 9.0 (rollup1) we removed the DELIVERY_IDN 
                // foreign key from the SWDPACKAGELOG and we have no reference to anything but the SWDPACKAGE table.
                // Only one or the other of these clauses will execute
                // AN exception to this rule is the CLIENTSECSOL table. This table is a base table, but still has the IDN field and a sequence.
                // Transfering data from the CLIENTSECSOL in 8.8 to the 9.0 table needs to keep the IDN.
                if (hasIdentity && !tableName.ToLower().Equals("clientsecsol"))
                {
                    // if we are transferring any information to these tables it is from the same source table so don't worry about duplicates
                    if (tableName.Equals("BEHAVIORINFO"))
                    {
                        // The LEFT OUTER JOIN with IS NOT NULL acts as an inner join on the linked
                        // source table, so a row whose COMPUTER_IDN has no COMPUTER row is not
                        // copied; the CUSTOMGROUPVULN clause does the same against CUSTOMGROUP.
                        retVal += string.Format(" LEFT OUTER JOIN {0} b ON a.COMPUTER_IDN = b.COMPUTER_IDN WHERE b.COMPUTER_IDN IS NOT NULL", OleDBHelper.ApplyLinkToTable("COMPUTER"));
                    }
                    else if (tableName.Equals("CUSTOMGROUPVULN"))
                    {
                        retVal += string.Format(" LEFT OUTER JOIN {0} b ON a.CUSTOMGROUP_IDN = b.CUSTOMGROUP_IDN WHERE b.CUSTOMGROUP_IDN IS NOT NULL", OleDBHelper.ApplyLinkToTable("CUSTOMGROUP"));
                    }
                    else if (tableName.Equals("METASYSTEMS"))
                    {
                        // a were getting the system_idn while doing the archiving because this row exists in the 88 metadatabase
                        // because ADHOC
                        retVal += " WHERE a.SYSTEM_IDN > 0";
                    }

                    // On Oracle the table's trigger is disabled for the duration of the copy, and
                    // the sequence is rebuilt from the new maximum before the trigger is enabled
                    // again. Example: COMPUTER uses trigger COMPUTERBI, while AMP_TENANT uses
                    // S1AMP_TENANT.
                    if (IsOracle)
                    {
                        string triggerName;
                        if (tableName.StartsWith("AMP_"))
                        {
                            triggerName = string.Format("S1{0}", tableName);
                        }
                        else
                        {
                            triggerName = string.Format("{0}BI", tableName);
                        }

                        retArray.Add(string.Format("ALTER TRIGGER {0} DISABLE", triggerName));
                        

                        if (modifyColumn != "")
                        {
                            retArray.Add(string.Format("ALTER TABLE {0} MODIFY ({1} NULL)", modifyTable, modifyColumn));
                        }

                        // When a target column is LONG RAW, the copy is rewritten as a PL/SQL
                        // cursor loop. The loop inserts each fetched row through EXECUTE IMMEDIATE
                        // with its values spliced in as literals and commits once at the end.
                        if (forColsHaveOracle)
                        {
                            retVal = string.Format("DECLARE CURSOR c IS SELECT {0} FROM {1} a; rc c%ROWTYPE; BEGIN OPEN c; LOOP FETCH c INTO rc; EXIT WHEN c%NOTFOUND; EXECUTE IMMEDIATE 'INSERT INTO {2} ({3}) VALUES({4})'; END LOOP; COMMIT; END;", selectCols, OleDBHelper.ApplyLinkToTable(tableName), tableName, forCols, fullSelectCols);
                        }

                        retArray.Add(retVal);
                        foreach (string clobColumn in clobRetArray)
                        {
                            // Each CLOB column is copied after the insert by matching rows on the
                            // identity column, then rewritten with CONVERT to UTF8; with two CLOB
                            // columns, four UPDATEs follow the INSERT in order.
                            retVal = string.Format("UPDATE {0} a SET {1} = (SELECT {1} FROM {2} b WHERE a.{3} = b.{3})", tableName, clobColumn, OleDBHelper.ApplyLinkToTable(tableName), idColName);
                            retArray.Add(retVal);
                            retVal = string.Format("UPDATE {0} SET {1} = CONVERT({1}, 'UTF8')", tableName, clobColumn);
                            retArray.Add(retVal);
                        }

                        if (modifyColumn != "")
                        {
                            retArray.Add(string.Format("ALTER TABLE {0} MODIFY ({1} NOT NULL)", modifyTable, modifyColumn));
                        }

                        // Not SQL: TransferData and ParseOracleSQL recognise this exact text and
                        // call ResetOracleSequence instead of executing it. It sits before the
                        // trigger is re-enabled, so the sequence already starts past the copied
                        // values when inserts resume.
                        retArray.Add("RESET ORACLE SEQUENCE");
                        retArray.Add(string.Format("ALTER TRIGGER {0} ENABLE", triggerName));
                    }
                    else
                    {
                        // SQL Server runs the whole table as one batch: identity insert on, copy,
                        // identity insert off, then DBCC CHECKIDENT RESEED to 1 followed by a
                        // plain RESEED. The plain RESEED moves the identity to the highest copied
                        // value when that is above the current one. Example: after values up to
                        // 500 are copied, the next generated value is 501.
                        retVal = string.Format("SET IDENTITY_INSERT {0} ON; {1}; SET IDENTITY_INSERT {0} OFF; DBCC CHECKIDENT (N'{0}', RESEED, 1); DBCC CHECKIDENT (N'{0}', RESEED)",
                            tableName, retVal, idColName);
                        retArray.Add(retVal);
                    }
                }
                else
                {
                    // Tables without an identity column, and CLIENTSECSOL, get the plain INSERT
                    // ... SELECT, or the cursor loop on Oracle, with no trigger, sequence or
                    // identity handling.
                    if (IsOracle)
                    {
                        if (forColsHaveOracle)
                        {
                            retVal = string.Format("DECLARE CURSOR c IS SELECT {0} FROM {1} a; rc c%ROWTYPE; BEGIN OPEN c; LOOP FETCH c INTO rc; EXIT WHEN c%NOTFOUND; EXECUTE IMMEDIATE 'INSERT INTO {2} ({3}) VALUES({4})'; END LOOP; COMMIT; END;", selectCols, OleDBHelper.ApplyLinkToTable(tableName), tableName, forCols, fullSelectCols);
                        }
                    }
                    retArray.Add(retVal);
                }
            }
            return retArray;
        }

        /// <summary>
        /// Only VIRTUALHOST.X509_CERTIFICATE is special. It is left out of the statements and
        /// filled later by UpgradeVirtualHost.
        /// </summary>
        private bool IsSpecialCaseColumn(string tableName, string columnName)
        {
            bool specialCase = false;
            switch (tableName)
            {
                case "VIRTUALHOST":
                    if (columnName.Equals("X509_CERTIFICATE"))
                        specialCase = true;
                    break;
            }
            return specialCase;
        }
        /// <summary>
        /// Non-string columns pass through as a.COLUMN, and string types go to the platform
        /// formatter. isAString is also returned so that BuildUpgradeSQL can choose the q-quote
        /// form for the Oracle cursor loop.
        /// </summary>
        private string GetColumnUpgradeSQL(string tableName, string column, string dataType, int length, int sourceLength, out bool isAString)
        {
            string outVal = string.Format("a.{0}", column);
            string columnName = outVal;
            isAString = IsDataTypeAString(dataType);

            if (isAString)
            {
                if (IsOracle)
                {
                    outVal = FormatOracleStringColumn(tableName, columnName, dataType, column, length, sourceLength);
                }
                else
                {
                    outVal = FormatSQLStringColumn(tableName, columnName, dataType, length, sourceLength);
                }
            }
            
            return outVal;
        }
        
        /// <summary>
        /// Chooses a Unicode cast by target length. A length of 16 becomes NTEXT, and lengths above
        /// 4000 or -1 become NVARCHAR(max). If the source length exceeds half the target length, or
        /// for FILEINFO VERSION and VENDOR, the value is cast to the target length and cut to half
        /// of it; otherwise it is cast and right-trimmed. Example: target 510 with source 300 gives
        /// LEFT(RTRIM(CAST(a.X AS NVARCHAR(510))), 255), while source 200 gives RTRIM(CAST(a.X AS
        /// NVARCHAR(510))).
        /// </summary>
        private string FormatSQLStringColumn(string tableName, string columnName, string dataType, int length, int sourceLength)
        {
            string outVal = "";
            if (16 == length)
            {
                outVal = string.Format("CAST({0} AS NTEXT)", columnName);
            }
            else if (length > 4000 || length == -1)
            {
                outVal = string.Format("RTRIM(CAST({0} AS NVARCHAR(max)))", columnName);
            }
            else if (sourceLength > length / 2 || (tableName.Equals("FILEINFO") && (columnName.Equals("a.VERSION") || columnName.Equals("a.VENDOR"))))
            {
                outVal = string.Format("LEFT(RTRIM(CAST({0} AS NVARCHAR({1}))), {2})", columnName, length, length / 2);
            }
            else
            {
                outVal = string.Format("RTRIM(CAST({0} AS NVARCHAR({1})))", columnName, length > 4000 || length == -1 ? "max" : length.ToString());
            }

            return outVal;
        }
        
        /// <summary>
        /// Oracle string columns are trimmed and given their plain name as alias, while LONG RAW
        /// returns the bare column name with no alias. The same half-length rule as on SQL Server
        /// applies: target length 200 with source length 150 gives SUBSTR(RTRIM(a.X), 0, 100) AS
        /// "X". AMP_AUTHZ_RIGHT_LOCALE.LOCALE_COUNTRY is selected untrimmed.
        /// </summary>
        private string FormatOracleStringColumn(string tableName, string columnNameWithAlias, string dataType, string columnName, int length, int sourceLength)
        {
            string outVal = columnName;
            if (!dataType.ToUpper().Equals("LONG RAW"))
            {
                if (sourceLength > length / 2 || (tableName.Equals("FILEINFO") && (columnName.Equals("VERSION") || columnName.Equals("VENDOR"))))
                {
                    outVal = string.Format("SUBSTR(RTRIM({0}), 0, {2}) AS \"{1}\"", columnNameWithAlias, columnName, length / 2);
                }
                else if (tableName.ToUpper().Equals("AMP_AUTHZ_RIGHT_LOCALE") && columnName.ToUpper().Equals("LOCALE_COUNTRY"))
                {
                    outVal = string.Format("{0} AS \"{1}\"", columnNameWithAlias, columnName);
                }
                else
                {
                    outVal = string.Format("RTRIM({0}) AS \"{1}\"", columnNameWithAlias, columnName);
                }
            }

            return outVal;
        }

        /// <summary>
        /// Decides which columns get trimming and casting. LONG RAW counts as a string here, and
        /// FormatOracleStringColumn then passes it through unchanged. The comparison ignores case.
        /// </summary>
        private bool IsDataTypeAString(string dataType)
        {
            bool retVal = false;
            switch (dataType.ToUpper())
            {
                case "CHAR":
                case "VARCHAR":
                case "VARCHAR2":
                case "NCHAR":
                case "NVARCHAR":
                case "NVARCHAR2":
                case "TEXT":
                case "LONG RAW":
                    retVal = true;
                    break;
                default:
                    retVal = false;
                    break;
            }
            return retVal;
        }
        #endregion

        #region Transfer Data
        /// <summary>
        /// Walks the dependency list from its last entry to its first, the reverse of
        /// RemoveExistingData, and runs each table's statements in list order. Excluded tables and
        /// tables without statements are skipped, and big tables go to UpgradeBigTable, whose
        /// exceptions are not caught here. For other tables, a failing statement is logged and
        /// marks the run as failed, and the table's remaining statements still run.
        /// </summary>
        private bool TransferData(Dictionary<string, ArrayList> tableSQL, ArrayList dependencies)
        {
            bool success = true;

            int i = dependencies.Count;
            while (--i >= 0)
            {
                string tableName = dependencies[i].ToString();
                if (!ShouldIgnoreTable(tableName))
                {
                    ArrayList sqlList;
                    if (tableSQL.TryGetValue(tableName, out sqlList))
                    {
                        if (IsBigTable(tableName))
                        {
                            UpgradeBigTable(tableName, sqlList);
                        }
                        else
                        {
                            Log.Info(string.Format("Transferring data for table: {0}", tableName));
                            foreach (string transferSQL in sqlList)
                            {
                                try
                                {
                                    if (transferSQL.Equals("RESET ORACLE SEQUENCE"))
                                    {
                                        ResetOracleSequence(tableName);
                                    }
                                    else
                                    {
                                        OleDBHelper.ExecuteNonQuery(transferSQL);
                                    }
                                }
                                catch (Exception e)
                                {
                                    Log.Fatal(string.Format("Exception in Transferring data: {0}", e.ToString()));
                                    Log.Fatal(string.Format("SQL: {0}", transferSQL));
                                    // SQL Server lets only one table per session have
                                    // IDENTITY_INSERT on, so after a failed batch the setting is
                                    // switched off explicitly so that the next table's batch can
                                    // turn it on.
                                    if (!OleDBHelper.IsOracle && transferSQL.Contains("SET IDENTITY_INSERT"))
                                    {
                                        TurnOffIdentityInsert(transferSQL);
                                    }
                                    success = false;

                                }

                            }
                            // Runs after every non-big table whatever happened to its statements:
                            // COMMIT on Oracle, CHECKPOINT on SQL Server.
                            OleDBHelper.ExecuteNonQuery(OleDBHelper.IsOracle ? "COMMIT" : "CHECKPOINT");
                        }
                    }
                }
            }
            Log.Info("Finished transferring data.");

            return success;
        }


        /// <summary>
        /// Returns the exclusion value itself: true skips the table, while a listed false entry and
        /// an unlisted table both return false and are processed.
        /// </summary>
        private bool ShouldIgnoreTable(string tableName)
        {
            bool toUpgrade = false;
            ExcludedTables.TryGetValue(tableName.ToUpper(), out toUpgrade);
            return toUpgrade;
        }

        /// <summary>
        /// Pulls the table name out of a batch such as "SET IDENTITY_INSERT COMPUTER ON; INSERT
        /// ..." by taking the text after the prefix up to the next space, here COMPUTER, and sends
        /// OFF for it. Nothing runs if the prefix or the following space is not found, and a
        /// failure of the OFF statement is discarded.
        /// </summary>
        private void TurnOffIdentityInsert(string sql)
        {
            string search = "SET IDENTITY_INSERT ";
            int index = sql.IndexOf(search);
            if (index >= 0)
            {
                string table = sql.Substring(index + search.Length).TrimStart();
                index = table.IndexOf(" ");
                if (index > 0)
                {
                    table = table.Substring(0, index);
                    try
                    {
                        OleDBHelper.ExecuteNonQuery(String.Format("SET IDENTITY_INSERT {0} OFF", table));
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Empties target tables in dependency-list order, committing or checkpointing after each
        /// one. METASYSTEMS and tables excluded with a true value keep their rows. A failed delete
        /// is logged and the next table is still tried.
        /// </summary>
        private void RemoveExistingData(ArrayList dependencies)
        {
            string tableName = "";
            string commitOrCheckpoint = OleDBHelper.IsOracle ? "COMMIT" : "CHECKPOINT";

            foreach (string table in dependencies)
            {
                if (!table.Equals("METASYSTEMS") && !ShouldIgnoreTable(table))
                {
                    tableName = table;
                    Log.Info(String.Format("Removing the existing data for table {0}.", table));
                    try
                    {
                        OleDBHelper.ExecuteNonQuery(String.Format("DELETE FROM {0}", table));
                        OleDBHelper.ExecuteNonQuery(commitOrCheckpoint);
                    }
                    catch (Exception e)
                    {
                        Log.Fatal(String.Format("Exception in removing the existing data for table {0}: {1}", tableName, e.ToString()));
                    }
                }
            }
        }

        private ArrayList GetAllTableDependencies()
        {
            return Schema.GetTableDependencies();
        }

        /// <summary>
        /// The identity column name comes from the target schema; null or empty means the table
        /// gets no identity handling.
        /// </summary>
        private bool HasIdentity(string tableName, out string identityColumn)
        {
            identityColumn = Schema.GetIdentityColumn(tableName);
            return !String.IsNullOrEmpty(identityColumn);
        }
        #endregion

        #region Oracle

        /// <summary>
        /// Drops the table's sequence if it exists and recreates it to start just above the copied
        /// data. The name is s1 plus the table name for AMP_ tables and the table name plus SEQ
        /// otherwise, and it is looked up upper-case in USER_SEQUENCES. Example: a largest COMPUTER
        /// identity of 41 recreates COMPUTERSEQ with START WITH 42, while an empty table gives a
        /// NULL maximum and a start of 1.
        /// </summary>
        private void ResetOracleSequence(string tableName)
        {
            int retVal = 0;

            string sequenceName = tableName.StartsWith("AMP_") ? string.Format("s1{0}", tableName) : string.Format("{0}SEQ", tableName);
            string identityColumn = Schema.GetIdentityColumn(tableName);
            int exists = Convert.ToInt32(OleDBHelper.ExecuteScalar("SELECT COUNT(*) FROM USER_SEQUENCES WHERE SEQUENCE_NAME = ?", new object[] { sequenceName.ToUpper() }));
            if (exists >= 1)
            {
                OleDBHelper.ExecuteNonQuery(string.Format("DROP SEQUENCE {0}", sequenceName));
                OleDBHelper.ExecuteNonQuery("COMMIT");
            }

            object val = OleDBHelper.ExecuteScalar(string.Format("SELECT MAX({0})+1 FROM {1}", identityColumn, tableName));
            retVal = DBNull.Value == val ? 1 : Convert.ToInt32(val);
            OleDBHelper.ExecuteNonQuery(string.Format("CREATE SEQUENCE {0} INCREMENT BY 1 START WITH {1}", sequenceName, retVal));
            OleDBHelper.ExecuteNonQuery("COMMIT");
        }
        #endregion

        #region Override Methods
        #region Helpers

        /// <summary>
        /// Copies a large table in identity ranges so that each block is committed separately. The
        /// block size defaults to 1,000,000 and can be overridden by an UpgradeBlockSize value
        /// under HKEY_LOCAL_MACHINE; a value that does not parse keeps the default. Ranges come
        /// from MIN and MAX of the &lt;TABLE&gt;_IDN column in the source, so the identity column
        /// must have that name, and an empty source copies nothing.
        /// </summary>
        private void UpgradeBigTable(string tableName, ArrayList sqlList)
        {
            int blockSize = 1000000;
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\CyviVia\\ManagementSuite\\Core");
            if (registryKey != null && registryKey.GetValue("UpgradeBlockSize") != null)
            {
                try
                {
                    blockSize = int.Parse(registryKey.GetValue("UpgradeBlockSize").ToString());
                }
                catch (Exception e)
                {

                }
            }

            if (registryKey != null)
            {
                registryKey.Close();
            }

            DataRow dr = OleDBHelper.ExecuteDataRow(String.Format("SELECT MIN({0}_IDN), MAX({0}_IDN) FROM {1}", tableName, OleDBHelper.ApplyLinkToTable(tableName)));
            if (dr != null && dr[0] != DBNull.Value && dr[1] != DBNull.Value)
            {
                int min = Convert.ToInt32(dr[0]);
                int max = Convert.ToInt32(dr[1]);
                // Ranges are inclusive and do not overlap. Example with min 1, max 2,500,000 and
                // the default size: the blocks are 1–1,000,001, 1,000,002–2,000,001 and
                // 2,000,002–3,000,001, and the loop stops after the block whose upper bound passes
                // max.
                int tempMax = min + blockSize;

                foreach (string sqlStr in sqlList)
                {
                    string sqlTransferStr = "";
                    bool keepGoing = true;

                    // On Oracle, ParseOracleSQL either gives a statement a range clause or runs it
                    // once immediately; in the second case the loop moves on to the next
                    // statement.
                    if (OleDBHelper.IsOracle)
                    {
                        sqlTransferStr = ParseOracleSQL(sqlStr, tableName);
                        if (sqlTransferStr.Length != 0)
                        {
                            sqlTransferStr = string.Format(sqlTransferStr, tableName);
                        }
                        else
                        {
                            continue;
                        }
                    }
                    // DE958FA004B4AA49528334BDA9EE008F5AF7D630 -> remove duplicate VULnerability IDN when long vulnerability description was truncated.
                    else if (tableName.Equals("COMPUTERVULNERABILITY"))
                    {
                        const string constStr = ", a.{0}_IDN FROM";
                        string collateStr = "";

                        if (!string.IsNullOrEmpty(OleDBHelper.Collation))
                        {
                            collateStr = string.Format(" collate {0}", OleDBHelper.Collation);
                        }

                        // For COMPUTERVULNERABILITY, the range clause also keeps only rows whose
                        // VUL_ID exists in VULNERABILITY, with the known collation applied to that
                        // comparison. The doubled braces survive this first Format as {0}, which
                        // the Format below fills with the table name.
                        string replaceStr = string.Format(" a WHERE a.{{0}}_IDN BETWEEN ? AND ? AND a.VUL_ID{0} IN (SELECT DISTINCT " +
                                                          "VUL_ID FROM VULNERABILITY); SET IDENTITY_INSERT ", collateStr);
                        sqlTransferStr = sqlStr.Replace(" a; SET IDENTITY_INSERT ", replaceStr);
                        sqlTransferStr = string.Format(sqlTransferStr, tableName);
                    }
                    else
                    {
                        // Inserts the range clause between the SELECT's source alias and the
                        // trailing SET IDENTITY_INSERT, then fills {0}. For COMPUTER the result
                        // reads "... a WHERE a.COMPUTER_IDN BETWEEN ? AND ?; SET IDENTITY_INSERT
                        // COMPUTER OFF; ...". A statement without that text is left unchanged.
                        sqlTransferStr = sqlStr.Replace(" a; SET IDENTITY_INSERT ", " a WHERE a.{0}_IDN BETWEEN ? AND ?; SET IDENTITY_INSERT ");
                        sqlTransferStr = string.Format(sqlTransferStr, tableName);
                    }

                    while (keepGoing)
                    {

                        // Make sure this actually gets executed when we are done!
                        if (tempMax < 0 || max < 0 || tempMax > max)
                        {
                            // Once tempMax has wrapped negative, or the block's end passes max,
                            // this block becomes the last one, but it still runs below.
                            keepGoing = false;
                        }

                        object val = OleDBHelper.ExecuteScalar(String.Format("SELECT COUNT({0}_IDN) FROM {1} WHERE {0}_IDN BETWEEN {2} AND {3}",
                          tableName, OleDBHelper.ApplyLinkToTable(tableName), min, tempMax));
                        Log.Info(String.Format("Transferring {1} records for table: {0} ({2} through {3})", tableName, Convert.ToInt32(val).ToString(), min, tempMax));
                        // The two ? markers take min and the block end. A wrapped negative tempMax
                        // is replaced by max, so the last range still covers the top of the table.
                        // The count above is only logged.
                        OleDBHelper.ExecuteNonQuery(sqlTransferStr, new object[] { min, (tempMax > 0) ? tempMax : max });

                        // Commit or checkpoint after processing each block.
                        OleDBHelper.ExecuteNonQuery(OleDBHelper.IsOracle ? "COMMIT" : "CHECKPOINT");

                        min = tempMax + 1;
                        tempMax = tempMax + blockSize;
                    }
                }
            }
        }

        /// <summary>
        /// Adapts one Oracle statement for ranged copying. A cursor-loop statement gets the range
        /// inside its cursor query, and a plain INSERT ... SELECT ending in the alias " a" gets a
        /// trailing WHERE; both keep {0} for the caller to fill. Anything else runs once here
        /// followed by a COMMIT, and an empty string is returned so the caller skips it. That
        /// covers trigger changes, CLOB updates, the sequence marker and an INSERT whose SELECT
        /// already ends in a join or WHERE.
        /// </summary>
        private string ParseOracleSQL(string sql, string tableName)
        {
            string returnStr = "";

            if (-1 != sql.IndexOf(" a; rc c%ROWTYPE;"))
            {
                string forStr = " a WHERE a.{0}_IDN BETWEEN ? AND ?; rc c%ROWTYPE;";
                returnStr = sql.Replace(" a; rc c%ROWTYPE;", forStr);
            }
            else if (sql.EndsWith(" a"))
            {
                string forStr = " WHERE a.{0}_IDN BETWEEN ? AND ?";
                returnStr = sql + forStr;
            }
            else // If no statement matches, default to this block.
            {
                if (sql.Equals("RESET ORACLE SEQUENCE"))
                {
                    ResetOracleSequence(tableName);
                }
                else
                {
                    OleDBHelper.ExecuteNonQuery(sql);
                }
                OleDBHelper.ExecuteNonQuery(OleDBHelper.IsOracle ? "COMMIT" : "CHECKPOINT");
            }
            
            return returnStr;
        }

        /// <summary>
        /// Fills VIRTUALHOST.X509_CERTIFICATE, which BuildUpgradeSQL leaves out, from the source
        /// after the bulk copy. Errors are logged and returned as false, and Translate does not
        /// look at that value.
        /// </summary>
        private bool UpgradeVirtualHost()
        {
            bool success = true;
            try
            {
                UpgradeTextColumn("VIRTUALHOST", "VIRTUALHOST_IDN", "X509_CERTIFICATE", 4000);
            }
            catch (Exception e)
            {
                Log.Fatal(string.Format("Exception in upgrading VirtualHost.X509_Certificate: {0}", e.ToString()));
                success = false;
            }

            return success;
        }

        /// <summary>
        /// On SQL Server the source text is cast to NVARCHAR of the given length and trimmed during
        /// the read; on Oracle it is read as it is. The value is then written back row by row
        /// without byte conversion.
        /// </summary>
        private void UpgradeTextColumn(string tableName, string identityColumn, string textColumn, int columnLength)
        {
            string sql = "";
            if (IsOracle)
            {
                sql = string.Format("SELECT {0}, {1} FROM {2}", identityColumn, textColumn, tableName);
            }
            else
            {
                sql = string.Format("SELECT {0}, RTRIM(CAST({1} AS NVARCHAR({3}))) AS {1} FROM {2}", identityColumn, textColumn, tableName, columnLength);
            }
            UpgradeColumn(sql, tableName, identityColumn, textColumn, false);
        }

        /// <summary>
        /// Processes the columns queued during statement generation, in queue order. Entries
        /// without an identity column are only logged, and an exception on one table is logged
        /// without stopping the others.
        /// </summary>
        private void UpgradeBinaryColumnsFromList()
        {
            foreach (ImageLongRawTable imageLongRawTable in _ImageLongRawTables)
            {
                try
                {
                    if (!String.IsNullOrEmpty(imageLongRawTable.IdentityColumn))
                    {
                        Log.Info(String.Format("Transferring data for table with LONG RAW or BINARY column: {0}", imageLongRawTable.TableName));
                        UpgradeBinaryColumn(imageLongRawTable.TableName, imageLongRawTable.IdentityColumn, imageLongRawTable.ImageLongRawColumn, imageLongRawTable.ConvertToString);
                    }
                    else
                    {
                        Log.Info(String.Format("Could not transfer data for table with LONG RAW or BINARY column due to missing identity column: {0}", imageLongRawTable.TableName));
                    }
                }
                catch (Exception e)
                {
                    Log.Fatal(String.Format("Exception in upgrading {0}.{1}: {2}", imageLongRawTable.TableName, imageLongRawTable.ImageLongRawColumn, e.ToString()));
                }
            }
        }

        /// <summary>
        /// Only non-null source values are selected, so target rows whose source value is NULL are
        /// not touched here.
        /// </summary>
        private void UpgradeBinaryColumn(string tableName, string identityColumn, string longRawColumn, bool convertToString)
        {
            string selectStr = string.Format("SELECT {0}, {1} FROM {2} WHERE {1} IS NOT NULL", identityColumn, longRawColumn, tableName);
            UpgradeColumn(selectStr, tableName, identityColumn, longRawColumn, convertToString);
        }
        #endregion
        #region Upgrade
        /// <summary>
        /// Reads all selected rows from the source into memory at once, then issues one
        /// parameterised UPDATE per row on the target, matched on the identity value converted to
        /// Int32.
        /// </summary>
        private void UpgradeColumn(string sql, string tableName, string identityColumn, string longRawColumn, bool convertToString)
        {
            Log.Info(string.Format("Selecting data from table: {0}", tableName));
            DataTable dtValues = OleDBHelperLegacyDB.ExecuteDataTable(sql);
            Log.Info(string.Format("Select complete for {0}", tableName));

            foreach (DataRow dr in dtValues.Rows)
            {
                int identityValue = Convert.ToInt32(dr[identityColumn]);
                object longRawValue = dr[longRawColumn];

                string longRawString = "";
                // With convertToString, the bytes are decoded as UTF-8 so that an NVARCHAR or CLOB
                // target receives text rather than raw bytes.
                if (convertToString && longRawValue != null && longRawValue != DBNull.Value)
                {
                    UTF8Encoding encoding = new UTF8Encoding();
                    longRawString = encoding.GetString((byte[])longRawValue);
                }

                // A NULL value is written as the SQL literal NULL with only the identity as
                // parameter, which keeps the parameter count equal to the number of ? markers.
                // Otherwise the value comes first and the identity second, matching their order in
                // the UPDATE.
                string valueString = (longRawValue == null || DBNull.Value == longRawValue) ? "NULL" : "?";
                object[] values = (longRawValue != null && DBNull.Value != longRawValue) ? 
                    new object[] { convertToString ? longRawString : longRawValue, identityValue} : 
                    new object[]  { identityValue };
                    
                // Note: createing the string array in a variable instead of inline ({1}, identityValue) is required to work around a bug in .NET 4.

                OleDBHelper.ExecuteNonQuery(string.Format("UPDATE {0} SET {1} = {3} WHERE {2} = ?", tableName, longRawColumn, identityColumn, valueString), values);
            }
        }

        /// <summary>
        /// Runs on the source. For each row named oldValue, it looks for a row named realValue with
        /// the same size and version. When that row has a different identity, FILEINFOINSTANCE and
        /// PRODUCTFILE are repointed to it and the old row is deleted. Rows without such a match
        /// are left as they are.
        /// </summary>
        private void UpdateSourceSoftware(IOleDbHelper legacyDB, string tableName, string oldValue, string realValue)
        {
            DataTable mangledSoftware = legacyDB.ExecuteDataTable(string.Format("SELECT FILEINFO_IDN, FILESIZE, VERSION FROM {0} WHERE FILENAME = ?", tableName), new object[] { oldValue });
            foreach (DataRow dr in mangledSoftware.Rows)
            {
                int oldIdn = Convert.ToInt32(dr["FILEINFO_IDN"]);
                int filesize = Convert.ToInt32(dr["FILESIZE"]);
                string version = dr["VERSION"].ToString();
                object val = legacyDB.ExecuteScalar(string.Format("SELECT FILEINFO_IDN FROM {0} WHERE FILENAME = ? AND FILESIZE = ? AND VERSION = ?",
                  tableName), new object[] { realValue, filesize, version });
                if (val != null && DBNull.Value != val)
                {
                    int realIdn = Convert.ToInt32(val);
                    if (realIdn != oldIdn)
                    {
                        legacyDB.ExecuteNonQuery("UPDATE FILEINFOINSTANCE SET FILEINFO_IDN = ? WHERE FILEINFO_IDN = ?", new object[] { realIdn, oldIdn });
                        legacyDB.ExecuteNonQuery("UPDATE PRODUCTFILE SET FILEINFO_IDN = ? WHERE FILEINFO_IDN = ?", new object[] { realIdn, oldIdn });
                        legacyDB.ExecuteNonQuery(string.Format("DELETE FROM {0} WHERE FILEINFO_IDN = ?", tableName), new object[] { oldIdn });
                    }
                }
            }
        }

        /// <summary>
        /// Gives source AGENTBEHAVIOR rows with a NULL REVISION the value 0 before they are copied.
        /// </summary>
        private void UpdateAgentBehavior(IOleDbHelper legacyDB)
        {
            legacyDB.ExecuteNonQuery("UPDATE AGENTBEHAVIOR SET REVISION = ? WHERE REVISION IS NULL", new object[] { 0 });
        }

        private void UpdateVulnerabilityRevision(IOleDbHelper legacyDB)
        {
            // Same treatment for VULNERABILITY in the source: a NULL REVISION becomes 0 before the
            // copy.
            legacyDB.ExecuteNonQuery("UPDATE VULNERABILITY SET REVISION = ? WHERE REVISION IS NULL", new object[] { 0 });
        }

        /// <summary>
        /// Reads two settings from the source, matching names upper-case, then writes the local
        /// machine name into the target's core name setting. The web console machine name is
        /// updated too only when the two source values match ignoring case. Example: CORE1 and
        /// core1 match, so both settings change. If neither setting exists, both values are empty
        /// and still match, so the second update also runs.
        /// </summary>
        private void UpgradeKeyValueCoreSettings(IOleDbHelper legacyDB)
        {
            string oldCore = "";
            string oldKeyValue = "";
            string selectSettings = "SELECT STRINGVALUE FROM KEYVALUE WHERE UPPER(APPLICATIONNAME) = ? AND UPPER(KEYNAME) = ?";
            object val = legacyDB.ExecuteScalar(selectSettings, new object[] { "AGENT CONFIGURATION", "CORE NAME" });
            if (val != null && DBNull.Value != val)
            {
                oldCore = val.ToString();
            }
            val = legacyDB.ExecuteScalar(selectSettings, new object[] { "LDMSWEBCONSOLE", "MACHINENAME" });
            if (val != null && DBNull.Value != val)
            {
                oldKeyValue = val.ToString();
            }

            // The subquery must return at most one KEYVALUE_IDN; when no row matches, the UPDATE
            // changes nothing.
            string updateKeyValueStr = "UPDATE KEYVALUE SET STRINGVALUE = ? WHERE KEYVALUE_IDN = (SELECT KEYVALUE_IDN FROM KEYVALUE WHERE UPPER(APPLICATIONNAME) = ? AND UPPER(KEYNAME) = ?)";

            OleDBHelper.ExecuteNonQuery(updateKeyValueStr, new object[] { Environment.MachineName, "AGENT CONFIGURATION", "CORE NAME" });

            if (oldCore.ToUpper() == oldKeyValue.ToUpper())
            {
                OleDBHelper.ExecuteNonQuery(updateKeyValueStr, new object[] { Environment.MachineName, "LDMSWEBCONSOLE", "MACHINENAME" });
            }
        }

        /// <summary>
        /// Rows where ispublic is set and not 0 get ConsoleUser_Idn 1 and User_CustomGroup_Idn 0;
        /// rows where it is NULL or 0 are left alone.
        /// </summary>
        private void UpgradeLDTask()
        {
            string sql = "UPDATE LD_TASK SET ConsoleUser_Idn = ?, User_CustomGroup_Idn = ? where ispublic <> ? and ispublic is not null";

            OleDBHelper.ExecuteNonQuery(sql, new object[] { 1, 0, 0 });
        }

        /// <summary>
        /// Must run after LoadExcludedTables, which creates the dictionary. When the source has no
        /// AMP_TENANT table, the name is added as excluded, so the target table is neither cleared
        /// nor filled. Add throws if the exclusion file already listed AMP_TENANT, and the Contains
        /// test compares the exact string.
        /// </summary>
        private void HandleAMP(ArrayList all88Tables)
        {
            if (!all88Tables.Contains("AMP_TENANT"))
            {
                //tenants will not be there if this is an 8.8 agent
                ExcludedTables.Add("AMP_TENANT", true);
            }
        }

        /// <summary>
        /// Inserts rows into the target BEHAVIORINFO from the source, rewriting both
        /// BEHAVIORINFO_IDN and COMPUTER_IDN. Each keeps its part under the mask 2097151 and takes
        /// the SYSTEM_IDN of the target METASYSTEMS row whose SYSTEMGUID matches a source
        /// METASYSTEMS row. That source row is the one whose SYSTEM_IDN equals the row's
        /// COMPUTER_IDN under 2145386496. Oracle adds the two parts after BITAND, while SQL Server
        /// combines them with OR.
        /// </summary>
        private void MoveBehaviorInfo(IOleDbHelper legacyDB)
        {
            string right = OleDBHelper.IsOracle ? "BITAND(a.\"COMPUTER_IDN\", 2097151)+c.SYSTEM_IDN" : "(a.COMPUTER_IDN & 2097151) | c.SYSTEM_IDN";
            string left = OleDBHelper.IsOracle ? "BITAND(a.\"BEHAVIORINFO_IDN\", 2097151)+c.SYSTEM_IDN" : "(a.BEHAVIORINFO_IDN & 2097151) | c.SYSTEM_IDN";
            string mask = OleDBHelper.IsOracle ? "BITAND(a.\"COMPUTER_IDN\", 2145386496)" : "(a.COMPUTER_IDN & 2145386496)";
            string extraInsertList = "";
            string extraCopyList = "";
            ISchema legacySchema = DBProvider.GetSchemaInstance();
            legacySchema.InitializeConnection(legacyDB.ConnectionString);
            ArrayList newColumnList = new ArrayList();
            newColumnList.Add("COMPLIANCESETTINGS");
            newColumnList.Add("COMPLIANCESETTINGSID");
            newColumnList.Add("COMPLIANCESETTINGSREVISION");
            newColumnList.Add("HIPSSETTINGS");
            newColumnList.Add("HIPSSETTINGSID");
            newColumnList.Add("HIPSSETTINGSREVISION");

            // Optional columns are copied only when the source BEHAVIORINFO has them.
            // extraInsertList and extraCopyList grow together, so the INSERT and SELECT lists stay
            // aligned.
            foreach (string columnName in newColumnList)
            {
                if (legacySchema.DoesColumnExist("BEHAVIORINFO", columnName))
                {
                    extraInsertList += string.Format(", {0}", columnName);
                    extraCopyList += string.Format(", a.\"{0}\"", columnName);
                }
            }

            string nonRollupSql = "INSERT INTO BEHAVIORINFO(BEHAVIORINFO_IDN, COMPUTER_IDN, LASTCONTACTDATE, AGENTBEHAVIOR, AGENTBEHAVIORID, AGENTBEHAVIORREVISION, AVSETTINGS, AVSETTINGSID, AVSETTINGSREVISION, CUSTVARSETTINGS, CUSTVARSETTINGSID, CUSTVARSETTINGSREVISION{6}) SELECT {1}, {0}, a.\"LASTCONTACTDATE\", a.\"AGENTBEHAVIOR\", a.\"AGENTBEHAVIORID\", a.\"AGENTBEHAVIORREVISION\", a.\"AVSETTINGS\", a.\"AVSETTINGSID\", a.\"AVSETTINGSREVISION\", a.\"CUSTVARSETTINGS\", a.\"CUSTVARSETTINGSID\", a.\"CUSTVARSETTINGSREVISION\"{7} FROM {2} a, {3} b, METASYSTEMS c WHERE {4} = b.\"SYSTEM_IDN\" AND b.\"SYSTEMGUID\" = c.SYSTEMGUID{5}";

            // {0} and {1} are the rewritten identities and {2} and {3} the linked source tables.
            // {4} is the mask, {5} an optional collate clause on the GUID comparison, and {6} and
            // {7} the optional columns. Exceptions are not caught, so a failure here stops
            // Translate.
            string sql = string.Format(nonRollupSql, right, left, OleDBHelper.ApplyLinkToTable("BEHAVIORINFO"), OleDBHelper.ApplyLinkToTable("METASYSTEMS"), mask, !string.IsNullOrEmpty(OleDBHelper.Collation) ? string.Format(" collate {0}", OleDBHelper.Collation) : "", extraInsertList, extraCopyList);
            OleDBHelper.ExecuteNonQuery(sql);

            legacySchema.Dispose();
        }

        /// <summary>
        /// Creates one license row per source PRODUCTLICENSE row, named "Imported license - "
        /// followed by at most the first 235 characters of the license number. A failed insert is
        /// logged and the run continues.
        /// </summary>
        private void UpgradeSLMLicensing()
        {
            string insertSQL = "";
            if (OleDBHelper.IsOracle)
                insertSQL = string.Format("INSERT INTO SLM_SOFTWARELICENSE (NAME, LICENSENUMBER, SOFTWARELICENSETYPE, QUANTITY, SERIALNUMBER, PURCHASEDATE, LEGACYUNITPRICE, ORDERNUMBER, RESELLER, OWNER, LOCATION, NOTE) SELECT 'Imported license - ' || SUBSTR(RTRIM(LICENSENUMBER), 0, 235), LICENSENUMBER, PRODUCTLICENSETYPE, QUANTITY, SERIALNUMBER, PURCHASEDATE, UNITPRICE, ORDERNUMBER, RESELLER, OWNER, LOCATION, NOTE FROM {0}", OleDBHelper.ApplyLinkToTable("PRODUCTLICENSE"));
            else
                insertSQL = string.Format("INSERT INTO SLM_SOFTWARELICENSE (NAME, LICENSENUMBER, SOFTWARELICENSETYPE, QUANTITY, SERIALNUMBER, PURCHASEDATE, LEGACYUNITPRICE, ORDERNUMBER, RESELLER, OWNER, LOCATION, NOTE) SELECT 'Imported license - ' + LEFT(LICENSENUMBER, 235), LICENSENUMBER, PRODUCTLICENSETYPE, QUANTITY, SERIALNUMBER, PURCHASEDATE, UNITPRICE, ORDERNUMBER, RESELLER, OWNER, LOCATION, NOTE FROM {0}", OleDBHelper.ApplyLinkToTable("PRODUCTLICENSE"));
            try
            {
                OleDBHelper.ExecuteNonQuery(insertSQL);
            }
            catch (Exception e)
            {
                Log.Fatal(String.Format("Exception in upgrading SLM licensing: {0}", e.ToString()));
                Log.Fatal(String.Format("SQL: {0}", insertSQL));
            }
        }

        /// <summary>
        /// Insert before delete: the warranty groups that have a parent become computer groups,
        /// then every custom group of that type is removed, including any without a parent.
        /// </summary>
        private void UpgradeSLMCustomGroups()
        {
            // Copy the warranty custom groups to SLM computer groups.
            OleDBHelper.ExecuteNonQuery("INSERT INTO SLM_COMPUTERGROUP (GROUPNAME) SELECT NAME FROM CUSTOMGROUP WHERE TYPE = ? AND PARENTCUSTOMGROUP_IDN IS NOT NULL", new object[] { (int)CustomGroupTypes.SLM_Warranty });

            // Remove copied custom groups from custom group table.
            OleDBHelper.ExecuteNonQuery("DELETE FROM CUSTOMGROUP WHERE TYPE = ?", new object[] { (int)CustomGroupTypes.SLM_Warranty });
        }

        /// <summary>
        /// Replaces a NULL UNINSTALL_IDN with 0 on every target package row.
        /// </summary>
        private void UpgradeUninstallID()
        {
            OleDBHelper.ExecuteNonQuery("UPDATE PACKAGE SET UNINSTALL_IDN = ? WHERE UNINSTALL_IDN IS NULL", new object[] { 0 });
        }

        /// <summary>
        /// Divides each memory figure by 1024 in place, so it must run exactly once after the copy.
        /// Oracle rounds to the nearest whole number, so 1536 becomes 2. The SQL Server statement
        /// has no rounding, so the column types decide the result.
        /// </summary>
        private void UpgradeMemoryColumnsToMB()
        {
            if(OleDBHelper.IsOracle)
                OleDBHelper.ExecuteNonQuery("update memory set Bytestotal = round(BytesTotal/1024), BytesAvail = round(BytesAvail/1024), PageTotal = round(Pagetotal/1024), PageAvail = round(PageAvail/1024), SysHeapSize = round(SysHeapSize/1024), PageMaxSize = round(PageMaxSize/1024), PageAvail2 = round(PageAvail2/1024), VirtTotal = round(VirtTotal/1024), VirtAvail = round(VirtAvail/1024), ConvTotal = round(ConvTotal/1024), ConvAvail = round(ConvAvail/1024), ExtTotal = round(ExtTotal/1024), ExtAvail = round(ExtAvail/1024), XMSTotal = round(XMSTotal/1024), XMSAvail = round(XMSAvail/1024), EMSTotal = round(EMSTotal/1024), EMSAvail = round(EMSAvail/1024), StorageTotal = round(StorageTotal/1024), StorageAvail = round(StorageAvail/1024), RAMTotal = round(RAMTotal/1024), RAMAvail = round(RAMAvail/1024), MemDynamic = round(MemDynamic/1024)");
            else
                OleDBHelper.ExecuteNonQuery("update memory set Bytestotal = BytesTotal/1024, BytesAvail = BytesAvail/1024, PageTotal = Pagetotal/1024, PageAvail = PageAvail/1024, SysHeapSize = SysHeapSize/1024, PageMaxSize = PageMaxSize/1024, PageAvail2 = PageAvail2/1024, VirtTotal = VirtTotal/1024, VirtAvail = VirtAvail/1024, ConvTotal = ConvTotal/1024, ConvAvail = ConvAvail/1024, ExtTotal = ExtTotal/1024, ExtAvail = ExtAvail/1024, XMSTotal = XMSTotal/1024, XMSAvail = XMSAvail/1024, EMSTotal = EMSTotal/1024, EMSAvail = EMSAvail/1024, StorageTotal = StorageTotal/1024, StorageAvail = StorageAvail/1024, RAMTotal = RAMTotal/1024, RAMAvail = RAMAvail/1024, MemDynamic = MemDynamic/1024");
        }

        /// <summary>
        /// Marks every target PRODUCT row as discovered, overwriting whatever ACTION was copied.
        /// </summary>
        private void UpgradeSLMDiscovered()
        {
            OleDBHelper.ExecuteNonQuery("UPDATE PRODUCT SET ACTION = ?", new object[] { (int)ActionTypes.Discovered });
        }

        /// <summary>
        /// Replaces every occurrence of the old class string with the new one in the LPM_DATA URLs
        /// that contain it, using one UPDATE per row.
        /// </summary>
        private void UpgradeLPMData()
        {
            string oldClassString = "CyviVia.Workflow.ServiceHost";
            string newClassString = "ServiceManagement";

            DataTable lpmDataTable = OleDBHelper.ExecuteDataTable("SELECT LPM_DATA_IDN, URL FROM LPM_DATA WHERE URL LIKE ?", new object[] { string.Format("%{0}%", oldClassString) });
            if (lpmDataTable != null && lpmDataTable.Rows.Count > 0)
            {
                foreach (DataRow row in lpmDataTable.Rows)
                {
                    int idn = Convert.ToInt32(row["LPM_DATA_IDN"]);
                    string URL = row["URL"].ToString();

                    URL = URL.Replace(oldClassString, newClassString);

                    OleDBHelper.ExecuteNonQuery("UPDATE LPM_DATA SET URL = ? WHERE LPM_DATA_IDN = ?", new object[] { URL, idn });
                }
            }
        }

        /// <summary>
        /// Sets DEVICEGROUPINFO_MASK to 0 on every row. A failure is logged as an error rather than
        /// as fatal and does not change Translate's result.
        /// </summary>
        private void UpgradeDeviceGroupInfo()
        {
            try
            {
                OleDBHelper.ExecuteNonQuery("UPDATE DEVICEGROUPINFO SET DEVICEGROUPINFO_MASK = ?", new object[] { 0 });
            }
            catch (Exception e)
            {
                Log.Error(string.Format("UpgradeDeviceGroupInfo: {0}", e.ToString()));
            }
        }
        #endregion
        #endregion
    }
}
