/*
 * Maps one row of the PreferredServer table onto an Exportable object that carries credentials,
 * allowed client address ranges and linked file replication source paths. FromCredentials unpacks
 * the four credential values from the packed _credentials string the first time one is read.
 * ToCredentials packs them again at the start of OnSaveToDB, and any setter that changes a value
 * nulls _credentials to force that repack. OnLoadFromDB reads neither address ranges nor source
 * paths; it only raises delay flags, so the first property read queries those tables. Saving
 * writes the base row, then compares ranges against the IP limit table and source paths against
 * FileReplJob rows, adding and deleting to match. A static cache of names and ranges, reloaded
 * every two minutes, answers which servers cover a client address.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Queries;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;
using CyviVia.ManagementSuite.Information;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    /// <summary>
    /// Persisted through EColumn attributes on fields and properties. The Exportable base supplies
    /// ID, Guid, Name and the load/save/delete plumbing whose On* hooks are overridden below.
    /// </summary>
    public class PreferredServer : Exportable
    {
        /// <summary>
        /// Every constructor creates this through the connection string constructor, so it is never
        /// null on an instance built here.
        /// </summary>
        protected PreferredServerIPLimitTable _ipLimitTable;
        protected string _description;
        /// <summary>
        /// Stored in the TestingOptions column; the five-argument constructor casts an int into
        /// this enum.
        /// </summary>
        TestingModes _testMode;
        protected string _httpTestUri = String.Empty;

        /// <summary>
        /// Packed form of all four credential values. Null means the plain fields changed and must
        /// be repacked on save. Empty means there are no credentials, and FromCredentials then
        /// yields four empty strings.
        /// </summary>
        [XmlIgnore]
        [EColumn("Credentials")]
        public string _credentials;

        protected PreferredServerIPLimitTable IPLimitTable
        {
            get { return _ipLimitTable; }
            set { _ipLimitTable = value; }
        }

        [EColumn]
        public string Description { get { return _description; } set { _description = value; } }

        /// <summary>
        /// Both OnSaveToDB and EnsureGuidsAreInTable copy Name into Guid, so a rename also changes
        /// the Guid.
        /// </summary>
        [EColumn("ServerName")]    // Name because it is the GUID backing
        public override string Name { get { return base.Name; } set { base.Name = value; } }

        public override string TableName
        {
            get { return "PreferredServer"; }
        }

        [EColumn("TestingOptions")]
        public TestingModes TestMode { get { return _testMode; } set { _testMode = value; } }
        
        [EColumn]
        public string HttpTestUri { get { return _httpTestUri; } set { _httpTestUri = value; } }

        public override string SelectPrefix
        {
            // The outer join keeps servers that have no replicator, whose ReplicatorName then
            // comes back null. It supplies computer.DisplayName for the ReplicatorName column.
            get { return base.SelectPrefix + "LEFT OUTER JOIN Computer on e.Replicator_Idn = computer.Computer_Idn "; }
        }

        /// <summary>
        /// Plain copy of the read username in its own column. Null makes the Username getter fall
        /// back to unpacking _credentials.
        /// </summary>
        [XmlIgnore]
        [EColumn("Username")]
        public string UsernameInDBOptional;

        protected string _writeUserName = String.Empty;

        /// <summary>
        /// An empty value triggers FromCredentials, which rewrites all four plain fields from
        /// _credentials and not just this one.
        /// </summary>
        public string WriteUsername
        {
            get
            {
                if (String.IsNullOrEmpty(_writeUserName))
                {
                    FromCredentials();
                }
                return _writeUserName;
            }
            set
            {
                // Only a real change nulls _credentials, so assigning the same value keeps the
                // packed string and skips repacking.
                if (_writeUserName != value)
                {
                    _writeUserName = value;
                    _credentials = null;
                }
            }
        }
        /// <summary>
        /// XML carries this value rather than the plain WritePassword. On reading, a value that
        /// DecryptString cannot handle leaves an empty password and does not fail deserialization.
        /// </summary>
        [XmlElement("WritePassword")]
        public string __WritePasswordForSerializing
        {
            get
            {
                return Encrypterizer.EncryptString(WritePassword);
            }
            set
            {
                try
                {
                    this.WritePassword = Encrypterizer.DecryptString(value);
                }
                catch
                {
                    this.WritePassword = "";
                }
            }
        }
        protected string _writePassword = String.Empty;

        [XmlIgnore]
        public string WritePassword
        {
            get
            {
                if (String.IsNullOrEmpty(_writePassword))
                {
                    FromCredentials();
                }
                return _writePassword;
            }
            set
            {
                if (_writePassword != value)
                {
                    _writePassword = value;
                    _credentials = null;
                }
            }
        }

        protected string _username;
        
        /// <summary>
        /// Lookup order is the cached field, then the Username column, then unpacking _credentials.
        /// </summary>
        public string Username
        {
            get
            {
                if (String.IsNullOrEmpty(_username))
                {
                    if (UsernameInDBOptional != null)
                    {
                        _username = UsernameInDBOptional;
                    }
                    else
                    {
                        FromCredentials();
                        
                        // If the username is still empty at this point (maybe we have an old server?), 
                        // Update it to the database so that we don't have to decrypt the credentials
                        // every time we access this value.
                        if (UsernameInDBOptional != null && this.ID > 0)
                        {
                            // Only rows already saved (ID > 0) are updated, and FromCredentials
                            // must have set UsernameInDBOptional. Later loads then fill the column
                            // and take the cheaper branch above.
                            DB.db.ExecuteUpdateP("PreferredServer", "Username", UsernameInDBOptional, this.ID);
                        }
                    }
                }
                return _username;
            }
            set 
            { 
                UsernameInDBOptional = value;

                if (_username != value)
                {
                    _username = value;
                    _credentials = null;
                }
            }
        }
        /// <summary>
        /// Unlike the write password surrogate, this nulls _credentials before decrypting. A
        /// deserialized object therefore always repacks on save, even when the password is
        /// unchanged or decryption failed.
        /// </summary>
        [XmlElement("Password")]
        public string __PasswordForSerializing
        {
            get
            {
                return Encrypterizer.EncryptString(Password);
            }
            set
            {
                try
                {
                    _credentials = null;
                    this.Password = Encrypterizer.DecryptString(value);
                }
                catch
                {
                    this.Password = "";
                }
            }
        }

        /// <summary>
        /// Starts null, whereas the write fields start empty; the getters use IsNullOrEmpty, so
        /// both cases trigger unpacking.
        /// </summary>
        protected string _password;
        /// <summary>
        /// Plain text password
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(_password))
                {
                    FromCredentials();
                }
                return _password;
            }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    _credentials = null;
                }
            }
        }

        protected List<IPAddressRange> _ipAddresses = new List<IPAddressRange>();
        /// <summary>
        /// Set by OnLoadFromDB at Shallow level or higher. While it is false the getter returns the
        /// in-memory list without querying, which is how GetAllNamesAndIPAddressRanges can add
        /// ranges to fresh objects.
        /// </summary>
        bool _shouldDelayLoadIPAddresses;

        public List<IPAddressRange> IPAddresses
        {
            get
            {
                if (_shouldDelayLoadIPAddresses)
                {
                    // Be sure to set this just in case LoadIPAddresses() errors out.
                    // It shouldn't, though, if we can recover gracefully, we don't want to
                    // keep trying it.
                    _shouldDelayLoadIPAddresses = false;

                    // Replaces the list outright, so the loaded rows become the whole list.
                    _ipAddresses = LoadIPAddressRanges();

                }
                return _ipAddresses;
            }
            set
            {
                _ipAddresses = value;
            }
        }

        /// <summary>
        /// A null _credentials means the plain fields are current, so they are kept. Otherwise all
        /// four fields are cleared first, so any later early return leaves empty strings and never
        /// stale values. Decrypt fills parallel arrays where index 0 is the read account and index
        /// 1 the write account. The plain passwords come from epasswords. For example, usernames
        /// ["svc","wr"] and epasswords ["p1","p2"] give _username "svc", _password "p1",
        /// _writeUserName "wr" and _writePassword "p2". With a null _credentials, an unset
        /// username or password reads as an empty string, as after an unpack.
        /// </summary>
        protected void FromCredentials()
        {
            if (_credentials == null)
            {
                _username = _username ?? "";
                _password = _password ?? "";
                return;
            }

            _username = "";
            _password = "";
            _writeUserName = "";
            _writePassword = "";

            string[] usernames = null;
            string[] passwords = null;
            string[] epasswords = null;

            try
            {
                if (_credentials != null && _credentials.Length > 0)
                {
                    // A false result from Decrypt or an exception, which is logged, leaves all
                    // four fields empty.
                    if (!PSCredentials.Decrypt(_credentials, out passwords, out usernames, out epasswords))
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception e)
            {
                RollingLog.Log(e.ToString());
                return;
            }
            

            // The emptiness check uses the passwords array, while the values read below come from
            // usernames and epasswords.
            if (passwords.Length <= 0)
            {
                return;
            }

            // If an array is shorter than expected, the IndexOutOfRange exception is logged, and
            // fields set before it keep their values.
            try
            {
                _username = usernames[0];
                // Mirroring the username here is what lets the Username getter write the column
                // back.
                UsernameInDBOptional = _username;
                _password = epasswords[0];

                if (usernames.Length > 1)
                {
                    _writeUserName = usernames[1];
                    _writePassword = epasswords[1];
                }
            }
            catch (Exception e)
            {
                RollingLog.Log(e.ToString());
            }
        }

        /// <summary>
        /// A non-null _credentials means nothing changed since the last pack or unpack, so nothing
        /// is done. When all four values are empty the string becomes "" without calling Encrypt.
        /// An empty result from Encrypt throws FailedToSecureCredentials, and because OnSaveToDB
        /// calls this first, the row is then not written.
        /// </summary>
        protected void ToCredentials()
        {
            if (_credentials != null) return;
            if (string.IsNullOrEmpty(_username) && string.IsNullOrEmpty(_password) && string.IsNullOrEmpty(_writeUserName) && string.IsNullOrEmpty(_writePassword))
            {
                _credentials = "";
                return;
            }

            string[] usernames, passwords, epasswords;

            usernames = new string[]{_username, _writeUserName};
            passwords = new string[]{"", ""};
            epasswords = new string[]{_password, _writePassword};

            string creds = PSCredentials.Encrypt(passwords, usernames, epasswords);
            if(string.IsNullOrEmpty(creds))
            {
                throw new FailedToSecureCredentials();
            }
            _credentials = creds;

        }

        private List<FileReplSourcePath> _sourcePaths;
        bool _shouldDelayLoadSourcePaths;

        /// <summary>
        /// Filled by a subquery counting the FileReplJob links for this server. SaveSourcePaths
        /// also updates it in memory.
        /// </summary>
        [XmlIgnore]
        [EColumn("(select count (FileReplSourcePath_Idn) from FileReplJob j where j.PreferredServer_Idn = e.PreferredServer_Idn) as SourcePathCount", true)]
        public int SourcePathCount;

        /// <summary>
        /// Null means no replicator; ReplaceReplicator uses IS NULL to match such rows.
        /// </summary>
        [EColumn]
        [XmlIgnore]
        public int? Replicator_Idn;


        [XmlIgnore]
        [EColumn("computer.DisplayName as ReplicatorName", true)]
        public string ReplicatorName;


        /// <summary>
        /// This should not be used unless you have Loaded at DBLoadSave.All and filled in the IDs of source path
        /// Otherwise use SourcePathCount for database queries that return such numbers.
        /// </summary>
        public List<FileReplSourcePath> SourcePaths
        {
            // LoadSourcePaths clears the delay flag before querying, so the query runs once.
            // Without the flag, the getter returns whatever was assigned, possibly null.
            get
            {
                if (_shouldDelayLoadSourcePaths)
                {
                    LoadSourcePaths();
                }
                return _sourcePaths;
            }
            set
            {
                _sourcePaths = value;
            }
        }



        /// <summary>
        /// Uses the shared DB.db connection string for the IP limit table.
        /// </summary>
        public PreferredServer()
            : this(DB.db.ConnectionString)
        {
        }

        /// <summary>
        /// The packed credentials are kept as given and only unpacked when a credential getter is
        /// first read.
        /// </summary>
        public PreferredServer(String name, String description, int testingOptions, String httpTestUri, String credentials)
            : this(DB.db.ConnectionString)
        {
            this.Name = name;
            this.Description = description;
            this.TestMode = (TestingModes)testingOptions;
            this.HttpTestUri = httpTestUri;
            _credentials = credentials;
        }

        public PreferredServer(string connectionString)
        {
            this.IPLimitTable = new PreferredServerIPLimitTable(connectionString);
        }

        /// <summary>
        /// Fills every mapped column from a row of the table queries. GetAll(connectionString,
        /// ipAddress) and GetDataByName use it.
        /// </summary>
        internal PreferredServer(string connectionString, DataRow row)
            : this(connectionString)
        {
            DB.FillFromRow(this, row, DBLoadSaveLevel.All);
        }

        /// <summary>
        /// Looks up the ID through the Guid when the object has no ID yet, and caches it so that
        /// later calls skip the query.
        /// </summary>
        protected int GetServerId()
        {
            if (0 < this.ID)
            {
                return this.ID;
            }

            this.ID = GetIDFromGuid(this.GetType(), this.Guid);
            return this.ID;
        }

        /// <summary>
        /// Null or empty input removes every range. Otherwise all ranges are validated before any
        /// write, so an invalid range throws and leaves the table unchanged. Set is called for each
        /// given range, and stored ranges whose Start is absent from the input are then deleted.
        /// For example, stored A and B with input B and C give Set B, Set C and Delete A.
        /// </summary>
        protected void StoreIPAddressRange(ICollection<IPAddressRange> addresses)
        {
            if (addresses == null || addresses.Count == 0)
            {
                this.IPLimitTable.DeleteAll(GetServerId());
                return;
            }

            foreach (IPAddressRange addressRange in addresses)
            {
                addressRange.Validate();
            }


            List<IPAddressRange> current = LoadIPAddressRanges();
            // Keyed by Start, with the DBStart form as the value that is passed to Delete. A
            // repeated Start is added only once.
            Hashtable remove = new Hashtable();
            
            foreach( IPAddressRange range in current )
            {
                 if( !remove.Contains( range.Start ) )
                 {
                     remove.Add(range.Start, range.DBStart);
                 }
            }

            foreach (IPAddressRange addressRange in addresses)
            {
                this.IPLimitTable.Set(GetServerId(), addressRange.DBStart, addressRange.DBEnd);
                if (remove.Contains(addressRange.Start))
                {
                    remove.Remove(addressRange.Start);
                }
            }

            foreach (string key in remove.Keys)
            {
                this.IPLimitTable.Delete(GetServerId(), remove[key] as string);
            }
        }

        /// <summary>
        /// Queries by ID, so the object must already have one.
        /// </summary>
        public void LoadSourcePaths()
        {
            _shouldDelayLoadSourcePaths = false;
            SourcePaths = FileReplSourcePath.GetAllForPreferredServer(this.ID);
        }
        /// <summary>
        /// Removes only the FileReplJob link rows and not the source paths themselves.
        /// </summary>
        protected void DeleteSourcePaths()
        {
            DB.db.ExecuteNonQueryP("Delete FileReplJob where PreferredServer_Idn = ?", -1, this.ID);
            if (SourcePaths != null) { SourcePaths.Clear(); }
        }

        /// <summary>
        /// Merges by ID, and an incoming path replaces a loaded path with the same ID. For example,
        /// loaded 3 and 5 plus incoming 5 and 7 give 3, the incoming 5, and 7. Paths that share an
        /// ID keep only the last one. Saving at Direct level writes links but not the path objects.
        /// </summary>
        public void AddSourcePaths(List<FileReplSourcePath> paths)
        {
            LoadSourcePaths();

            Dictionary<int, FileReplSourcePath> stagingByID = new Dictionary<int, FileReplSourcePath>();

            if (SourcePaths != null)
                foreach (FileReplSourcePath sourcePath in SourcePaths)
                    stagingByID[sourcePath.ID] = sourcePath;
            
            foreach (FileReplSourcePath sourcePath in paths)
                stagingByID[sourcePath.ID] = sourcePath;
            
            SourcePaths = new List<FileReplSourcePath>(stagingByID.Values);
            
            SaveSourcePaths(DBLoadSaveLevel.Direct);
        }

        /// <summary>
        /// An empty or null list deletes every link. Otherwise the list is compared with the stored
        /// links. At All level each path is saved first, which lets a new path get an ID before it
        /// is linked. Paths with ID &lt;= 0 are skipped. For example, stored 1 and 2 with list 2
        /// and 4 insert 4, keep 2 and delete 1.
        /// </summary>
        public void SaveSourcePaths(DBLoadSaveLevel whatToSave)
        {
            if (SourcePaths == null || SourcePaths.Count == 0)
            {
                SourcePathCount = 0;
                DeleteSourcePaths();
                return;
            }
            SourcePathCount = SourcePaths.Count;

            // Get the existing file repl source paths and store them
            // in a dictionary so we can see which ones don't exist in our new list and 
            // mark them for deletion
            DataTable dataTable = DB.db.ExecuteDataTableP("Select FileReplSourcePath_Idn from FileReplJob where PreferredServer_Idn = ?", false, this.ID);
            Dictionary<int, bool> notInNewList = new Dictionary<int, bool>();
            if (dataTable.Rows != null)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    notInNewList[RowHelper.GetInt(row, "FileReplSourcePath_Idn", 0)] = true;
                }
            }

            foreach (FileReplSourcePath sourcePath in SourcePaths)
            {
                if (whatToSave == DBLoadSaveLevel.All)
                    sourcePath.SaveIfChanged();

                if (sourcePath.ID > 0)
                {
                    if (!notInNewList.ContainsKey(sourcePath.ID))
                    {
                        DB.db.ExecuteNonQueryP("Insert into FileReplJob (FileReplSourcePath_Idn, PreferredServer_Idn) VALUES(?,?)", -1, sourcePath.ID, this.ID);
                    }
                    //if it exists already, it will already be saved
                    else
                    {
                        // Whatever stays in notInNewList after this loop is a stored link absent
                        // from the list, and it is deleted below.
                        notInNewList.Remove(sourcePath.ID);
                    }
                }
            }
            //delete overreaching settings
            foreach (int toDelete in notInNewList.Keys)
            {


                DB.db.ExecuteNonQueryP("Delete FileReplJob Where FileReplSourcePath_Idn = ? AND PreferredServer_Idn = ?", -1, toDelete, this.ID);
            }
        }

        /// <summary>
        /// Returns an empty list when the table has no rows for the server. Values are kept in
        /// their database form through DBStart and DBEnd.
        /// </summary>
        protected List<IPAddressRange> LoadIPAddressRanges()
        {
            List<IPAddressRange> results = new List<IPAddressRange>();

            DataTable dataTable = this.IPLimitTable.GetIPAddressesForServer(this.GetServerId());
            if (dataTable == null || dataTable.Rows == null || dataTable.Rows.Count == 0)
            {
                return results;
            }

            foreach (DataRow row in dataTable.Rows)
            {
                string start = "";
                string end = "";
                PreferredServerIPLimitTable.ExtractDataFromRow(row, out start, out end);

                IPAddressRange ipAddressRange = new IPAddressRange();
                ipAddressRange.DBStart = start;
                ipAddressRange.DBEnd = end;

                results.Add(ipAddressRange);
            }

            return results;
        }

        #region Exportable

        protected override string OrderBy
        {
            get { return "ORDER BY e.ServerName"; }
        }

        /// <summary>
        /// Returns early when the object has both a Guid and an ID. Otherwise every row in the
        /// table with a null Guid gets its ServerName, not just this row, and the in-memory Guid
        /// becomes Name.
        /// </summary>
        protected override void EnsureGuidsAreInTable()
        {
            if (!String.IsNullOrEmpty(Guid) && this.ID > 0)
            {
                return;
            }

            string sqlStatement = String.Format("update {0} set Guid = ServerName WHERE guid is null", TableName);
            DB.db.ExecuteNonQuery(sqlStatement);

            this.Guid = this.Name;
        }

        /// <summary>
        /// Owner is always set to "1" and 1. Saving at Direct level writes credentials, ranges and
        /// source-path links but not the source path objects.
        /// </summary>
        public void Commit()
        {
            this.Owner = "1";
            this.OwnerID = 1;
            this.SaveToDB(false, DBLoadSaveLevel.Direct);
        }

        /// <summary>
        /// ToCredentials runs first so the packed column is current when the base writes the row.
        /// </summary>
        protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
        {
            ToCredentials();
            // On a rename, the ID is looked up through the old Guid before the Guid is replaced.
            // The update then targets the existing row. For example, Guid "srvA" renamed to Name
            // "srvB" finds the ID through "srvA" and then sets Guid to "srvB".
            if (string.Compare(this.Name, this.Guid) != 0)
            {
                if (this.ID <= 0)
                {
                    this.ID = GetIDFromGuid(this.GetType(), this.Guid);
                }
                this.Guid = this.Name;
            }

            base.OnSaveToDB(failIfCoresDontMatch, whatToSave);

            // Reading IPAddresses may first load the stored ranges when they are still delayed, so
            // an untouched list is written back unchanged.
            if (whatToSave >= DBLoadSaveLevel.Shallow)
            {
                this.StoreIPAddressRange(IPAddresses);
            }

            if (whatToSave >= DBLoadSaveLevel.Direct)
            {
                SaveSourcePaths(whatToSave);
            }
        }

        public void Delete()
        {
            this.DeleteFromDB();
        }

        /// <summary>
        /// Deletes the child range and link rows before the base deletes the server row.
        /// </summary>
        public override void OnDeleteFromDB()
        {
            DB.db.ExecuteNonQueryP("DELETE PreferredServerIPLimit WHERE PreferredServer_Idn = ?", -1, this.ID);
            DeleteSourcePaths();
            base.OnDeleteFromDB();
        }

        /// <summary>
        /// Only flags are set here; the range and source path queries run on first property access.
        /// </summary>
        public override void OnLoadFromDB(RowHelper rh, DBLoadSaveLevel whatToLoad)
        {
            base.OnLoadFromDB(rh, whatToLoad);

            if (whatToLoad >= DBLoadSaveLevel.Shallow)
            {
                _shouldDelayLoadIPAddresses = true;
            }

            _shouldDelayLoadSourcePaths = true;


        }

        /// <summary>
        /// Copies the enumerated Exportable objects into an ArrayList, and every element is a
        /// PreferredServer.
        /// </summary>
        public static ArrayList GetAll(string connectionString)
        {
            List<Exportable> prefServers = PreferredServer.EnumerateInDB(typeof(PreferredServer));
            ArrayList results = new ArrayList();
            foreach (PreferredServer server in prefServers)
            {
                results.Add(server);
            }
            return results;
        }

        public static PreferredServer Get(int idn)
        {
            return (PreferredServer)PreferredServer.LoadFromDB(typeof(PreferredServer),idn);
        }

        public static List<PreferredServer> GetAllForReplicator(int replicatorIdn, DBLoadSaveLevel whatToGet)
        {
            List<Exportable> results = PreferredServer.LoadFromDBByColumn(typeof(PreferredServer), whatToGet, "Replicator_Idn", replicatorIdn);

            return DB.ConvertResultsToType<PreferredServer>(results);
        }

        /// <summary>
        /// SQL "=" never matches NULL, hence the IS NULL branch with one parameter. For example,
        /// oldIdn null and newIdn 7 give "... set Replicator_Idn = ? WHERE Replicator_Idn is NULL"
        /// with [7]. Otherwise the arguments are new then old.
        /// </summary>
        public static void ReplaceReplicator(int? oldIdn, int? newIdn)
        {
            ArrayList args = new ArrayList();
            args.Add(newIdn);
            string sql = "update PreferredServer set Replicator_Idn = ? WHERE Replicator_Idn ";
            if (oldIdn == null)
            {
                sql += "is NULL";
            }
            else
            {
                sql += "= ?";
                args.Add(oldIdn);
            }

            DB.db.ExecuteNonQueryP(sql,-1, args.ToArray());
        }

        /// <summary>
        /// Returns false and logs the message when the update throws; only the database column is
        /// written.
        /// </summary>
        public bool SetReplicator(int? replicator_Idn)
        {
            try
            {
                DB.db.ExecuteUpdateP("PreferredServer", "Replicator_Idn", replicator_Idn, this.ID);
            }
            catch (Exception e)
            {
                RollingLog.Log("SetReplicator to {0} failed.  {1}", replicator_Idn, e.Message);
                return false;
            }
            return true;
        }
        #endregion Exportable

        #region Static Methods
        /// <summary>
        /// Shared by all callers and guarded by locking the list itself. A timestamp of MinValue
        /// forces a load on the first lookup.
        /// </summary>
        private static List<PreferredServer> _preferredServerCache = new List<PreferredServer>();
        private static DateTime _lastLoadedCache = DateTime.MinValue;

        public static List<PreferredServer> GetAllNamesAndIPAddressRanges(string connectionString)
        {
            List<PreferredServer> results = new List<PreferredServer>();

            PreferredServerTable preferredServerTable = new PreferredServerTable(connectionString);

            DataTable dataTable = preferredServerTable.GetAllNamesAndAddressRanges();
            if (dataTable == null || preferredServerTable == null)
            {
                return results;
            }

            PreferredServer server = null;

            foreach (DataRow row in dataTable.Rows)
            {
                string name = row["ServerName"].ToString().Trim();

                string ipAddressRangeStart;
                if (row["StartingIPAddress"] == DBNull.Value)
                {
                    ipAddressRangeStart = "0.0.0.0";
                }
                else
                {
                    ipAddressRangeStart = row["StartingIPAddress"].ToString().Trim();
                }

                string ipAddressRangeEnd;
                if (row["EndingIPAddress"] == DBNull.Value)
                {
                    ipAddressRangeEnd = "255.255.255.255";
                }
                else
                {
                    ipAddressRangeEnd = row["EndingIPAddress"].ToString().Trim();
                }

                if (server == null || server.Name != name)
                {
                    server = new PreferredServer(connectionString);
                    server.Name = name;

                    results.Add(server);
                }


                // Servers built here have no delay flag set, so this adds to the in-memory list
                // without a query.
                server.IPAddresses.Add(new IPAddressRange(ipAddressRangeStart, ipAddressRangeEnd));
            }

            return results;
        }


        public static ArrayList GetAll(string connectionString, string ipAddress)
        {
            PreferredServerTable preferredServerTable = new PreferredServerTable(connectionString);

            // Padding the address puts it in the same form as the stored range values before the
            // query.
            ipAddress = IpAddressString.Pad(ipAddress);
            DataTable dataTable = preferredServerTable.GetAllForIpAddress(ipAddress);


            if (dataTable == null || preferredServerTable == null)
            {
                return new ArrayList(0);
            }

            ArrayList result = new ArrayList(dataTable.Rows.Count);
            foreach (DataRow row in dataTable.Rows)
            {
                result.Add(new PreferredServer(connectionString, row));
            }

            return result;
        }
        public static ArrayList GetDataByName(string connectionString, string serverName)
        {
            PreferredServerTable preferredServerTable = new PreferredServerTable(connectionString);

            DataTable dataTable = preferredServerTable.GetDataForSpecificServer(serverName);

            if (dataTable == null || preferredServerTable == null)
            {
                return new ArrayList(0);
            }

            ArrayList result = new ArrayList(dataTable.Rows.Count);
            foreach (DataRow row in dataTable.Rows)
            {
                result.Add(new PreferredServer(connectionString, row));
            }

            return result;
        }
        /// <summary>
        /// Inside the lock, a cache older than two minutes is rebuilt, so concurrent callers wait
        /// for the reload. The break adds each server at most once, even when several of its ranges
        /// contain the address. The connection string is used only when a reload happens.
        /// </summary>
        public static List<string> GetAllFromCache(string connectionString, string ipAddress)
        {
            List<string> results = new List<string>();

            ipAddress = IpAddressString.Pad(ipAddress);

            lock (_preferredServerCache)
            {
                if ((DateTime.Now - _lastLoadedCache) > new TimeSpan(0, 2, 0))
                {
                    _preferredServerCache.Clear();
                    _preferredServerCache.AddRange(GetAllNamesAndIPAddressRanges(connectionString));
                    _lastLoadedCache = DateTime.Now;
                }

                foreach (PreferredServer server in _preferredServerCache)
                {

                    foreach (IPAddressRange addressRange in server.IPAddresses)
                    {
                        if (addressRange.Contains(ipAddress))
                        {
                            results.Add(server.Name);
                            break;
                        }
                    }
                }
            }

            return results;
        }
        #endregion Static Methods
    }
}
