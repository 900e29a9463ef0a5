/*
 * Holds one set of database credentials for a core and turns them into an OLE DB connection
 * string. The credentials come either straight from a constructor or from Read. Read opens a
 * subkey such as \Local, \Reporting or \Unicode under RootRegistryKey. It uses the local registry
 * when core is empty or names this machine; otherwise it uses the core's remote registry, trying
 * the RootRegistryKeyX64 path before the plain one. Read fills the fields, gets the password
 * through GetPassword, then reads \Unicode as well, so both ConnectionString and
 * UnicodeConnectionString are ready. The fields are shared state: once server and user are filled,
 * OpenCoreConnection opens nothing, and Write copies the fields back to \Local on the core.
 */
using System;
using System.Data;
using System.Windows.Forms;

using Microsoft.Win32;


namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// Represents a database connection, including its credentials and
	/// the registry location from which the credentials are drawn.
	/// </summary>
	/// 
	/// <remarks>
	/// Historically, this object was always created devoid of connection
	/// credentials.  The goal here is to also allow uses to set
	/// connection credentials manually by just newing this and
	/// setting the connection properties.
	/// </remarks>
	public class DbConnection
	{
        /// <summary>
        /// Name of the core that the credentials should be read from.
        /// </summary>
		public string core = "";

        /// <summary>
        /// A flag indicating if the connection is to an Oracle database.
        /// </summary>
		public bool isOracle;

        /// <summary>
        /// A flag indicating whether the connection is a rollup connection.
        /// </summary>
		public bool isRollup;

		/// <summary>
		/// Credentials for the connection named by the last Read. Read turns a missing Server,
		/// Database or User value into an empty string, and the constructors that take credentials
		/// store them exactly as given.
		/// </summary>
		public string database = "";
		public string password = "";
		public string server = "";
		public string user = "";
		/// <summary>
		/// Credentials for the \Unicode subkey, filled only by SetUnicodeConnectionString during
		/// Read. UnicodeConnectionString builds from these, never from the fields above.
		/// </summary>
		public string unicodeServer = "";
		public string unicodeUser = "";
		public string unicodePassword = "";
		public string unicodeDatabase = "";
        /// <summary>
        /// Read from the Link name value and left empty when that value is absent; exposed through
        /// LinkName.
        /// </summary>
        public string _linkName = "";

        // The registry key that is read from - can be set using the
        //   RootRegistryKey property.
        private string rootKey = ROOT_KEY_x86_PREFIX + @"CyviVia\ManagementSuite\Core\Connections";

        // A string holding the connection string to use when connecting to
        //   a 'local' database.
        private string _connectionString = "";
        // A string holding the connection string to use when connecting to
        //   a 'Unicode' database.
        private string _unicodeConnectionString = "";

        /// <summary>
        /// RootRegistryKeyX64 puts this prefix in place of ROOT_KEY_x86_PREFIX, and
        /// OpenCoreConnection tries the resulting path first on a remote core.
        /// </summary>
        const string ROOT_KEY_x64_PREFIX = @"SOFTWARE\Wow6432Node\";
        const string ROOT_KEY_x86_PREFIX = @"SOFTWARE\";

        /// <summary>
        /// Null until the Log property creates it on first use.
        /// </summary>
        private CyviVia.ManagementSuite.Diagnostics.ILog _logForNet = null;

        /// <summary>
        /// GetPassword calls this with the stored password bytes and then reads the same array as
        /// the plain password, so the call works on the buffer in place.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("CyviVia.ManagementSuite.WinConsole.Win32.DLL")]
        internal static extern void Decrypt(int length, byte[] data);


        /// <summary>
        /// Default constructor.
        /// </summary>
        public DbConnection()
        {
            // Leaves every credential empty and reads nothing. Because isOracle is false,
            // ConnectionString yields a SQL Server string with empty values until the fields are
            // set or Read is called.
            Log.Debug("DbConnection();");
        }


        /// <summary>
        /// Initialize the object and read from the given core.
        /// </summary>
        /// <param name="core">
        /// The name of the core to read from.
        /// </param>
        public DbConnection(string core)
        {
            Log.Debug(String.Format("DbConnection(core); core = {0}",core));
            // core must be set before Read, because UseLocalRegistry decides from it which
            // registry to open.
            this.core = core;
            Read();
        }


        /// <summary>
        /// Initialize the object with the credentials of the given core,
        ///   overriding the default root registry key.
        /// </summary>
        /// 
        /// <param name="newRootKey">
        /// The value that will override the default root registry key.
        /// </param>
        /// 
        /// <param name="core">
        /// The name of the core to read from.
        /// </param>
        public DbConnection(string core, string newRootKey)
        {
            Log.Debug(String.Format("DbConnection(core, newRootKey); core = {0}, newRootKey = {1}",core, newRootKey));
            // The override is set before Read so that OpenCoreConnection builds its paths from it.
            RootRegistryKey = newRootKey;
            this.core = core;
            Read();
        }


        /// <summary>
        /// Initializes the object with the passed in credentials and root registry key,
        ///   without reading the registry or setting the connection string.
        /// </summary>
        public DbConnection(string core, string newRootKey, string user, string password, string server, string database, bool isOracle)
        {
            Log.Debug((string.Format("DbConnection(core, newRootKey, user, password, server, database, isOracle); core = {0}, newRootKey = {1}, user = {2}, password = ..., server = {3}, database = {4}, isOracle = {5}",core, newRootKey, user, server, database, isOracle)));
            
            // Nothing is read here, so _connectionString and the unicode fields stay empty, and
            // ConnectionString is built from these values.
            this.core = core;
            RootRegistryKey = newRootKey;
            this.isOracle = isOracle;
            this.database = database;
            this.server = server;
            this.password = password;
            this.user = user;
        }

        /// <summary>
        /// Initializes the object with the passed in credentials,
        ///   without reading the registry or setting the connection string.
        /// </summary>
        public DbConnection(string core, string user, string password, string server, string database, bool isOracle)
        {
            Log.Debug((string.Format("DbConnection(core, user, password, server, database, isOracle); core = {0}, user = {1}, password = ..., server = {2}, database = {3}, isOracle = {4}", core, user, server, database, isOracle)));
            // Same as the constructor above, but keeps the default root key.
            this.core = core;
            this.isOracle = isOracle;
            this.database = database;
            this.server = server;
            this.password = password;
            this.user = user;
        }


        public DbConnection(string connectionString, bool rollup)
        {
            Log.Debug(String.Format("DbConnection(connectionString, rollup); core = {0}, rollup = {1}", core, rollup));
            // When connectionString is non-empty, ConnectionString returns it unchanged and the
            // credential fields are never used.
            _connectionString = connectionString;
            isRollup = rollup;
        }



        /// <summary>
        /// Instance of the logging for this class.
        /// </summary>
        public CyviVia.ManagementSuite.Diagnostics.ILog Log
        {
            get
            {
                // Create the logging channel on first use.
                if (null == _logForNet)
                {
                    _logForNet = CyviVia.ManagementSuite.Diagnostics.LogForNet.GetLogger("Database.DbConnection");
                }

                return _logForNet;
            }
        }


        /// <summary>
        /// The registry key from which to read the credentials.
        /// </summary>
		public string RootRegistryKey
		{
			get
			{
				return rootKey;
			}
			set
			{
			    rootKey = value;
			}
		}


        /// <summary>
        /// The 64 bit equivalent of the 32 bit registry key.
        /// </summary>
        public string RootRegistryKeyX64
        {
            get
            {
                // Example: SOFTWARE\A\B becomes SOFTWARE\Wow6432Node\A\B. A key that already holds
                // the Wow6432Node prefix is returned unchanged, so the prefix is never doubled. A
                // key without the case-sensitive text SOFTWARE\ also comes back unchanged.
                String key = rootKey;

                if (!key.Contains(ROOT_KEY_x64_PREFIX))
                {
                    key = rootKey.Replace(ROOT_KEY_x86_PREFIX, ROOT_KEY_x64_PREFIX);
                }

                return key;
            }
        }


        /// <summary>
        /// A null key, or one lacking a non-empty Server or a non-empty User value, counts as
        /// empty. OpenCoreConnection uses this to fall back from the first remote path to the
        /// second.
        /// </summary>
        private bool EmptyKey(RegistryKey key)
        {
            bool emptyKey = true;

            if (key != null)
            {
                // If this registry key has no value for server or user, then it is empty.
                String server = (String)key.GetValue("Server");
                String user = (String)key.GetValue("User");

                if ((!String.IsNullOrEmpty(server)) &&
                    (!String.IsNullOrEmpty(user)))
                {
                    emptyKey = false;
                }
            }

            return emptyKey;
        }


        /// <summary>
        /// Verifies that this object has a connection to a database
        ///   that the object should be able to use.
        /// </summary>
        /// <returns>
        /// True if this object has attempted to read in connection
        ///   credentials, such that it can be used to refer to a
        ///   database.
        /// </returns>
        public bool IsConnectionDataValid()
        {
            // True when a database name is known, or, for Oracle, when a server is known, because
            // the Oracle string built by ConnectionString has no database part.
            return
                !String.IsNullOrEmpty(database) ||
                (isOracle && (!String.IsNullOrEmpty(server)));
        }

        /// <summary>
        /// Matches which_connection by case-insensitive substring. \Local and \Reporting both test
        /// server and user, while \Unicode tests the unicode pair. Any other name yields false, and
        /// a name matching several words is decided by the last test.
        /// </summary>
        bool HaveValidConnectionData(string which_connection)
        {
            bool ret = false;
            if (which_connection.ToLower().Contains("local"))
            {
                ret = (0 < server.Length && 0 < user.Length);
            }
            if (which_connection.ToLower().Contains("reporting"))
            {
                ret = (0 < server.Length && 0 < user.Length);
            }
            if (which_connection.ToLower().Contains("unicode"))
            {
                ret = (0 < unicodeServer.Length && 0 < unicodeUser.Length);
            }
            return ret;
        }


        /// <summary>
        /// A predicate that states if this object should access its
        ///   registry store via the local registry or via the remote one
        ///   running on the core passed in.
        /// </summary>
        private bool UseLocalRegistry()
        {
            // The comparison ignores case, so core "srv1" on machine SRV1 reads the local
            // registry. An IP address or fully qualified name for this machine does not match and
            // takes the remote path.
            return String.IsNullOrEmpty(core) || core.ToUpper() == Environment.MachineName.ToUpper();
        }


        /// <summary>
        /// Returns an open subkey that the caller must close, or null. Null comes back when the
        /// fields already hold valid data for that connection, when the key is absent, or when
        /// opening fails. Errors are logged, never thrown.
        /// </summary>
        private RegistryKey OpenCoreConnection(string which_connection)
        {
            RegistryKey key = null;
            try
            {
                // Sometimes we are setup with valid connection data - so don't
                //   bother opening the registry again.
                if (!HaveValidConnectionData(which_connection))
                {
                    Log.Debug("No valid current connection string, open the registry and form one");

                    if (UseLocalRegistry())
                    {
                        string strToLog;
                        strToLog = String.Format("Opening localmachine registry: {0}{1}", RootRegistryKey, which_connection);
                        Log.Debug(strToLog);
                        // The local path opens only RootRegistryKey and has no fallback between
                        // the two paths.
                        key = Registry.LocalMachine.OpenSubKey(RootRegistryKey + which_connection);
                    }
                    else
                    {
                        // This RegistryKey is for another machine, which means that it must be
                        //   explicitly disposed.
                        Log.Debug(String.Format("Opening remote registry on: {0}", core));

                        // Access the remote connection INSIDE of a using() wrapper.
                        using (RegistryKey remoteKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, core))
                        {
                            string strToLog;
                            strToLog = String.Format("Trying the x64 registry: {0}{1}", RootRegistryKeyX64, which_connection);
                            Log.Debug(strToLog);

                            // Stack registry read attempts.  This code looks in the 64 bit
                            //   registry first.
                            key = remoteKey.OpenSubKey(RootRegistryKeyX64 + which_connection);

                            // If the read of the 64 bit registry failed - OR IF the read succeeded
                            //   but yielded an EMPTY registry key - try the 32 bit registry.
                            if (EmptyKey(key))
                            {
                                Log.Debug(String.Format("Trying the x32 registry: {0}{1}", RootRegistryKey, which_connection));
                                if (key != null)
                                {
                                    key.Close();
                                }
                                // If this also yields nothing, null comes back; a 32-bit key that
                                // exists but is empty is still returned.
                                key = remoteKey.OpenSubKey(RootRegistryKey + which_connection);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(String.Format("OpenCoreConnection: {0}",ex.ToString()));
                // Any failure, such as a remote registry that cannot be reached, ends as null, so
                // callers treat it like a missing key.
                key = null;
            }
            return key;
        }

        /// <summary>
        /// Returns null for a null key. When PWD Encrypted is 1, the Password bytes are decrypted
        /// and decoded with the default ANSI code page, and NUL characters are dropped, so padding
        /// after the text vanishes. Otherwise a binary value is decoded without dropping NULs, a
        /// string value is returned as is, and any other value kind gives null.
        /// </summary>
        public string GetPassword(RegistryKey key)
        {
            string pwd = null;

            if (key != null)
            {
                // The value is cast to int, so it must be a DWORD; a missing value means the
                // password is not encrypted.
                bool pwdEncrypted = (key.GetValue("PWD Encrypted") != null && (int)key.GetValue("PWD Encrypted") == 1);

                if (pwdEncrypted)
                {
                    // Decrypt
                    byte[] encryptedPwd = (byte[])key.GetValue("Password");

                    Decrypt(encryptedPwd.Length, encryptedPwd);

                    pwd = System.Text.Encoding.Default.GetString(encryptedPwd);
                    pwd = pwd.Replace("\0", "");
                }
                else if (key.GetValue("Password") != null)
                {
                    RegistryValueKind pwdValueType = key.GetValueKind("Password");
                    // Byte array
                    if (RegistryValueKind.Binary == pwdValueType)
                    {
                        byte[] encryptedPwd = (byte[])key.GetValue("Password");
                        pwd = System.Text.Encoding.Default.GetString(encryptedPwd);
                    }
                    // String
                    if (RegistryValueKind.String == pwdValueType)
                    {
                        pwd = (string)key.GetValue("Password");
                    }
                }
            }
            return pwd;
        }


   
        /// <summary>
        /// Raises an exception if the debug registry key is set to circumvent database initialization.
        ///   Only the debugger should analyze the string which is thrown in this exception.
        /// </summary>
        public void ReadDebugCoreConnect()
        {
            Log.Debug("ReadDebugCoreConnect();");
            RegistryKey key = null;
            lock (Registry.LocalMachine)
            try
            {
                // OpenCoreConnection opens nothing once server and user are filled, so the flag is
                // only seen on an object that has not yet read valid local data.
                key = OpenCoreConnection("\\Local");

                if (key != null)
                {
                    string debugCoreConnect = String.Empty;

                    if (key.GetValue("DebugCoreConnect") != null)
                    {
                        debugCoreConnect = key.GetValue("DebugCoreConnect").ToString();
                        // Only the exact lowercase text true triggers the exception; True or 1 do
                        // not.
                        if (debugCoreConnect != null && debugCoreConnect == "true")
                        {
                            Exception ex = new Exception("Database connection string problem.");
                            throw ex;
                        }
                    }
                }
                else
                {
                    Log.Debug("ReadDebugCoreConnect(); Failed to open the Local registry key.");
                }
            }
            finally
            {
                if (key != null)
                {
                    key.Close();
                }
            }
        }


        /// <summary>
        /// Reads in the credentials, expecting a DB connection for non-rollup/aggregation.
        /// </summary>
        public void Read()
        {
            Log.Debug("Read();");
            Read("\\Local");
        }

        /// <summary>
        /// Reads \Reporting first, then \Local if that leaves server or user empty. If server and
        /// user were already filled before the call, neither read opens the registry and the
        /// existing values stay.
        /// </summary>
        public void ReadReporting()
        {
            Log.Debug("ReadReporting();");
            Read("\\Reporting");
            // If the reporting key does not have valid connection data, try the local DB.
            if (!HaveValidConnectionData("\\Reporting"))
            {
                Read("\\Local");
            }
        }


        /// <summary>
        /// Overwrites every credential field from the subkey, then reads \Unicode through
        /// SetUnicodeConnectionString. If the subkey cannot be opened, or the fields were already
        /// valid for it, the fields stay untouched. Exceptions are logged and rethrown after the
        /// key is closed.
        /// </summary>
        public void Read(string which_connection)
        {
            Log.Debug(String.Format("Read(string) - which connection = {0};",which_connection));
            RegistryKey key = null;
            // Taken with 063's DbConnection: under Mono a key closed on one thread empties the
            // same key that another thread still reads.
            lock (Registry.LocalMachine)
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                key = OpenCoreConnection(which_connection);
                if (key != null)
                {
                    // Write stores the bool as the text True or False, which bool.Parse accepts
                    // without regard to case. A DWORD 1 becomes the text "1" and throws
                    // FormatException, which the catch rethrows.
                    isOracle = (key.GetValue("IsOracle") != null && bool.Parse(key.GetValue("IsOracle").ToString()));
                    Log.Debug(String.Format("isOracle = {0}",isOracle.ToString()));

                    server = (String)key.GetValue("Server");
                    if (server == null)
                    {
                        server = "";
                    }
                    Log.Debug(String.Format("server = {0}",server));
                    database = (String)key.GetValue("Database");
                    if (database == null)
                    {
                        database = "";
                    }
                    Log.Debug(String.Format("database = {0}",database));
                    user = (String)key.GetValue("User");
                    if (user == null)
                    {
                        user = "";
                    }
                    Log.Debug(String.Format("user = {0}",user));

                    _linkName = (key.GetValue("Link name") == null) ? "" : (String)key.GetValue("Link name");
                    Log.Debug(String.Format("_linkName = {0}",_linkName));

                    password = GetPassword(key);
                    if (password == null)
                    {
                        password = "";
                    }
                    Log.Debug(String.Format("password = {0}", (0 < password.Length ? "Non-empty" : "Empty")));

                    // A stored ConnectionString takes precedence over the string that
                    // ConnectionString would otherwise build from the fields.
                    _connectionString = (String)key.GetValue("ConnectionString");
                    if (_connectionString == null)
                    {
                        _connectionString = "";
                    }
                    Log.Debug(String.Format("_connectionString = {0}", (0 < _connectionString.Length ? "Non-empty" : "Empty")));
                    
                    // Rollup must be a DWORD equal to 1. SetUnicodeConnectionString sets isRollup
                    // again when the \Unicode key opens, so that value wins.
                    isRollup = (key.GetValue("Rollup") != null && (int)key.GetValue("Rollup") == 1);
                    Log.Debug(String.Format("isRollup = {0}",isRollup.ToString()));
                    // Runs after every successful Read, including \Reporting. It leaves the
                    // unicode fields alone once unicodeServer and unicodeUser are filled.
                    SetUnicodeConnectionString();
                }
                else
                {
                    Log.Debug("Read(); Failed to open the Local registry key.");
                }

                Cursor.Current = Cursors.Default;
            }
            catch (Exception ex)
            {
                Log.Error(String.Format("Read(); Exception = {0}",ex.Message));
                throw;
            }
            finally
            {
                if (key != null)
                {
                    key.Close();
                }
            }
        }


        /// <summary>
        /// Returns the name of the core server stored in the local registry.
        /// </summary>
        /// <returns>
        /// A string containing the core server name, or an empty string.
        /// </returns>
        public static string GetCoreName()
        {
            // Static and always local: reads CoreServer under the suite's key. It returns an empty
            // string when the key is missing. A missing CoreServer value throws inside the try, is
            // traced, and also gives an empty string.
            RegistryKey key = null;
            string coreName = string.Empty;
            try
            {
                // Read the core server name from the local machine registry.
                key = Registry.LocalMachine.OpenSubKey(@"Software\CyviVia\ManagementSuite");
                if (key != null)
                {
                    // Get the core name
                    coreName = key.GetValue("CoreServer").ToString();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
            finally
            {
                if (key != null)
                {
                    key.Close();
                }
            }
            return coreName;
        }



        /// <summary>
        /// Reads the Unicode connection credentials from the registry.
        /// </summary>
        void SetUnicodeConnectionString()
        {
            // Mirrors Read for the \Unicode subkey but has no catch, so an exception from
            // GetPassword or a cast reaches Read's handler.
            Log.Debug("SetUnicodeConnectionString();");
            RegistryKey key = null;

            key = OpenCoreConnection("\\Unicode");

            if (key != null)
            {

                unicodeServer = (String)key.GetValue("Server");
                if (unicodeServer == null)
                {
                    unicodeServer = "";
                }
                Log.Debug(String.Format("unicodeServer = {0}", unicodeServer));
                unicodeDatabase = (String)key.GetValue("Database");
                if (unicodeDatabase == null)
                {
                    unicodeDatabase = "";
                }
                Log.Debug(String.Format("unicodeDatabase = {0}", unicodeDatabase));
                unicodeUser = (String)key.GetValue("User");
                if (unicodeUser == null)
                {
                    unicodeUser = "";
                }
                Log.Debug(String.Format("unicodeUser = {0}", unicodeUser));
                unicodePassword = GetPassword(key);
                if (unicodePassword == null)
                {
                    unicodePassword = "";
                }
                Log.Debug(String.Format("unicodePassword = {0}", (0 < unicodePassword.Length ? "Non-empty" : "Empty")));

                _unicodeConnectionString = (String)key.GetValue("ConnectionString");
                if (_unicodeConnectionString == null)
                {
                    _unicodeConnectionString = "";
                }
                Log.Debug(String.Format("_unicodeConnectionString = {0}", (0 < _unicodeConnectionString.Length ? "Non-empty" : "Empty")));
                
                isRollup = (key.GetValue("Rollup") != null && (int)key.GetValue("Rollup") == 1);
                Log.Debug(String.Format("isRollup = {0}",isRollup.ToString()));
            }
            else
            {
                Log.Debug("SetUnicodeConnectionString(); Failed to open the Unicode registry key.");
            }
        }


        /// <summary>
        /// Retrieves a DB connection string using this object's and methods
        ///   of reading and using credentials.  Might be an Oracle or SQL Server
        ///   connection string.
        /// </summary>
        public string ConnectionString
		{
			get
			{
				String retString;

				// Example: server DB1, database Inv, user sa and password p on SQL Server give
				// PROVIDER=SQLOLEDB;driver=SQL Server;Data Source=DB1;initial catalog=Inv;user
				// id=sa;password=p. The Oracle form has no database part, and its Data Source
				// carries the server name.
				if (_connectionString.Length > 0)
				{
					retString = _connectionString;
				}
				else
				{
					// Default is the old database connection string.
					if (isOracle)
					{
						retString =  "provider=OraOLEDB.Oracle.1;Data Source=" + server + 
							";user id=" + user + ";password=" + password;
					}
					else
					{
			            retString = @String.Format("PROVIDER=SQLOLEDB;driver=SQL Server;Data Source={0};initial catalog={1};user id={2};password={3}", server, database, user, password);
					}
				}
				return retString;
			}
			
			set 
			{
				// Setting an empty string makes the getter build the string from the fields again.
				_connectionString = value;
			}
					
		}

        /// <summary>
        /// Retrieves a DB connection string using this object's and methods
        ///   of reading and using credentials.  Might be an Oracle or SQL Server
        ///   connection string - and assumes that the DB credentials are for a
        ///   'UNICODE' database.
        /// </summary>
        public string UnicodeConnectionString
		{
			get
			{
				String retString;

				// Same rules as ConnectionString but built from the unicode fields; isOracle is
				// shared with the main connection.
				if (_unicodeConnectionString.Length > 0)
				{
					retString = _unicodeConnectionString;
				}
				else
				{
					// Default is the old database connection string.
					if (isOracle)
					{
						retString =  "provider=OraOLEDB.Oracle.1;Data Source=" + unicodeServer + 
							";user id=" + unicodeUser + ";password=" + unicodePassword;
					}
					else
					{
			            retString = @String.Format("PROVIDER=SQLOLEDB;driver=SQL Server;Data Source={0};initial catalog={1};user id={2};password={3}", unicodeServer, unicodeDatabase, unicodeUser, unicodePassword);
					}
				}
				return retString;
			}
			
			set 
			{
				_unicodeConnectionString = value;
			}
					
		}


        /// <summary>
        /// The link name to use when connecting the rollup database to the 'local' database.
        /// </summary>
        public string LinkName
        {
            get { return _linkName; }
        }


        /// <summary>
        /// Retrieves the name of the parent of the root registry key.
        /// </summary>
        protected internal string GetParentKeyName()
        {
            // Example: rootKey SOFTWARE\A\Core\Connections gives SOFTWARE\A\Core. A rootKey
            // without a backslash makes LastIndexOf return -1, and Substring then throws
            // ArgumentOutOfRangeException.
            string pSubkey = RootRegistryKey.Substring(0, rootKey.LastIndexOf(@"\"));
            return pSubkey;
        }



        /// <summary>
        /// Retrieves the last part of the root registry key name.
        /// </summary>
        protected internal string GetConnectionKeyName()
        {
            // Example: the same key gives Connections. With no backslash, LastIndexOf gives -1 and
            // the whole key is returned.
            string pwd = RootRegistryKey.Substring(rootKey.LastIndexOf(@"\") + 1);
            return pwd;
        }


        /// <summary>
        /// Writes the local connection to the remote registry.
        /// </summary>
        /// <remarks>
        /// I.e. Copy the values in this connection to the registry location
        /// specified in <see cref="RootRegistryKey"/> for the remote <see cref="core"/>.
        /// </remarks>
        public void Write()
        {
            // Always goes through OpenRemoteBaseKey and writes only under rootKey, never under
            // RootRegistryKeyX64. CreateSubKey makes \Local when it is missing.
            using (RegistryKey remote = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, this.core))
            {
                using (RegistryKey sub = remote.CreateSubKey(rootKey + @"\Local"))
                {
                    if (sub != null)
                    {
                        sub.SetValue("IsOracle", isOracle);
                        sub.SetValue("Server", server);
                        sub.SetValue("Database", database);
                        sub.SetValue("User", user);
                        // The password is stored as a string value; Link name and Rollup are not
                        // written.
                        sub.SetValue("Password", password);
                        sub.DeleteValue("PWD Encrypted", false);
                        sub.SetValue("ConnectionString", _connectionString);
                    }
                }
            }
        }
    }
}
