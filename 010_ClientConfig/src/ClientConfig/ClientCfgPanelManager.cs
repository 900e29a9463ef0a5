/*
 * Collects agent setup settings from UI panels into one XML document, stores that document as a
 * ClientConfig database row, and writes the matching install INI and MSI files into the logon
 * directory. A save runs through OnOk: the name is checked, the panels are validated and told to
 * commit, each data object writes its part into the shared settings document, and AddConfiguration
 * chooses between updating a row and creating one. CreateIni and BuildMsiFromDataObject are
 * separate public steps. They read the same settings document and the component flags set through
 * the Active properties. Static helpers look up, rename, mark as default and delete configurations
 * by name or idn.
 */
using System;
using System.Diagnostics;
using CyviVia.ManagementSuite.PanelObjectInterface;
using System.Xml;
using System.Text;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using System.Data;
using System.IO;
using System.Collections;

using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Runtime.InteropServices;

using CyviVia.ManagementSuite.SimpleMsi;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.ldPropertySheet;
using CyviVia.ManagementSuite.WinConsole;
using Microsoft.Win32;
using CyviVia.ManagementSuite.Diagnostics;

namespace ClientConfig
{
	using PanelManager = CyviVia.ManagementSuite.PanelObjectInterface.PanelManager;
	using RemoteAdmin = global::PanelManager.RemoteAdmin;
	/// <summary>
	/// Used by the UI to save and load data from a client configuration xml document.
	/// </summary>
	public class ClientCfgPanelManager : PanelManager
    {
        #region Static variables
        /// <summary>
        /// Starting number for the FILE keys written by AddCustomDataFormsToIniFile. The counter
        /// goes up by one per form, so the first form is FILE10000 and the second is FILE10001.
        /// </summary>
        private const int RESERVED_FORM_FILE_NUMBER = 10000;
        /// <summary>
        /// Starting number shared by the FILE and EXEC keys in AddCertificatesToIniFile.
        /// </summary>
        private const int RESERVED_TRUSTED_CERT_NUMBER = 10000;
        /// <summary>
        /// Starting number for the FILE keys in the Application Healing Files section written by
        /// AddArlsToIniFile.
        /// </summary>
        private const int RESERVED_ARLS_NUMBER = 10000;
        /// <summary>
        /// Length of componentState, which is indexed by casting a ComponentType to int. Every
        /// value passed to the Active setters or to IsComponentActive, other than None, has to be
        /// below this count, or the array access throws IndexOutOfRangeException.
        /// </summary>
        private static int NumberOfComponentTypes = 18;   //Must update this if adding more ComponentTypes
        #endregion

        #region Public variables
        /// <summary>
        /// OS family of this configuration. It is saved into the database row, and for a new
        /// configuration it is copied to each data object before that object sets its defaults.
        /// </summary>
        public OSType _osType;
        
        /// <summary>
        /// Shared XML document. Every data object reads it in OnLoad and writes into it in
        /// BuildXmlFromDataObject. The INI helpers query it by tag name, and FormatXml serializes
        /// it for the Settings column.
        /// </summary>
        private XmlDocument _settings;

        /// <summary>
        /// Used to convert cba8inst.in_ into a cba8inst.msi.
        /// </summary>
        private SimpleMsi _msiApi;

        /// <summary>
        /// DefaultConfig value of the row. OnLoad fills it from the database, and
        /// UpdateConfiguration and NewConfiguration write it back as it stands.
        /// </summary>
        private int _default;

        /// <summary>
        /// Used if the panels are loaded as a dialog panel controls.
        /// </summary>
        private ldPropertySheetDialog _dialog;

        /// <summary>
        /// Used if the panels are loaded as a property sheet panel controls.
        /// </summary>
        private ldPropertySheetCtrl _ldPropertSheet;

        /// <summary>
        /// Each data object contains properties used to represent panel data.
        /// </summary>
        protected ClientConfigDataObject[] _dataObjects;                                                                                   
        #endregion


        #region Private data members
        /// <summary>
        /// One flag per ComponentType. The flags are written only through the write-only Active
        /// properties and read through IsComponentActive, so a component counts as inactive until
        /// the UI sets it.
        /// </summary>
        private bool[] componentState = new bool[NumberOfComponentTypes];
        #endregion

        /// <summary>
        /// Override for the logon directory. While it is empty, LDLogonDir falls back to the path
        /// the database reports.
        /// </summary>
        private static string _ldlogonDir = "";

        /// <summary>
        /// Determines whether INI and MSI files are actually created or just the database record.
        /// </summary>
        public bool CreateConfigFilesOnly;

        /// <summary>
        /// Creates the cab file that is added to the cba8inst.in_ file.
        /// </summary>
        private CabFile _cab;

        /// <summary>
        /// Process-wide mutex taken by GetConfigurationTargetDir, so that only one thread at a time
        /// runs its row lookup and StartDataObject load.
        /// </summary>
        static Mutex _mut = new Mutex();

        /// <summary>
        /// Temporary cab files that are deleted once the msi has been built.
        /// </summary>
        private ArrayList _needToDeleteCabTmpFiles;

        /// <summary>
        /// _name and _idn choose the row that OnLoad reads. An _idn other than -1 wins; otherwise
        /// the row is looked up by name.
        /// </summary>
        protected string _name = "";
        /// <summary>
        /// -1 means there is no database row yet. AddConfiguration treats any Idn above zero as an
        /// update of that row.
        /// </summary>
        private int _idn = -1;

        /// <summary>
        /// Localized strings used in messages.
        /// </summary>
        protected System.Resources.ResourceManager resources;

        /// <summary>
        /// Win32 share lookup. A nonzero return is an error code. On success bufptr points to a
        /// buffer allocated by the system, and that buffer has to be released with
        /// NetApiBufferFree.
        /// </summary>
        [DllImport("netapi32.dll", CharSet=CharSet.Auto, SetLastError=true)]
        public static extern int NetShareGetInfo(
            string    serverName,
            string    netname,
            uint      level,
            ref IntPtr bufptr
        );

        [DllImport("netapi32.dll", ExactSpelling=true)]
        public static extern int NetApiBufferFree(
            IntPtr bufptr
        );

        /// <summary>
        /// Managed mirror of the level-502 share record. The field order and the sequential layout
        /// must match the native structure so that the buffer returned by NetShareGetInfo can be
        /// marshaled into it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
        internal struct SHARE_INFO_502
        {
            public string shi502_netname;
            public int shi502_type;
            public string shi502_remark;
            public int shi502_permissions;
            public int shi502_max_uses;
            public int shi502_current_uses;
            public string shi502_path;
            public string shi502_passwd;
            public int shi502_reserved;
            public IntPtr shi502_security_descriptor;
        }

        #region Constructor
        /// <summary>
        /// Starts with an empty Settings root element under a ClientConfigurationSettings doctype,
        /// so the data objects have a document to write into even when OnLoad never replaces it.
        /// </summary>
        public ClientCfgPanelManager()
        {
            _settings = new XmlDocument();
            XmlDocumentType docType = _settings.CreateDocumentType("ClientConfigurationSettings", null, null, null);
            _settings.AppendChild(docType);
            _settings.AppendChild(_settings.CreateElement("Settings"));

            resources = new System.Resources.ResourceManager("PanelManager.Resource1", System.Reflection.Assembly.GetExecutingAssembly());
            _osType = OSType.Windows;

            for (int idx = 0; idx < NumberOfComponentTypes; idx++)
                componentState[idx] = false;

            // The order of this array is the order in which OnLoad, BuildXmlFromDataObject and
            // BuildMsiFromDataObject visit the data objects. The entries are the instances made by
            // the field initializers below; those run before this constructor body, so no entry is
            // null.
            _dataObjects = new ClientConfigDataObject[]
            {
                startDataObject,
                cbaDataObject,
                bandwidthDetectionDataObject,
                desktopManagerDataObject,
                powerManagementDataObject,
                softMonDataObject,
                rebootOptionsDataObject,
                appHealingListDataObject,
                rc_AgentSecureDataObject,
                indicatorDataObject,
                whatToAllowDataObject,
                swdDataObject,
                swdSettingsDataObject,
                localSchedulerDataObject,
                apmLocalSchedulerDataObject,
                customDataFormDataObject,
                customFormSentDataObject,
                inventoryDataObject,
                vulScanDataObject,
                highFreqVulScanDataObject,
                antiVirusDataObject,
                firewallDataObject,
                customVariablesDataObject,
                realtimeinventoryDataObject,
                spywareAppBlockDataObject,
                appBlockDataObject,
                agentWatcherDataObject,
                xddDataObject,
                radiusDataObject,
                eventingDataObject,
                lta8021xDataObject,
                connControlDataObject,
                apmPortalConfigDataObject
            };

            // Gives each data object a back reference to this manager through its Pm property.
            foreach (ClientConfigDataObject dataObject in _dataObjects)
                dataObject.Pm = this;
        }
        #endregion

        #region GetLdlogonPath
        public static string GetLdlogonPath()
        {
            return DB.LDLogonPath;
        }
        #endregion
        #region GetCoreName
        public static string GetCoreName()
        {
            Database database = CyviViaDatabase.Get();
            return database.CoreName;
        }
        #endregion
        #region LDLogonDir
        /// <summary>
        /// Returns the override when one is set; otherwise it asks the database on every read.
        /// Setting an empty string brings back the fallback.
        /// </summary>
        public static string LDLogonDir
        {
            get { return _ldlogonDir.Length > 0 ? _ldlogonDir : GetLdlogonPath(); }
            set { _ldlogonDir = value; }
        }
        #endregion

        #region Cab
        /// <summary>
        /// Created on first access. BuildMsiFromDataObject checks the _cab field directly, so a cab
        /// is added to the MSI only when something has read this property before the build.
        /// </summary>
        public CabFile Cab
        {
            get
            {
                if (_cab == null)
                    _cab = new CabFile();

                return _cab;
            }
        }
        #endregion

        #region NeedToDeleteCabTmpFiles
        /// <summary>
        /// List of temporary cab file paths, created on first access. After the cab is added,
        /// BuildMsiFromDataObject deletes each listed file that still exists.
        /// </summary>
        public ArrayList NeedToDeleteCabTmpFiles
        {
            get
            {
                if (_needToDeleteCabTmpFiles == null)
                    _needToDeleteCabTmpFiles = new ArrayList();

                return _needToDeleteCabTmpFiles;
            }
        }
        #endregion

        #region GetCurrentLanguageSetting
        /// <summary>
        /// Reads the CurrentLanguage value from a key under the local machine Software branch. It
        /// returns the value as a string, or null when the value is absent.
        /// </summary>
        public static string GetCurrentLanguageSetting()
        {
            RegistryKey rKey = Registry.LocalMachine.OpenSubKey(@"Software\Intel");
            if (rKey == null)
            {
                return null;
            }
            object keyVal = rKey.GetValue("CurrentLanguage");
            rKey.Close();
            if (keyVal == null)
            {
                return null;
            }

            return keyVal.ToString();
        }
        #endregion

        #region SetCurrentLanguage
        /// <summary>
        /// Maps a three-letter language code to a culture and applies it to the calling thread. The
        /// code is compared upper-case, so "enu" matches "ENU". An unknown code leaves
        /// CurrentCulture as it was but still copies it into CurrentUICulture. A missing value
        /// changes nothing.
        /// </summary>
        private void SetCurrentLanguage()
        {
            string ret = GetCurrentLanguageSetting();
            if (ret != null)
            {
                ret = ret.ToUpper();
                if (ret.Equals("ENU"))
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-us");
                else if (ret.Equals("CHS"))
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-CN");
                else if (ret.Equals("CHT"))
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-TW");
                else if (ret.Equals("FRA"))
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
                else if (ret.Equals("DEU"))
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                else if (ret.Equals("ITA"))
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("it-IT");
                else if (ret.Equals("JPN"))
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("ja-JP");
                else if (ret.Equals("PTB"))
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
                else if (ret.Equals("ESP"))
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("es-ES");
                else if (ret.Equals("KOR"))
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("ko-KR");

                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            }
        }
        #endregion

        #region FormatXml
        /// <summary>
        /// Formats the xml document so it has indentions.
        /// </summary>
        /// <returns>A formatted stringBuilder representation of the objects settings data member.</returns>
        public StringBuilder FormatXml()
        {
			//create some memory
			StringBuilder str = new StringBuilder();

			//copy all of our nodes into some memory			

			StringWriter sw = new StringWriter(str);
			// The XmlTextWriter writes through a StringWriter that wraps str, so after the writer
			// is flushed and closed the indented text is in the StringBuilder that is returned.
			XmlTextWriter x = new XmlTextWriter(sw);
			x.Formatting = Formatting.Indented;
			// WriteTo writes the whole document, including the doctype node as well as the
			// Settings element.
			_settings.WriteTo(x);
			x.Flush();
			x.Close();
			return str;
		}
        #endregion

		#region IsComponentActive methods
		/// <summary>
		/// Write-only switches. Each one stores its flag at its ComponentType index in
		/// componentState, and EnableProducts later turns those flags into YES or NO entries.
		/// </summary>
		public bool TrustAgentActive		{set { componentState[(int)ComponentType.TrustAgent] = value; }}
		public bool XddActive				{set { componentState[(int)ComponentType.XDDAgent] = value; }}
        public bool SoftwareDistributionActive {set { componentState[(int)ComponentType.SoftwareDistribution] = value; }}
        public bool CustomDataFormsActive   {set { componentState[(int)ComponentType.CustomDataForms] = value; }}
        public bool RemoteControlActive     {set { componentState[(int)ComponentType.RemoteControl] = value; }}
        public bool ProfileMigrationActive  {set { componentState[(int)ComponentType.ProfileMigration] = value; }}
        public bool AntiVirusActive         {set { componentState[(int)ComponentType.AntiVirus] = value; }}
        /// <summary>
        /// Works like the other switches, but also logs every value it receives.
        /// </summary>
        public bool FirewallActive
        {
            set 
            {
                CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("ClientConfigPanelManager setting FirewallActive to: " + value.ToString());
                componentState[(int)ComponentType.Firewall] = value; 
            }
        }
        public bool EndpointSecurityActive { set { componentState[(int)ComponentType.EndpointSecurity] = value; } }
        public bool RTBaseActive            { set { componentState[(int)ComponentType.RTBase] = value; } }
        public bool RTPlusActive            { set { componentState[(int)ComponentType.RTPlus] = value; } }
        public bool RadiusActive            { set { componentState[(int)ComponentType.Radius] = value; } }

        /// <summary>
        /// ComponentType.None always counts as active. Any other type returns its stored flag,
        /// which is false unless a setter has set it.
        /// </summary>
        public bool IsComponentActive(ComponentType componentType)
		{
            if (ComponentType.None == componentType)
            {
                return true;
            }
			return componentState[(int)componentType];
		}
        public bool PowerManagementActive { set { componentState[(int)ComponentType.PowerManagement] = value; } }
        public bool HardwarePasswordManagerActive { set { componentState[(int)ComponentType.HardwarePasswordManager] = value; } }
        public bool DesktopManagerActive { set { componentState[(int)ComponentType.DesktopManager] = value; } }

        #endregion

        #region UpdateConfiguration
        /// <summary>
        /// Loads the existing row by idn, overwrites its fields with the current state of this
        /// manager, and saves it. Returns false only when the row can't be loaded. When
        /// CreateConfigFilesOnly is set, nothing is written and true is returned, so the file-only
        /// flow goes on.
        /// </summary>
        private bool UpdateConfiguration(int rowIdn)
        {
            CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("Entering ClientCfgPanelManager.UpdateConfiguration for " + _name);

            if (CreateConfigFilesOnly)
            {
                CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("UpdateConfiguration: CreateConfigFilesOnly was set to true, skipping SaveToDB...");
                return true;
            }

            // The indented XML text becomes the Settings column, which OnLoad later parses back
            // with LoadXml.
            StringBuilder newSettings = FormatXml();

            string fmtNewSettings = newSettings.ToString();

            _eConfig = (EClientConfig)EClientConfig.LoadFromDB(typeof(EClientConfig), DBLoadSaveLevel.No, rowIdn);
            if (_eConfig == null)
            {
                CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("ERROR: Failed to load Idn = {0}", rowIdn);
                return false;
            }
            CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("Successfully loaded Idn = {0}", rowIdn);

            _eConfig.Name = _name;
            _eConfig.Settings = fmtNewSettings;
            _eConfig.DefaultConfig = _default;
            _eConfig.OSType = _osType;
            _eConfig.OwnerID = OwnerID;
            _eConfig.RebuildConfigs = true;
            _eConfig.LocalSave = true;
            _eConfig.SaveToDB();

            return true;
        }
        #endregion

        #region CreateNewConfiguration
        /// <summary>
        /// Maps the same fields as UpdateConfiguration, but onto a new EClientConfig object instead
        /// of one loaded by idn, and saves that.
        /// </summary>
        private bool NewConfiguration()
        {
            CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("Entering ClientCfgPanelManager.NewConfiguration for " + _name);

            if (CreateConfigFilesOnly)
            {
                CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("NewConfiguration: CreateConfigFilesOnly was set to true, skipping SaveToDB...");
                return true;
            }

            StringBuilder newSettings = FormatXml();

            string fmtNewSettings = newSettings.ToString();

            _eConfig = new EClientConfig();
            _eConfig.Name = _name;
            _eConfig.Settings = fmtNewSettings;
            _eConfig.DefaultConfig = _default;
            _eConfig.OSType = _osType;
            _eConfig.OwnerID = OwnerID;
            _eConfig.RebuildConfigs = true;
            _eConfig.LocalSave = true;
            _eConfig.SaveToDB();

            return true;
        }
        #endregion

        #region Delete
        public static bool Delete(string name)
        {
            return RemoteAdmin.Delete(name);
        }

        /// <summary>
        /// Deletes the ini file and it's corrisponding record from the database.
        /// </summary>
        /// <param name="configurationName">The name of the configuration to delete.</param>
        public static bool DeleteConfiguration(string configurationName)
        {
            // Removes the row first, then the files. Returns false only when the database step
            // throws. DeleteConfigurationFiles handles its own errors, and its result does not
            // change the return value.
            try
            {
                CyviViaDatabase database = CyviViaDatabase.Get();
                database.ExecuteNonQueryP("DELETE FROM ClientConfig WHERE Name = ?", configurationName);
                DeleteConfigurationFiles(configurationName);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception deleting a record from ClietnConfig table " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes the files in a fixed order inside one try block. A missing file is not an error
        /// for File.Delete. Any exception, such as a locked file or a missing directory, stops the
        /// remaining deletes and returns false.
        /// </summary>
        public static bool DeleteConfigurationFiles(string name)
        {
            try
            {
                // The .ini, .msi and .sh paths go through LDLogonDir and follow its override. The
                // Mac, 802.1x and portal paths use GetLdlogonPath directly.
                File.Delete(Path.Combine(LDLogonDir, name + ".ini"));
                DeleteConfigurationFilesWindows(name);
                DeleteConfigurationFilesMac(name);
                DeleteConfigurationFilesLinux(name);
                DeleteConfigurationFiles8021x(name);
                DeleteConfigurationFilesPortal(name);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception deleting configuration " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Used to delete Windows configuration files on disk.
        /// </summary>
        /// <param name="name">configuration name</param>
        private static void DeleteConfigurationFilesWindows(string name)
        {
            File.Delete(Path.Combine(LDLogonDir, name + ".msi"));
        }

        /// <summary>
        /// Used to delete Mac configuration files on disk.
        /// </summary>
        /// <param name="name">configuration name</param>
        private static void DeleteConfigurationFilesMac(string name)
        {
            // Mac files live in a mac subfolder. For the name X it removes X.ini, X.mpkg.zip and
            // X.pkg.zip there.
            String ldLogonDir = Path.Combine(GetLdlogonPath(), "mac");
            String coreDir = Path.Combine(ldLogonDir, name);
            File.Delete(coreDir + ".ini");
            File.Delete(coreDir + ".mpkg.zip");
            File.Delete(coreDir + ".pkg.zip");
        }

        /// <summary>
        /// Used to delete Linux configuration files on disk.
        /// </summary>
        /// <param name="name">configuration name</param>
        private static void DeleteConfigurationFilesLinux(string name)
        {
            File.Delete(Path.Combine(LDLogonDir, name + ".sh"));
        }

        private static void DeleteConfigurationFiles8021x(string name)
        {
            // The name comes after a fixed prefix and a space. For example, the name Lab gives
            // AgentBehaviors\Lta8021x Lab.xml.
            File.Delete(Path.Combine(GetLdlogonPath(), @"AgentBehaviors\Lta8021x " + name + ".xml"));
        }

        private static void DeleteConfigurationFilesPortal(string name)
        {
            // The portal XML is removed both from the logon root and from its AgentBehaviors
            // folder.
            File.Delete(Path.Combine(GetLdlogonPath(), @"PortalConfig " + name + ".xml"));
            File.Delete(Path.Combine(GetLdlogonPath(), @"AgentBehaviors\PortalConfig " + name + ".xml"));
        }


        #endregion

        #region IsConfigurationScheduled
        public static bool IsConfigurationScheduled(int configIdn)
        {
            bool bRet = true; // if something fails, return true to be safe (prevent deletion)
            // Tasks refer to a configuration as "AgentConfig " followed by its idn, so idn 12 is
            // looked up as "AgentConfig 12". A count of zero gives false; any exception keeps the
            // starting value of true.
            String sCfgName = String.Format("AgentConfig {0}", configIdn);

            try
            {
                CyviViaDatabase database = CyviViaDatabase.Get();
                int count = database.ExecuteScalarP("select count(LD_TASK_CONFIG_IDN) from LD_TASK_CONFIG where CFG_NAME = ?", sCfgName);
                bRet = (count > 0);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception determining if configuration is scheduled " + ex.Message);
            }
            return bRet;
        }
        #endregion
        
            #region Rename
        /// <summary>
        /// Checks the new name first; when the check fails it returns false and changes nothing.
        /// Otherwise it moves the XDD config file, then saves the new name. An empty or null result
        /// from SaveToDB is treated as a name clash. showui only controls whether the message boxes
        /// appear.
        /// </summary>
        public static bool Rename(string newname, EClientConfig config, bool showui)
        {
            bool ret = false;

            if (!IsNameValid(newname))
            {
                if (showui == true)
                    InvalidNameMessage();

                return ret;
            }

            // The XDD file is moved before the database save. Its result is not checked, so a
            // missing old file does not block the rename.
            RenameXDDConfigFile(config.Name, newname);
            config.Name = newname;
            config.RebuildConfigs = true;
            ret = !String.IsNullOrEmpty(config.SaveToDB());

            if (ret == false)
            {
                if (showui == true)
                    NameAlreadyExistsMessage();
            }
            return ret;
        }

        /// <summary>
        /// The core's rename (013's AgentConfig.asmx calls it by this name): the configuration stored
        /// under oldname takes newname; false when there is none.
        /// </summary>
        public static bool RenameConfiguration(string newname, string oldname, bool showui)
        {
            int idn = GetConfigurationIdnFromName(oldname);
            return idn > 0 && Rename(newname, (EClientConfig)Exportable.LoadFromDB(typeof(EClientConfig), idn), showui);
        }

        /// <summary>
        /// Copies with overwrite and then deletes the original, so an existing file with the new
        /// name is replaced. Any exception, including a missing source file, returns false.
        /// </summary>
        private static bool RenameXDDConfigFile(string oldName, string newName)
        {
            try
            {
                string oldPath = System.IO.Path.Combine(DB.LDLogonPath, string.Format(@"xddconfigfiles\{0}.xml", oldName));
                string newPath = System.IO.Path.Combine(DB.LDLogonPath, string.Format(@"xddconfigfiles\{0}.xml", newName));
                System.IO.File.Copy(oldPath, newPath, true);
                System.IO.File.Delete(oldPath);
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        #endregion
        #region SetDefaultConfiguration
        /// <summary>
        /// Both helpers compare the raw int against the int value of an OSType member.
        /// </summary>
        private static bool IsWindowsType(int osType)
        {
            return (int)OSType.Windows == osType;
        }

        private static bool IsServerType(int osType)
        {
            return (int)OSType.DALSALOR_SERVER_CONSOLE == osType;
        }

        /// <summary>
        /// Uses only the first row that matches both name and OS type, and returns false when there
        /// is none. DefaultConfig is raised to 1 only when it is zero or below. A row that is
        /// already the default returns true without being saved.
        /// </summary>
        public static bool SetDefaultConfiguration(string name, bool setDefault, OSType osType)
        {
            List<Exportable> configs = Exportable.LoadFromDBByFilter(typeof(EClientConfig),
                DBLoadSaveLevel.Yes, "Name = ? AND OSType = ?", name, (int)osType);

            if (configs.Count == 0)
            {
                RollingLog.Log("SetDefaultConfiguration error: can't find {0}, ostype {1}", name, osType);
                return false;
            }

            EClientConfig config = configs[0] as EClientConfig;
            if (config.DefaultConfig <= 0)
            {
                config.DefaultConfig = 1;
                return (!String.IsNullOrEmpty(config.SaveToDB(DBLoadSaveLevel.Yes)));
            }
            return true;
        }

        /// <summary>
        /// Opens the local machine registry of the core server remotely. Returns true only when the
        /// product's value under the Setup\Products key reads as the string "1". Any failure, such
        /// as an unreachable registry or a missing key, is logged and gives false.
        /// </summary>
        private static bool ProductIsInstalled(string product)
        {
            bool bRet = false;
            try
            {
                using (RegistryKey hklm = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, GetCoreInfo.csGetCoreserverName()))
                {
                    using (RegistryKey key = hklm.OpenSubKey(@"Software\CyviVia\CyviViaSoftware\Setup\Products"))
                    {
                        object value = key.GetValue(product);
                        if (value != null && value.ToString() == "1")
                        {
                            bRet = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CyviVia.ManagementSuite.Diagnostics.RollingLog.Log(e.Message);
            }
            return bRet;
        }

        #endregion
        #region GetConfigurations

        /// <summary>
        /// A null name means all configurations.
        /// </summary>
        public static Hashtable GetConfigurations()
        {
            return GetConfigurations(null);
        }

        /// <summary>
        /// Returns a table with configuration names as keys and EClientConfig objects as values, or
        /// null when anything throws. Callers must therefore tell null (an error) apart from an
        /// empty table (no rows). Hashtable.Add throws on a repeated name, which also ends in null.
        /// A given name is trimmed before the lookup.
        /// </summary>
        public static Hashtable GetConfigurations(string configurationName)
        {
            Hashtable configurations = new Hashtable();
            try
            {
                ClientConfigPanelObject.IsLicensePatchOnly();
                List<Exportable> configs;
                if (String.IsNullOrEmpty(configurationName))
                    configs = Exportable.EnumerateInDB(typeof(EClientConfig));
                else
                    configs = Exportable.LoadFromDBByColumn(typeof(EClientConfig), "Name", configurationName.Trim());

                foreach (EClientConfig config in configs)
                {
                    configurations.Add(config.Name, config);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("GetConfigurations failed: " + e.ToString());
                return null;
            }
            return configurations;
        }

        public static EClientConfig GetDefaultConfiguration(OSType osType)
        {
            return EClientConfig.GetDefaultConfiguration(osType);
        }

        /// <summary>
        /// Returns an empty string when the idn has no row, when Name is DB null, and when the
        /// lookup throws.
        /// </summary>
        public static string GetConfigurationName(int idn)
        {
            string result = "";
            try
            {
                CyviViaDatabase database = CyviViaDatabase.Get();
                DataRow row = database.ExecuteRowP("select Name from ClientConfig where ClientConfig_idn = ?", idn);
                if (row != null)
                {
                    result = !Convert.IsDBNull(row["Name"]) ? row["Name"].ToString() : "";
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception retrieving configuration Name " + e.Message);
            }

            return result;
        }

        /// <summary>
        /// Certain programs (DCFReader) need us to return the file path that is used during RD installation for a
        /// particular configuration
        /// </summary>
        /// <param name="idn">Idn of the configuration</param>
        /// <returns>a fully qualified file path on the core machine which may or may not exist.</returns>
        public static string GetConfigurationTargetDir(int idn)
        {
            string result = "";
            try
            {
                _mut.WaitOne();
                CyviViaDatabase database = CyviViaDatabase.Get();
                DataRow row = database.ExecuteRowP("select Settings from ClientConfig where ClientConfig_idn = ?", idn);
                if (row != null)
                {
                    // DataRow column lookup ignores case, so "settings" finds the Settings column.
                    // The text is loaded into a StartDataObject used only here, so TargetDir is
                    // read the same way the panels load it. Unparsable XML is logged and gives an
                    // empty string.
                    string settingsXml = row["settings"].ToString().Trim();
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(settingsXml);
                    StartDataObject startDataObject = new StartDataObject();
                    startDataObject.OnLoad(xmlDoc);
                    result = startDataObject.TargetDir;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception retrieving configuration Name " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }

            return result;
        }

        /// <summary>
        /// Returns -1 when there is no row, when the idn is DB null, or when the query throws.
        /// </summary>
        public static int GetConfigurationIdnFromName(string name)
        {
            int result = -1;
            try
            {
                CyviViaDatabase database = CyviViaDatabase.Get();
                DataRow row = database.ExecuteRowP("select ClientConfig_idn from ClientConfig where name = ?", name);
                if (row != null)
                {
                    result = !Convert.IsDBNull(row["ClientConfig_idn"]) ? Convert.ToInt32(row["ClientConfig_idn"]) : -1;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception retrieving configurations " + e.Message);
            }
            return result;
        }

        /// <summary>
        /// True only for a row whose DefaultConfig is above zero. No row, a null value or an error
        /// all give false.
        /// </summary>
        public static bool IsConfigurationNameDefault(string name)
        {
            bool result = false;
            try
            {
                CyviViaDatabase database = CyviViaDatabase.Get();
                DataRow row = database.ExecuteRowP("select DefaultConfig from ClientConfig where name = ?", name);
                if (row != null)
                {
                    result = !Convert.IsDBNull(row["DefaultConfig"]) ? (Convert.ToInt32(row["DefaultConfig"]) > 0) : false;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception retrieving configurations " + e.Message);
            }
            return result;
        }
        #endregion
    
        #region AddCertificatesToIniFile
        /// <summary>
        /// For every attribute of each Certificates child under Agent_AuthenticationSettings,
        /// writes a FILE entry in Common Base Agent Files and a matching rainstall EXEC entry in
        /// Common Base Agent Post Copy. Both use one counter. Example: two attributes with the
        /// values A and B give FILE10000=A and EXEC10000 for A, then FILE10001=B and EXEC10001 for
        /// B.
        /// </summary>
        protected void AddCertificatesToIniFile(string file)
        {
            int certNum = RESERVED_TRUSTED_CERT_NUMBER;
            XmlNodeList nodes = settings.GetElementsByTagName("Agent_AuthenticationSettings");
            foreach (XmlNode node in nodes)
            {
                INIParser parser = new INIParser(file, "Common Base Agent Files");
                for (int idx = 0; idx < node.ChildNodes.Count; idx++)
                {
                    if (node.ChildNodes[idx].Name.Equals("Certificates"))
                    {
                        foreach (XmlAttribute attribute in node.ChildNodes[idx].Attributes)
                        {
                            parser.SectionName = "Common Base Agent Files";
                            parser.csWritePrivateProfileString(string.Format("FILE{0}", certNum), attribute.Value);

                            parser.SectionName = "Common Base Agent Post Copy";
                            // The counter is increased here and not on the FILE line, so the FILE
                            // and EXEC keys for one attribute share a number.
                            parser.csWritePrivateProfileString(string.Format("EXEC{0}", certNum++),
                                string.Format(@"%DEST%\rainstall.exe, /cert={0}, INSTALLONLY", attribute.Value));
                        }
                    }
                }
            }
        }
        #endregion
        #region AddArlsToIniFile
        /// <summary>
        /// Every attribute of every ApplicationRepairListsSettings element becomes a FILE entry in
        /// Application Healing Files, counting up from RESERVED_ARLS_NUMBER. Only the attribute
        /// values are written; their names are ignored.
        /// </summary>
        protected void AddArlsToIniFile(string file)
        {
            int arlNum = RESERVED_ARLS_NUMBER;
            XmlNodeList nodes = settings.GetElementsByTagName("ApplicationRepairListsSettings");
            foreach (XmlNode node in nodes)
            {
                INIParser parser = new INIParser(file, "Application Healing Files");
                    
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    parser.SectionName = "Application Healing Files";
                    parser.csWritePrivateProfileString(string.Format("FILE{0}", arlNum++), attribute.Value);
                }
            }
        }
        #endregion

        #region SetCoreServer
        /// <summary>
        /// Looks only at the first Agent_AuthenticationSettings element. When it has a CoreName
        /// attribute, that name is written as the data of the REG0 registry entry in Common Pre
        /// Copy. Without the element or the attribute, the INI is left unchanged.
        /// </summary>
        protected void SetCoreServer(string file)
        {
            //Set CoreServer reg key
            XmlNodeList nodes = settings.GetElementsByTagName("Agent_AuthenticationSettings");
            if (nodes != null && nodes.Count > 0)
            {
                XmlAttributeCollection nodeAttributes = nodes.Item(0).Attributes;
                XmlNode attribNode = nodeAttributes.GetNamedItem("CoreName");
                if (attribNode != null)
                {
                    INIParser parser = new INIParser(file, "Common Pre Copy");
                    parser.csWritePrivateProfileString("REG0", string.Format("HKEY_LOCAL_MACHINE, SOFTWARE\\Intel\\CyviVia\\LDWM\\CoreServer, {0}, , REG_SZ, DONOTDELETE", attribNode.Value));
                }
            }                                
        }
        #endregion
        #region SetAgentWatcherIni
        /// <summary>
        /// Adds FILE100 to Watcher Files only when iniPath and iniName are both non-empty and the
        /// iniPath file exists under the logon directory. For example, iniPath watch\a.ini and
        /// iniName b.ini give "watch\a.ini,%DEST%\b.ini".
        /// </summary>
        protected void SetAgentWatcherIni(string file)
        {
            //Set watcher files
            XmlNodeList nodes = settings.GetElementsByTagName("AgentWatcher");
            if (nodes != null && nodes.Count > 0)
            {
                XmlAttributeCollection nodeAttributes = nodes.Item(0).Attributes;
                XmlNode iniPathAttr = nodeAttributes.GetNamedItem("iniPath");
                XmlNode iniNameAttr = nodeAttributes.GetNamedItem("iniName");

                if (iniPathAttr != null && iniPathAttr.Value != "" && iniNameAttr != null && iniNameAttr.Value != "" && 
                    File.Exists(Path.Combine(GetLdlogonPath(), iniPathAttr.Value)))
                {
                    INIParser parser = new INIParser(file, "Watcher Files");
                    parser.csWritePrivateProfileString("FILE100", iniPathAttr.Value + ",%DEST%\\" + iniNameAttr.Value);
                }
            }
        }
        #endregion

        #region SetWindowsFirewall
        /// <summary>
        /// The firewall data object writes its own entries into the same temporary INI.
        /// </summary>
        protected void SetWindowsFirewall(string file)
        {
            firewallDataObject.SetSettings(file);
        }
        #endregion

        #region InstallRCDrivers
        /// <summary>
        /// Picks one (WINNT)EXEC1 command from the first RC_Indicator element. Mirror and blank
        /// drivers both "true" runs setupmirror with no switches; mirror alone adds /noblanker. A
        /// mirror flag that is missing or not "true" writes the /u command instead. The comparison
        /// is case-sensitive, so "True" counts as off.
        /// </summary>
        protected void InstallRCDrivers(string file)
        {
            //Set Remote Control Mirror Driver and Blanker driver
            XmlNodeList nodes = settings.GetElementsByTagName("RC_Indicator");
            if (nodes != null && nodes.Count > 0)
            {
                XmlAttributeCollection nodeAttributes = nodes.Item(0).Attributes;
                XmlNode mdNode = nodeAttributes.GetNamedItem("InstallMirrorDriver");
                XmlNode bgNode = nodeAttributes.GetNamedItem("InstallBlankDriver");

                INIParser parser = new INIParser(file, "Remote Control Post Copy");

                if (mdNode != null && mdNode.Value == "true")
                {
                    if (bgNode != null && bgNode.Value == "true")
                    {
                        parser.csWritePrivateProfileString("(WINNT)EXEC1", string.Format(@"%DEST%\setupmirror.exe"));
                    }
                    else
                    {
                        parser.csWritePrivateProfileString("(WINNT)EXEC1", string.Format(@"%DEST%\setupmirror.exe, /noblanker, INSTALLONLY"));
                    }
                }
                else
                {
                    parser.csWritePrivateProfileString("(WINNT)EXEC1", string.Format(@"%DEST%\setupmirror.exe, /u, INSTALLONLY"));
                }
            }
        }
        #endregion

        #region AddCustomDataFormsToIniFile
        /// <summary>
        /// Form files are added only when at least one CustomDataForm element has updateMethod
        /// "manual". Then every attribute value of each CustomFormSent element is turned into a
        /// file name through GetCoreInfo and written as a FILE entry. Values that give null are
        /// skipped and don't use up a number.
        /// </summary>
        protected void AddCustomDataFormsToIniFile(string file)
        {
            int cdfNum = RESERVED_FORM_FILE_NUMBER;
            XmlNodeList nodes = settings.GetElementsByTagName("CustomDataForm");
            bool manualDCF = false;
            foreach (XmlNode node in nodes)
            {
                XmlAttribute nodeAttributes = (XmlAttribute)node.Attributes.GetNamedItem("updateMethod");
                if (nodeAttributes != null && nodeAttributes.Value.Equals("manual"))
                {
                    manualDCF = true;
                    break;
                }
            }

            if (manualDCF)
            {
                nodes = settings.GetElementsByTagName("CustomFormSent");
                foreach (XmlNode node in nodes)
                {
                    INIParser parser = new INIParser(file, "Data Collection Forms Files");
                    foreach (XmlAttribute attribute in node.Attributes)
                    {
                        GetCoreInfo gci = new GetCoreInfo();
                        string fileName = gci.GetCustomDataFileName(attribute.Value);
                        if (fileName != null)
                        {
                            parser.SectionName = "Data Collection Forms Files";
                            parser.csWritePrivateProfileString(string.Format("FILE{0}", cdfNum++), fileName);
                        }
                    }
                }
            }
        }
        #endregion

		#region WriteExistingIni(INIParser parser, string key)
		/// <summary>
		/// Writes the value only when the key currently reads back as something other than an empty
		/// string. A key that reads as empty is left untouched.
		/// </summary>
		public static void WriteExistingIni(INIParser parser, string key, string value)
		{
		    if (String.Empty != parser.csGetPrivateProfileString(key))
		    {
		        parser.csWritePrivateProfileString(key, value);
		    }
		}
		#endregion
		#region EnableProducts
		/// <summary>
		/// Fills the Products section with entries made of YES or NO from componentState followed
		/// by a display label. Keys without a licence check go through WriteExistingIni, so they
		/// only change keys the template already has. Licensed products (LTA, LAV, ES, RS, PWM,
		/// HPM) are written outright when their check passes, so they appear even if the template
		/// lacks them. The method also passes state to other data objects and may append the
		/// watcher to Component Order.
		/// </summary>
		public void EnableProducts(string file)
		{
            ClientConfigDataObject clientConfigDataObject = new ClientConfigDataObject();
			INIParser parser = new INIParser(file, "Products");

			//The order here doesn't matter.  The core server is the one that
			//will determine the percentages of each product and the order they appear.
			WriteExistingIni(parser, "RC",  String.Format("{0}, Remote Control", IsComponentActive(ComponentType.RemoteControl) ? "YES" : "NO"));

            if (IsComponentActive(ComponentType.SoftwareDistribution))
            {
                WriteExistingIni(parser, "ESD", String.Format("{0}, Enhanced Software Distribution", "YES"));
                // Besides the INI key, the software distribution state is copied into
                // apmLocalSchedulerDataObject.
                apmLocalSchedulerDataObject.SoftwareDistributionEnabled = true;
            }
            else
            {
                WriteExistingIni(parser, "ESD", String.Format("{0}, Enhanced Software Distribution", "NO"));
                apmLocalSchedulerDataObject.SoftwareDistributionEnabled = false;
            }

            // AH is removed whatever the template holds.
            parser.csDeletePrivateProfileString("AH");
            WriteExistingIni(parser, "DCF", String.Format("{0}, Data Collection Forms", IsComponentActive(ComponentType.CustomDataForms) ? "YES" : "NO"));
            WriteExistingIni(parser, "EMT", String.Format("{0}, Enable Migration Tasks", IsComponentActive(ComponentType.ProfileMigration) ? "YES" : "NO"));
            if (clientConfigDataObject.IsTrustedAgentLicensed())
            {
                parser.csWritePrivateProfileString("LTA", String.Format("{0}, CyviVia Trust Agent", IsComponentActive(ComponentType.TrustAgent) ? "YES" : "NO"));

                // This EAP entry is YES or NO from LtaEap. The 802.1x block further down can
                // overwrite it with "Yes".
                if (lta8021xDataObject.Has802_1xSupport == LTA_802_1x_Status.CORE_802_1X_ENABLED)
                {
                    parser.csWritePrivateProfileString("EAP", String.Format("{0}, CyviVia 802.1x Support", lta8021xDataObject.LtaEap ? "YES" : "NO"));
                }
            }
            if (clientConfigDataObject.IsAntivirusLicensed())
            {
                parser.csWritePrivateProfileString("LAV", String.Format("{0}, CyviVia Antivirus", IsComponentActive(ComponentType.AntiVirus) ? "YES" : "NO"));
                // The antivirus and connection-control data objects write their own INI entries
                // only when their licence check passes.
                antiVirusDataObject.SetSettings(file);
            }
            if (clientConfigDataObject.IsHIPSLicensed() || clientConfigDataObject.IsCyviViaFirewallLicensed() || clientConfigDataObject.IsDeviceControlLicensed())
            {
                parser.csWritePrivateProfileString("ES", String.Format("{0}, Endpoint Security", IsComponentActive(ComponentType.EndpointSecurity) ? "YES" : "NO"));
                connControlDataObject.SetSettings(file);
            }
            if (clientConfigDataObject.IsLicensePatchOnly())
            {
                parser.csWritePrivateProfileString("RS", String.Format("{0}, Radius Server", IsComponentActive(ComponentType.Radius) ? "YES" : "NO"));
            }

            WriteExistingIni(parser, "XDD", String.Format("{0}, CyviVia Extended UDD", IsComponentActive(ComponentType.XDDAgent) ? "YES" : "NO"));
            WriteExistingIni(parser, "MON", String.Format("{0}, Monitor", IsComponentActive(ComponentType.RTBase) ? "YES" : "NO"));
            WriteExistingIni(parser, "SVM", String.Format("{0}, Server Monitor", IsComponentActive(ComponentType.RTPlus) ? "YES" : "NO"));

            if (agentWatcherDataObject.bUseWatcher)
            {
                if (agentWatcherDataObject.IsSecurityManagementLicensed() ||
                    agentWatcherDataObject.IsSecuritySuiteLicensed())
                {
                    //Make sure CYVIVIA Agent Watcher is installed last so that it doesn't monitor
                    //watcher and security suite components
                    ArrayList watcherSection = new ArrayList();
                    // hasWatcher stays true only when no Component Order entry contains "Watcher",
                    // meaning the watcher still has to be added. So it is appended at most once.
                    bool hasWatcher = true;
                    INIParser orderParser = new INIParser(file, "Component Order");
                    watcherSection = orderParser.csGetPrivateProfileSection();
                    foreach (string value in watcherSection)
                    {
                        if (value.IndexOf("Watcher") >= 0)
                        {
                            hasWatcher = false;
                            break;
                        }
                    }
                    if (hasWatcher)
                    {
                        // The key number is the highest key number plus one; for example, entries
                        // up to (WINNT)C5 give (WINNT)C6.
                        orderParser.csWritePrivateProfileStringWithMaxKey("(WINNT)", "Watcher");
                    }
                }
            }
           
            //Insert Power Management only for Power Management licensed customers
            if (clientConfigDataObject.IsPowerManagementLicensed())
            {
                parser.csWritePrivateProfileString("PWM", String.Format("{0}, CyviVia Power Management", IsComponentActive(ComponentType.PowerManagement) ? "YES" : "NO"));
            }

            //Insert Hardware Password Manager only for Hardware Password Manager licensed customers
            if (clientConfigDataObject.IsHardwarePasswordManagerLicensed())
            {
                parser.csWritePrivateProfileString("HPM", String.Format("{0}, Hardware Password Manager", IsComponentActive(ComponentType.HardwarePasswordManager) ? "YES" : "NO"));
            }

            WriteExistingIni(parser, "DTM", String.Format("{0}, CyviVia Desktop Manager", IsComponentActive(ComponentType.DesktopManager) ? "YES" : "NO"));
            INIParser parser_section = new INIParser(file, "Component Order");

            // When the core has 802.1x enabled and LtaEap is on, EAP is set to Yes and the 802.1x
            // component is added to Component Order, whatever the Trust Agent licence check above
            // returned.
            if (lta8021xDataObject.Has802_1xSupport == LTA_802_1x_Status.CORE_802_1X_ENABLED && lta8021xDataObject.LtaEap)
            {
                parser.csWritePrivateProfileString("EAP", "Yes, CyviVia 802.1x Support");
                parser_section.csWritePrivateProfileStringWithMaxKey("(W2K, XP, VISTA)", "CyviVia 802.1x Support");

                //Add the trusted peap cert file name to the config ini. The agent will download the cert from the portal each
                //time the peap authentication takes place. 
                if (lta8021xDataObject.EapType == 25 && lta8021xDataObject.PeapTrustedCertFileName.Length > 0)
                {
                    INIParser filesParser = new INIParser(file, "CyviVia 802.1x Support Files");
                    ArrayList filesSection = filesParser.csGetPrivateProfileSection();
                    // The new key number is the highest FILE number of the section plus one;
                    // FILE1 and FILE3 give FILE4.
                    int maxFile = 0;
                    foreach (string entry in filesSection)
                    {
                        int number;
                        if (int.TryParse(entry.Split('=')[0].ToUpper().Replace("FILE", ""), out number) && number > maxFile)
                            maxFile = number;
                    }
                    string key = string.Format("FILE{0}", (maxFile + 1));
                    filesParser.csWritePrivateProfileString(key, lta8021xDataObject.PeapTrustedCertFileName);
                }
            }
            //Insert Power Management only for Power Management licensed customers
            if (clientConfigDataObject.IsPowerManagementLicensed())
            {
                parser.csWritePrivateProfileString("PWM", String.Format("{0}, CyviVia Power Management", IsComponentActive(ComponentType.PowerManagement) ? "YES" : "NO"));
            }
        }
		#endregion

        #region RunMergeIni
        //Call mergeini.exe to patch the cba8inst.ini file
        internal bool RunMergeIni(string dstFile, string srcFile)
        {
            // Runs mergeini.exe from the setup directory with both paths quoted and waits, with no
            // timeout, for it to exit. True means the process started and exited; the exit code is
            // not read. A failed start or an exception gives false.
            bool bRet = false;

            try
            {
                Process proc = new Process();
                proc.StartInfo.FileName = Path.Combine(DB.SetupPath, "mergeini.exe");
                proc.StartInfo.Arguments = String.Format("\"{0}\" \"{1}\"", dstFile, srcFile);

                if (proc.Start() == true)
                {
                    proc.WaitForExit();
                    bRet = true;
                }
            }
            catch (Exception e)
            {
                CyviVia.ManagementSuite.Diagnostics.RollingLog.Log(e.Message);
            }
            return bRet;
        }
        #endregion

        #region SetRebootOptions
        /// <summary>
        /// RebootSetting is written as its enum number (0, 1 or 2) and RebootTimeout in seconds,
        /// both to the Common section.
        /// </summary>
        private void SetRebootOptions(string file)
        {
            INIParser parser = new INIParser(file, "Common");
            parser.csWritePrivateProfileString("RebootSetting", ((int)RebootSetting).ToString());
            parser.csWritePrivateProfileString("RebootTimeout", RebootTimeout.ToString());
        }
        #endregion
        #region AddConfiguration
        /// <summary>
        /// Chooses between update and insert by looking up the name. A row with this name but a
        /// different idn is a clash and shows a message. An Idn above zero updates that row.
        /// Otherwise a new row is created. Example: with Idn -1 and no row named X, existingIdn is
        /// 0, so NewConfiguration runs. Any failure shows a message box when a main form exists.
        /// </summary>
        protected bool AddConfiguration()
        {
            CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("Entering ClientCfgPanelManager.AddConfiguration");

            bool ret = false;
            try
            {
                CyviViaDatabase database = CyviViaDatabase.Get();
                // The second argument is the value returned when no row matches, so 0 means the
                // name is free.
                int existingIdn = database.ExecuteScalarP("select ClientConfig_Idn from ClientConfig where Name = ?", 0, _name);
                if (existingIdn != 0 && Idn != existingIdn)          // another config already exists using this name
                {
                    NameAlreadyExistsMessage();
                    return false;
                }
                else if (Idn > 0)                                       // we are updating an existing config?
                {
                    CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("updating a configuration for Idn = {0}", Idn);
                    ret = UpdateConfiguration(Idn);
                }
                else
                {            
                    CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("creating a new configuration.");
                    ret = NewConfiguration();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception saving configuration in database: " + e.Message);
                ret = false;
            }

            if (!ret)
            {
                if (Global.MainForm != null)
                {
                    MessageBox.Show(resources.GetString("FailedToSaveConfig"), resources.GetString("Title"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// Reads DisableLdapGroupEnumeration from every SWD element, keeps the last value found,
        /// defaults to "1", and writes the result as the REG54 DWORD entry in Common Base Agent
        /// Post Copy.
        /// </summary>
        public void SetDisabelLdapGroup(string file)
        {
            INIParser parser = new INIParser(file, "Common Base Agent Post Copy");
            XmlNodeList nodes = settings.GetElementsByTagName("SWD");
            string enabled = "1";
            foreach (XmlNode node in nodes)
            {
                XmlAttribute nodeAttributes = (XmlAttribute)node.Attributes.GetNamedItem("DisableLdapGroupEnumeration");
                if (nodeAttributes != null)
                    enabled = nodeAttributes.Value;
            }
            parser.csWritePrivateProfileString("REG54", String.Format("HKEY_LOCAL_MACHINE, SOFTWARE\\CyviVia\\ManagementSuite\\WinClient\\DisableLdapGroupEnumeration, {0}, , REG_DWORD", enabled));
        }

        #region Create configuration file
        /// <returns>True if config file is created</returns>
        public bool CreateIni()
        {
            bool retVal = false;
            string tmpIni = null;
            try
            {
                // The template ntstacfg.ini is copied to a temp file, and each helper edits that
                // copy in the order below. Only the finished copy is copied over <name>.ini, so an
                // exception partway through leaves any earlier <name>.ini as it was.
                string coreIni = Path.Combine(GetLdlogonPath(), "ntstacfg.ini");
                string configFile = Path.Combine(GetLdlogonPath(), _name + ".ini");

                tmpIni = Path.GetTempFileName();
                File.Copy(coreIni, tmpIni, true);
                AddCertificatesToIniFile(tmpIni);
                AddArlsToIniFile(tmpIni);
                AddCustomDataFormsToIniFile(tmpIni);
                EnableProducts(tmpIni);
                SetRebootOptions(tmpIni);
                InstallRCDrivers(tmpIni);
                SetCoreServer(tmpIni);
                SetAgentWatcherIni(tmpIni);
                SetWindowsFirewall(tmpIni);
                SetDisabelLdapGroup(tmpIni);

                INIParser parser = new INIParser(tmpIni, "Common Files");
                // These entries tie the INI to <name>.msi: the MSI file is copied, installed
                // quietly after the copy, and uninstalled quietly before a copy, with reboot
                // suppressed each time. For the name Lab, FILE100 is Lab.msi.
                parser.csWritePrivateProfileString("FILE100", string.Format("{0}.msi", _name));
                parser.SectionName = "Common Base Agent Post Copy";
                parser.csWritePrivateProfileString("EXEC100", string.Format("msiexec, /i \"%DEST%\\{0}.msi\" /q REBOOT=ReallySuppress, INSTALLONLY", _name));
                parser.SectionName = "Common Pre Copy";
                parser.csWritePrivateProfileString("EXEC100", string.Format("msiexec, /x \"%DEST%\\{0}.msi\" /q REBOOT=ReallySuppress, DELETEONLY", _name));
                parser.SectionName = "WSCFG32";
                // The date is written as the year, then a zero-padded month and day, separated by
                // slashes.
                parser.csWritePrivateProfileString("Configured On", string.Format("{0}/{1:D2}/{2:D2}", DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day));

                File.Copy(tmpIni, configFile, true);

                retVal = true;
            }
            catch (Exception e)
            {
                CyviVia.ManagementSuite.Diagnostics.RollingLog.Log(e.Message);
                Trace.WriteLine("Exception creating new configuration ini file: " + e.Message);
                retVal = false;
            }
            finally
            {
                try
                {
                    if (tmpIni != null)
                        File.Delete(tmpIni);
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Exception deleting temporary ini file: " + e.Message);
                }
            }
            return retVal;
        }
        #endregion
        #region GetIniFilePath
        /// <summary>
        /// Returns an empty string when there is no row or the query fails; otherwise
        /// &lt;Name&gt;.ini under LDLogonDir. The file itself may not exist.
        /// </summary>
        public static string GetIniFilePath(int idn)
        {
            string filePath = string.Empty;
            try
            {
                CyviViaDatabase database = CyviViaDatabase.Get();
                DataRow row = database.ExecuteRowP("select Name from ClientConfig where ClientConfig_idn = ?", idn);
                if (row != null)
                {
                    filePath = Path.Combine(LDLogonDir, row["Name"].ToString() + ".ini");
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception retrieving configurations " + e.Message);
            }

            return filePath;
        }

        public static string GetIniFilePath(string name)
        {
            return Path.Combine(LDLogonDir, name + ".ini");
        }
        #endregion

        #region IsNameValid
        /// <summary>
        /// Characters that Windows file names can't contain, plus the single quote. A configuration
        /// name becomes a file name such as &lt;name&gt;.ini or &lt;name&gt;.msi.
        /// </summary>
        private static char[] IllegalChars = { '/', @"\".ToCharArray()[0], ':', '*', '?', '"', '<', '>', '|', @"'".ToCharArray()[0] };
        /// <summary>
        /// Compared case-insensitively, so "NTSTACFG" is rejected too. ntstacfg is the template
        /// CreateIni copies from, so a configuration with that name would write over it.
        /// </summary>
        private static string[] IllegalNames = { "ntstacfg", "DefaultClient", "ldcustom", "ldscnhlp", "ldappl", "ldappl3", "cba8inst", "ldclient", "LDWMCFG", "SDPKGB32"};

        /// <summary>
        /// Rejects null, empty, any illegal character, or a reserved name. OnOk trims the name
        /// before calling, so a name of only spaces becomes empty and is rejected there. Rename
        /// passes its name as given.
        /// </summary>
        protected static bool IsNameValid(string name)
        {
            if (name == null || "" == name || -1 != name.IndexOfAny(ClientCfgPanelManager.IllegalChars))
            {
                return false;
            }

            foreach (string item in IllegalNames)
            {
                if (String.Compare(item, name, true) == 0) return false;
            }
            return true;

        }
        #endregion
        #region InvalidNameMessage
        protected static void InvalidNameMessage()
        {
            // Builds its own ResourceManager because a static method can't reach the instance
            // resources field. NameAlreadyExistsMessage does the same.
            System.Resources.ResourceManager resManager = new System.Resources.ResourceManager("PanelManager.Resource1", System.Reflection.Assembly.GetExecutingAssembly());

            MessageBox.Show(resManager.GetString("ClientConfig.BadFileName"),
                resManager.GetString("Title"),
                MessageBoxButtons.OK, 
                MessageBoxIcon.Hand);
        }
        #endregion 

        #region NameAlreadyExistsMessage
        protected static void NameAlreadyExistsMessage()
        {
            System.Resources.ResourceManager resManager = new System.Resources.ResourceManager("PanelManager.Resource1", System.Reflection.Assembly.GetExecutingAssembly());

            MessageBox.Show(resManager.GetString("ClientConfig.RenameMessage"),
                resManager.GetString("Title"),
                MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
		#endregion 

		#region SavePanelDataToDataObject
		/// <summary>
		/// Calls OnOk on every panel so each one copies its controls into its data object. Always
		/// returns true.
		/// </summary>
		private bool SavePanelDataToDataObject(Hashtable hashTable)
		{
			if(hashTable != null)
            {
				//save the data to our data objects
                foreach (PanelObject panelObject in hashTable.Values)
				{
				    panelObject.OnOk();
				}
			}
			return true;
		}
		#endregion
		#region BuildXmlFromDataObject
		/// <summary>
		/// Each data object writes its part into the shared settings document, in _dataObjects
		/// order.
		/// </summary>
		private bool BuildXmlFromDataObject()
		{
			//save our new config settings
			if (_dataObjects != null)
                foreach (ClientConfigDataObject dataObject in _dataObjects)
					dataObject.OnOk(settings);				

			return true;
		}
		#endregion
		#region BuildMsiFromDataObject
		/// <summary>
		/// Opens &lt;name&gt;.msi in the temp folder through SimpleMsi, lets every data object add
		/// its values, and adds the cab when one was created. It then copies the result over
		/// &lt;name&gt;.msi in the logon directory. Returns true only when that copy exists
		/// afterwards. The temp MSI is deleted on every path that reaches the end.
		/// </summary>
		public bool BuildMsiFromDataObject()
		{
			bool retVal = false;
			string baseFileName = _name + ".msi";
			string tmpPath = "";

			try
			{
                tmpPath = Path.Combine(Path.GetTempPath(), baseFileName);
				_msiApi = new SimpleMsi();
				// The SimpleMsi is disposed at the end of this block, before the temp file is
				// copied.
				using (_msiApi)
				{
					//to load our cba8inst.in_ into a cba8inst.msi temp file
					_msiApi.Load(tmpPath);
					
					//tell all the data objects to make their msi values
					if (_dataObjects != null)
                    {
                        foreach (ClientConfigDataObject dataObject in _dataObjects)
                        {
                            dataObject.BuildMsi();
                        }
                        //whew, now cut up our new msi by adding our cab to it.

                        if (_cab != null)
                        {
                            _msiApi.AddCab(_cab); //this call also commits the insert

                            //clean-up our temp cab file
                            if (_needToDeleteCabTmpFiles != null)
                            {
                                // Temp cab files are deleted only when a cab was added. When _cab
                                // is null, the list is left as it is.
                                foreach (string fileName in _needToDeleteCabTmpFiles)
                                {
                                    if (File.Exists(fileName))
                                        File.Delete(fileName);
                                }
                            }
                        }
                    }	
				}
				//move our new msi into the LDLogon dir
                string msiPath = Path.Combine(GetLdlogonPath(), baseFileName);
				File.Copy(tmpPath, msiPath, true);
                
                retVal = File.Exists(msiPath);
			}
			catch(Exception)
			{
				retVal = false;
			}

			File.Delete(tmpPath);
			return retVal;
		}
		#endregion
		#region ValidatePanels
		/// <summary>
		/// Every panel is validated, even after one fails. The message and panel of the first
		/// failure, in hashtable order, are kept. That panel is selected in whichever host is set,
		/// the dialog before the property sheet. The message is then shown and false is returned.
		/// </summary>
		protected bool ValidatePanels(Hashtable hashTable)
		{
			try
			{
				if (hashTable != null)
                {
                    string msg = "";
                    PanelObject panel = null;

                    foreach (PanelObject panelObject in hashTable.Values)
                    {
                        string localMsg;
                        if (!((ClientConfigPanelObject)panelObject).ValidatePanel(out localMsg) && panel == null)
                        {
                            msg = localMsg;
                            panel = panelObject;
                        }
                    }
                    if (panel != null)
                    {
                        if (_dialog != null)
                        {
                            _dialog.SelectPanel(panel);
                        }
                        else if (_ldPropertSheet != null)
                        {
                            _ldPropertSheet.SelectPanel(panel);
                        }
                        // The throw sends the message to the catch below, which shows it.
                        // Exceptions thrown by a panel's own validation end up there as well.
                        throw new Exception(msg);
                    }
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, resources.GetString("Title")
					, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}	
	
			return true;
		}
		#endregion
		#region OnOk(Hashtable hashTable)
		/// <summary>
		/// Full save path: trim and check the name, validate the panels, commit the panel data,
		/// rebuild the XML, then write the row when useDatabase is true. With useDatabase false it
		/// stops after the XML is built and returns true, leaving the database alone. Exceptions
		/// are logged and give false. The invalid-name return comes before the wait cursor is set.
		/// </summary>
		public virtual bool OnOk(Hashtable hashTable, bool useDatabase)
		{
			bool ret = false;
			try
			{
				if (_name != null)
					_name = _name.Trim();

				if (!ClientCfgPanelManager.IsNameValid(_name))
				{
					InvalidNameMessage();
					return ret;
				}

				Cursor.Current = Cursors.WaitCursor;

				//make sure our panels/controls are valid
				if (ValidatePanels(hashTable))
				{
					//save our panel data in the data objects
					if (SavePanelDataToDataObject(hashTable))
					{
						//save our data objs into an xml document
						if (BuildXmlFromDataObject())
						{
                            ret = useDatabase ? AddConfiguration() : true;
						}
						else
						{
							Cursor.Current = Cursors.Default;
							MessageBox.Show(resources.GetString("ClientConfig.IniGenError"), resources.GetString("Title"),
								MessageBoxButtons.OK, MessageBoxIcon.Hand);
						}
					}
					else if (Global.MainForm == null || Global.MainForm.NTUser.OnCore)
					{
						Cursor.Current = Cursors.Default;
						MessageBox.Show(resources.GetString("ClientConfig.MSIGenError"), resources.GetString("Title"),
							MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					else
						ret = useDatabase ? AddConfiguration() : true;
				}
			}
            catch (Exception e)
            {
                RollingLog.Log(e.Message);
            }

			Cursor.Current = Cursors.Default;
			return ret;
		}

        /// <summary>
        /// Always saves to the database.
        /// </summary>
        public virtual bool OnOk(Hashtable hashTable)
        {
            bool returnVal = OnOk(hashTable, true);
            return returnVal;
        }
		#endregion
		#region OnApply
        /// <summary>
        /// Apply does exactly what OK does.
        /// </summary>
        public virtual bool OnApply(Hashtable hashTable)
        {
            return OnOk(hashTable);
        }
		#endregion
        #region ResetCertList
        /// <summary>
        /// Finds the CbaDataObject by its full type name and asks it to reset its certificate list.
        /// Other data objects are not touched.
        /// </summary>
        public void ResetCertList()
        {
            foreach (ClientConfigDataObject dataObject in _dataObjects)
            {
                if (dataObject.GetType().FullName == "ClientConfig.CbaDataObject")
                {
                    ((CbaDataObject)dataObject).ResetCertList();
                }
            }
        }
        #endregion
		#region OnLoad(Hashtable hashTable)
        /// <summary>
        /// Reads the row by _idn when it is set, otherwise by _name. With a row, its Settings XML
        /// replaces the shared document, DefaultConfig and the reboot options are read, and each
        /// data object loads from the document. Without a row, each data object gets the current OS
        /// type and its defaults. Any exception is logged and returns false, possibly after some
        /// objects have already loaded.
        /// </summary>
        public virtual bool OnLoad(Hashtable hashTable)
        {
            bool retVal = true;
            try
            {
                CyviViaDatabase database = CyviViaDatabase.Get();
                DataRow row;

                // if neither name nor idn were set, treat this as a new configuration
                if (-1 != _idn)
                {
                    row = database.ExecuteRowP("Select ClientConfig_Idn, Settings, DefaultConfig from ClientConfig where ClientConfig_Idn = ?", _idn);
                }
                else
                {
                    row = database.ExecuteRowP("Select ClientConfig_Idn, Settings, DefaultConfig from ClientConfig where Name = ?", _name);
                }

                if (row != null)
                {
                    //Load our XML document with the current settings
                    string settingsXml = row["settings"].ToString().Trim();
                    // LoadXml replaces the contents of the document made in the constructor, so
                    // BuildXmlFromDataObject later writes into this loaded tree.
                    settings.LoadXml(settingsXml);

                    if (!Convert.IsDBNull(row["DefaultConfig"]))
                    {
                        _default = Convert.ToInt32(row["DefaultConfig"]);
                    }

                    XmlNodeList nodes = settings.GetElementsByTagName("RebootOptions");
                    foreach (XmlNode node in nodes)
                    {
                        XmlAttributeCollection nodeAttributes = node.Attributes;
                        XmlNode itemNode;

                        itemNode = nodeAttributes.GetNamedItem("reboot");
                        if (itemNode != null)
                        {
                            // "Optional" maps to a reboot with timeout and "Never" to no reboot.
                            // Any other value means reboot if needed.
                            switch (itemNode.Value)
                            {
                                case "Optional":
                                    RebootSetting = RebootType.RebootWithTimout;
                                    break;
                                case "Never":
                                    RebootSetting = RebootType.NeverReboot;
                                    break;
                                default:
                                    RebootSetting = RebootType.RebootIfNeeded;
                                    break;
                            }
                        }

                        // The timeout is rebuilt in seconds from hour and minute: hour 1 and
                        // minute 30 give 3600 + 1800 = 5400. Without an hour, the minutes are
                        // added to the old value, 300 by default. A non-numeric value throws and
                        // makes OnLoad return false.
                        itemNode = nodeAttributes.GetNamedItem("hour");
                        if (itemNode != null)
                            RebootTimeout = Convert.ToInt32(itemNode.Value) * 3600;

                        itemNode = nodeAttributes.GetNamedItem("minute");
                        if (itemNode != null)
                            RebootTimeout += Convert.ToInt32(itemNode.Value) * 60;

                    }

                    if (_dataObjects != null)
                        foreach (ClientConfigDataObject dataObject in _dataObjects)
                            dataObject.OnLoad(settings);
                }
                else if (_dataObjects != null)
                    foreach (ClientConfigDataObject dataObject in DataObjects)
                    {
                        dataObject.osType = OsType;
                        dataObject.SetDefaultValues();
                    }
            }
            catch (Exception e)
            {
                retVal = false;
                Trace.WriteLine("Exception loading database row " + e.Message);
            }
            return retVal;
        } 

        #endregion

        #region OnCancel(Hashtable hashTable)
        public virtual bool OnCancel(Hashtable hashTable)
        {
            return true;
        }
        #endregion
        #region GetDataObject
        public object GetDataObject()
        {
            return settings;
        }
        #endregion
        #region Name and Idn Accessors
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int Idn
        {
            get { return _idn; }
            set { _idn = value; }
        }
        #endregion
        #region NameAlreadyExist
        /// <summary>
        /// Uses a fresh connection that is disposed after the query. True when the query returns an
        /// idn above zero.
        /// </summary>
        public static bool NameAlreadyExist(string name)
        {
            int count;
            using (CyviViaDatabase database = CyviViaDatabase.GetFresh())
            {
                count = database.ExecuteScalarP("select ClientConfig_Idn from ClientConfig where Name = ?", name);
            }
            return count > 0;
        }

        #endregion
        #region Reboot control properties
        /// <summary>
        /// These numbers are what SetRebootOptions writes into the INI.
        /// </summary>
        public enum RebootType { NeverReboot = 0, RebootIfNeeded = 1, RebootWithTimout = 2 };

        private RebootType _rebootSetting = RebootType.RebootIfNeeded;
        public RebootType RebootSetting
        {
            get { return _rebootSetting; }
            set { _rebootSetting = value; }
        }

        /// <summary>
        /// In seconds. It stays 300 unless OnLoad reads hour and minute from RebootOptions or a
        /// caller sets it.
        /// </summary>
        private int _rebootSeconds = 300;
        public int RebootTimeout
        {
            get { return _rebootSeconds; }
            set { _rebootSeconds = value; }
        }
        #endregion

        #region Public vars
        public bool InstallCyviViaProgramGroup = true;
        /// <summary>
        /// Copied into the row's OwnerID on every save; -1 until it is set.
        /// </summary>
        public int OwnerID = -1;

        /// <summary>
        /// Each data object is created once per manager here. The constructor lists them in
        /// _dataObjects, which drives load, save and MSI building. Some are also called directly by
        /// the INI helpers: firewall, antivirus, connection control, 802.1x, watcher and scheduler.
        /// </summary>
        public StartDataObject startDataObject = new StartDataObject();
        public CbaDataObject cbaDataObject = new CbaDataObject();
        public BandwidthDetectionDataObject bandwidthDetectionDataObject = new BandwidthDetectionDataObject();
        public RC_AgentSecureDataObject rc_AgentSecureDataObject = new RC_AgentSecureDataObject();
        public RebootOptionsDataObject rebootOptionsDataObject = new RebootOptionsDataObject();
        public DesktopManagerDataObject desktopManagerDataObject = new DesktopManagerDataObject();
        public SoftMonDataObj softMonDataObject = new SoftMonDataObj();
        public AppHealingListDataObject appHealingListDataObject = new AppHealingListDataObject();
        public IndicatorDataObject indicatorDataObject = new IndicatorDataObject();
        public WhatToAllowDataObject whatToAllowDataObject = new WhatToAllowDataObject();
        public SWDDataObject swdDataObject = new SWDDataObject();
        public SoftwareDistributionDataObject swdSettingsDataObject = new SoftwareDistributionDataObject();
        public LocalSchedulerDataObject localSchedulerDataObject = new LocalSchedulerDataObject();
        public ApmLocalSchedulerDataObject apmLocalSchedulerDataObject = new ApmLocalSchedulerDataObject();
        public CustomDataFormDataObject customDataFormDataObject = new CustomDataFormDataObject();
        public CustomFormSentDataObject customFormSentDataObject = new CustomFormSentDataObject();
        public InventoryDataObject inventoryDataObject = new InventoryDataObject();
        public VulScanDataObject vulScanDataObject = new VulScanDataObject();
        public HighFreqVulScanDataObject highFreqVulScanDataObject = new HighFreqVulScanDataObject();
        public AntiVirusDataObject antiVirusDataObject = new AntiVirusDataObject();
        public FirewallDataObject firewallDataObject = new FirewallDataObject();
        public XDDDataObject xddDataObject = new XDDDataObject();
        public RadiusDataObject radiusDataObject = new RadiusDataObject();
        public CustomVariablesDataObject customVariablesDataObject = new CustomVariablesDataObject();
        public RealTimeInventoryDataObject realtimeinventoryDataObject = new RealTimeInventoryDataObject();
        public SpywareAppBlockDataObject spywareAppBlockDataObject = new SpywareAppBlockDataObject();
        public AppBlockDataObject appBlockDataObject = new AppBlockDataObject();
        public AgentWatcherDataObject agentWatcherDataObject = new AgentWatcherDataObject();
        public EventingDataObject eventingDataObject = new EventingDataObject();
        public Lta8021xDataObject lta8021xDataObject = new Lta8021xDataObject();
        public LDSecurityDataObject connControlDataObject = new LDSecurityDataObject();
        public ApmPortalConfigDataObject apmPortalConfigDataObject = new ApmPortalConfigDataObject();
        public PowerManagementDataObject powerManagementDataObject = new PowerManagementDataObject();
		#endregion
		#region OsType
		public OSType OsType
		{
			get{ return _osType; }
			set{ _osType = value; }
		}
		#endregion
        #region settings
        /// <summary>
        /// Replacing this document changes the one that all data objects and INI helpers use.
        /// </summary>
        public XmlDocument settings
		{
			get { return _settings; }
			set { _settings = value; }
		}
		#endregion
		#region msiApi
        public SimpleMsi msiApi
		{
			get{ return _msiApi; }
			set{ _msiApi = value; }
		}
		#endregion
		#region Default
        public int Default
		{
			get{ return _default; }
			set{ _default = value; }
		}
		#endregion
		#region Dialog
        /// <summary>
        /// ValidatePanels uses Dialog, or PropertySheet when Dialog is null, to select the first
        /// panel that fails.
        /// </summary>
        public ldPropertySheetDialog Dialog
		{
			get{ return _dialog;}
			set{ _dialog = value;}
		}
		#endregion
		#region PropertySheet
        public ldPropertySheetCtrl PropertySheet
		{
			get{ return _ldPropertSheet;}
			set{ _ldPropertSheet = value;}
		}
		#endregion
		#region DataObjects
        /// <summary>
        /// Replacing the array changes which data objects take part in load, save and MSI building.
        /// The new objects don't get Pm set here.
        /// </summary>
        public ClientConfigDataObject[] DataObjects
		{
			get{ return _dataObjects;}
			set{ _dataObjects = value;}
		}
        #endregion

        /// <summary>
        /// The EClientConfig last loaded or created by a save. Each call to UpdateConfiguration or
        /// NewConfiguration replaces it.
        /// </summary>
        private EClientConfig _eConfig = new EClientConfig();
    }
}
