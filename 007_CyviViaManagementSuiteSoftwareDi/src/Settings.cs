/*
 * Collects the distribution service's configuration reads behind static methods on one class.
 * Console refresh intervals and the decode code page come from the registry through GetValue,
 * which writes the default back when a value is missing. The core name, core address and scheduler
 * settings come from the database through KeyValue lookups. GetKeyValueInteger turns a
 * KeyValueException into the caller's default, and GetCachedKeyValueInteger keeps the first result
 * for the life of the process in a shared static table. The core name found by CoreName feeds both
 * the name:address string and the file-name form.
 */
using System;
using System.Collections;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.KeyValue;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// Every member is static, so the class keeps no per-instance state; the only shared mutable
	/// state is _keyValueCache.
	/// </summary>
	public class Settings
	{
		/// <summary>
		/// Registry subkey, relative to whichever hive is passed to GetValue, that holds the
		/// console's refresh intervals and code page override; it is read under both CurrentUser
		/// and LocalMachine.
		/// </summary>
		protected const string CyviviaKey					= @"Software\Cyvivia\ManagementSuite\WinConsole";
		protected const string CyviViaCoreKey				= @"Software\Cyvivia\ManagementSuite\Core";
		protected const string TaskRefreshIntervalSeconds	= "TaskRefreshIntervalSeconds";
		/// <summary>
		/// Seconds; GetTaskRefreshInterval picks 10 when DB.db.IsCore is true and 60 otherwise.
		/// </summary>
		protected const int DefaultTaskRefreshIntervalSeconds = 10;
		protected const int DefaultTaskRefreshIntervalSecondsOffCore = 60;

		protected const string TaskAutoRefreshIntervalSeconds	= "TaskAutoRefreshIntervalSeconds";
		/// <summary>
		/// 900 seconds, which is fifteen minutes; it is written into the registry the first time it
		/// is read and not found.
		/// </summary>
		protected const int DefaultTaskAutoRefreshIntervalSeconds = 900;

		protected const string DecodeCodePageOverride		 = "DecodeCodePageOverride";
		protected const string DefaultDecodeCodePageOverride = "";


        // General Settings
        protected const string _agentConfigApp = "Agent Configuration";
        /// <summary>
        /// The value names read under the "Agent Configuration" application by CoreName and
        /// CoreIPAddress.
        /// </summary>
        protected const string _coreNameKey = "Core Name";
        protected const string _coreIPAddress = "Core IP Address";

        // Performance related settings
        protected const string _globalSchedulerApplication = "Scheduler.GlobalScheduler";
        /// <summary>
        /// Integer keys under "Scheduler.GlobalScheduler"; each is paired with a default below that
        /// applies whenever the lookup throws KeyValueException.
        /// </summary>
        protected const string _remoteTaskFreqKey = "RemoteTaskStatusCheck";
        protected const string _localTaskFreqKey = "LocalTaskStatusCheck";
        protected const string _cancelCheckFrequency = "CancelCheckFrequency";
        protected const string _taskUpdateFreqKey = "TaskProcessingUpdateFrequency";
        protected const string _taskProcessingTimeoutFreqKey = "TaskProcessingTimeout";
        protected const string _coreHttpPort = "CoreHttpPort";
        /// <summary>
        /// Defaults are in seconds except the port: 120, 10, 15, 420 (7 minutes) and 1200 (20
        /// minutes), with 80 as the HTTP port.
        /// </summary>
        protected const int _defaultRemoteFreq = 120;
        protected const int _defaultLocalFreq = 10;
        protected const int _defaultCancelCheckFreq = 15;
        protected const int _taskUpdateFreqDefault = 7 * 60;
        protected const int _taskProcessingTimeoutDefault = 20 * 60;
        protected const int _defaultHttpPort = 80;

        // GlobalScheduler keys
        protected const string _proxyDeletesPmfKey = "ProxyDeletesPmfFile";
        /// <summary>
        /// Flag keys read as integers, where any nonzero stored value means on;
        /// KeepLegacyApmCommandLines is the exception, because ClearApmLegacyCmdLines inverts it.
        /// </summary>
        protected const string _skeletonDeletesPmfKey = "SkeletonDeletesPmfFile";
        protected const string _resolveCanonicalNames = "ResolveCanonicalNamesForLDAP";
        protected const string _verboseLogging = "VerboseLogging";
        protected const string _keepApmCmdLines = "KeepLegacyApmCommandLines";
        protected const string _restoreMigratedApmLdapStatus = "RestoreApmLdapStatusInformation";
        
        // GlobalScheduler code page detection keys
        protected const string _queryResolutionApp = "Scheduler.QueryResolution";
        /// <summary>
        /// These are read only through the cache, so a change in the database is seen only after
        /// the process restarts; the pool flag defaults to 0 (off) and the thread count to 4.
        /// </summary>
        protected const string _queryResolutionThreadPool = "QueryResolutionThreadPool";
        protected const string _queryResolutionMaxThreads = "QueryResolutionMaxThreads";
        protected const int _queryResolutionThreadPoolDefault = 0;
        protected const int _queryResolutionMaxThreadsDefault = 4;
        
        /// <summary>
        /// Opens subKey for writing and creates it if absent, so that a default can be stored. When
        /// valueName is missing, the default is written back and returned, and the next read then
        /// finds it. The raw registry object is returned, so callers cast it themselves, and a
        /// value stored under another registry type makes that cast throw.
        /// </summary>
        public static Object GetValue(Microsoft.Win32.RegistryKey hive, string subKey, string valueName, object defaultValue)
		{
			Microsoft.Win32.RegistryKey key = hive.CreateSubKey(subKey);
			// In this case the default is returned without being written anywhere.
			if (key == null)
				return defaultValue;
			Object ret = key.GetValue(valueName);
			if (ret == null)
			{
				key.SetValue(valueName, defaultValue);
				ret = defaultValue;
			}
			key.Close();
			return ret;
		}	

		public static int GetTaskRefreshInterval()
		{
			// The unboxing cast below needs the registry value to be a DWORD; a string stored
			// under this name throws InvalidCastException.
			int defaultValue = DB.db.IsCore ? DefaultTaskRefreshIntervalSeconds : DefaultTaskRefreshIntervalSecondsOffCore;
			
			return (int)GetValue(Microsoft.Win32.Registry.CurrentUser, CyviviaKey, TaskRefreshIntervalSeconds, defaultValue);
		}

		public static int GetTaskAutoRefreshInterval()
		{
			return (int)GetValue(Microsoft.Win32.Registry.CurrentUser, CyviviaKey, TaskAutoRefreshIntervalSeconds, DefaultTaskAutoRefreshIntervalSeconds);
		}

		/// <summary>
		/// Reads from LocalMachine, where creating or writing the key can be refused. Only
		/// UnauthorizedAccessException is turned into the default; any other registry error reaches
		/// the caller.
		/// </summary>
		public static string GetDecodeCodePageOverride()
		{
			string retVal = DefaultDecodeCodePageOverride;
			try
			{
				retVal = (string)GetValue(Microsoft.Win32.Registry.LocalMachine, CyviviaKey, DecodeCodePageOverride, DefaultDecodeCodePageOverride);
			}
			catch (System.UnauthorizedAccessException)
			{
				// User doesn't have permissions to query data in the local machine.  That's okay, just
				// use the default in that case
				retVal = DefaultDecodeCodePageOverride;
			}

			return retVal;
		}

		/// <summary>
		/// Prefers a non-empty "Core Name" from the database and logs it. A null or empty value, or
		/// a KeyValueException (which is also logged), falls back to DB.db.CoreName; other
		/// exception types are not caught.
		/// </summary>
		public static string CoreName(string connectionString)
		{
			try 
			{
				KeyValue.KeyValue kv = new KeyValue.KeyValue();
				string coreName = kv.GetStringValue(connectionString, _agentConfigApp, _coreNameKey);
				if (coreName != null && coreName.Length > 0)
				{
					CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("Core name obtained from database : " + coreName);
					return coreName;
				}
			}
			catch (CyviVia.ManagementSuite.KeyValue.KeyValueException e)
			{
				CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("Exception getting core name from database: " + e.ToString ());
			}
			return DB.db.CoreName;
		}

        /// <summary>
        /// A stored non-empty address wins. When the value is empty or the lookup throws
        /// KeyValueException, the core name is resolved through DNS instead. No exception is caught
        /// around that lookup, so a DNS failure reaches the caller.
        /// </summary>
        protected static String CoreIPAddress(string connectionString, string core)
        {
            // Try to fetch the value from the database.
            try
            {
                KeyValue.KeyValue kv = new KeyValue.KeyValue();
                string coreIP = kv.GetStringValue(connectionString, _agentConfigApp, _coreIPAddress);
                if (!String.IsNullOrEmpty(coreIP))
                {
                    return coreIP;
                }
            }
            catch (CyviVia.ManagementSuite.KeyValue.KeyValueException)
            {
                // No stored value, we'll just resolve it ourselves
            }

            System.Net.IPHostEntry entry = System.Net.Dns.GetHostEntry(core);

            // Return the first non-IPV6 IP address in the host list
            foreach (System.Net.IPAddress ip in entry.AddressList)
            {
                // Both sides render as "InterNetwork", so this keeps the first IPv4 entry in the
                // resolver's order and skips IPv6 entries.
                if (ip.AddressFamily.ToString() == System.Net.Sockets.ProtocolFamily.InterNetwork.ToString())
                {
                    return ip.ToString();
                }
            }

            // Unable to resolve core to an accessible IP address
            return "";
        }

        public static string CoreNameAndIPAddress(string connectionString)
        {
            // If the core IP address field is set, just use that. Otherwise,
            // resolve the core name to an IP address for the client. Either way
            // it is returned as a name:ip combination
            string coreName = CoreName(connectionString);
            // CoreName runs first, and its result is the host that gets resolved; for core "SRV"
            // with no IPv4 address the result is "SRV:".
            return (coreName + ":" + CoreIPAddress(connectionString, coreName));
        }

        /// <summary>
        /// Converts a core name to a file name for storing the core name.  This function is used
        /// for compatibility with older versions of the SD agent and must not be changed.
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static string CoreNameForFileName(string connectionString)
        {
            return FileNameFromCore(CoreName(connectionString));

        }

        /// <summary>
        /// Leaves all-ASCII names unchanged. Any other name is replaced by the base64 text of its
        /// ASCII-encoded bytes, with padding removed and '+' and '/' swapped for '.' and '-'.
        /// </summary>
        protected static string FileNameFromCore(string core)
        {
            // If the core name doesn't contain any non-ascii characters, just return the core name
            string asAscii = System.Text.Encoding.ASCII.GetString(System.Text.Encoding.UTF8.GetBytes(core));

            // Every UTF-8 byte of 0x80 or above decodes to '?' in ASCII, so the round trip equals
            // core only when all of its characters are ASCII; for example, "CORE1" is returned as
            // is.
            if (asAscii.CompareTo(core) == 0)
            {
                return core;
            }

            // Convert to a base64 string, then replace equal signs with empty strings and base64 special
            // characters with invalid filename characters.
            string convertedCore = System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(core));
            // Example: the single-character name "é" becomes the ASCII byte for '?', whose base64
            // form is "Pw==", and this step leaves "Pw".
            convertedCore = convertedCore.Replace("=", "");
            convertedCore = convertedCore.Replace("+", ".");
            convertedCore = convertedCore.Replace("/", "-");
            return convertedCore;
        }

        /// <summary>
        /// A cache for GlobalScheduler parameters that are accessed later in a query process.
        /// This currently is only used by GetCachedKeyValueInteger. There is a risk when using this
        /// method, because it never clears out the cache. This should only be used for application
        /// values that won't change over the lifetime of a process.
        /// </summary>
        static Hashtable _keyValueCache = new Hashtable();

        /// <summary>
        /// Returns the value of a specified AA Parameter, with a local cache for multiple calls
        /// The values in the cache are never refreshed, so this should only be used
        /// in components that are short lived, or in cases where it is 
        /// acceptable for the agent to keep using the same value until it goes away or
        /// is restarted
        /// </summary>
        /// <param name="connectionString">Database connection string</param>
        /// <param name="application">AppConfiguration "Application" value</param>
        /// <param name="key">AAParameter Name</param>
        /// <param name="defaultValue">Value to return if not set in database</param>
        /// <returns>Value from database, or if not set the default value</returns>
        protected static int GetCachedKeyValueInteger(string connectionString,
            string application,
            string key,
            int defaultValue)
        {
            // Example: Scheduler.QueryResolution with QueryResolutionMaxThreads gives the entry
            // "Scheduler.QueryResolution|QueryResolutionMaxThreads". The connection string is not
            // part of the entry, so the first value read for a pair is returned for every later
            // connection string.
            string cacheKey = application + "|" + key;
            if (!_keyValueCache.Contains(cacheKey))
            {
                // When the lookup failed, the stored value is the default, so a missing setting is
                // cached as well and is never queried again.
                _keyValueCache[cacheKey] = GetKeyValueInteger(connectionString,
                                                application,
                                                key,
                                                defaultValue);
            }

            return Convert.ToInt32(_keyValueCache[cacheKey]);
        }

		/// <summary>
		/// Returns the value of a specified AA Parameter
		/// </summary>
		/// <param name="connectionString">Database connection string</param>
		/// <param name="application">AppConfiguration "Application" value</param>
		/// <param name="key">AAParameter Name</param>
		/// <param name="defaultValue">Value to return if not set in database</param>
		/// <returns>Value from database, or if not set the default value</returns>
        protected static int GetKeyValueInteger(string connectionString,
													string application,
													string key,
													int defaultValue)
	    {
			// Only KeyValueException maps to the default; any other exception from the KeyValue
			// lookup reaches the caller.
			try
			{
				KeyValue.KeyValue kv = new KeyValue.KeyValue();
				return kv.GetIntValue(connectionString, application, key);  
			}
			catch(KeyValue.KeyValueException)
			{
				return defaultValue;
			}
	    }

        /// <summary>
        /// Number of seconds to delay between checks for remote tasks
        /// </summary>
        public static int GetGlobalSchedulerRemoteTaskCheckFreq(string connectionString)
        {
            // Uncached, like the other GlobalScheduler getters that call GetKeyValueInteger
            // directly, so each call queries the database and a changed value takes effect on the
            // next call.
            return GetKeyValueInteger(connectionString,
                                        _globalSchedulerApplication,
                                        _remoteTaskFreqKey,
                                        _defaultRemoteFreq);
        }
        
        /// <summary>
        /// Number of seconds to delay between checks for local tasks
        /// </summary>
        public static int GetGlobalSchedulerLocalTaskCheckFreq(string connectionString)
        {
            return GetKeyValueInteger(connectionString,
                                        _globalSchedulerApplication,
                                        _localTaskFreqKey,
                                        _defaultLocalFreq);
        }
        
        /// <summary>
        /// Number of seconds to delay between checks for local task cancelation checks
        /// </summary>
        public static int GetGlobalSchedulerTaskCanceledCheckFreq(string connectionString)
        {
            return GetKeyValueInteger(connectionString,
                                        _globalSchedulerApplication,
                                        _cancelCheckFrequency,
                                        _defaultCancelCheckFreq);
        }

        /// <summary>
        /// Number of seconds to delay between checks for task processing status updates 
        /// during distribution processing.
        /// </summary>
        public static int GetTaskProcessingUpdateFrequency(string connectionString)
        {
            return GetKeyValueInteger(connectionString,
                                        _globalSchedulerApplication,
                                        _taskUpdateFreqKey,
                                        _taskUpdateFreqDefault);
        }

        /// <summary>
        /// Number of seconds to wait for a task to be completed on the client before
        /// giving up and marking task as failed.  Timer starts when the task is sent to the
        /// client and is continuously extended to accomodate long, but active, distribution
        /// processing on the client.
        /// </summary>
        public static int GetTaskProcessingTimeout(string connectionString)
        {
            return GetKeyValueInteger(connectionString,
                                        _globalSchedulerApplication,
                                        _taskProcessingTimeoutFreqKey,
                                        _taskProcessingTimeoutDefault);
        }

        /// <summary>
        /// HTTP port used to reach the core server
        /// </summary>
        public static int GetGlobalSchedulerHttpPort(string connectionString)
        {
            return GetKeyValueInteger(connectionString,
                                        _globalSchedulerApplication,
                                        _coreHttpPort,
                                        _defaultHttpPort);
        }

        /// <summary>
        /// Indicates whether or not to delete the PMF files when done using them during a
        /// proxy attempt.
        /// </summary>
        public static bool ProxyDeletesPmf(string connectionString)
        {
            // A nonzero value means true; an unset key yields the default 0 and therefore false.
            return (0 != GetKeyValueInteger(connectionString,
                                        _globalSchedulerApplication,
                                        _proxyDeletesPmfKey,
                                        0));
        }

        /// <summary>
        /// Indicates whether or not to delete the PMF files when done using them during a
        /// PMF skeleton process.
        /// </summary>
        public static bool SkeletonDeletesPmf(string connectionString)
        {
            return (0 != GetKeyValueInteger(connectionString,
                                        _globalSchedulerApplication,
                                        _skeletonDeletesPmfKey,
                                        0));
        }

        /// <summary>
        ///  Indicates whether or not to try to resolve the Canonical Names for
        ///  multicast subnets when getting a list of LDAP ComputerData for computers
        ///  that did not respond to either multicast Phase1 or Phase2
        /// </summary>
        public static bool ResolveCanonicalNames(string connectionString)
        {
            return (0 != GetKeyValueInteger(connectionString,
                                        _globalSchedulerApplication,
                                        _resolveCanonicalNames,
                                        0));
        }
            
        public static bool IsVerboseLoggingEnabled(string connectionString)
        {
            return (0 != GetKeyValueInteger(connectionString,
                                        _globalSchedulerApplication,
                                        _verboseLogging,
                                        0));
        }

        /// <summary>
        /// Unless set to anything other than 0, the server will remove the legacy
        /// command lines if possible during the upgrade/enumerate process 
        /// for applications and scripted packages.
        /// </summary>
        public static bool ClearApmLegacyCmdLines(string connectionString)
        {
            // Inverted: returns true when the stored value is 0 or the key is unset, and false for
            // any other value.
            return (0 == GetKeyValueInteger(connectionString,
                                        _globalSchedulerApplication,
                                        _keepApmCmdLines,
                                        0));
        }

        /// <summary>
        /// If anything other than 0, the server will restore LDAP Status Information
        /// for items with the COM_FLAG of BLFLAG_LEGACY.
        /// </summary>
        public static bool RestoreApmLdapStatusInformation(string connectionString)
        {
            // Unlike the other flags above, this one is cached, so the first value read in a
            // process holds until it restarts.
            return (0 != GetCachedKeyValueInteger(connectionString, _globalSchedulerApplication, _restoreMigratedApmLdapStatus, 0));
        }

        /// <summary>
        /// If anything other than 0, then the server will use a thread pool to perform code
        /// page resolution for file-based queries.
        /// </summary>
        public static bool UseThreadPoolForQueryResolution(string connectionString)
        {
            return (0 != GetCachedKeyValueInteger(connectionString,
                                        _queryResolutionApp,
                                        _queryResolutionThreadPool,
                                        _queryResolutionThreadPoolDefault));
        }

        /// <summary>
        /// Returns the maximum number of threads to use for query resolution. A value of 0 results
        /// in a thread per processor.
        /// </summary>
        public static int QueryResolutionThreadPoolSize(string connectionString)
        {
            // Returned exactly as read, including 0; nothing here checks the value against a
            // range.
            return (GetCachedKeyValueInteger(connectionString,
                                        _queryResolutionApp,
                                        _queryResolutionMaxThreads,
                                        _queryResolutionMaxThreadsDefault));
        }

    }
}
