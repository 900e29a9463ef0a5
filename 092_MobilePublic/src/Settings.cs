/*
 * Supplies the mobility service's settings from one registry key under HKEY_LOCAL_MACHINE, passing
 * a built-in default for each value read. A single static instance is created when the class is
 * first used, and Get hands it out. Set swaps in any other ISettings, after which every caller of
 * Get sees the replacement.
 */
using System.Text;
using Microsoft.Win32;
using ConfigurationHelper;

namespace Mobile.Public
{
	public class Settings : ISettings
	{
		public static ISettings Get()
		{
			return _settings;
		}

        public static void Set(ISettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Relative key path shared by all values. The getters read through _regSettings, and the
        /// ViewRootType setter writes to the same path.
        /// </summary>
        private string MobilityRoot = @"Software\CyviVia\Mobility";

		private RegistrySettings _regSettings;

		/// <summary>
		/// The constructor is private, so the only instance the class creates is the one stored in
		/// _settings.
		/// </summary>
		private Settings()
		{
			_regSettings = RegistrySettings.GetHKLMBasedSettings(MobilityRoot);
		}

		public string ServerURL
        {
            get
            {
                return _regSettings.GetString("ServerURL", "https://localhost/CyviVia/Mobility/MobileWebService.svc");
            }
		}
        public string ViewRootType
        {
            get
            {
                return _regSettings.GetString("ViewRootType", "device");
            }
            // Writes straight to the registry and creates the key if it is absent. CreateSubKey
            // needs write access to HKEY_LOCAL_MACHINE and throws UnauthorizedAccessException
            // without it.
            set
            {
                RegistryKey key = Registry.LocalMachine;
                if (key != null)
                {
                    RegistryKey csKey = key.CreateSubKey(MobilityRoot);
                    if (csKey != null)
                    {
                        csKey.SetValue("ViewRootType", value);
                    }
                }
            }
        }

        public int NumberRetriesThumpCommandsService
        {
            get
            {
                return _regSettings.GetInt("NumberRetriesThumpCommandsService", 3);
            }
        }

        public int WaitMSBetweenThumpRetries
        {
            get
            {
                return _regSettings.GetInt("WaitMSBetweenThumpRetries", 5000);
            }
        }

        public string CommandsServiceHostName
        {
            get
            {
                return _regSettings.GetString("CommandsServiceHostName", "localhost");
            }
        }

        /// <summary>
        /// Reads the value named MobilityCallTimeout, not the property's name. The default of 360
        /// minutes is six hours.
        /// </summary>
        public int MobilityCallTimeoutMinutes
        {
            get
            {
                return  _regSettings.GetInt("MobilityCallTimeout", 360);
            }
        }

        /// <summary>
        /// Stored as an integer: any nonzero value means true, and the default 0 means false.
        /// </summary>
        public bool DumpActiveSyncDiscoveryData
        {
            get
            {
                return _regSettings.GetInt("DumpActiveSyncDiscoveryData", 0) != 0;
            }
        }

        public int FirstSyncTimeSameSeconds
        {
            get
            {
                return _regSettings.GetInt("FirstSyncTimeSameSeconds", 5);
            }
        }

        public bool CleanupExchangeHandlerTempFiles
        {
            get
            {
                return _regSettings.GetInt("CleanupExchangeHandlerTempFiles", 1) != 0;
            }
        }

		private static ISettings _settings = new Settings();
	}
}
