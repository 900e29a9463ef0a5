/*
 * Loads one server's database connection settings from the Local and Unicode subkeys under a
 * configurable registry root. It uses this machine's registry, or for another machine name the
 * remote registry, where the Wow6432Node path is tried first. Read fills the Local fields and then
 * SetUnicodeConnectionString fills the unicode ones, both through OpenCoreConnection, which skips
 * the registry once a set already holds a server and user. Encrypted passwords are decrypted by a
 * native routine. The two connection string properties return a stored string when present and
 * otherwise build an OLE DB string for Oracle or SQL Server; Write saves the Local values back.
 */
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;
using System.Text;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.DataServices
{
	/// <summary>
	/// An instance holds one server's Local and Unicode settings in public fields. The constructors
	/// either read them from the registry or take them from arguments, and the connection string
	/// getters use whatever the fields hold at the moment of the call.
	/// </summary>
	public class DbConnection
	{
	    #region Windows Apis

        /// <summary>
        /// GetPassword calls this with the buffer length and the buffer itself, then reads the same
        /// array afterwards, so it relies on the result being left in that buffer.
        /// </summary>
        [DllImport("CyviVia.ManagementSuite.WinConsole.Win32.DLL")]
		internal static extern void Decrypt( int length, byte[] data );
	
	    #endregion

		#region variables

        private ILog _logForNet;
        /// <summary>
        /// isOracle picks which string format the getters build, for both the Local and the Unicode
        /// sets; isRollup ends up holding the Rollup DWORD of whichever key was read last.
        /// </summary>
        public bool isOracle, isRollup;
        /// <summary>
        /// The default root is the plain SOFTWARE path; RootRegistryKeyX64 derives the Wow6432Node
        /// form from it, and the constructors taking newRootKey replace it before anything is read.
        /// </summary>
        private string rootKey = ROOT_KEY_x86_PREFIX + "CyviVia\\ManagementSuite\\Core\\Connections";
        /// <summary>
        /// core names the machine whose registry holds the settings, and an empty value or this
        /// machine's own name means the local registry. The other four hold the Local subkey
        /// values, and Read turns missing values into empty strings.
        /// </summary>
        public string core = "", database = "", password = "", server = "", user = "";

        /// <summary>
        /// Filled from the Unicode subkey by SetUnicodeConnectionString; they stay empty when that
        /// key cannot be opened.
        /// </summary>
        public string unicodeServer = "", unicodeUser = "", unicodePassword = "", unicodeDatabase = "";

        /// <summary>
        /// Set by Read from the Link name value, or empty; Write does not store it back.
        /// </summary>
        public string _linkName = "";

        /// <summary>
        /// Inserted after SOFTWARE\ to reach the 32-bit view of a remote 64-bit registry; only
        /// RootRegistryKeyX64 uses it.
        /// </summary>
        private static string ROOT_KEY_x64_PREFIX = @"SOFTWARE\Wow6432Node\";
        private static string ROOT_KEY_x86_PREFIX = @"SOFTWARE\";

        #endregion

		#region methods

        /// <summary>
        /// Reads nothing, so the fields keep their empty defaults until they are set or Read is
        /// called.
        /// </summary>
        public DbConnection()
        {
            Log.Debug("DbConnection();");
        }

        /// <summary>
        /// Reads the registry right away, so any exception that Read rethrows escapes from the
        /// constructor.
        /// </summary>
        public DbConnection( string core )
        {
            Log.Debug(string.Format("DbConnection(core); core = {0}", core));
            this.core = core;
            Read();
        }

        /// <summary>
        /// The root key is replaced before Read because OpenCoreConnection builds every path from
        /// RootRegistryKey.
        /// </summary>
        public DbConnection(string core, string newRootKey)
        {
            Log.Debug(string.Format("DbConnection(core, newRootKey); core = {0}, newRootKey = {1}", core, newRootKey));
            RootRegistryKey = newRootKey;
            this.core = core;
            Read();
        }

        /// <summary>
        /// Takes every value from the arguments and reads nothing. Because server and user are then
        /// set, a later Read skips the Local key as long as both are non-empty.
        /// </summary>
        public DbConnection(string core, string newRootKey, string user, string password, string server, string database, bool isOracle)
        {
            Log.Debug(string.Format("DbConnection(core, newRootKey, user, password, server, database, isOracle); core = {0}, newRootKey = {1}, user = {2}, password = ..., server = {3}, database = {4}, isOracle = {5}", core, newRootKey, user, server, database, isOracle));
            this.core = core;
            RootRegistryKey = newRootKey;
            this.isOracle = isOracle;
            this.database = database;
            this.server = server;
            this.password = password;
            this.user = user;
        }

        /// <summary>
        /// Same as the overload above but keeps the default root key.
        /// </summary>
        public DbConnection(string core, string user, string password, string server, string database, bool isOracle)
        {
            Log.Debug(string.Format("DbConnection(core, user, password, server, database, isOracle); core = {0}, user = {1}, password = ..., server = {2}, database = {3}, isOracle = {4}", core, user, server, database, isOracle));
            this.core = core;
            this.isOracle = isOracle;
            this.database = database;
            this.server = server;
            this.password = password;
            this.user = user;
        }

        /// <summary>
        /// Stores a ready-made string that the ConnectionString getter returns as is; core stays
        /// empty and nothing is read, so the other fields remain empty.
        /// </summary>
        public DbConnection(string connectionString, bool rollup)
        {
            Log.Debug(string.Format("DbConnection(connectionString, rollup); core = {0}, rollup = {1}", core, rollup));
            _connectionString = connectionString;
            isRollup = rollup;
        }

        /// <summary>
        /// Created on first use and cached, so the constructors can log before any field is set.
        /// </summary>
        public ILog Log
        {
            get
            {
                if (_logForNet == null)
                {
                    _logForNet = LogForNet.GetLogger("DataServices.DbConnection");
                }
                return _logForNet;
            }
        }

        /// <summary>
        /// A non-empty value in either field is returned by the matching getter in place of a built
        /// string. Read and SetUnicodeConnectionString load them from the ConnectionString registry
        /// values.
        /// </summary>
        private string _connectionString = "";
        private string _unicodeConnectionString = "";

        #region public

        public string RootRegistryKey
        {
            get { return rootKey; }
            set { rootKey = value; }
        }

        /// <summary>
        /// Example: SOFTWARE\A\Connections becomes SOFTWARE\Wow6432Node\A\Connections, and a key
        /// already holding Wow6432Node\ comes back unchanged. Both the check and the Replace are
        /// case-sensitive, so a root spelled Software\ is returned as it is.
        /// </summary>
        public string RootRegistryKeyX64
        {
            get
            {
                string rv = rootKey;

                if (!rv.Contains(ROOT_KEY_x64_PREFIX))
                {
                    rv = rootKey.Replace(ROOT_KEY_x86_PREFIX, ROOT_KEY_x64_PREFIX);
                }
                return rv;
            }
        }

        /// <summary>
        /// True when the key is null or its Server or User value is missing or empty;
        /// OpenCoreConnection uses it to decide whether to fall back from the Wow6432Node path.
        /// </summary>
        private bool EmptyKey(RegistryKey key)
        {
            bool result = true;
            if (key != null)
            {
                string server_ = (string)key.GetValue("Server");
                string user_ = (string)key.GetValue("User");
                if (!string.IsNullOrEmpty(server_) && !string.IsNullOrEmpty(user_))
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Checks the fields already loaded for the set named in which_connection, matched
        /// case-insensitively. A name containing local tests server and user, one containing
        /// unicode tests the unicode pair, and a name with neither word gives false.
        /// </summary>
        private bool HaveValidConnectionData(string which_connection)
        {
            bool result = false;
            if (which_connection.ToLower().Contains("local"))
            {
                result = 0 < server.Length && 0 < user.Length;
            }
            if (which_connection.ToLower().Contains("unicode"))
            {
                result = 0 < unicodeServer.Length && 0 < unicodeUser.Length;
            }

            return result;
        }

        /// <summary>
        /// Example: with core set to host1 on a machine named HOST1, the comparison ignores case
        /// and the local registry is used; an empty core also means local.
        /// </summary>
        private bool UseLocalRegistry()
        {
            return string.IsNullOrEmpty(core) || core.ToUpper() == Environment.MachineName.ToUpper();
        }

        /// <summary>
        /// Find the right x86/x64 hive and open a Connections key (Local or Unicode?).
        /// </summary>
        /// <returns>Returns RegistryKey or NULL if failed</returns>
	    private RegistryKey OpenCoreConnection( string which_connection )
        {
            // The result stays null when the set already has a server and user, when the key is
            // missing, or when opening fails, so callers see all three as no key. Read closes any
            // key it gets back.
            RegistryKey key = null;

            try
            {
                // Once server and user are loaded for this set, the registry is not opened again
                // and null comes back, so a second Read leaves the fields as they are.
                if (!HaveValidConnectionData(which_connection))
                {
                    Log.Debug("No valid current connection string, open the registry and form one");
                    if (UseLocalRegistry())
                    {
                        Log.Debug(string.Format("Opening localmachine registry: {0}{1}", RootRegistryKey, which_connection));
                        // Locally only the plain root path is opened, and which registry view it
                        // reaches depends on the bitness of the running process.
                        key = Registry.LocalMachine.OpenSubKey(RootRegistryKey + which_connection);
                    }
                    else  // has a non local core name specified - to use registry on connection
                    {
                        Log.Debug(string.Format("Opening remote registry on: {0}", core));
                        // The remote base key is disposed at the end of this block, while the
                        // subkey opened from it is returned to the caller.
                        using (RegistryKey remote = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, core))
                        {
                            Log.Debug(string.Format("Trying the x64 registry: {0}{1}", RootRegistryKeyX64, which_connection));
                            key = remote.OpenSubKey(RootRegistryKeyX64 + which_connection);

                            // A Wow6432Node key that is missing or lacks Server or User counts as
                            // unusable, and the plain path is tried instead; that result is
                            // returned even if it is empty too.
                            if (EmptyKey(key))
                            {
                                if (key != null) { key.Close(); }
                                Log.Debug(string.Format("Trying the x32 registry: {0}{1}", RootRegistryKey, which_connection));
                                key = remote.OpenSubKey(RootRegistryKey + which_connection);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure, such as an unreachable remote machine or denied access, is logged
                // and turned into a null return.
                Log.Error(string.Format("OpenCoreConnection: {0}", exc.ToString()));
                key = null;
            }

            return key;
        }

	    /// <summary>
	    /// Returns null when the key is null. The encrypted branch needs PWD Encrypted to be a
	    /// DWORD equal to 1. In that case Password is read as bytes, decrypted, decoded with the
	    /// system default code page and stripped of every NUL character.
	    /// </summary>
	    public string GetPassword(RegistryKey key)
	    {
	        string returnResult = null;

	        if (key != null)
	        {
	            bool encrypted = (key.GetValue("PWD Encrypted") != null) && ((int) key.GetValue("PWD Encrypted") == 1);
	            if (encrypted)
	            {
	                var binaryPwd = (byte[])key.GetValue("Password");
	                Decrypt(binaryPwd.Length, binaryPwd);
	                returnResult = Encoding.Default.GetString(binaryPwd);
	                returnResult = returnResult.Replace("\0", "");
	            }
	            else if (key.GetValue("Password") != null)
	            {
	                // An unencrypted password may be stored as binary, decoded without stripping
	                // NULs, or as a string; any other kind, or no Password value, leaves the result
	                // null.
	                var regType = key.GetValueKind("Password");
	                if (RegistryValueKind.Binary == regType)
	                {
	                    var binaryPwd = (byte[])key.GetValue("Password");
	                    returnResult = Encoding.Default.GetString(binaryPwd);                        
	                }
	                if (RegistryValueKind.String == regType)
	                {
	                    returnResult = (string)key.GetValue("Password");
	                }
	            }
	        }

	        return returnResult;
	    }

        /// <summary>
        /// Throws a plain Exception when the Local key's DebugCoreConnect value reads exactly true
        /// in lower case. Any other value, a missing value or a missing key returns normally, and
        /// the key is closed either way.
        /// </summary>
        public void ReadDebugCoreConnect()
        {
            Log.Debug("ReadDebugCoreConnect();");

            RegistryKey key = null;
            lock (Registry.LocalMachine)
            try
            {
                key = OpenCoreConnection("\\Local");

                if (key != null)
                {
                    string debugCoreConnect = string.Empty;
                    if (key.GetValue("DebugCoreConnect") != null)
                    {
                        debugCoreConnect = key.GetValue("DebugCoreConnect").ToString();
                        if (debugCoreConnect!=null && debugCoreConnect == "true")
                        {
                            var ex = new Exception("Database connection string problem.");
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
                    key.Close();
            }

        }
        
        /// <summary>
        /// Read/reload the database connection values from the registry.
        /// </summary>
        public void Read()
        {
            Log.Debug("Read();");

			RegistryKey key = null;
            // Mono keeps one handler per key path for the whole process and drops it when any key
            // of that path is closed, so a key that another thread still reads gives no values:
            // the readers of these keys, here and in 091's DbConnection, take turns on the hive.
            lock (Registry.LocalMachine)
            try
			{
				key = OpenCoreConnection("\\Local");

                if (key != null)
					{
						// IsOracle is read through its text form and bool.Parse, which accepts
						// True or False in any case and so matches what Write stores; other text
						// throws FormatException, which Read rethrows.
						isOracle = ((key.GetValue("IsOracle") != null) && bool.Parse(key.GetValue("IsOracle").ToString()));
						Log.Debug(string.Format("isOracle = {0}", isOracle.ToString()));
						
                        server = (string) key.GetValue("Server");
	                    if ( server == null ) { server = ""; }
						Log.Debug(string.Format("server = {0}", server));
						
                        database = (string) key.GetValue("Database");
	                    if ( database == null ) { database = ""; }
						Log.Debug(string.Format("database = {0}", database));
						
                        user = (string) key.GetValue("User");
	                    if ( user == null ) { user = ""; }
						Log.Debug(string.Format("user = {0}", user));

                        _linkName = key.GetValue("Link name") == null ? "" : (string)key.GetValue("Link name");
						Log.Debug(string.Format("_linkName = {0}", _linkName));

						password = GetPassword(key);
						if (password == null) { password = ""; }
						Log.Debug(string.Format("password = {0}", (0<password.Length ? "Non-empty" : "Empty")));

                        // A non-empty stored ConnectionString is what the ConnectionString getter
                        // returns, ahead of the separate values.
                        _connectionString = (string) key.GetValue("ConnectionString");
	                    if ( _connectionString == null ) { _connectionString = ""; }
						Log.Debug(string.Format("_connectionString = {0}", (0<_connectionString.Length ? "Non-empty" : "Empty")));
						
                        // Rollup counts only as a DWORD equal to 1, and SetUnicodeConnectionString
                        // may overwrite this flag right after.
                        isRollup = ((key.GetValue("Rollup") != null) && ((int)key.GetValue("Rollup") == 1));
						Log.Debug(string.Format("isRollup = {0}", isRollup.ToString()));

						// Runs only when the Local key opened, so the unicode fields are not
						// loaded when that key is missing.
						SetUnicodeConnectionString();
					}
                else
                {
                    Log.Debug("Read(); Failed to open the Local registry key.");
                }
				}
			catch ( Exception e )
				{
                    // Only the message is logged before the exception is rethrown, and the finally
                    // block still closes the key.
                    Log.Error(string.Format("Read(); Exception = {0}", e.Message));
                    throw;
                }
			finally
				{
					if ( key != null )
						key.Close();
				}
		}

        /// <summary>
        /// Always reads the local machine's registry, whatever the instance holds. A missing key
        /// gives an empty string; a missing CoreServer value makes ToString throw, which is caught,
        /// traced and also gives an empty string.
        /// </summary>
        public static string GetCoreName()
		{
            RegistryKey key = null;
            string coreName = string.Empty;

            try
			{
                key = Registry.LocalMachine.OpenSubKey(@"Software\CyviVia\ManagementSuite");

				if ( key != null )
				{
                    coreName = key.GetValue("CoreServer").ToString();
				}				
			}
			catch ( Exception e )
			{
				System.Diagnostics.Trace.WriteLine( e );
			}
			finally
			{
				if ( key != null )
					key.Close();
			}

            return coreName;
        }

        /// <summary>
        /// Loads the unicode fields from the Unicode subkey the same way Read loads the Local ones.
        /// If the key opens, its Rollup replaces the Local one, so Local Rollup 1 with no Rollup
        /// under Unicode leaves isRollup false.
        /// </summary>
        private void SetUnicodeConnectionString()
        {
            RegistryKey key = null;

            key = OpenCoreConnection("\\Unicode");
            if (key != null)
            {
                unicodeServer = (string)key.GetValue("Server");
                if (unicodeServer == null) { unicodeServer = ""; }

                unicodeDatabase = (string)key.GetValue("Database");
                if (unicodeDatabase == null) { unicodeDatabase = ""; }

                unicodeUser = (string)key.GetValue("User");
                if (unicodeUser == null) { unicodeUser = ""; }

                unicodePassword = GetPassword(key);

                _unicodeConnectionString = (string)key.GetValue("ConnectionString");
                if (_unicodeConnectionString == null) { _unicodeConnectionString = ""; }

                isRollup = ((key.GetValue("Rollup") != null) && ((int)key.GetValue("Rollup") == 1));
                Log.Debug(string.Format("isRollup = {0}", isRollup.ToString()));
                key.Close();
			}
        }

        /// <summary>
        /// Example with isOracle false and no stored string: server db1, database inv, user u and
        /// password p give PROVIDER=SQLOLEDB;driver=SQL Server;Data Source=db1;initial
        /// catalog=inv;user id=u;password=p. The Oracle form leaves out database and uses server as
        /// Data Source.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                if (0 < _connectionString.Length)
                {
                    return _connectionString;
				}
                if ( isOracle )
                {
                    return string.Format("provider=OraOLEDB.Oracle.1;Data Source={0};user id={1};password={2}",
                        server, user, password);
                }
                return string.Format(@"PROVIDER=SQLOLEDB;driver=SQL Server;Data Source={0};initial catalog={1};user id={2};password={3}",
                    server, database, user, password);
            }
            // Setting an empty string makes the getter build the string from the fields again.
            set
            {
                _connectionString = value;
            }
        }

        /// <summary>
        /// Built from the unicode fields, but the provider is chosen by isOracle, which comes from
        /// the Local key, because nothing reads such a value from the Unicode key.
        /// </summary>
        public string UnicodeConnectionString
        {
            get
            {
                if (0 < _unicodeConnectionString.Length)
                {
                    return _unicodeConnectionString;
                }
                if (isOracle)
                {
                    return string.Format("provider=OraOLEDB.Oracle.1;Data Source={0};user id={1};password={2}",
                        unicodeServer, unicodeUser, unicodePassword);
                }
                return string.Format(@"PROVIDER=SQLOLEDB;driver=SQL Server;Data Source={0};initial catalog={1};user id={2};password={3}",
                    unicodeServer, unicodeDatabase, unicodeUser, unicodePassword);
            }
            set
            {
                _unicodeConnectionString = value;
            }
        }
        
        public string LinkName
        {
            get { return _linkName; }
        }
		#endregion

		#region internal

        /// <summary>
        /// Example: the root SOFTWARE\A\Connections gives SOFTWARE\A here and Connections from
        /// GetConnectionKeyName. A root with no backslash makes this Substring throw, while
        /// GetConnectionKeyName then returns the whole root.
        /// </summary>
        protected internal string GetParentKeyName()
		{
            string name = RootRegistryKey.Substring(0, rootKey.LastIndexOf("\\"));
			return name;
		}

        protected internal string GetConnectionKeyName()
		{
            string name = RootRegistryKey.Substring(rootKey.LastIndexOf("\\") + 1);
			return name;
		}

		#endregion

        /// <summary>
        /// Always goes through the remote registry API with core as the machine name and writes
        /// under the plain root path, never the Wow6432Node form. Only these six values are
        /// written and PWD Encrypted is removed, as the password is written plain; Link name and
        /// Rollup are left as they are.
        /// </summary>
        public void Write()
        {
            using (RegistryKey remote = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, core))
            {
				using ( RegistryKey key = remote.CreateSubKey( rootKey + "\\Local" ))
				{
                    if (key != null)
                    {
					// SetValue stores a bool as the string True or False, which bool.Parse in Read
					// accepts.
					key.SetValue( "IsOracle", isOracle );
					key.SetValue( "Server", server );
					key.SetValue( "Database", database );
					key.SetValue( "User", user );
					key.SetValue( "Password", password );	
					key.DeleteValue( "PWD Encrypted", false );
					// The stored field is written, not the built string, so an empty field stays
					// empty and a later Read builds the string from the parts again.
					key.SetValue( "ConnectionString", _connectionString );						
				}
			}
            }
        }

		#endregion
	}
}
