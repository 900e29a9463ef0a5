/*
 * Loads a saved or default agent configuration for one Unix-like OS type from the ClientConfig
 * table, parses its Settings XML into three typed data objects, and on OK lets panels and data
 * objects write back into the shared settings document before optionally saving it.
 * NixConfigurationWriter is an abstract base that fills an agent ConfigSettings map in its
 * constructor and hands it to a subclass's configWriter in Write. GetCoreInfo scans the core
 * server's LDLOGON share for repair lists, data forms and trusted certificates, and checks
 * certificates against the local keys folder. The EXDD family builds discovery configuration file
 * names and saves ARP, WAP or master discovery settings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using System.Data;


using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.Database;

namespace ClientConfig
{
    /// <summary>
    /// Panel manager for Unix-like agent configurations. InitializeDataObjects must run before
    /// OnLoad, because OnLoad walks _dataObjects and the Set methods use the three typed properties
    /// it fills.
    /// </summary>
    public class NixClientConfigPanelManager : ClientCfgPanelManager
    {
        /// <summary>
        /// Holds the install flags parsed from the settings XML; it is the same instance as index 0
        /// of _dataObjects.
        /// </summary>
        private NixConfigurationSettingsDataObject _nixConfigSettingsObject;
        public NixConfigurationSettingsDataObject NixConfigSettingsObject
        {
            get
            {
                return _nixConfigSettingsObject;
            }
            set
            {
                _nixConfigSettingsObject = value;
            }
        }

        /// <summary>
        /// Holds the CBA Path and CoreName read from the settings XML; it is the same instance as
        /// index 1 of _dataObjects.
        /// </summary>
        private NixCBADataObject _nixCBADataObject;
        public NixCBADataObject NixCBADataObject
        {
            get
            {
                return _nixCBADataObject;
            }
            set
            {
                _nixCBADataObject = value;
            }
        }

        /// <summary>
        /// Holds the cron inventory setting; it is the same instance as index 2 of _dataObjects.
        /// </summary>
        private NixInventoryDataObject _nixInventoryDataObject;
        public NixInventoryDataObject NixInventoryDataObject
        {
            get
            { 
                return _nixInventoryDataObject;
            }
            set
            {
                _nixInventoryDataObject = value;
            }
        }

        public NixClientConfigPanelManager()
            : base()
        {
        }

        /// <summary>
        /// Relies on the factory's order: the settings object at index 0, CBA at 1 and inventory at
        /// 2. Because of the as casts, a different type at a slot leaves that property null instead
        /// of throwing here, and the matching Set method then fails at first use.
        /// </summary>
        protected void InitializeDataObjects()
        {
            _dataObjects = NixClientConfigPanelManagerFactory.GetDataObjects(OsType);
            NixConfigSettingsObject = _dataObjects[0] as NixConfigurationSettingsDataObject;
            NixCBADataObject = _dataObjects[1] as NixCBADataObject;
            NixInventoryDataObject = _dataObjects[2] as NixInventoryDataObject;
        }

        /// <summary>
        /// Returns the OsType's default row (DefaultConfig = 1) or null. An empty result makes
        /// Rows[0] throw, and the catch turns that into null, so null means either no default or a
        /// database error.
        /// </summary>
        protected DataRow GetDefaultConfiguration()
        {
            string sql;
            DataRow returnVal;
            try
            {
                sql = "select ClientConfig_Idn, Name, DefaultConfig, OsType, Settings from ClientConfig where DefaultConfig = ? and OsType = ?";
                // The placeholders are positional: 1 fills DefaultConfig and the numeric OsType
                // fills OsType.
                DataTable table = CyviVia.ManagementSuite.Database.CyviViaDatabase.Get().ExecuteDataTableP(sql, 1, Convert.ToInt32(OsType));
                returnVal = (null != table.Rows) ? table.Rows[0] : null ;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception loading database row " + ex.Message);
                returnVal = null;
            }
            return returnVal;
        }
        /// <summary>
        /// Does the same lookup keyed by OsType and the inherited Name. OnLoad tries it first, and
        /// it returns null both on no match and on error.
        /// </summary>
        protected DataRow GetNamedConfiguration()
        {
            string sql;
            DataRow returnVal;
            try
            {
                sql = "select ClientConfig_Idn, Name, DefaultConfig, OsType, Settings from ClientConfig where OsType = ? and Name = ?";
                DataTable table = CyviVia.ManagementSuite.Database.CyviViaDatabase.Get().ExecuteDataTableP(sql, Convert.ToInt32(OsType), Name);
                returnVal = (null != table.Rows) ? table.Rows[0] : null;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception loading database row " + ex.Message);
                returnVal = null;
            }
            return returnVal;
        }
        /// <summary>
        /// Copies install flags from every element whose name is the settings object's tagName. An
        /// absent attribute leaves the current value alone, and when several elements match, the
        /// last one wins.
        /// </summary>
        private void SetInstallConfiguration(XmlDocument currentSettings)
        {
            XmlNodeList allNodes = currentSettings.GetElementsByTagName(NixConfigSettingsObject.tagName);
            foreach (XmlNode node in allNodes)
            {
                XmlAttributeCollection atts = node.Attributes;

                XmlNode myNode = atts.GetNamedItem("InstallVulscan");
                if (null != myNode)
                {
                    // The match is exact and case-sensitive: "True" gives true, while "true" or
                    // "1" give false.
                    NixConfigSettingsObject.InstallVulscan = myNode.Value.Equals("True");
                }
                myNode = atts.GetNamedItem("InstallSoftwareDistribution");
                if (null != myNode)
                {
                    // On HP-UX, software distribution is forced off whenever the attribute is
                    // present, whatever its value. When the attribute is absent, the existing
                    // value stays.
                    if (OsType == OSType.HPUX)
                    {
                        NixConfigSettingsObject.InstallSoftwareDistribution = false;
                    }
                    else
                    {
                        NixConfigSettingsObject.InstallSoftwareDistribution = myNode.Value.Equals("True");
                    }
                }
                myNode = atts.GetNamedItem("InstallRemoteControl");
                if (null != myNode)
                {
                    NixConfigSettingsObject.InstallRemoteControl = myNode.Value.Equals("True");
                }
                myNode = atts.GetNamedItem("InstallMonitoring");
                if (null != myNode)
                {
                    NixConfigSettingsObject.InstallMonitoring = myNode.Value.Equals("True");
                }
                myNode = atts.GetNamedItem("Is64Bit");
                if (null != myNode)
                {
                    NixConfigSettingsObject.Is64bit = myNode.Value.Equals("True");
                }
            }
        }
        /// <summary>
        /// Reads Path and CoreName for the CBA object from its tagged elements and leaves a value
        /// unchanged when its attribute is absent.
        /// </summary>
        private void SetCbaConfiguration(XmlDocument currentSettings)
        {
            XmlNodeList allNodes = currentSettings.GetElementsByTagName(this.NixCBADataObject.tagName);
            foreach (XmlNode node in allNodes)
            {
                XmlAttributeCollection atts = node.Attributes;
                XmlNode myNode = atts.GetNamedItem("Path");
                if (null != myNode)
                {
                    this.NixCBADataObject.Path = myNode.Value.ToString();
                }

                myNode = atts.GetNamedItem("CoreName");
                if (null != myNode)
                {
                    this.NixCBADataObject.CoreName = myNode.Value.ToString();
                }
            }
        }
        private void SetInventoryConfiguration(XmlDocument currentSettings)
        {
            XmlNodeList allNodes = currentSettings.GetElementsByTagName(this.NixInventoryDataObject.tagName);
            foreach (XmlNode node in allNodes)
            {
                XmlAttributeCollection atts = node.Attributes;
                // CronSetting must be an exact, case-sensitive member name of
                // CronInventorySettings. An unknown name makes Enum.Parse throw ArgumentException,
                // which ends OnLoad with false.
                XmlNode myNode = atts.GetNamedItem("CronSetting");
                if (null != myNode)
                {
                    this.NixInventoryDataObject.CronSettings = (NixInventoryDataObject.CronInventorySettings)Enum.Parse(
                        typeof(NixInventoryDataObject.CronInventorySettings),
                        myNode.Value,
                        false );
                }
            }
        }

        /// <summary>
        /// Tries the named configuration first, then the OS default. If neither exists, it resets
        /// every data object to its defaults and leaves the settings document untouched.
        /// </summary>
        public override bool OnLoad(Hashtable hashTable)
        {
            bool loaded = true;
            try
            {
                DataRow row = GetNamedConfiguration();
                bool useRow = false;
                if (null != row)
                {
                    useRow = true;
                }
                else
                {
                    row = GetDefaultConfiguration();
                    if (null != row)
                    {
                        useRow = true;
                        // The default row serves as a template: Idn becomes -1 and Default becomes
                        // 0, so the configuration being edited does not carry the default record's
                        // identity or default flag.
                        row["ClientConfig_Idn"] = -1;
                        row["DefaultConfig"] = 0;
                    }
                    else
                    {
                        foreach (ClientConfigDataObject obj in _dataObjects)
                        {
                            obj.SetDefaultValues();
                        }
                    }
                }
                if (useRow)
                {
                    // DataRow column names match case-insensitively, so "settings" reaches the
                    // Settings column. The whole XML replaces this.settings before the three Set
                    // methods read it.
                    string dataRowSettings = row["settings"].ToString().Trim();
                    this.settings.LoadXml(dataRowSettings);

                    // A DBNull value leaves Default or Idn at its prior value.
                    if (!Convert.IsDBNull(row["DefaultConfig"]))
                    {
                        Default = Convert.ToInt32(row["DefaultConfig"]);
                    }
                    if (!Convert.IsDBNull(row["ClientConfig_Idn"]))
                    {
                        Idn = Convert.ToInt32(row["ClientConfig_Idn"]);
                    }
                    // Only the three typed objects are filled from the XML here, so any other
                    // object in _dataObjects keeps its current values.
                    SetInstallConfiguration(this.settings);
                    SetCbaConfiguration(this.settings);
                    SetInventoryConfiguration(this.settings);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including Settings text that LoadXml rejects, returns false. Fields
                // set before the failure keep their new values.
                loaded = false;
                Trace.WriteLine("Exception loading database row " + ex.Message);
            }
            return loaded;
        }
        /// <summary>
        /// The order matters. The name check and panel validation can reject without side effects;
        /// then the panels commit, then each data object writes into the shared settings document,
        /// and only after that is AddConfiguration called, when useDatabase is true.
        /// </summary>
        public override bool OnOk(Hashtable hashTable, bool useDatabase)
        {
            bool success = false;

            if (!IsNameValid(_name))
            {
                InvalidNameMessage();
                return false;
            }

            // Every return after this point resets the cursor to Default.
            Cursor.Current = Cursors.WaitCursor;

            if ( !ValidatePanels(hashTable) )
            {
                Cursor.Current = Cursors.Default;
                return false;
            }

            // update each panel in the hash table
            try
            {
                if (null != hashTable)
                {
                    foreach (PanelObject po in hashTable.Values)
                    {
                        po.OnOk();
                    }
                }
                if (null != _dataObjects)
                {
                    foreach (ClientConfigDataObject cdo in _dataObjects)
                    {
                        cdo.OnOk(this.settings);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while building the XML is traced, and the method returns false without
                // reaching the save step below.
                Trace.WriteLine("Exception with XML creation from Client Config panels " + ex.Message);
                Cursor.Current = Cursors.Default;
                return false;
            }

            // With useDatabase false, the method reports success and nothing is stored.
            success = useDatabase ? AddConfiguration() : true;
            

            Cursor.Current = Cursors.Default;
            return success;
        }
    }

    /// <summary>
    /// Subclasses must override CoreFQDN and TemplateIniBaseFilename, whose base versions throw,
    /// and must set configWriter, without which Write returns false.
    /// </summary>
    public abstract class NixConfigurationWriter
    {
        protected CyviVia.AgentConfig.ConfigSettings settings;
        protected CyviVia.AgentConfig.ConfigWriter configWriter;
        protected XmlDocument _dalsalorSettings;
        private string _name;
        private string _coreLanguage;

        protected string _templatePath;
        protected string _destPath;
        protected string _coreFQDN = String.Empty;

        /// <summary>
        /// Supplies the value stored under the InventoryScanFrequency key when the constructor
        /// runs.
        /// </summary>
        protected abstract string GetInventoryScanPeriod();
        /// <summary>
        /// The constructor reads this property, so the base getter's NotSupportedException aborts
        /// construction unless a subclass overrides it.
        /// </summary>
        protected virtual string TemplateIniBaseFilename
        {
            get { throw new NotSupportedException(); }
        }
        protected virtual CyviVia.AgentConfig.ConfigWriter GetAgentConfigWriterInstance()
        {
            return null;
        }
        /// <summary>
        /// The base getter throws and the constructor reads it twice, so a subclass that does not
        /// override it cannot be constructed.
        /// </summary>
        public virtual string CoreFQDN { get { throw new Exception("CoreFQDN must be implemented."); } }
        public string Name { get { return _name; } }
        public string CoreLanguage { get { return _coreLanguage; } set { _coreLanguage = value; } }
        /// <summary>
        /// The constructor calls virtual members (InitializeCoreLanguage, CoreFQDN,
        /// GetCertFilesList, TemplateIniBaseFilename, GetInventoryScanPeriod, SetupFlags), so
        /// overrides run before the subclass constructor body and may rely only on fields set here.
        /// A null or empty name, template path or destination path throws ArgumentNullException,
        /// and so does a null dalsalorSettings.
        /// </summary>
        public NixConfigurationWriter( string ConfigurationName, XmlDocument dalsalorSettings, string templatePath, string destPath)
        {
            SetMemberFromValidatedString(ref _name, ConfigurationName, "ConfigurationName");
            SetMemberFromValidatedString(ref _templatePath, templatePath, "templatePath");
            SetMemberFromValidatedString(ref _destPath, destPath, "destPath");

            if (dalsalorSettings == null)
            {
                throw new ArgumentNullException("dalsalorSettings");
            }
            // _dalsalorSettings is set before the virtual calls below, so overrides can already use
            // GetAttribute.
            this._dalsalorSettings = dalsalorSettings;
            InitializeCoreLanguage();

            this.settings = new CyviVia.AgentConfig.ConfigSettings();
            // CoreFQDN fills both the hostname key and the FQDN key.
            this.settings[CyviVia.AgentConfig.ConfigSettings.KeyNameConstants.CoreHostname] = CoreFQDN;
            this.settings[CyviVia.AgentConfig.ConfigSettings.KeyNameConstants.CoreFQDN] = CoreFQDN;
            this.settings[CyviVia.AgentConfig.ConfigSettings.KeyNameConstants.OutputBaseFilename] = ConfigurationName;
            this.settings[CyviVia.AgentConfig.ConfigSettings.KeyNameConstants.ScriptsDirectory] = destPath;
            // This depends on _destPath, assigned above, because the certificate scan looks in
            // that folder.
            this.settings[CyviVia.AgentConfig.ConfigSettings.KeyNameConstants.CertFileList] = GetCertFilesList();
            this.settings[CyviVia.AgentConfig.ConfigSettings.KeyNameConstants.IniTemplateFilename] = TemplateIniBaseFilename;
            this.settings[CyviVia.AgentConfig.ConfigSettings.KeyNameConstants.InventoryScanFrequency] = GetInventoryScanPeriod();
            this.settings[CyviVia.AgentConfig.ConfigSettings.KeyNameConstants.InventoryScanStartTime] = GetInventoryStartTime();

            // SetupFlags runs last, so an override sees every key filled above and may overwrite
            // any of them.
            SetupFlags();
        }
        private static void SetMemberFromValidatedString(ref string member, string argValue, string argName)
        {
            if (string.IsNullOrEmpty(argValue))
            {
                throw new ArgumentNullException(argName);
            }
            member = argValue;
        }
        protected virtual void InitializeCoreLanguage()
        {
            _coreLanguage = GetCoreLanguage();
        }
        protected virtual void SetupFlags()
        {
        }
        /// <summary>
        /// Keeps the text after the last backslash, so C:\dir\a.0 gives a.0. A name with no
        /// backslash comes back unchanged.
        /// </summary>
        protected string StripPath(string fullpathname)
        {
            if (fullpathname.Length == 0)
            {
                return fullpathname;
            }
            string[] fileinfo = fullpathname.Split(new char[] { '\\' });
            return fileinfo[fileinfo.Length - 1];
        }

        /// <summary>
        /// Returns null, not an empty array, on any failure, such as a missing or unreachable
        /// folder.
        /// </summary>
        protected static string[] SearchForFiles(string path, string condition)
        {
            try
            {
                return System.IO.Directory.GetFiles(path, condition);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Lists the *.0 files in _destPath whose DALSALOR section has a non-empty KEY and stores bare
        /// file names. The caller's list is cleared first (a null one is created), and the count is
        /// returned, or 0 when the folder cannot be read.
        /// </summary>
        protected virtual int GetTrustedCertificateList(ref List<string> list)
        {
            if (null == list)
            {
                list = new List<string>();
            }
            list.Clear();
            string sourcePath = _destPath;
            string sFilter = "*.0"; // get the .0 extensions
            string[] subdirs = SearchForFiles(sourcePath, sFilter);
            if (subdirs == null)
            {
                return 0;
            }
            for (int i = 0; i < subdirs.Length; i++)
            {
                // Each *.0 file is parsed as an INI file, reading the DALSALOR section.
                INIParser iniFile = new INIParser(subdirs[i], "DALSALOR");
                string csKEY = iniFile.csGetPrivateProfileString("KEY");
                if (!string.IsNullOrEmpty(csKEY))
                {
                    list.Add(StripPath(subdirs[i]));
                }
            }
            return list.Count;
        }
        /// <summary>
        /// Joins the certificate names with single spaces, so a.0 and b.0 become "a.0 b.0". No
        /// certificates give an empty string.
        /// </summary>
        protected virtual string GetCertFilesList()
        {
            StringBuilder sb = new StringBuilder();

            List<string> certFilesList = null;
            GetTrustedCertificateList(ref certFilesList);

            foreach (string file in certFilesList)
            {
                if (0 < sb.Length)
                {
                    // We only get here if we have appended something to sb.  The .cer#'s need to be space delimited.
                    sb.Append(" ");
                }
                sb.Append(file);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Gives the UTC time in round-trip ("o") format, ending in Z, taken when the writer is
        /// constructed.
        /// </summary>
        protected virtual string GetInventoryStartTime()
        {
            DateTime myDateTime = DateTime.Now;
            string DateTimeToConvert = myDateTime.ToUniversalTime().ToString("o");
            return DateTimeToConvert;
        }
        protected string GetCoreLanguage()
        {
            string returnVal = "en_US"; // Default to English

            return returnVal;
        }
        /// <summary>
        /// Returns the value of the first element named tagName that carries the attribute,
        /// scanning in document order. A missing attribute, a missing element or a parser error all
        /// yield an empty string, so callers cannot tell them apart from an empty value.
        /// </summary>
        protected string GetAttribute(string tagName, string attribute)
        {
            try
            {
                XmlNodeList allNodes = _dalsalorSettings.GetElementsByTagName(tagName);
                foreach (XmlNode node in allNodes)
                {
                    XmlAttributeCollection atts = node.Attributes;

                    XmlNode myNode = atts.GetNamedItem(attribute);
                    if (null != myNode)
                    {
                        return myNode.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("XML parser failure for tagName [{0}], attribute [{1}] : " + ex.Message);
            }
            return string.Empty;
        }
        /// <summary>
        /// Translates a boolean value specified by the XML configuration value
        /// to a string the agent configuration writer class expects when
        /// injecting values into installation artifacts.
        /// </summary>
        /// <param name="XmlVal"></param>
        /// <returns></returns>
        protected string XmlValToConfigSetting(string XmlVal)
        {
            string returnVal;
            // Matching is case-insensitive, so "YES" maps to the Yes constant. An empty value
            // counts as false, and any other text throws.
            string xmlLowerCase = XmlVal.ToLower();
            if (string.IsNullOrEmpty(xmlLowerCase))
            {
                xmlLowerCase = "false";
            }
            switch (xmlLowerCase)
            {
                case "true":
                    returnVal = CyviVia.AgentConfig.ConfigSettings.ValueConstants.True;
                    break;
                case "false":
                    returnVal = CyviVia.AgentConfig.ConfigSettings.ValueConstants.False;
                    break;
                case "yes":
                    returnVal = CyviVia.AgentConfig.ConfigSettings.ValueConstants.Yes;
                    break;
                case "no":
                    returnVal = CyviVia.AgentConfig.ConfigSettings.ValueConstants.No;
                    break;
                default:
                    {
                        throw new Exception("Invalid value in XmlValToConfigSetting.  XmlVal: " + xmlLowerCase);
                    }
            }
            return returnVal;
        }
        /// <summary>
        /// Copies the settings map into the subclass's configWriter before writing, and returns
        /// false without writing if none was set. Each listed exception is rethrown unchanged, so
        /// callers receive exactly what the writer threw.
        /// </summary>
        public virtual bool Write()
        {
            try
            {
                if (null != configWriter)
                {
                    configWriter.Settings = settings;
                    configWriter.Write();
                    return true;
                }
                return false;
            }
            catch(ArgumentNullException)
            {
                throw;
            }
            catch(FormatException)
            {
                throw;
            }
            catch(UnauthorizedAccessException)
            {
                throw;
            }
            catch(ArgumentException)
            {
                throw;
            }
            catch(System.IO.DirectoryNotFoundException)
            {
                throw;
            }
            catch(System.IO.PathTooLongException)
            {
                throw;
            }
            catch(System.Security.SecurityException)
            {
                throw;
            }
            catch(System.IO.FileNotFoundException)
            {
                throw;
            }
            catch(NotSupportedException)
            {
                throw;
            }
            catch(System.IO.IOException)
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Every lookup builds the \\core\LDLOGON path from csGetCoreserverName and scans it with
    /// SearchSpecicalFiles, which returns null on failure, so each method reports 0 or null instead
    /// of throwing.
    /// </summary>
    public class GetCoreInfo
    {
        /// <summary>
        /// The Win32 call returns the count of characters copied. Marshalled as bool, any nonzero
        /// count reads as true, and values longer than the buffer are cut to fit.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern bool GetPrivateProfileString(string lpApplicationName, string lpKeyName, StringBuilder lpDefault,
           StringBuilder lpReturnedString, int nSize, string lpFileName);

        /// <summary>
        /// Returns an empty string if the TaskApi lookup throws.
        /// </summary>
        public static string csGetCoreserverName()
        {
            try
            {
                string coreserverName = "";
                TaskApi tApi = new TaskApi();
                tApi.GetCoreServerName(out coreserverName);
                return coreserverName;
            }
            catch
            {
                return "";
            }

        }
        /// <summary>
        /// Clears the list and fills it with one CheckedListBoxItem per distinct *.ARL base name.
        /// It returns the count, or 0 when the share cannot be read.
        /// </summary>
        public int GetApplicationRepairList(ArrayList applicationRepairList)
        {
            if (null == applicationRepairList)
            {
                applicationRepairList = new ArrayList();
            }
            applicationRepairList.Clear();
            string coreserver = csGetCoreserverName();
            string ldLogonPath = @"\\" + coreserver + "\\LDLOGON";
            string condition = "*.ARL";

            string[] subdirs = SearchSpecicalFiles(ldLogonPath, condition);
            if (subdirs == null)
            {
                return 0;
            }
            for (int i = 0; i < subdirs.Length; i++)
            {
                // We are storing 1 version of the .ARL file for use across all platforms.  At this
                // point, (8.50 SP2), there is a difference in the way Repair is executed for
                // Windows and Mac.  For this reason, the CheckBoxListItem has two notions of a 
                // "filename" associated with it - the fullFilename and the displayFilename.  Both
                // of the filenames are the same minus a .{platform} extension on a .ARL .
                // So for example "somerepair.ARL.mac" and "somerepair.ARL".
                //
                // The correct file will be copied to LDLOGON based on the platform
                // at "click-time".
                
                CheckedListBoxItem checkItem = new CheckedListBoxItem(StripPathAndExtention(subdirs[i]), StripPathAndExtention(subdirs[i]) + ".ARL");

                // ArrayList.Contains uses the item's Equals, so duplicates are filtered only as
                // far as CheckedListBoxItem defines equality.
                if (!applicationRepairList.Contains(checkItem))
                {
                    applicationRepairList.Add(checkItem);
                }
            }
            return applicationRepairList.Count;
        }
        /// <summary>
        /// Collects each distinct FormName from the Form section of every *.FRM file. One INIParser
        /// instance is reused by resetting its file and section for each file.
        /// </summary>
        public int GetCustomDataFormAvailable(ArrayList customDataFormAvailable)
        {
            if (null == customDataFormAvailable)
            {
                customDataFormAvailable = new ArrayList();
            }
            customDataFormAvailable.Clear();
            string coreserver = csGetCoreserverName();
            string ldLogonPath = @"\\" + coreserver + "\\LDLOGON";
            string condition = "*.FRM";

            string[] subdirs = SearchSpecicalFiles(ldLogonPath, condition);
            if (subdirs == null)
            {
                return 0;
            }
            INIParser iniFile = new INIParser();
            for (int i=0; i < subdirs.Length; i++)
            {
                iniFile.INIFileName = subdirs[i];
                iniFile.SectionName = "Form";
                string itemData = iniFile.csGetPrivateProfileStringW("FormName");
                if (!customDataFormAvailable.Contains(itemData))
                {
                    customDataFormAvailable.Add(itemData);
                }
            }
            return customDataFormAvailable.Count;
        }
        /// <summary>
        /// Does the reverse of the form list: returns the bare file name of the first *.FRM whose
        /// FormName equals formDisplayName exactly, case included. It returns null for empty input,
        /// an unreadable share or no match.
        /// </summary>
        public string GetCustomDataFileName(string formDisplayName)
        {
            if (null == formDisplayName ||
                formDisplayName.Length < 1)
            {
                return null;
            }
            string coreserver = csGetCoreserverName();
            string ldLogonPath = @"\\" + coreserver + "\\LDLOGON";
            string condition = "*.FRM";

            string[] subdirs = SearchSpecicalFiles(ldLogonPath, condition);
            if (subdirs == null)
            {
                return null;
            }
            INIParser iniFile = new INIParser();
            for (int i = 0; i < subdirs.Length; i++ )
            {
                iniFile.INIFileName = subdirs[i];
                iniFile.SectionName = "Form";
                string itemData = iniFile.csGetPrivateProfileStringW("FormName");
                if (formDisplayName.Equals(itemData))
                {
                    return StripPath(subdirs[i]);
                }
            }
            return null;
        }
        /// <summary>
        /// Builds certificate items from *.0 files: each needs a non-empty DALSALOR KEY, must not
        /// already be listed and must pass ValidateCertificate. Every skip is logged; an exception
        /// is logged too, and the count gathered so far is returned.
        /// </summary>
        public int GetTrustedCertificateList(ArrayList listCertificates)
        {
            try
            {
                if (null == listCertificates)
                {
                    listCertificates = new ArrayList();
                }
                listCertificates.Clear();
                string coreserver = csGetCoreserverName();
                string ldLogonPath = @"\\" + coreserver + "\\LDLOGON";
                string condition = "*.0"; // get the .0 extensions

                string[] subdirs = SearchSpecicalFiles(ldLogonPath, condition);
                if (subdirs == null)
                {
                    RollingLog.Log("Did not find any .0 files");
                    return 0;
                }
                for (int i = 0; i < subdirs.Length; i++)
                {
                    INIParser iniFile = new INIParser();
                    iniFile.INIFileName = subdirs[i];
                    iniFile.SectionName = "DALSALOR";
                    string csKEY = iniFile.csGetPrivateProfileString("KEY");
                    if (csKEY == "")
                    {
                        RollingLog.Log("Could not find the KEY value in " + subdirs[i]);
                        continue;
                    }
                    // The item pairs the KEY value with the bare .0 file name, and
                    // ValidateCertificate then receives the KEY.
                    CheckedListBoxItem checkItem = new CheckedListBoxItem(csKEY, StripPath(subdirs[i]));

                    if (listCertificates.Contains(checkItem))
                    {
                        RollingLog.Log("Certificate already in the list");
                        continue;
                    }

                    if (!ValidateCertificate(checkItem.KEY))
                    {
                        RollingLog.Log("Could not validate file " + subdirs[i]);
                        continue;
                    }
                    listCertificates.Add(checkItem);
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("Got exception getting trusted certificate list: " + e.Message);
            }

            return listCertificates.Count;
        }
        /// <summary>
        /// Returns true without checking when the local keys folder is missing or this machine is
        /// not the core. Otherwise coreCert names a file in keys whose DALSALOR Key gives the base name
        /// of a .crt that must exist, and whose DALSALOR Hash must equal the Hash in that name's .key
        /// file. Any missing piece or any exception gives false.
        /// </summary>
        private bool ValidateCertificate(string coreCert)
        {
            try
            {
                const int CAPACITY = 200;
                string certFileName, keyFileName, certName, certHash, keyHash;
                string location = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                location += "\\CyviVia\\Shared Files\\keys";

                if (!System.IO.Directory.Exists(location))
                {
                    RollingLog.Log("Directory does not exist, so we will not validate the certificate: " + location);
                    return true; // Be relaxed if the keys directory doesn't exist.
                }

                // If we are not executing on the core, all bets are off...
                if (!CyviVia.ManagementSuite.Data.DB.db.IsCore)
                {
                    RollingLog.Log("Registry information indicated we are not the core, so we will not validate certificate");
                    return true;
                }

                location += @"\";
                string coreCertFile = location + coreCert;
                if (!System.IO.File.Exists(coreCertFile))
                {
                    return false;
                }
                // Get the key
                StringBuilder retString = new StringBuilder(CAPACITY);
                if (GetPrivateProfileString("DALSALOR", "Key", null, retString, retString.Capacity, coreCertFile) && retString.Length > 0)
                {
                    certName = retString.ToString();
                }
                else
                {
                    return false;
                }
                // Get the Hash value
                if (GetPrivateProfileString("DALSALOR", "Hash", null, retString, retString.Capacity, coreCertFile) && retString.Length > 0)
                {
                    certHash = retString.ToString();
                }
                else
                {
                    return false;
                }
                certFileName = location + certName + ".crt";
                keyFileName = location + certName + ".key";
                if (!System.IO.File.Exists(certFileName))
                {
                    return false;
                }

                // Get the Hash value from the "real" .key file and compare to the Hash from the core's cert.
                if (GetPrivateProfileString("DALSALOR", "Hash", null, retString, retString.Capacity, keyFileName) && retString.Length > 0)
                {
                    keyHash = retString.ToString();
                }
                else
                {
                    return false;
                }

                // String.Compare here is case-sensitive, so hashes that differ only in letter case
                // do not match.
                return (0 == String.Compare(certHash, keyHash));
            }
            catch
            {
                // Be quiet
            }

            return false;
        }
        /// <summary>
        /// Keeps the text after the last backslash (or slash: Mono lists a share's files with one), in the
        /// same way as NixConfigurationWriter.StripPath.
        /// </summary>
        private string StripPath(string fullpathname)
        {
            if (fullpathname.Length == 0)
            {
                return fullpathname;
            }
            string[] fileinfo = fullpathname.Split(new char[] { '\\', '/' });
            return fileinfo[fileinfo.Length - 1];
        }
        /// <summary>
        /// Drops the folder and returns the text before the last dot: fix.ARL gives fix,
        /// my.fix.ARL gives my.fix, and a name with no dot comes back whole.
        /// </summary>
        private string StripPathAndExtention(string fullpathname)
        {
            if (fullpathname.Length == 0)
            {
                return fullpathname;
            }
            string[] fileinfo = fullpathname.Split(new char[] { '\\' });
            string basename = fileinfo[fileinfo.Length - 1];
            fileinfo = basename.Split(new char[] { '.' });
            // For now all ignore extentions
            if (fileinfo.Length >= 2)
            {
                return basename.Substring(0, basename.LastIndexOf('.'));
            }
            return basename;
        }
        private static string[] SearchSpecicalFiles(string path, string condition)
        {
            try
            {
                return System.IO.Directory.GetFiles(path, condition);
            }
            catch (Exception)
            {
                return null;
            }
        }

    }

    /// <summary>
    /// Base discovery configuration. The file name is prefix + name + .xml, so with the base's
    /// empty prefix "Net" gives Net.xml, while EARPDiscovery gives ARPDiscovery_Net.xml.
    /// </summary>
    public class EXDD
    {
        private string _xddconfigname = string.Empty;
        public virtual string XDDConfigName
        {
            get { return _xddconfigname; }
            set { _xddconfigname = value; }
        }
        public virtual string XDDConfigFilePrefix
        {
            get { return string.Empty; }
        }
        public string XDDConfigFilename
        {
            get { return string.Format("{0}{1}.xml", XDDConfigFilePrefix, XDDConfigName); }
        }
        /// <summary>
        /// Looks under the core's ldlogon\xddconfigfiles share, and logs and returns an empty
        /// string when the file is absent.
        /// </summary>
        public string SourcePath
        {
            get
            {
                string sourcePath = string.Format(@"\\{0}\ldlogon\xddconfigfiles\{1}",
                    CyviVia.ManagementSuite.Data.DB.GetFresh().CoreName, XDDConfigFilename);
                if (System.IO.File.Exists(sourcePath))
                {
                    return sourcePath;
                }
                // Log error
                RollingLog.Log("EXDD: {0} does not exist. Unable to set the source path.", sourcePath);
                return string.Empty;
            }
        }
        /// <summary>
        /// Only subclasses with a non-empty prefix report their name; the base class and EXDDMaster
        /// give an empty string.
        /// </summary>
        public string StatusStringWhenExporting
        {
            get
            {
                if (this.XDDConfigFilePrefix.Length > 0)
                {
                    return this.XDDConfigName;
                }
                return string.Empty;
            }
        }
        public EXDD()
        {
        }
        public EXDD(string configname)
        {
            XDDConfigName = configname;
        }
        /// <summary>
        /// Saves with failIfCoresDontMatch false and the full save level. The base hook does
        /// nothing, and the overrides shown ignore both arguments.
        /// </summary>
        public void Save()
        {
            OnSaveToDB(false, CyviVia.ManagementSuite.Data.DBLoadSaveLevel.DB_LOADSAVE_ALL);
        }
        protected virtual void OnSaveToDB( bool failIfCoresDontMatch, CyviVia.ManagementSuite.Data.DBLoadSaveLevel whatToSave )
        {
        }
    }
    public class EXDDMaster : EXDD
    {
        public EXDDMaster()
        {
        }
        public EXDDMaster(string configName, string arpName, string wapName, int downloadFrequency)
        {
            XDDConfigName = configName;
            ARPName = arpName;
            WAPName = wapName;
            DownloadFrequency = downloadFrequency;
        }
        public string ARPName
        {
            get;
            set;
        }
        public string WAPName
        {
            get;
            set;
        }
        public int DownloadFrequency
        {
            get;
            set;
        }
        /// <summary>
        /// Writes an XDD-Config document holding the selected ARP and WAP names and the download
        /// frequency in minutes. It is saved as UTF-8 to the discovery config folder under the
        /// unprefixed name + .xml, replacing any existing file.
        /// </summary>
        protected override void OnSaveToDB(bool failIfCoresDontMatch, CyviVia.ManagementSuite.Data.DBLoadSaveLevel whatToSave)
        {
            System.Xml.Linq.XDocument masterConfig = new System.Xml.Linq.XDocument(new System.Xml.Linq.XElement("XDD-Config",
                new System.Xml.Linq.XElement("ARPSelected", ARPName),
                new System.Xml.Linq.XElement("WAPSelected", WAPName),
                new System.Xml.Linq.XElement("DownloadFrequencyInMinutes", DownloadFrequency.ToString())));
            System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
            settings.Encoding = System.Text.Encoding.UTF8;
            // The folder comes from DiscoverySettingsUtil.GetConfigPath, and the explicit Close
            // flushes the document to disk.
            System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(CyviVia.ManagementSuite.XDD.WinConsole.DiscoverySettingsUtil.GetConfigPath() + "\\" + XDDConfigName + ".xml", settings);
            masterConfig.WriteTo(writer);
            writer.Close();
        }
    }
    public class EARPDiscovery : EXDD
    {
        /// <summary>
        /// Only the named constructor creates and loads this. After the parameterless constructor
        /// it stays null until assigned, and Save passes it as is to DiscoverySettingsUtil.
        /// </summary>
        public CyviVia.ManagementSuite.XDD.WinConsole.ARPDiscoverySettings settings;
        public override string XDDConfigFilePrefix
        {
            get { return "ARPDiscovery_"; }
        }
        public EARPDiscovery()
        {
        }
        public EARPDiscovery(string configname)
        {
            XDDConfigName = configname;
            settings = new CyviVia.ManagementSuite.XDD.WinConsole.ARPDiscoverySettings();
            settings.Load(XDDConfigName);
        }
        protected override void OnSaveToDB(bool failIfCoresDontMatch, CyviVia.ManagementSuite.Data.DBLoadSaveLevel whatToSave)
        {
            // Persisting is delegated to DiscoverySettingsUtil, built around the settings object
            // loaded in the constructor.
            CyviVia.ManagementSuite.XDD.WinConsole.DiscoverySettingsUtil util = new CyviVia.ManagementSuite.XDD.WinConsole.DiscoverySettingsUtil(settings);
            util.Save();
        }
    }
    public class EWAPDiscovery : EXDD
    {
        /// <summary>
        /// Follows the same lifecycle as EARPDiscovery.settings: only the named constructor fills
        /// it.
        /// </summary>
        public CyviVia.ManagementSuite.XDD.WinConsole.WAPDiscoverySettings settings;
        public override string XDDConfigFilePrefix
        {
            get { return "WAPDiscovery_"; }
        }
        public EWAPDiscovery()
        {
        }
        public EWAPDiscovery(string configname)
        {
            XDDConfigName = configname;
            settings = new CyviVia.ManagementSuite.XDD.WinConsole.WAPDiscoverySettings();
            settings.Load(XDDConfigName);
        }
        protected override void OnSaveToDB(bool failIfCoresDontMatch, CyviVia.ManagementSuite.Data.DBLoadSaveLevel whatToSave)
        {
            CyviVia.ManagementSuite.XDD.WinConsole.DiscoverySettingsUtil util = new CyviVia.ManagementSuite.XDD.WinConsole.DiscoverySettingsUtil(settings);
            util.Save();
        }
    }
}
