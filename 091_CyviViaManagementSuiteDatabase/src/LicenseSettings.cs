/*
 * Reads licensing and setup settings from HKEY_LOCAL_MACHINE and derives install paths, feature
 * names and version strings from them. Every public reader goes through Get. Get turns a missing
 * key, a missing or empty value, or an access failure into a fallback, so callers get an empty
 * string, -1 or a default instead of an exception. LdMainPath, read from the Setup key, is the
 * base for Keys, Folders and the registry-side version path. AssemblyPath gives the other
 * candidate location, next to the running assembly. GetLdsmVersion can read another computer's
 * registry and uses IsLocalMachine to decide whether the named server is this one.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using Microsoft.Win32;
using System.Security;
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.Database
{
	public class LicenseSettings
	{
		/// <summary>
		/// Both subkeys sit under RegistryRootKey, and Get always opens them under
		/// Registry.LocalMachine, so these paths are relative to that hive.
		/// </summary>
		private static string RegistryRootKeyLicensing
		{
			get
			{
				return String.Concat(RegistryRootKey, @"\Licensing");
			}
		}

		private static string RegistryRootKeySetup
		{
			get
			{
				return String.Concat(RegistryRootKey, @"\Setup");
			}
		}

		private static string RegistryRootKey
		{
			get
			{
				return @"Software\CyviVia\ManagementSuite";
			}
		}


        /// <summary>
        /// Paths of the certificate and helper executable inside the LdMainPath folder; if
        /// LdMainPath is empty, Path.Combine yields bare file names.
        /// </summary>
        public class Keys
        {
            public static string CyviViaPublicFileName { get { return System.IO.Path.Combine(LicenseSettings.LdMainPath, "CyviVia2004.crt"); } }
            public static string LdPgpFileName { get { return System.IO.Path.Combine(LicenseSettings.LdMainPath, "ldpgp.exe"); } }

            private static string Folder
            {
                get
                {
                    string sck_path_suffex = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    return sck_path_suffex + @"\CyviVia\Shared Files\keys\";
                }
            }
        }

        public class Folders
        {
            /// <summary>
            /// Reading this property can create a folder on disk. The concatenation expects
            /// LdMainPath to end with a separator: C:\Suite\Main\ gives
            /// C:\Suite\Main\..\Authorization Files, which GetFullPath turns into
            /// C:\Suite\Authorization Files.
            /// </summary>
            public static string AuthorizationFiles
            {
                get
                {
                    return EnsureFolder(System.IO.Path.GetFullPath(LdMainPath + @"..\Authorization Files"));
                }
            }

            /// <summary>
            /// CreateDirectory also builds any missing parent folders; failures such as denied
            /// access are not caught and reach the caller.
            /// </summary>
            private static string EnsureFolder(string folder)
            {
                if (!System.IO.Directory.Exists(folder)) 
                {
                    System.IO.Directory.CreateDirectory(folder);
                }
                return folder;
            }
        }

    
        /// <summary>
        /// Feature name strings used in licensing lookups; constants that share a value name the
        /// same feature, and OSDProvisioning holds a literal backslash between its two parts.
        /// </summary>
        public class Features
		{
			public const string ServerNodes = "DALSALOR Workstation";
            public const string WorkStationNodes = "DALSALOR Server";
			public const string TotalNodes = "DALSALOR";
			public const string CyviViaManagementSuite = "DALSALOR";
            public const string ApplicationBlocker = "ApplicationBlocker";
            public const string ApplicationBlockerSubscription = "ApplicationBlockerSubscription";
            public const string ApplicationVirtualization = "AppVirtualization";
            public const string Asset = "Asset";
            public const string DeviceControl = "DeviceControl";
            public const string HardwarePasswordManagement = "HardwarePasswordManagement";
            public const string Hips = "HIPS";
            public const string CyviViaAV = "CyviViaAV";
            public const string CyviViaAVSubscription = "CyviViaAVSubscription";
            public const string CyviViaFirewall = "CyviViaFirewall";
            public const string DALSALORPatchCustomDefinitions = "DALSALORPatchCustomDefinitions";
            public const string Monitoring = "Monitoring";
            public const string OSDProvisioning = "OSD" + @"\"+"Provisioning";
            public const string PatchAV = "PatchAV";
            public const string PatchDrivers = "PatchDrivers";
            public const string PatchManagement = "Patch Management";
            public const string PatchSoftware = "PatchSoftware";
            public const string PatchSubscription = "Patch Subscription";
			public const string PowerManagement  = "PowerManagement" ;
			public const string SecurityManagement  = "Security Management";
			public const string SecuritySubscription  = "Security Subscription";
            public const string SLM = "SLM";
            public const string Spyware = "Spyware";
            public const string SpywareSubscription = "SpywareSubscription";
            public const string SWD = "SWD";
            public const string TargetedMulticast = "TargetedMulticast";
            public const string Trial = "trial";
            public const string TrustedAccess = "TrustedAccess";
            public const string Virtualization = "Virtualization";
            public const string WebConsole = "WebConsole";
            public const string WinConsole = "WinConsole";
            public const string WindowsFirewall = "WindowsFirewall";
		}


		/// <summary>
		/// Empty when the Setup key or value is missing, which leaves every path built from it
		/// relative.
		/// </summary>
		public static string LdMainPath 
		{
			get
			{
				return Get(RegistryRootKeySetup, "LdMainPath"); 
			}
		}

		/// <summary>
		/// The lowered Provider value must match exactly, so "AMP" counts but " amp" does not; a
		/// missing Provider reads as empty, which makes all three provider checks false.
		/// </summary>
		public static bool AmpServiceProvider
		{
			get
			{
				return 0 == ServiceProvider.ToLower().CompareTo("amp");
			}
		}

		public static bool LegacyServiceProvider
		{
			get
			{
				return 0 == ServiceProvider.ToLower().CompareTo("legacy");
			}
		}

		public static bool MockServiceProvider
		{
			get
			{
				return 0 == ServiceProvider.ToLower().CompareTo("mock");
			}
		}

		public static int AvailabilityRetries 
		{
			get
			{
				// Falls back to 10 when the value is absent, empty or not an integer; CacheAge and
				// OperationRetries follow the same rule with 15 and 4.
				return GetInt32(RegistryRootKeyLicensing, "AvailabilityRetries", 10);
			}
		}

		public static int CacheAge 
		{
			get
			{
				return GetInt32(RegistryRootKeyLicensing, "CacheAge", 15); 
			}
		}

		public static int OperationRetries 
		{
			get
			{
				return GetInt32(RegistryRootKeyLicensing, "OperationRetries", 4);
			}
		}

		private static string ServiceProvider
		{
			get
			{
				return Get(RegistryRootKeyLicensing, "Provider");
			}
		}
		public static bool IsRolledBack
		{
			get
			{
                // GetInt32 yields -1 for a missing or unparsable value, so the result is then
                // false.
                int lastKnow = GetInt32(@"System\ControlSet001\Control\CriticalDevice", "data001");
				return lastKnow >= 5; //currently 5 is our last know good value
			}
		}
       
        public static string DatabaseVersionRegistryFilePath
        {
            get { return LdMainPath + "CyviVia.ManagementSuite.Database.dll"; }
        }


        public static string DatabaseVersionAssemblyFilePath
        {
            get { return AssemblyPath + "CyviVia.ManagementSuite.Database.dll"; }
        }


        public static string AssemblyPath
        {
            get
            {
                try
                {
                    Assembly ass = Assembly.GetExecutingAssembly();

                    string sAssemblyPath = ass.CodeBase;

                    // remove file:// prefix
                    sAssemblyPath = sAssemblyPath.Substring(8, sAssemblyPath.Length - 8);

                    // slashes need to be replaced with backslashes
                    sAssemblyPath = sAssemblyPath.Replace(@"/", @"\");

                    // strip the rest of the file name
                    int pos = sAssemblyPath.LastIndexOf(@"\");
                    sAssemblyPath = sAssemblyPath.Substring(0, pos + 1);

                    return sAssemblyPath;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        public static string Get(string key, string setting)
        {
            return Get(key, setting, string.Empty);
        }

        /// <summary>
        /// The key is opened read-only, and any value type is converted with ToString, so a DWORD
        /// of 15 reads as "15". A missing key, a missing value, an empty stored string and a thrown
        /// exception all leave result empty, and only then is defaultValue used, so a stored empty
        /// string looks the same as a missing one.
        /// </summary>
        public static string Get(string keyName, string setting, string defaultValue)
        {
            string result = string.Empty;

            try
            {
                using (RegistryKey hive = Registry.LocalMachine.OpenSubKey(keyName))
                {
                    if (hive != null)
                    {
                        object obj = hive.GetValue(setting);

                        if (obj != null)
                        {
                            result = obj.ToString();
                        }
                    }
                }
            }
            catch
            {
                // Return an empty string
            }

            // couldn't find anything, see if there is a default
            if (result == string.Empty)
            {
                result = defaultValue;
            }

            return result;
        }

        public static bool GetBoolean(string keyName, string setting)
        {
            string s = LicenseSettings.Get(keyName, setting);
            try
            {
                // Matching ignores case, so "YES" or "Enabled" also give true.
                if ((string.Compare(s, "1", true) == 0) ||
                    (string.Compare(s, "true", true) == 0) ||
                    (string.Compare(s, "yes", true) == 0) ||
                    (string.Compare(s, "on", true) == 0) ||
                    (string.Compare(s, "enabled", true) == 0) ||
                    (string.Compare(s, "activated", true) == 0))
                {
                    return true;
                }
                else
                {
                    // Convert.ToBoolean accepts only "true" or "false" in any case; anything else,
                    // including the empty string from a missing value, throws and is caught as
                    // false.
                    return Convert.ToBoolean(s);
                }
            }
            catch
            {
                return false;
            }
        }

        public static int GetInt32(string keyName, string setting)
        {
            return GetInt32(keyName, setting, -1);
        }

        /// <summary>
        /// An empty or missing value skips conversion; text such as "abc" or a number beyond Int32
        /// range throws, which is swallowed and returns default_value.
        /// </summary>
        public static int GetInt32(string keyName, string setting, int default_value)
        {
            int result = default_value;

            try
            {
                string setting_value = Get(keyName, setting);
                if (!string.IsNullOrEmpty(setting_value)) 
                {
                    result = Convert.ToInt32(setting_value);
                }
            }
            catch (Exception)
            {
                // give the default calue
            }

            return result;
        }

        public static string GetFileVersion(string file)
		{
			try
			{
				FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(file);
				return fileVersionInfo.FileMajorPart + "." + fileVersionInfo.FileMinorPart;
			}
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Prefers the copy beside the running assembly and falls back to the LdMainPath copy only
		/// when the first yields no version.
		/// </summary>
		public static string GetVersionString()
		{
			string version = GetFileVersion(DatabaseVersionAssemblyFilePath);

			if (version == string.Empty)
			{
				version = GetFileVersion(DatabaseVersionRegistryFilePath);
			}

			return version;
        }

        /// <summary>
        /// With no server name the local registry is always used; with one, IsLocalMachine chooses
        /// between the local hive and a remote registry connection.
        /// </summary>
        public static string GetLdsmVersion()
        {
            return GetLdsmVersion("", true);
        }

        public static string GetLdsmVersion(string core)
        {
            return GetLdsmVersion(core, false);
        }

        private static string GetLdsmVersion(string core, bool localMachine)
        {
            string key = @"Software\CyviVia\ServerManager\Setup\Version";
            string setting = "ProductVersion";
            string result = string.Empty;
            RegistryKey reg = null;

            if (!localMachine)
            {
                // This call is outside the try blocks, so a name-resolution failure here reaches
                // the caller instead of producing an empty string.
                localMachine = IsLocalMachine(core);
            }

            try
            {
                try
                {
                    if (localMachine)
                        reg = Microsoft.Win32.Registry.LocalMachine;
                    else
                        reg = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, core);

                    // A missing key leaves hive null and a non-string value makes the cast throw;
                    // both end in the catch, as does a remote connection that cannot be opened.
                    using (RegistryKey hive = reg.OpenSubKey(key))
                    {
                        object obj = hive.GetValue(setting);
                        if (obj != null && (string)obj != string.Empty)
                        {
                            string tmp = obj.ToString();
                            string[] versions = tmp.Split('.');
                            result = versions[0] + "." + versions[1];
                        }
                    }
                }
                catch
                {
                    result = string.Empty;
                }
            }
            finally
            {
                if (reg != null)
                    reg.Close();
            }

            return result;
        }

        /// <summary>
        /// Null or empty means not local. Otherwise the name is compared with the machine name
        /// ignoring case, then as text with each IPv4 address of this host, so an address matches
        /// only in the same dotted form and IPv6 addresses are never compared.
        /// </summary>
        public static bool IsLocalMachine(string coreServer)
        {
            if (coreServer == null || coreServer == "")
                return false;

            //if current machine name and core server are same, return true.
            if (coreServer.ToUpper() == System.Environment.MachineName.ToUpper())
                return true;

            //if IP address and core server are same, return true.
            string localmachine = System.Net.Dns.GetHostName();
            System.Net.IPHostEntry localmachineEntry = System.Net.Dns.GetHostByName(localmachine);
            System.Net.IPAddress[] ipaddrs = localmachineEntry.AddressList;

            foreach (System.Net.IPAddress ipaddr in ipaddrs)
            {
                if (ipaddr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    if (ipaddr.ToString() == coreServer)
                        return true;
                }
            }
            return false;
        }
	}
}
