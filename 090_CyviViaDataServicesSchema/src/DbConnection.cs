/*
 * Holds one core's database connection settings and moves them to and from HKLM under
 * rootKey\Local. Read uses the local registry when core equals this machine's name and a remote
 * registry connection otherwise. Constructors either load at once through Read, take the fields
 * directly, or take a finished connection string. ConnectionString prefers a stored string and
 * otherwise builds an OLE DB string for Oracle or SQL Server from the separate fields. Read gets
 * the password from the native GetPassword call rather than from a registry value.
 */
using System;

namespace CyviVia.DataServices.Schema {
	public class DbConnection {
		public bool isOracle;
		public bool isRollup;
		/// <summary>
		/// Native export that fills pwd with at most pwd_size characters. Read passes a buffer of
		/// capacity 1024 and the full name of the opened key.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("CyviVia.ManagementSuite.WinConsole.Win32.DLL", EntryPoint="GetPassword", CharSet=System.Runtime.InteropServices.CharSet.Ansi)]
		public static extern bool GetPassword(string core, string key_path, int pwd_size, System.Text.StringBuilder pwd);

		/// <summary>
		/// Constructors taking newRootKey replace this default. GetParentKeyName and
		/// GetConnectionKeyName split it at its last backslash.
		/// </summary>
		private string rootKey = @"Software\CyviVia\ManagementSuite\Core\Connections";
		public string core = "";
		public string database = "";
		public string password = "";
		public string server = "";
		public string user = "";
		private string _connectionString = "";

		public DbConnection(){}

		public DbConnection(string core) {
			this.core = core;
			this.Read();
		}

		public DbConnection(string core, string newRootKey) {
			this.rootKey = newRootKey;
			this.core = core;
			this.Read();
		}

		public DbConnection(string core, string newRootKey, string user, string password, string server, string database, bool isOracle) {
			this.core = core;
			this.rootKey = newRootKey;
			this.isOracle = isOracle;
			this.database = database;
			this.server = server;
			this.password = password;
			this.user = user;
		}

		/// <summary>
		/// Keeps the default rootKey and does not call Read, so nothing comes from the registry.
		/// </summary>
		public DbConnection(string core, string user, string password, string server, string database, bool isOracle) {
			this.core = core;
			this.isOracle = isOracle;
			this.database = database;
			this.server = server;
			this.password = password;
			this.user = user;
		}

		public DbConnection(string connectionString, bool rollup) {
			this._connectionString = connectionString;
			this.isRollup = rollup;
		}

		public string RootRegistryKey {
			get {return this.rootKey;}
		}

		/// <summary>
		/// Throws only when DebugCoreConnect exists and its text is exactly "true", matched
		/// case-sensitively. A missing key or value returns quietly.
		/// </summary>
		public void ReadDebugCoreConnect() {
			Microsoft.Win32.RegistryKey key = null;
			try {
				if(this.core == System.Environment.MachineName) {
					key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@rootKey + "\\Local");
				} else {
					using (Microsoft.Win32.RegistryKey HKLM = Microsoft.Win32.RegistryKey.OpenRemoteBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, core)) {
						key = HKLM.OpenSubKey(@rootKey + "\\Local");
					}
				}

				if(key != null) {
					string value = string.Empty;

					if(key.GetValue("DebugCoreConnect") != null) {
						value = key.GetValue("DebugCoreConnect").ToString();

						if((value != null) && (value == "true")) {
							System.Exception ex = new System.Exception("Database connection string problem.");
							throw ex;
						}
					}
				}
			} finally {
				if(key != null) {key.Close();}
			}
		}

		public void Read() {
			Microsoft.Win32.RegistryKey key = null;
			try {
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

				if(this.core == System.Environment.MachineName) {
					key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(rootKey + @"\Local");
				} else {
					using (Microsoft.Win32.RegistryKey HKLM = Microsoft.Win32.RegistryKey.OpenRemoteBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, core)) {
						key = HKLM.OpenSubKey(rootKey + @"\Local");
					}
				}

				// If the key is missing, every field keeps its earlier value.
				if(key != null) {
					// bool.Parse accepts "True" or "False" in any case. Write stores the bool as
					// that text, so the value round-trips. Any other text throws FormatException,
					// which is traced and rethrown.
					this.isOracle = key.GetValue("IsOracle") != null && bool.Parse(key.GetValue("IsOracle").ToString());
					this.server = (string)key.GetValue("Server");
					if(this.server == null) this.server = "";
					this.database = (string)key.GetValue("Database");
					if(this.database == null) this.database = "";
					this.user = (string)key.GetValue("User");
					if(this.user == null) this.user = "";

					System.Text.StringBuilder tPassword = new System.Text.StringBuilder(1024);
					GetPassword(core, key.Name, tPassword.Capacity, tPassword);
					this.password = tPassword.ToString();

					this._connectionString = (string)key.GetValue("ConnectionString");
					if(this._connectionString == null) this._connectionString = "";
					// The cast needs a DWORD value. A Rollup value stored as a string throws
					// InvalidCastException. Write never writes Rollup.
					this.isRollup = key.GetValue("Rollup") != null && (int)key.GetValue("Rollup") == 1;
				}
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			} catch (Exception e) {
				System.Diagnostics.Trace.WriteLine(e);
				throw;
			} finally {
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				if(key != null) {key.Close();}
			}
		}

		/// <summary>
		/// With no stored string, server DB1, catalog MDB, user u and password p give
		/// "PROVIDER=SQLOLEDB;driver=SQL Server;Data Source=DB1;initial catalog=MDB;user
		/// id=u;password=p". The Oracle form leaves out the database.
		/// </summary>
		public string ConnectionString {
			get {
				if(this._connectionString.Length > 0) {
					return this._connectionString;
				} else {
					if(this.isOracle) {
						return string.Format("provider=OraOLEDB.Oracle.1;Data Source={0};user id={1};password={2}", this.server, this.user, this.password);
					} else {
						return string.Format(@"PROVIDER=SQLOLEDB;driver=SQL Server;Data Source={0};initial catalog={1};user id={2};password={3}", this.server, this.database, this.user, this.password);
					}
				}
			}
			set {this._connectionString = value;}
		}

		protected internal string GetParentKeyName() {
			// For the default key this returns the path ending at ...\Core. A rootKey without a
			// backslash makes LastIndexOf return -1, and Substring then throws
			// ArgumentOutOfRangeException.
			string parentKey = rootKey.Substring(0, rootKey.LastIndexOf("\\"));
			return parentKey;
		}

		protected internal string GetConnectionKeyName() {
			// For the default key this returns "Connections". With no backslash, the whole rootKey
			// comes back.
			string connectionKey = rootKey.Substring(rootKey.LastIndexOf("\\") + 1);
			return connectionKey;
		}

		/// <summary>
		/// Always opens HKLM through OpenRemoteBaseKey, even for the local machine. CreateSubKey
		/// creates any missing keys. The stored connection string is written as held, which is
		/// empty unless set. The password is written plain, so PWD Encrypted is removed.
		/// </summary>
		public void Write() {
			using (Microsoft.Win32.RegistryKey HKLM = Microsoft.Win32.RegistryKey.OpenRemoteBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, core)) {

				using (Microsoft.Win32.RegistryKey key = HKLM.CreateSubKey(this.rootKey + @"\Local")) {
					if(key != null) {
						key.SetValue("IsOracle", isOracle);
						key.SetValue("Server", server);
						key.SetValue("Database", database);
						key.SetValue("User", user);
						key.SetValue("Password", password);
						key.DeleteValue("PWD Encrypted", false);
						key.SetValue("ConnectionString", this._connectionString);
					}
				}
			}
		}
	}
}
