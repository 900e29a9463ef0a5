/*
 * Creates and removes a database schema over OLE DB on SQL Server or Oracle. CreateDatabase loads
 * an XML schema file and finds the folder that holds translations files. It then runs the
 * CreateBase creators in a fixed order (tables, procedures, functions, views, metadata, values)
 * and finally loads every translations file in that folder. DropDatabase removes objects in
 * dependency order, optionally limited to the tables and views named in an XML file. The query,
 * rename, drop and metadata-removal methods share the helper made by InitializeConnection and
 * throw if it was never called, while the create and drop paths build their own helper from a
 * connection string.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Security;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.DataServices.Schema
{
	public class Schema : ISchema, IDisposable
	{
		/// <summary>
		/// When true, CreateDatabase loads every translations file in TranslationsPath after the
		/// predefined values are in place.
		/// </summary>
		private bool _applyTranslations = true;
        /// <summary>
        /// Copied only onto the helper that CreateDatabase(file, connectionString) builds; the
        /// overload taking a helper does not read it.
        /// </summary>
        private bool _isUnicode = true;
        /// <summary>
        /// Its lower-cased form prefixes the default translations file name, and it is compared
        /// with the first three characters of each translations file name to decide whether a load
        /// error is fatal.
        /// </summary>
        private String _language = "ENU";
        /// <summary>
        /// Defaults to the local machine name and is passed to the metadata and values creators.
        /// </summary>
        private string _server = Environment.MachineName;
        private string _path = string.Empty;
        private String _logPath = "";
        /// <summary>
        /// Keys are upper-cased table names. Both tables stay null until DropDatabase loads an XML
        /// file, and while null every object the database lists is treated as in scope.
        /// </summary>
        private Hashtable _xmlTables;
        private Hashtable _xmlViews;
        /// <summary>
        /// Readonly and not assigned anywhere in this class, so it stays null and DropFunctions
        /// drops every function it lists.
        /// </summary>
        private readonly Hashtable _xmlFunctions;
        /// <summary>
        /// Shared helper for the public query and alter methods, replaced on each
        /// InitializeConnection call and released by Dispose.
        /// </summary>
        private IOleDbHelper _oleDbHelper;
		private ILog _log;
		private bool _patchXML;
		private bool _rollup;
		private bool _assetXML;
		/// <summary>
		/// Translations for CurrentLanguage, passed to the table, metadata and values creators; it
		/// stays null until a matching file has been found.
		/// </summary>
		private XmlDocument _translations;
		/// <summary>
		/// Tables whose dependencies are being collected by AddDependencies at the moment.
		/// </summary>
		private readonly List<string> _visitingTables = new List<string>();

		#region IDisposable Members
		/// <summary>
		/// Releases the shared helper only on an explicit Dispose; when called from the finalizer
		/// (disposing false) nothing is touched. Clearing the field under the lock makes a second
		/// call do nothing.
		/// </summary>
		private void Dispose(bool disposing)
		{
			lock (this)
			{
				if (disposing && _oleDbHelper != null)
				{
					_oleDbHelper.Dispose();
					_oleDbHelper = null;
				}
			}
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		~Schema()
		{
			Dispose(false);
		}
		#endregion

		#region ISchema Members
        /// <summary>
        /// Each call creates a fresh shared helper that all later query methods use; TableExists
        /// calls this every time before it checks.
        /// </summary>
        public void InitializeConnection(string connectionString)
        {
            if (_oleDbHelper != null)
                _oleDbHelper.Dispose();
            _oleDbHelper = new OleDbHelper();
            _oleDbHelper.Initialize(connectionString);
        }

		public bool ApplyTranslations
		{
			get
			{
				return _applyTranslations;
			}
			set
			{
				_applyTranslations = value;
			}
		}

		public bool IsPatchXML
		{
			get
			{
				return _patchXML;
			}
			set
			{
				_patchXML = value;
			}
		}

		public bool IsRollup
		{
			get
			{
				return _rollup;
			}
			set
			{
				_rollup = value;
			}
		}

		public bool IsAssetXML
		{
			get
			{
				return _assetXML;
			}
			set
			{
				_assetXML = value;
			}
		}

		public String CurrentLanguage
		{
			get
			{
				return _language;
			}
			set
			{
				_language = value;
			}
		}

        public String Server
		{
			get
			{
				return _server;
			}
			set
			{
				_server = value;
			}
		}

        /// <summary>
        /// Folder searched for translations files; empty until CreateDatabase(file,
        /// connectionString) sets it, and an empty value makes the translation step skip.
        /// </summary>
        private string TranslationsPath
		{
            get
			{
                return _path;
			}
            set
			{
                _path = value;
			}
		}

        private XmlDocument Translations
		{
			get
			{
				return _translations;
			}
			set
			{
				_translations = value;
			}
		}

        /// <summary>
        /// The logger is created on first use with the LogPath current at that moment, and later
        /// changes to LogPath are not passed to it.
        /// </summary>
        private ILog Log
        {
            get
            {
                if (_log == null)
                    _log = LogForNet.GetLogger("DataServices", LogPath);
                return _log;
            }
        }

        private bool IsUnicode
		{
			get
			{
				return _isUnicode;
			}
			set
			{
				_isUnicode = value;
			}
		}

        public String LogPath
        {
            get
            {
                return _logPath;
            }
            set
            {
                _logPath = value;
            }
        }

        /// <summary>
        /// Applies only the keys present, so a missing key keeps the current value, and a null or
        /// empty dictionary changes nothing. Flag values go through Convert.ToBoolean, so "True" or
        /// "false" parse in any case while any other text throws FormatException.
        /// </summary>
        public void SetSchemaValues(Dictionary<string, string> dictionary)
        {
            if (dictionary != null && dictionary.Count > 0)
            {
                String ip = "";
                String ia = "";
                String ir = "";
                String iau = "";
                String iu = "";
                String cl = "";
                // TryGetValue leaves the out value null when the key is absent, which the null
                // checks that follow rely on.
                dictionary.TryGetValue("IsPatch", out ip);
                IsPatchXML = ip != null ? Convert.ToBoolean(ip) : IsPatchXML;
                dictionary.TryGetValue("IsAsset", out ia);
                IsAssetXML = ia != null ? Convert.ToBoolean(ia) : IsAssetXML;
                dictionary.TryGetValue("IsRollup", out ir);
                IsRollup = ir != null ? Convert.ToBoolean(ir) : IsRollup;
                dictionary.TryGetValue("CurrentLanguage", out cl);
                CurrentLanguage = cl != null ? cl : CurrentLanguage;
                dictionary.TryGetValue("ApplyTranslations", out iau);
                ApplyTranslations = iau != null ? Convert.ToBoolean(iau) : ApplyTranslations;
                dictionary.TryGetValue("IsUnicode", out iu);
                IsUnicode = iu != null ? Convert.ToBoolean(iu) : IsUnicode;
            }
        }

        /// <summary>
        /// Throws FileNotFoundException when the schema file is absent; the new helper inherits the
        /// IsUnicode setting before any SQL runs.
        /// </summary>
        public void CreateDatabase(string file, string connectionString)
		{
			if (!File.Exists(file))
				throw new FileNotFoundException(String.Format("Can't find {0}", file));

            var oleDbHelper = new OleDbHelper();
            try
            {
            oleDbHelper.Initialize(connectionString);
		    oleDbHelper.IsUnicode = IsUnicode;
			var document = new XmlDocument();
			document.Load(file);
			// The search uses an upper-cased copy, but the cut is taken from the original string,
			// which has the same length. For C:\src\LDMAIN\schema\db.xml idx is 7, so
			// TranslationsPath becomes C:\src\LDMAIN\. A match at position 0 falls through to the
			// other branches.
			int idx = file.ToUpper().IndexOf("LDMAIN\\");
			if (idx > 0)
                TranslationsPath = file.Substring(0, idx) + @"LDMAIN\";
            else if (Path.IsPathRooted(file))
                TranslationsPath = Path.GetDirectoryName(file) + Path.DirectorySeparatorChar;
            else
                TranslationsPath = Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar;

            // For language ENU and the folder above this gives C:\src\LDMAIN\enutranslations.xml.
            string translationSchema = string.Format("{0}{1}translations.xml", TranslationsPath, CurrentLanguage.ToLower());

			// When the file is absent, Translations keeps its earlier value, which is null on
			// first use.
			if (File.Exists(translationSchema))
			{
					Translations = new XmlDocument();
					Translations.Load(translationSchema);
			}

            CreateDatabase(oleDbHelper, document);
            }
            finally
            {
                oleDbHelper.Dispose();
            }
		}

        /// <summary>
        /// Requires a root schema element and throws a plain Exception otherwise. Tables are
        /// created first, so later procedures, functions, views and rows find them in place.
        /// Translation runs last, over metadata already inserted.
        /// </summary>
        public void CreateDatabase(IOleDbHelper oleDbHelper, XmlDocument document)
        {
            var schemaNode = document.SelectSingleNode("schema");

            if (schemaNode == null)
                throw new Exception("The specified schema file does not appear to be valid.  Please check its contents and try again.");

            // On SQL Server the padding setting is applied on this connection before any table is
            // created, so the columns defined next take it; Oracle has no such statement.
            if (!oleDbHelper.IsOracle)
                oleDbHelper.ExecuteNonQuery("SET ANSI_PADDING OFF");

            // Only the table, metadata and values creators receive the rollup flag, translations
            // and language; the procedure, function and view creators get just the helper and the
            // document's BaseURI.
            CreateBase creator = new CreateTables(oleDbHelper, IsRollup, Translations, document.BaseURI);
            creator.CurrentLanguage = CurrentLanguage;
            Log.Info("Creating Tables");
            creator.Create(schemaNode);

            creator = new CreateProcedures(oleDbHelper, document.BaseURI);
            Log.Info("Creating Procedures");
            creator.Create(schemaNode);

            creator = new CreateFunctions(oleDbHelper, document.BaseURI);
            Log.Info("Creating Functions");
            creator.Create(schemaNode);

            creator = new CreateViews(oleDbHelper, document.BaseURI);
            Log.Info("Creating Views");
            creator.Create(schemaNode);

            creator = new CreateMetaData(oleDbHelper, IsRollup, Translations, Server, document.BaseURI);
            Log.Info("Populating the meta data");
			creator.CurrentLanguage = CurrentLanguage;
            creator.Create(schemaNode);

            creator = new CreateValues(oleDbHelper, IsRollup, Translations, Server, document.BaseURI);
            ((CreateValues)creator).CurrentLanguage = CurrentLanguage;
            Log.Info("Populating pre-defined values");
            creator.Create(schemaNode);
            // Relies on TranslationsPath set by a previous CreateDatabase(file, connectionString);
            // when this overload is called on its own the path is empty and the step is skipped.
            if (ApplyTranslations && TranslationsPath != null && TranslationsPath.Length > 0)
            {
                Log.Info("Translating the meta data");

                string slashChar = Path.DirectorySeparatorChar.ToString();
                // Loads every language's file, not only CurrentLanguage. The language code is the
                // first three characters after the last backslash, so ...\fratranslations.xml
                // gives fra.
                foreach (string translationDocument in Directory.GetFiles(TranslationsPath, "*translations.xml"))
                {
                    try
                    {
                        LoadTranslations(oleDbHelper, translationDocument, translationDocument.Substring(translationDocument.LastIndexOf(slashChar) + (slashChar.Length)).Substring(0, 3), schemaNode.BaseURI);
                    }
                    catch (Exception e)
                    {
                        // An error in another language is logged and the loop moves on; it is
                        // rethrown only when the code equals CurrentLanguage lower-cased, so the
                        // default language must load.
                        var language = translationDocument.Substring(translationDocument.LastIndexOf(slashChar) + (slashChar.Length)).Substring(0, 3);
                        Log.Error(String.Format("Database.Create error loading translations for language {0}. Error {1}", language, e));

                        if (CurrentLanguage.ToLower().Equals(language))
                        {
                            Log.Fatal("The previous error was fatal since the default language matches the language in which the error occurred.");
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Files without a root schema element are skipped silently. The creator is told the file's
        /// language, the current language and the asset and patch flags before Create walks the
        /// document.
        /// </summary>
        private void LoadTranslations(IOleDbHelper oleDbHelper, string file, string language, string xmlFile)
		{
            var document = new XmlDocument();
			document.Load(file);

			var translationNode = document.SelectSingleNode("schema");

			if (translationNode != null)
			{
                CreateBase creator = new CreateTranslations(oleDbHelper,xmlFile);

                Log.Info(String.Format("Translating meta data for language {0}", language));
                ((CreateTranslations)creator).FileLanguage = language;
                ((CreateTranslations)creator).CurrentLanguage = CurrentLanguage;
				creator.IsAssetXML = IsAssetXML;
				creator.IsPatchXML = IsPatchXML;

				creator.Create(translationNode);
			}
		}

        /// <summary>
        /// With an empty xmlFile every listed object is dropped; otherwise tables and views are
        /// limited to the names in that file. Functions and procedures go first, then foreign keys
        /// so tables can be dropped in any order, then Oracle sequences found by table name, then
        /// tables and views.
        /// </summary>
        public void DropDatabase(String connectionString, String xmlFile)
        {
            var oleDbHelper = new OleDbHelper();
            try
            {
            oleDbHelper.Initialize(connectionString);

            if (!xmlFile.Equals(""))
                LoadXMLData(xmlFile, oleDbHelper.IsOracle);
            else
            {
                _xmlTables = null;
                _xmlViews = null;
            }

            DropFunctions(oleDbHelper);
            DropProcedures(oleDbHelper);
            DropForeignKeyConstraints(oleDbHelper);

            if (oleDbHelper.IsOracle)
                DropSequences(oleDbHelper);

            DropTables(oleDbHelper);
            DropViews(oleDbHelper);
            }
            finally
            {
                oleDbHelper.Dispose();
            }
        }

        /// <summary>
        /// Reads only direct children of the root schema element. Table names are always
        /// upper-cased to match the upper-cased lookups in the drop methods, while view names are
        /// upper-cased only on Oracle because DropViews compares them exactly as the database lists
        /// them. A repeated table name makes Hashtable.Add throw, whereas repeated view names are
        /// skipped.
        /// </summary>
        private void LoadXMLData(String xmlFile, bool isOracle)
        {
            _xmlTables = new Hashtable();
            _xmlViews = new Hashtable();

            var document = new XmlDocument();
            document.Load(xmlFile);

            var tableNode = document.SelectSingleNode("schema");

            foreach (XmlNode node in tableNode.ChildNodes)
            {
                if (node.Name == "table")
                {
                    var table = (XmlAttribute)node.Attributes.GetNamedItem("name");
                    if (table != null && table.Value.Length > 0)
                        _xmlTables.Add(table.Value.ToUpper(), true);
                }
                else if (node.Name == "view")
                {
                    var view = (XmlAttribute)node.Attributes.GetNamedItem("name");
                    if (!_xmlViews.Contains(isOracle ? view.Value.ToUpper() : view.Value))
                        _xmlViews.Add(isOracle ? view.Value.ToUpper() : view.Value, true);
                }
            }
        }

        /// <summary>
        /// Runs on Oracle only. For each table in scope, checks ALL_SEQUENCES for a sequence named
        /// after the table plus SEQ under the schema owner, so table APPS gives APPSSEQ, and drops
        /// it when the count is not zero. Errors whose message starts with ORA-02289 are not
        /// logged; any other error is logged and the loop continues.
        /// </summary>
        private void DropSequences(IOleDbHelper oleDbHelper)
        {
            Log.Info("Dropping sequences");
            // The restriction array filters by catalog, schema owner, table name and type, here
            // any table of the owner.
            DataTable tables = oleDbHelper.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, oleDbHelper.SchemaOwner, null, "TABLE" });

            foreach (DataRow row in tables.Rows)
            {
                try
                {
                    if (_xmlTables != null && !_xmlTables.Contains(row["TABLE_NAME"].ToString().ToUpper()))
                        continue;

                    OleDbParameter[] parameters = new OleDbParameter[2];
                    parameters[0] = new OleDbParameter("SEQUENCE_OWNER", oleDbHelper.SchemaOwner);
                    parameters[1] = new OleDbParameter("SEQUENCE_NAME", row["TABLE_NAME"] + "SEQ");

                    if (Convert.ToInt32(oleDbHelper.ExecuteScalar("SELECT COUNT(*) FROM ALL_SEQUENCES WHERE SEQUENCE_OWNER = ? AND SEQUENCE_NAME = ?", parameters)) != 0)
                        oleDbHelper.ExecuteNonQuery(String.Format("drop sequence {0}SEQ", row["TABLE_NAME"]));
                }
                catch (Exception e)
                {
                    if (!oleDbHelper.IsOracle || !e.Message.StartsWith("ORA-02289"))
                        Log.Error(e.ToString());
                }
            }
        }

        private void DropFunctions(IOleDbHelper oleDbHelper)
        {
            Log.Info("Dropping functions");
            string functionName;
            DataSet functions;

            // The Oracle query aliases object_name to name so both branches read the same column;
            // on SQL Server the types FN and TF are scalar and table-valued functions.
            if (oleDbHelper.IsOracle)
                functions = oleDbHelper.ExecuteDataSet("SELECT object_name as \"name\" FROM USER_OBJECTS WHERE OBJECT_TYPE=?", new object[] { "FUNCTION" });
            else
                functions = oleDbHelper.ExecuteDataSet("SELECT name FROM SYSOBJECTS WHERE TYPE IN(?, ?)", new object[] { "FN", "TF" });

            foreach (DataRow dataRow in functions.Tables[0].Rows)
            {
                if (_xmlFunctions == null || _xmlFunctions.Contains(dataRow["name"]))
                {
                    functionName = (String)dataRow["name"];
                    // Keeps only the text before any semicolon, the same trimming applied to
                    // procedure and view names.
                    functionName = functionName.Split(new[] { ';' })[0];

                    try
                    {
                        oleDbHelper.ExecuteNonQuery(String.Format("drop function {0}", functionName));
                    }
                    catch (Exception e)
                    {
                        Log.Error(e.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// No XML filter applies here: every procedure of the schema owner is dropped. Each failure
        /// is logged and the loop goes on.
        /// </summary>
        private void DropProcedures(IOleDbHelper oleDbHelper)
        {
            Log.Info("Dropping procedures");
            DataTable procs = oleDbHelper.GetOleDbSchemaTable(OleDbSchemaGuid.Procedures, new object[] { null, oleDbHelper.SchemaOwner });
            String procedureName;

            foreach (DataRow row in procs.Rows)
            {
                procedureName = (string)row["PROCEDURE_NAME"];
                // OLE DB procedure listings on SQL Server append a group number such as ;1, which
                // a drop statement cannot take.
                procedureName = procedureName.Split(new[] { ';' })[0];

                // Names of two characters or fewer are also left in place, since the
                // three-character prefix test needs them to be longer.
                if (procedureName.Length > 2 && procedureName.Substring(0, 3) != "dt_")//allow sql server tools to do their business uninterrupted
                {
                    try
                    {
                        oleDbHelper.ExecuteNonQuery(String.Format("drop procedure {0}", procedureName));
                    }
                    catch (Exception e)
                    {
                        Log.Error(e.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// A key is in scope when either its referencing or its referenced table is in the XML
        /// list. The listing holds one row per key column, so a key on two columns shows up as two
        /// consecutive rows, and remembering the last dropped table and key name skips the repeat.
        /// A row error is logged and the loop continues; if the listing itself fails, the error is
        /// logged and nothing is dropped.
        /// </summary>
        private void DropForeignKeyConstraints(IOleDbHelper oleDbHelper)
        {
            Log.Info("Dropping foreign key constraints");
            DataTable constraintTable;
            string fkTableName = "";
            string fkName = "";
            try
            {
                constraintTable = oleDbHelper.GetOleDbSchemaTable(OleDbSchemaGuid.Foreign_Keys, new object[] { null, oleDbHelper.SchemaOwner });

                foreach (DataRow dataRow in constraintTable.Rows)
                {
                    try
                    {
                        if (_xmlTables != null && !_xmlTables.Contains(dataRow["FK_TABLE_NAME"].ToString().ToUpper()) && !_xmlTables.Contains(dataRow["PK_TABLE_NAME"].ToString().ToUpper()))
                            continue;

                        if (fkTableName.Equals(dataRow["FK_TABLE_NAME"]) && fkName.Equals(dataRow["FK_NAME"]))
                            continue;

                        oleDbHelper.ExecuteNonQuery(String.Format("alter table {0} drop constraint {1}", dataRow["FK_TABLE_NAME"], dataRow["FK_NAME"]));
                        // Recorded only after a successful drop, so a failed drop is tried again
                        // on the next row of the same key.
                        fkName = dataRow["FK_NAME"].ToString();
                        fkTableName = dataRow["FK_TABLE_NAME"].ToString();
                    }
                    catch (Exception e)
                    {
                        Log.Error(e.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Like every query method below, this requires InitializeConnection to have set the shared
        /// helper.
        /// </summary>
        public bool ConstraintExists(string tableName, string constraintName)
        {
            if (_oleDbHelper == null)
                throw new Exception("You must call InitializeConnection first");

            return _oleDbHelper.DoesConstraintExist(tableName, constraintName);
        }

        public bool DoesSequenceExist(string sequenceName)
        {
            if (_oleDbHelper == null)
                throw new Exception("You must call InitializeConnection first");

            return _oleDbHelper.DoesSequenceExist(sequenceName);
        }

        public bool DoesIndexExist(string indexName)
        {
            if (_oleDbHelper == null)
                throw new Exception("You must call InitializeConnection first");

            return _oleDbHelper.DoesIndexExist(indexName);
        }

        /// <summary>
        /// Runs after all foreign keys are gone, so table order does not matter; the try block is
        /// the loop body, so each failure is logged and the next table is tried.
        /// </summary>
        private void DropTables(IOleDbHelper oleDbHelper)
        {
            Log.Info("Dropping tables");
            DataTable tables = oleDbHelper.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, oleDbHelper.SchemaOwner, null, "TABLE" });

            foreach (DataRow row in tables.Rows)
                try
                {
                    if (_xmlTables != null && !_xmlTables.Contains(row["TABLE_NAME"].ToString().ToUpper()))
                        continue;

                    oleDbHelper.ExecuteNonQuery(String.Format("drop table {0}", row["TABLE_NAME"]));
                }
                catch (Exception e)
                {
                    Log.Error(e.ToString());
                }
        }

        /// <summary>
        /// Replaces the shared helper with one built from the given string, which later query
        /// methods then use.
        /// </summary>
        public bool TableExists(string connection_string, string table_name)
        {
            InitializeConnection(connection_string);
            return DoesTableExist(table_name);
        }

        public bool DoesTableExist(string tableName)
        {
            if (_oleDbHelper == null)
                throw new Exception("You must call InitializeConnection first");

            return _oleDbHelper.DoesTableExist(tableName);
        }

        /// <summary>
        /// Comes after the tables are dropped. Names are matched as the listing returns them,
        /// consistent with LoadXMLData, which upper-cases view names only on Oracle.
        /// </summary>
        private void DropViews(IOleDbHelper oleDbHelper)
        {
            Log.Info("Dropping views");
            DataTable views = oleDbHelper.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, oleDbHelper.SchemaOwner, null, "VIEW" });
            String viewName;

            foreach (DataRow dataRow in views.Rows)
            {
                if (_xmlViews == null || _xmlViews.Contains(dataRow["TABLE_NAME"]))
                {
                    viewName = (String)dataRow["TABLE_NAME"];
                    viewName = viewName.Split(new[] { ';' })[0];
                    //allow sql server tools to do their business uninterrupted
                    if (viewName.Length > 2 && viewName.Substring(0, 3) != "dt_")
                    {
                        try
                        {
                            oleDbHelper.ExecuteNonQuery(String.Format("drop view {0}", viewName));
                        }
                        catch (Exception e)
                        {
                            Log.Error(e.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds an order in which every table of the schema owner appears after all tables whose
        /// foreign keys reference it, and returns the dictionary keys in enumeration order. If
        /// ORDERS references CUSTOMERS and CUSTOMERS is visited first, the recursion adds ORDERS
        /// and then CUSTOMERS. Self-references are excluded by the dependency queries.
        /// </summary>
        public ArrayList GetTableDependencies()
        {
            if (_oleDbHelper == null)
                throw new Exception("You must call InitializeConnection first");

            Dictionary<string, string> tables = new Dictionary<string, string>();
            _visitingTables.Clear();
            DataTable dataTable = _oleDbHelper.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, _oleDbHelper.SchemaOwner, null, "TABLE" });

            string tableName;

            foreach( DataRow dataRow in dataTable.Rows )
            {
                tableName = dataRow["TABLE_NAME"].ToString().ToUpper();
                if (!tables.ContainsKey(tableName))
                    AddDependencies(tableName, tables);
            }

            ArrayList result = new ArrayList();

            foreach (KeyValuePair<string, string> kvp in tables)
            {
                result.Add(kvp.Key);
            }

            return result;
        }

        /// <summary>
        /// Adds the tables that reference tableName first, recursing into each one not yet present,
        /// and adds tableName itself last; the ContainsKey checks stop repeated rows from adding a
        /// table twice.
        /// </summary>
        void AddDependencies(string tableName, Dictionary<string, string> depends)
        {
            DataTable dependentTables = GetDependenciesForTable(tableName);
            string dependentTableName;
            _visitingTables.Add(tableName.ToUpper());

            foreach (DataRow dataRow in dependentTables.Rows)
            {
                dependentTableName = dataRow["NAME"].ToString().ToUpper();
                if (!depends.ContainsKey(dependentTableName) && !_visitingTables.Contains(dependentTableName))
                    AddDependencies(dependentTableName, depends);
            }

            _visitingTables.Remove(tableName.ToUpper());
            depends.Add(tableName.ToUpper(), "");
        }

        /// <summary>
        /// Returns, in a NAME column, the tables whose foreign keys point at tableName. On Oracle
        /// any constraint of the table is matched to constraints whose R_CONSTRAINT_NAME names it,
        /// and rows may repeat a table. On SQL Server SYSFOREIGNKEYS is joined on the referenced id
        /// and the referenced object must be a user table (xtype U).
        /// </summary>
        DataTable GetDependenciesForTable(string tableName)
        {
            string sql = "";
            string type = "";
            ArrayList args = new ArrayList();
            object[] objs = null;

            if (_oleDbHelper.IsOracle)
            {
                sql 
                    = 
                    "SELECT b.TABLE_NAME AS \"NAME\" "
                            + "FROM USER_CONSTRAINTS a, USER_CONSTRAINTS b "
                            + "WHERE a.TABLE_NAME = ? "
                                + "AND a.CONSTRAINT_NAME = b.R_CONSTRAINT_NAME "
                                + "AND a.TABLE_NAME != b.TABLE_NAME";
                type = "P";
                objs = new object [] { tableName.ToUpper() };
            }
            else
            {
                sql = "SELECT DISTINCT b.NAME"
                    + " FROM SYSOBJECTS a, SYSOBJECTS b, SYSFOREIGNKEYS c"
                    + " WHERE a.ID = c.RKEYID AND b.ID = c.FKEYID"
                    + " AND a.NAME = ? AND a.XTYPE = ?"
                    + " AND c.RKEYID != c.FKEYID";
                type = "U";
                objs = new object [] { tableName.ToUpper(), type };
            }

            DataTable result = _oleDbHelper.ExecuteDataTable(sql, objs);
            return result;
        }

        /// <summary>
        /// Returns an empty string when no identity column is found. On Oracle the name is taken
        /// from a trigger body, and on SQL Server from the column status flag.
        /// </summary>
        public string GetIdentityColumn(string tableName)
        {
            if (_oleDbHelper == null)
                throw new Exception("You must call InitializeConnection first");

            object[] objs = null;
            string idColName = "";
            string sql = "";

            // Oracle doesn't have identity columns, read the table's triggers to see if there
            // is an automatically generated identity column (anything using INTO :NEW.), all 
            // identity columns must use the column name for the trigger sequence ex: ApplicationsSEQ.NEXTVAL INTO :NEW.AUTOID
            if (_oleDbHelper.IsOracle)
            {
                sql = "SELECT TRIGGER_BODY FROM USER_TRIGGERS WHERE TABLE_NAME = ?";
                // Oracle stores unquoted names in upper case, so the name is upper-cased here,
                // while the SQL Server branch passes it unchanged.
                object[] oobjs = new object[] { tableName.ToUpper() };
                objs = oobjs;
            }
            else
            {
                // the magic number for identity column in sql server is 0x80, so the below logic finds the identity column for the tableName passed in
                sql = "select b.name from sysobjects a, syscolumns b where a.name = ? and a.xtype = ? and a.id = b.id and b.status = 0x80";
                object[] objsSQL = new object[] { tableName, "U" };
                objs = objsSQL;
            }

            DataRow result = _oleDbHelper.ExecuteDataRow(sql, objs);
            if (result != null)
            {
                if (_oleDbHelper.IsOracle)
                {
                    // get the column name to set identity
                    string findSequenceUpdate = "INTO :NEW.";
                    // Only the upper-cased copy is searched, and the name is cut from the original
                    // text, which has the same length. For a body containing APPSSEQ.NEXTVAL INTO
                    // :NEW.AUTOID FROM DUAL, the text after the marker is AUTOID FROM DUAL and the
                    // first space sits at index 6, giving AUTOID. If no space follows the name,
                    // the result stays empty.
                    string bodyLowerCase = result["TRIGGER_BODY"].ToString();
                    int indexOfIntoNew = bodyLowerCase.ToUpper().IndexOf(findSequenceUpdate);
                    if (indexOfIntoNew >= 0)
                    {
                        // TrimStart with an empty character array removes leading whitespace, so a
                        // space after the marker does not end the name at index 0.
                        bodyLowerCase = bodyLowerCase.Substring(indexOfIntoNew + findSequenceUpdate.Length).TrimStart(new char[] { });
                        indexOfIntoNew = bodyLowerCase.IndexOf(" ");
                        if (indexOfIntoNew > 0)
                        {
                            idColName = bodyLowerCase.Substring(0, indexOfIntoNew).ToUpper();
                        }
                    }
                }
                else
                {
                    idColName = result["name"].ToString();
                }
            }

            return idColName;
        }

        public bool DoesColumnExist(string tableName, string columnName)
        {
            if (_oleDbHelper == null)
                throw new Exception("You must call InitializeConnection first");

            return _oleDbHelper.DoesColumnExist(tableName, columnName);
        }

        /// <summary>
        /// Does nothing when the table or the column is missing, so calling it again is harmless.
        /// </summary>
        public void DropColumn(string tableName, string columnName)
        {
            if (_oleDbHelper == null)
                throw new Exception("You must call InitializeConnection first");

            if (!_oleDbHelper.DoesTableExist(tableName))
				return;
			
			if(!_oleDbHelper.DoesColumnExist(tableName, columnName))
				return;

            string cmd = String.Format("ALTER TABLE {0} DROP COLUMN {1}", tableName, columnName);
            _oleDbHelper.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Does nothing when the table is missing.
        /// </summary>
        public void DropTable(string tableName)
        {
            if (_oleDbHelper == null)
                throw new Exception("You must call InitializeConnection first");

            if (!_oleDbHelper.DoesTableExist(tableName))
				return;

            string cmd = String.Format("DROP TABLE {0}", tableName);
            _oleDbHelper.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Takes a dotted path such as A.B.C, or the quoted form "A"."B"."C". All parts but the
        /// last are resolved as a chain of object relations and the last as an attribute. That
        /// attribute relation is then deleted, together with any attribute, relation or object left
        /// unused. A path that resolves to 0 changes nothing.
        /// </summary>
        public void RemoveMetaData(string bnf)
        {
            if (_oleDbHelper == null)
                throw new Exception("You must call InitializeConnection first");

	        int metaobjattrrelid = GetBNFMetaObjAttrRelID(bnf);
            if(metaobjattrrelid > 0)
                CleanupMetaData(metaobjattrrelid);
        }

        /// <summary>
        /// Starts from parent relation 0 for the top level. For A.B.C, A is looked up under 0 and B
        /// under A's relation, then attribute C under B's relation. A one-part path is looked up as
        /// an attribute directly under 0.
        /// </summary>
        private int GetBNFMetaObjAttrRelID(String bnf)
		{
			int metaobjrelid = 0;
            ArrayList objects = SplitBNF(bnf);

            for (int i = 0; i + 1 < objects.Count; i++)
            {
                metaobjrelid = GetMetaObjRelID(metaobjrelid, objects[i].ToString());
                if (metaobjrelid == 0)
                    return 0;
            }

            return GetMetaObjAttrRelID(metaobjrelid, objects[objects.Count-1].ToString());
		}

		private int GetMetaAttributesID(int metaObjAttrRelID)
		{
			object temp = _oleDbHelper.ExecuteScalar("SELECT METAATTRIBUTES_IDN FROM METAOBJATTRRELATIONS WHERE METAOBJATTRRELATIONS_IDN = ?", new object[] {metaObjAttrRelID});
			// Convert.ToInt32 turns a null scalar into 0, which callers treat as not found.
			return Convert.ToInt32(temp);
		}

        private int GetMetaObjRelID(int metaObjRelID, String objectName)
		{
			object temp = _oleDbHelper.ExecuteScalar("SELECT a.METAOBJRELATIONS_IDN FROM METAOBJRELATIONS a, METAOBJECTS b WHERE a.METAOBJECTS_IDN = b.METAOBJECTS_IDN AND a.PARENTREL_IDN = ? AND UPPER(b.DEF) = ?", new object[] {metaObjRelID, objectName.ToUpper()});
			return Convert.ToInt32(temp);
		}

		private int GetMetaObjRelID(int metaObjAttrRelID)
		{
			object temp = _oleDbHelper.ExecuteScalar("SELECT METAOBJRELATIONS_IDN FROM METAOBJATTRRELATIONS WHERE METAOBJATTRRELATIONS_IDN = ?", new object[] {metaObjAttrRelID});
			return Convert.ToInt32(temp);
		}

        private int GetMetaObjAttrRelID(int metaObjRelID, String attributeName)
        {
            object temp = _oleDbHelper.ExecuteScalar("SELECT a.METAOBJATTRRELATIONS_IDN FROM METAOBJATTRRELATIONS a, METAATTRIBUTES b WHERE a.METAATTRIBUTES_IDN = b.METAATTRIBUTES_IDN AND a.METAOBJRELATIONS_IDN = ? AND UPPER(b.DEF) = ?", new object[] { metaObjRelID, attributeName.ToUpper() });
            return Convert.ToInt32(temp);
        }

        /// <summary>
        /// Unquoted input is split at every dot. Input starting with a quote loses its first and
        /// last characters and is split at ".", so dots inside names survive: "a.b"."c" gives a.b
        /// and c, while x.y.z gives x, y and z. Input without a separator returns a single element.
        /// </summary>
        private ArrayList SplitBNF(String bnf)
        {
            ArrayList objects = new ArrayList();
            string sep = ".";

            if (bnf.StartsWith("\""))
            {
                sep = "\".\"";
                bnf = bnf.Substring(1, bnf.Length - 2);
            }

            int inext = bnf.IndexOf(sep);

            while (inext >= 0)
            {
                objects.Add(bnf.Substring(0, inext));
                bnf = bnf.Substring(inext + sep.Length);
                inext = bnf.IndexOf(sep);
            }

            objects.Add(bnf);
            return objects;
        }

		/// <summary>
		/// Both ids are read before the delete because both lookups read the row being removed. On
		/// Oracle the delete is committed at once. The attribute is then removed if nothing else
		/// uses it, and the relation chain is pruned upward.
		/// </summary>
		private void CleanupMetaData(int metaObjAttrRelID)
		{
			int metaObjRelID = GetMetaObjRelID(metaObjAttrRelID);
			int metaAttributeID = GetMetaAttributesID(metaObjAttrRelID);
            _oleDbHelper.ExecuteNonQuery("DELETE FROM METAOBJATTRRELATIONS WHERE METAOBJATTRRELATIONS_IDN = ?", new object[] {metaObjAttrRelID});

            if (_oleDbHelper.IsOracle)
            {
                _oleDbHelper.ExecuteNonQuery("COMMIT");
            }

            CleanupMetaAttributes(metaAttributeID);
            CleanupMetaObjRelations(metaObjRelID);
		}

		/// <summary>
		/// Deletes a relation only when no attribute relations and no child relations refer to it.
		/// It then removes the relation's meta object if unused and repeats the test on the parent,
		/// so a chain of emptied relations goes bottom-up. The first relation still in use stops
		/// it.
		/// </summary>
		private void CleanupMetaObjRelations(int metaObjRelationsID)
		{
			var p = new object[] {metaObjRelationsID};
			object temp = _oleDbHelper.ExecuteScalar("SELECT COUNT(*) FROM METAOBJATTRRELATIONS WHERE METAOBJRELATIONS_IDN = ?", p);
			if (Convert.ToInt32(temp) == 0)
			{
				temp = _oleDbHelper.ExecuteScalar("SELECT COUNT(*) FROM METAOBJRELATIONS WHERE PARENTREL_IDN = ?", p);
				if (Convert.ToInt32(temp) == 0)
				{
					// Parent and object ids are read before the delete, since the row is gone
					// afterwards.
					DataTable dt = _oleDbHelper.ExecuteDataTable("SELECT PARENTREL_IDN, METAOBJECTS_IDN FROM METAOBJRELATIONS WHERE METAOBJRELATIONS_IDN = ?", p);
					_oleDbHelper.ExecuteNonQuery("DELETE FROM METAOBJRELATIONS WHERE METAOBJRELATIONS_IDN = ?", p);
					CleanupMetaObjects(Convert.ToInt32(dt.Rows[0]["METAOBJECTS_IDN"]));
					CleanupMetaObjRelations(Convert.ToInt32(dt.Rows[0]["PARENTREL_IDN"]));
				}
			}
		}

		/// <summary>
		/// Deletes the meta object only when no relation still refers to it.
		/// </summary>
		private void CleanupMetaObjects(int metaObjectsID)
		{
			var p = new object[] {metaObjectsID};
			object temp = _oleDbHelper.ExecuteScalar("SELECT COUNT(*) FROM METAOBJRELATIONS WHERE METAOBJECTS_IDN = ?", p);
			if (Convert.ToInt32(temp) == 0)
			{
				_oleDbHelper.ExecuteNonQuery("DELETE FROM METAOBJECTS WHERE METAOBJECTS_IDN = ?", p);
			}
		}

		/// <summary>
		/// Deletes the attribute only when no attribute relation still refers to it.
		/// </summary>
		private void CleanupMetaAttributes(int metaAttributesID)
		{
			var p = new object[] {metaAttributesID};
			object temp = _oleDbHelper.ExecuteScalar("SELECT COUNT(*) FROM METAOBJATTRRELATIONS WHERE METAATTRIBUTES_IDN = ?", p);
			if (Convert.ToInt32(temp) == 0)
			{
				_oleDbHelper.ExecuteNonQuery("DELETE FROM METAATTRIBUTES WHERE METAATTRIBUTES_IDN = ?", p);
			}
		}

        /// <summary>
        /// Does nothing when the old column is missing. Oracle renames with ALTER TABLE and then
        /// commits; SQL Server uses sp_rename with bracketed names followed by CHECKPOINT.
        /// </summary>
        public void RenameColumn(string tableName, string oldColumnName, string newColumnName)
        {
            if (_oleDbHelper == null)
                throw new Exception("You must call InitializeConnection first");
            if (_oleDbHelper.DoesColumnExist(tableName, oldColumnName))
            {
            	String cmd="";
            	String cmd2 = "";

                if (_oleDbHelper.IsOracle)
                {
                    cmd = String.Format("ALTER TABLE {0} RENAME COLUMN {1} to {2}", tableName, oldColumnName, newColumnName);
                    cmd2 = "COMMIT";
                }
                else
                {
                    cmd = String.Format("sp_rename [{0}.{1}], [{2}]", tableName, oldColumnName, newColumnName);
                    cmd2 = "CHECKPOINT";
                }

                _oleDbHelper.ExecuteNonQuery(cmd);
                _oleDbHelper.ExecuteNonQuery(cmd2);
            }
        }

        public bool DoesDBOOwnAllTables()
        {
            if (_oleDbHelper == null)
                throw new Exception("You must call InitializeConnection first");

            return _oleDbHelper.DoesDBOOwnAllTables();
        }

        /// <summary>
        /// The helper check runs first, so a missing helper throws even for an empty name; a null
        /// or empty name then returns false without a query.
        /// </summary>
        public bool DoesLinkedServerExist(string serverName)
        {
            bool linkedServerExists = false;

            if (_oleDbHelper == null)
                throw new Exception("You must call InitializeConnection first");

            if (!String.IsNullOrEmpty(serverName))
                linkedServerExists = _oleDbHelper.DoesLinkedServerExist(serverName);

            return linkedServerExists;
        }

        public bool HasSysAdminRight(string userName)
		{
            if (_oleDbHelper == null)
                throw new Exception("You must call InitializeConnection first");

            return _oleDbHelper.HasSysAdminRight(userName);
		}
		#endregion

    }
}
