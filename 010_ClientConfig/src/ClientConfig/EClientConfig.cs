/*
 * Stores one agent configuration as an XML Settings string with its OS type, product type and
 * default flag, and carries it from one core to another together with everything the settings
 * point to. On export, BeforeExport rewrites behavior IDs as guids and clears the cached reference
 * lists. The serialized __Referenced* properties then re-read Settings to load behaviors, XDD
 * files, remediation servers, the AgentWatcher, custom forms, branding files, alert rulesets and
 * the power policy. On import, OnSaveToDB rewrites the core name and certificates, saves each
 * carried item and patches changed guids back into Settings. It then stores the record, keeps a
 * single default per OS type and rebuilds the agent files on disk. Most helpers reparse Settings
 * on every call, so they share no parsed document.
 */
#pragma warning disable 1591
using System;
using System.IO;
using System.Data;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using System.Text;
using System.Text.RegularExpressions;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.AlertBiz;
using CyviVia.PWM.Data;

namespace ClientConfig
{
	/// <summary>
	/// Client configuration.
	/// </summary>
	public class EClientConfig : Exportable
	{
        /// <summary>
        /// Kept out of XML serialization because __SettingsForExporting writes and reads the same
        /// text under the element name "Settings", with the local core name swapped for a
        /// placeholder.
        /// </summary>
        [EColumn]
        [XmlIgnore]
        public string Settings;
        [EColumn]
        public OSType OSType = OSType.Windows;
        [EColumn]
        public int? ProductType = null;
        /// <summary>
        /// Treated as default whenever it is greater than zero, but the database queries in this
        /// class match the value 1 exactly.
        /// </summary>
        [EColumn]
        public int DefaultConfig = 0;
        [EColumn]
        public string LinuxPrerequisitesLocation = null;

        /// <summary>
        /// These lists are filled lazily by the export getters, or assigned by XML deserialization
        /// on import. OnSaveToDB saves only the lists that are non-null, and BeforeExport resets
        /// them to null so that an export reloads them from the current Settings.
        /// </summary>
        private List<EAgentBehavior> _referencedBehaviors;
        private List<EXDD> _referencedXdds;
        /// <summary>
        /// Unlike the lists, these two are recomputed on every getter call instead of being cached.
        /// SaveRemediationServer writes them back into the stored server list during a save.
        /// </summary>
        private CyviVia.ManagementSuite.ScanAndBlock.Winconsole.RemediationServer _remediationServer;
        private CyviVia.ManagementSuite.ScanAndBlock.Winconsole.RemediationServer _remediationBackupServer;
        private EAgentWatcher _referencedAgentWatcher;
        private List<ECustomDataForm> _referencedCustomDataForms;
        private List<EDesktopManagerBranding> _referencedDesktopManagerBranding;
        private List<AlertRuleset> _referencedAlertRulesets;
        private List<PolicyDef> _referencedPowerManagementDef;
        private bool _localSave;
        
		/// <summary>
		/// When false, OnSaveToDB still saves the record and its references. It skips the
		/// remediation server save? No: that still runs; it skips deleting files under an old name,
		/// rebuilding the configuration files and recording the default core name.
		/// </summary>
		public bool RebuildConfigs = true;

        /// <summary>
        /// Records created here must be saved at the core. The DataRow constructor below only fills
        /// columns from the row and leaves MustSaveAtCore as the base sets it.
        /// </summary>
        public EClientConfig()
        {
            MustSaveAtCore = true;
        }

        public EClientConfig( DataRow row )
        {
            DB.FillFromRow( this, row, DBLoadSaveLevel.DataRow );
        }

        /// <summary>
        /// name of table in database
        /// </summary>
        public override string TableName
        {
            get { return "ClientConfig"; }
        }

        #region Export stuff

        /// <summary>
        /// export wrapper - replaces the core name with a more generic reference (to core name)
        /// </summary>
        [XmlElement("Settings")]
        public string __SettingsForExporting
        {
            get
            {
                // A null value stays null in both directions, so a configuration without settings
                // round-trips unchanged.
                if( Settings == null ) return null;

                // Example: with local core name core1, CoreName="core1" becomes
                // CoreName="%corename%", and CoreName="core1.lan" becomes
                // CoreName="%corename%.lan", because the third group keeps the closing quote or
                // the dot. Matching ignores case, and a CoreName holding a different host is left
                // alone.
                string regex = string.Format( "(CoreName=\")({0})([\".])", DB.db.CoreName );
                return Regex.Replace( Settings, regex, @"$1%corename%$3", RegexOptions.IgnoreCase );
            }
            set
            {
                if( value == null )
                {
                    Settings = value;
                }
                else
                {
                    // String.Replace is ordinal and case-sensitive, and it swaps every %corename%
                    // in the text, not only those inside CoreName attributes.
                    Settings = value.Replace( "%corename%", DB.db.CoreName );
                }
            }
        }

        /// <summary>
        /// Parses Settings on every read and looks only at the first commonsettings element. It is
        /// true only when that element's specialoptions attribute is exactly "bmc only", compared
        /// case-sensitively; a missing element or attribute gives false.
        /// </summary>
        public bool BMCOnly
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(Settings);

                XmlNodeList commonSettingsNodes = doc.GetElementsByTagName("commonsettings");
                if (commonSettingsNodes != null && commonSettingsNodes.Count > 0)
                {
                    XmlAttributeCollection attribs = commonSettingsNodes.Item(0).Attributes;
                    XmlNode specialOptions = attribs.GetNamedItem("specialoptions");
                    if (specialOptions != null && specialOptions.Value == "bmc only")
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// This table drives __ReferencedBehaviors. Each row names the element and attribute that
        /// hold the behavior's ID or guid and, optionally, the element, attribute and value that
        /// must be present for the behavior to count as enabled. Example: the antivirus row reads
        /// AVBehavior from the Antivirus element only when ComponentList carries
        /// antivirus="enable". Rows built without an enable triple always pass IsEnabled, and the
        /// VulScan type appears in two rows with different elements.
        /// </summary>
        public static readonly ReferencedBehaviorInfo[] _referencedBehaviorTypes = new ReferencedBehaviorInfo[] 
        {
            new ReferencedBehaviorInfo(BehaviorTypeEnum.Antivirus, AntiVirusDataObject.AntivirusExportableType, 
                "Antivirus", "AVBehavior", "ComponentList", "antivirus", "enable"),
            new ReferencedBehaviorInfo(BehaviorTypeEnum.VulScan, VulScanDataObject.AgentBehaviorType, 
                "VulScan", "AgentBehavior"),
            new ReferencedBehaviorInfo(BehaviorTypeEnum.CustomVariable, VulScanDataObject.AgentBehaviorType, 
                "CustomVars", "CVBehavior"),
            new ReferencedBehaviorInfo(BehaviorTypeEnum.WindowsFirewall, FirewallDataObject.WindowsFirewallType, 
                "Firewall", "FirewallBehavior", "Firewall", "EnableConfigureFirewall", "true"),
            new ReferencedBehaviorInfo(BehaviorTypeEnum.VulScan, VulScanDataObject.AgentBehaviorType, "HighFreqVulScan", "AgentBehavior", 
                "HighFreqVulScan", "HighFreqVulScanEnable", "true"),
            new ReferencedBehaviorInfo(BehaviorTypeEnum.EndpointSecurity, LDSecurityDataObject.EndpointSecurityType,
                "EndpointSecurity", "HipsBehavior", "EndpointSecurity", "EndpointSecurity", "enable" ),
        };

        /// <summary>
        /// Uses the same scheme for discovery files: the arpsel and wapsel attributes of Xdd hold
        /// the file names, and Xdd's arp and wap attributes must equal "enable". The types are
        /// resolved by name through ExportableContainer.GetType when the class is first
        /// initialized.
        /// </summary>
        public static readonly ReferencedXDDInfo[] _referencedXDDTypes = new ReferencedXDDInfo[]
        {
            new ReferencedXDDInfo(XDDTypeEnum.ARPDiscovery, ExportableContainer.GetType("PanelManager", "ClientConfig.EARPDiscovery"),
                "Xdd", "arpsel", "Xdd", "arp", "enable"),
            new ReferencedXDDInfo(XDDTypeEnum.WAPDiscovery, ExportableContainer.GetType("PanelManager", "ClientConfig.EWAPDiscovery"),
                "Xdd", "wapsel", "Xdd", "wap", "enable"),
        };

        /// <summary>
        /// Describes where in Settings one referenced item lives and which Exportable type loads
        /// it. ElementName and AttrName locate the reference, and the three Enable fields form the
        /// optional gate checked by IsEnabled.
        /// </summary>
        public class ReferencedTypeInfo
        {
            public Type Type;
            public string ElementName;
            public string AttrName;
            public string EnableElementName;
            public string EnableAttrName;
            public string EnableAttrValue;

            /// <summary>
            /// Empty enable fields mean there is no condition. IsEnabled then compares an empty
            /// value with the empty lookup result and reports true.
            /// </summary>
            public ReferencedTypeInfo(Type type, string elementName, string attrName)
            {
                Type = type;
                ElementName = elementName;
                AttrName = attrName;
                EnableElementName = string.Empty;
                EnableAttrName = string.Empty;
                EnableAttrValue = string.Empty;
            }

            public ReferencedTypeInfo(Type type, string elementName, string attrName, string enableElementName, string enableAttrName, string enableAttrValue)
            {
                Type = type;
                ElementName = elementName;
                AttrName = attrName;
                EnableElementName = enableElementName;
                EnableAttrName = enableAttrName;
                EnableAttrValue = enableAttrValue;
            }
        }

        /// <summary>
        /// Pairs a BehaviorTypeEnum value with the Settings location of that behavior's reference.
        /// The export getters read only TypeInfo.
        /// </summary>
        public class ReferencedBehaviorInfo
        {
            public BehaviorTypeEnum BehaviorType;
            public ReferencedTypeInfo TypeInfo;

            public ReferencedBehaviorInfo(BehaviorTypeEnum behaviorType, Type type, string elementName, string attrName )
            {
                BehaviorType = behaviorType;
                TypeInfo = new ReferencedTypeInfo(type, elementName, attrName);
            }
            
            public ReferencedBehaviorInfo(BehaviorTypeEnum behaviorType, Type type, string elementName, string attrName,
                string enableElementName, string enableAttrName, string enableAttrValue)
            {
                BehaviorType = behaviorType;
                TypeInfo = new ReferencedTypeInfo(type, elementName, attrName, enableElementName, enableAttrName, enableAttrValue);
            }
        }

        /// <summary>
        /// Pairs an XDDTypeEnum value with the Settings location of one discovery file name and its
        /// enable gate.
        /// </summary>
        public class ReferencedXDDInfo
        {
            public XDDTypeEnum XDDType;
            public ReferencedTypeInfo TypeInfo;

            public ReferencedXDDInfo(XDDTypeEnum xddType, Type type, string elementName, string attrName )
            {
                XDDType = xddType;
                TypeInfo = new ReferencedTypeInfo(type, elementName, attrName);
            }
            
            public ReferencedXDDInfo(XDDTypeEnum xddType, Type type, string elementName, string attrName,
                string enableElementName, string enableAttrName, string enableAttrValue)
            {
                XDDType = xddType;
                TypeInfo = new ReferencedTypeInfo(type, elementName, attrName, enableElementName, enableAttrName, enableAttrValue);
            }
        }

        /// <summary>
        /// Extra export helper class - Extracts dependent behaviors from the settings xml
        /// </summary>
        [XmlElement("ReferencedBehaviors")]
        public List<EAgentBehavior> __ReferencedBehaviors
        {
            get 
            {
                // Builds the list once per cache reset. For each table row whose enable condition
                // holds, it loads the behavior and skips rows that yield null, so the list follows
                // table order and may be empty.
                if (_referencedBehaviors == null)
                {
                    _referencedBehaviors = new List<EAgentBehavior>();
                    EAgentBehavior exp;
                    foreach (ReferencedBehaviorInfo bt in _referencedBehaviorTypes)
                    {
                        if ( IsEnabled( bt.TypeInfo.EnableElementName, bt.TypeInfo.EnableAttrName, bt.TypeInfo.EnableAttrValue ) )
                        {
                            exp = GetBehaviorExportables( bt );
                            if ( exp != null )
                                _referencedBehaviors.Add(exp);
                        }
                    }
                }
                return _referencedBehaviors;
            }
            set
            {
                _referencedBehaviors = value;
            }
        }

        /// <summary>
        /// wrapper for BehaviorTypes (export helper object)
        /// </summary>
        /// <param name="bt"></param>
        /// <returns></returns>
        private EAgentBehavior GetBehaviorExportables(ReferencedBehaviorInfo bt)
        {
            // With no settings there is nothing to reference, so the caller drops this row.
            if( string.IsNullOrEmpty( Settings ) )
                return null;

            // The attribute holds either a numeric ID or, after ConvertBehaviorIDsToGuids has run,
            // a guid string. TryParse picks the matching LoadFromDB overload, so "42" loads by ID
            // and a guid loads by guid.
            string guid = GetAttributeValue(bt.TypeInfo.ElementName, bt.TypeInfo.AttrName);
            if (guid.Length > 0)
            {
                RollingLog.Log("Agent configuration included AgentBehavior = {0}, adding the behavior to exportable items...", guid);

                int idn = -1;
                EAgentBehavior behav;
                if (int.TryParse(guid, out idn))
                {
                    behav = Exportable.LoadFromDB(bt.TypeInfo.Type, idn) as EAgentBehavior;
                }
                else
                {
                    behav = Exportable.LoadFromDB(bt.TypeInfo.Type, guid) as EAgentBehavior;
                }

                // A missing behavior is only logged; the null return makes the caller leave it out
                // instead of failing the export.
                if (behav == null)
                {
                    RollingLog.Log("Agent behavior not found.  Returning null");
                }
                return behav;
            }
            else
            {
                RollingLog.Log("Agent configuration for type = {0} not included. removing the behavior from exportable items...", bt.TypeInfo.Type.ToString());
                return null;
            }
        }

        /// <summary>
        /// Extra export helper class - XDD objects
        /// </summary>
        [XmlElement("ReferencedXdds")]
        public List<EXDD> __ReferencedXdds
        {
            get
            {
                // Each enabled discovery kind that yields an object is added, and its file name is
                // remembered for the master entry built below.
                if (_referencedXdds == null)
                {
                    string arpxddname = string.Empty;
                    string wapxddname = string.Empty;

                    _referencedXdds = new List<EXDD>();
                    EXDD exp;
                    foreach (ReferencedXDDInfo xdd in _referencedXDDTypes)
                    {
                        if (IsEnabled(xdd.TypeInfo.EnableElementName, xdd.TypeInfo.EnableAttrName, xdd.TypeInfo.EnableAttrValue))
                        {
                            exp = GetXDDExportables(xdd);
                            if (exp != null)
                            {
                                _referencedXdds.Add(exp);
                                if (exp is EARPDiscovery)
                                    arpxddname = exp.XDDConfigFilename;
                                if (exp is EWAPDiscovery)
                                    wapxddname = exp.XDDConfigFilename;
                            }
                        }
                    }

                    // The master entry is added only when at least one discovery file was found,
                    // and it is always last. The name of a kind that was not found stays empty.
                    if (_referencedXdds.Count > 0)
                    {
                        // A missing or non-numeric dwnldfreq leaves interval at 0, because a
                        // failed TryParse sets its out value to 0.
                        string value = GetAttributeValue("Xdd", "dwnldfreq");
                        int interval = 0;
                        int.TryParse(value, out interval);

                        EXDD xdd = new EXDDMaster(Name, arpxddname, wapxddname, interval);
                        if (xdd != null)
                            _referencedXdds.Add(xdd);
                    }
                }
                return _referencedXdds;
            }
            set
            {
                _referencedXdds = value;
            }
        }

        /// <summary>
        /// wrapper for XDD objects (export helper object)
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        private EXDD GetXDDExportables(ReferencedXDDInfo x)
        {
            if (string.IsNullOrEmpty(Settings))
                return null;

            string xddname = GetAttributeValue(x.TypeInfo.ElementName, x.TypeInfo.AttrName);
            // Only the two known discovery types are built from the file name. Any other type, or
            // an empty name, falls through to the null return.
            if (xddname.Length > 0)
            {
                RollingLog.Log("Agent configuration included {0} = '{1}', adding the XDD to exportable items...", x.TypeInfo.AttrName, xddname);

                if (x.TypeInfo.Type == typeof(EARPDiscovery))
                {
                    EARPDiscovery arp = new EARPDiscovery(xddname);
                    if (arp != null)
                        return arp;
                }
                else if (x.TypeInfo.Type == typeof(EWAPDiscovery))
                {
                    EWAPDiscovery wap = new EWAPDiscovery(xddname);
                    if (wap != null)
                        return wap;
                }
            }

            RollingLog.Log("XDD for type = {0} not included. removing the XDD from exportable items...", x.TypeInfo.Type.ToString());
            return null;
        }

        /// <summary>
        /// Extra export helper class - remediation servers
        /// </summary>
        [XmlElement("ReferencedRemediationServer")]
        public CyviVia.ManagementSuite.ScanAndBlock.Winconsole.RemediationServer __ReferencedRemediationServer
        {
            get
            {
                // Not cached: each read clears the field and rebuilds it from Settings and the
                // stored server list. A server is returned only when Lta8021x equals "enable"
                // ignoring case and RemediationServer is non-empty. Names are matched ignoring
                // case, the first match wins, and the result is null when no stored server has
                // that name.
                _remediationServer = null;

                string lta8021x = GetAttributeValue("Lta8021xSupport", "Lta8021x");
                if (string.IsNullOrEmpty(lta8021x) || string.Compare(lta8021x, "enable", true) != 0)
                    return _remediationServer;

                string remserver = GetAttributeValue("Lta8021xSupport", "RemediationServer");
                if (string.IsNullOrEmpty(remserver))
                    return _remediationServer;

                ArrayList servers = CyviVia.ManagementSuite.ScanAndBlock.Winconsole.RemediationServersIO.Load();
                foreach (CyviVia.ManagementSuite.ScanAndBlock.Winconsole.RemediationServer s in servers)
                {
                    if (string.Compare(s.ServerName, remserver, true) == 0)
                    {
                        _remediationServer = s;
                        break;
                    }
                }

                return _remediationServer;
            }
            set
            {
                _remediationServer = value;
            }
        }

        /// <summary>
        /// Extra export helper class - backup remediation servers
        /// </summary>
        [XmlElement("ReferencedBackupRemediationServer")]
        public CyviVia.ManagementSuite.ScanAndBlock.Winconsole.RemediationServer __ReferencedBackupRemediationServer
        {
            get
            {
                // Depends on _remediationServer as left by the primary getter or setter. If this
                // is read before either has run, the field is null and nothing is found. The
                // backup name is matched against stored servers ignoring case.
                _remediationBackupServer = null;
                if (_remediationServer != null && !string.IsNullOrEmpty(_remediationServer.BackupServer))
                {
                    ArrayList servers = CyviVia.ManagementSuite.ScanAndBlock.Winconsole.RemediationServersIO.Load();
                    foreach (CyviVia.ManagementSuite.ScanAndBlock.Winconsole.RemediationServer s in servers)
                    {
                        if (string.Compare(s.ServerName, _remediationServer.BackupServer, true) == 0)
                        {
                            _remediationBackupServer = s;
                            break;
                        }
                    }
                }
                return _remediationBackupServer;
            }
            set
            {
                _remediationBackupServer = value;
            }
        }

        /// <summary>
        /// Obtains the value of the specified attribute
        /// </summary>
        /// <param name="tagname"></param>
        /// <param name="attrname"></param>
        /// <returns></returns>
        public string GetAttributeValue(string tagname, string attrname)
        {
            // Reparses Settings on every call and returns the value from the first element named
            // tagname that carries the attribute, skipping earlier elements that lack it. Example:
            // <A/><A x="1"/><A x="2"/> gives "1". The result is an empty string, never null, when
            // Settings is empty or nothing matches, so callers test Length.
            if (string.IsNullOrEmpty(Settings))
                return string.Empty;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(Settings);

            XmlNodeList nodes = doc.GetElementsByTagName(tagname);
            foreach (XmlNode node in nodes)
            {
                XmlAttributeCollection attribs = node.Attributes;
                XmlNode attrNode = attribs.GetNamedItem(attrname);
                if (attrNode != null)
                {
                    return attrNode.Value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Obtains the values of the specified attribute
        /// </summary>
        /// <param name="tagname"></param>
        /// <param name="attrname"></param>
        /// <returns></returns>
        public ArrayList GetAttributeValues(string tagname, string attrname)
        {
            // Unlike GetAttributeValue, this returns null rather than an empty list when Settings
            // is empty. Otherwise it returns every matching value in document order, which may be
            // an empty list.
            if (string.IsNullOrEmpty(Settings))
                return null;

            ArrayList arrValues = new ArrayList();

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(Settings);

            XmlNodeList nodes = doc.GetElementsByTagName(tagname);
            foreach (XmlNode node in nodes)
            {
                XmlAttributeCollection attribs = node.Attributes;
                XmlNode attrNode = attribs.GetNamedItem(attrname);
                if (attrNode != null)
                {
                    arrValues.Add(attrNode.Value);
                }
            }
            return arrValues;
        }

        private bool IsEnabled(string elementname, string attrname, string attrvalue)
        {
            // Empty Settings disables everything. Otherwise both sides are lowercased before
            // comparing. Example: a row with no enable condition calls GetAttributeValue("", ""),
            // which finds no element and returns empty, so it equals the empty attrvalue and
            // counts as enabled.
            if (string.IsNullOrEmpty(Settings))
                return false;

            return attrvalue.ToLower() == GetAttributeValue(elementname, attrname).ToLower();

        }
        /// <summary>
        /// Extra export helper class - AgentWatcher object
        /// </summary>
        [XmlElement("ReferencedAgentWatcher")]
        public EAgentWatcher __ReferencedAgentWatcher
        {
            get
            {
                // Only an assigned or deserialized watcher is kept. While the field is null, every
                // read rebuilds the watcher from Settings and the disk.
                return ( _referencedAgentWatcher == null ) ? GetAgentWatcherExportable() : _referencedAgentWatcher;
            }
            set
            {
                _referencedAgentWatcher = value;
            }
        }

        /// <summary>
        /// wrapper for AgentWatcher object (export helper object)
        /// </summary>
        /// <returns></returns>
        private EAgentWatcher GetAgentWatcherExportable()
        {
            if (string.IsNullOrEmpty(Settings))
                return null;

            // Requires useWatcher="true", ignoring case, and the ini file named by iniPath to
            // exist in the ldlogon share of the current core. Example: an iniPath of w.ini is
            // looked up as \\<core name>\ldlogon\w.ini.
            if ( !IsEnabled ("AgentWatcher", "useWatcher", "true" ) )
                return null;

            string ini = GetAttributeValue("AgentWatcher", "iniPath");
            string path = String.Format( @"\\{0}\ldlogon\{1}", GetCoreName(), ini );

            if (!File.Exists(path))
                return null;

            return EAgentWatcher.Load( EAgentWatcher.GetConfigName( path ) );
        }

        /// <summary>
        /// Extra export helper class - custom data forms
        /// </summary>
        [XmlElement("ReferencedCustomDataForms")]
        public List<ECustomDataForm> __ReferencedCustomDataForms
        {
            get
            {
                if (_referencedCustomDataForms == null)
                {
                    // Creates one ECustomDataForm per name from SelectedCustomDataForms, in the
                    // same order.
                    _referencedCustomDataForms = new List<ECustomDataForm>();
                    ECustomDataForm exp;
                    foreach (string name in SelectedCustomDataForms)
                    {
                        exp = new ECustomDataForm(name);
                        if (exp != null)
                            _referencedCustomDataForms.Add(exp);
                    }
                }
                return _referencedCustomDataForms;
            }
            set
            {
                _referencedCustomDataForms = value;
            }
        }

        private ArrayList SelectedCustomDataForms
        {
            get
            {
                ArrayList arrdata = new ArrayList();

                if (string.IsNullOrEmpty(Settings))
                    return arrdata;

                // Reads CustomDataFormSent0, CustomDataFormSent1 and so on from CustomFormSent
                // until the first missing or empty one. Names after a gap are never reached.
                // Example: Sent0="A", Sent1="B" and no Sent2 give [A, B]; a missing Sent0 gives an
                // empty list even if Sent1 is set.
                int counter = 0;
                while (true)
                {
                    string datatosend = GetAttributeValue("CustomFormSent", string.Format("CustomDataFormSent{0}", counter));
                    if (datatosend.Length == 0)
                        break;

                    arrdata.Add(datatosend);
                    counter++;
                }
                return arrdata;
            }
        }

        /// <summary>
        /// Extra export helper class - desktop manager branding
        /// </summary>
        [XmlElement("ReferencedDesktopManagerBranding")]
        public List<EDesktopManagerBranding> __ReferencedDesktopManagerBranding
        {
            get
            {
                if (_referencedDesktopManagerBranding == null)
                {
                    // Creates one branding item per file name returned by DesktopManagerFiles.
                    _referencedDesktopManagerBranding = new List<EDesktopManagerBranding>();
                    EDesktopManagerBranding exp;
                    foreach (string name in DesktopManagerFiles)
                    {
                        exp = new EDesktopManagerBranding(name);
                        if (exp != null)
                            _referencedDesktopManagerBranding.Add(exp);
                    }
                }
                return _referencedDesktopManagerBranding;
            }
            set
            {
                _referencedDesktopManagerBranding = value;
            }
        }

        private string[] DesktopManagerFiles
        {
            get
            {
                List<string> files = new List<string>();

                // The logo file comes first and the icon second, and each is included only when
                // its attribute is non-empty, so the array holds zero, one or two names.
                string logofile = GetAttributeValue("DesktopManager", "CustomLogoFile");
                if (!string.IsNullOrEmpty(logofile))
                    files.Add(logofile);

                string iconfile = GetAttributeValue("DesktopManager", "CustomIconFile");
                if (!string.IsNullOrEmpty(iconfile))
                    files.Add(iconfile);

                return files.ToArray();
            }
        }

        /// <summary>
        /// Extra export helper class - alert rulesets
        /// </summary>
        [XmlElement("ReferencedAlertRulesets")]
        public List<AlertRuleset> __ReferencedAlertRulesets
        {
            get
            {
                if (_referencedAlertRulesets == null)
                {
                    // Returns null for empty Settings and leaves the cache null, so the next read
                    // tries again.
                    if (string.IsNullOrEmpty(Settings))
                        return null;

                    _referencedAlertRulesets = new List<AlertRuleset>();

                    // Every Guid attribute on any ConfigItem element counts as a ruleset
                    // reference. Loads that return null or throw are logged and skipped, so one
                    // bad guid never stops the rest.
                    ArrayList arList = GetAttributeValues("ConfigItem", "Guid");

                    foreach (string guid in arList)
                    {
                        if (guid.Length > 0)
                        {
                            RollingLog.Log("Agent configuration included Alert ruleset = {0}, adding the behavior to exportable items...", guid);

                            try
                            {
                                AlertRuleset ruleset = Exportable.LoadFromDB(typeof(AlertRuleset), guid) as AlertRuleset;

                                if (ruleset == null)
                                {
                                    RollingLog.Log("ERROR: Failed to load alert ruleset for guid = {0}", guid);
                                }
                                else
                                {
                                    _referencedAlertRulesets.Add(ruleset);
                                }
                            }
                            catch (Exception ex)
                            {
                                RollingLog.Log("Alert ruleset not found for guid {0}: {1}", guid, ex.ToString() );
                            }
                        }
                        else
                        {
                            RollingLog.Log("The selected guid is empty."); 
                        }

                    }
                }
                return _referencedAlertRulesets;
            }
            set
            {
                _referencedAlertRulesets = value;
            }
        }

        /// <summary>
        /// Extra export helper class - power management scheme
        /// </summary>
        [XmlElement("ReferencedPowerManagementDef")]
        public List<PolicyDef> __ReferencedPowerManagementDef
        {
            get
            {
                if (_referencedPowerManagementDef == null)
                {
                    // Holds at most one policy. SelectedPolicyIDN is passed to LoadFromDB as a
                    // string, and the list stays empty when the attribute is missing or nothing
                    // loads.
                    _referencedPowerManagementDef = new List<PolicyDef>();
                    string guid = GetAttributeValue("PowerManagement", "SelectedPolicyIDN");
                    if ( !string.IsNullOrEmpty( guid ))
                    {
                        PolicyDef def = null;
                        def = Exportable.LoadFromDB(typeof(CyviVia.PWM.Data.PolicyDef), guid) as PolicyDef;

                        if (def != null)
                        {
                            _referencedPowerManagementDef.Add(def);
                        }
                    }
                    else
                    {
                        RollingLog.Log("__ReferencedPowerManagementDef: no selected policy");
                    }
                }

                return _referencedPowerManagementDef;
            }
            set
            {
                _referencedPowerManagementDef = value;
            }
        }

        #endregion

		#region static

		public static EClientConfig GetDefaultConfiguration( OSType osType )
		{
			try 
			{
                // Returns the first record whose DefaultConfig is exactly 1 for this OS type. It
                // returns null when there is none or the query fails, and the error is traced, not
                // thrown.
                List<Exportable> results = LoadFromDBByFilter(typeof(EClientConfig), DBLoadSaveLevel.Data, "e.DefaultConfig = ? and e.OsType = ?", 1, osType );
                if (results.Count > 0)
                {
                    return results[0] as EClientConfig;
                }
			}
			catch( Exception e )
			{
				Trace.WriteLine( "GetDefaultConfiguration failed: " + e.ToString() );
			}
			return null;
		}

		public static OSType GetConfigurationOsType( int idn )
		{
			try 
			{
                // Reads only the OsType column of the matching row. Any exception is traced and
                // mapped to OSType.Unknown instead of being raised.
                DataRow row = CyviViaDatabase.Get().ExecuteRowP("select OsType from ClientConfig where ClientConfig_idn = ?", idn );
				return (OSType) RowHelper.GetInt(row, "OSType", 0 );	
			} 
			catch( Exception ex ) 
			{
				Trace.WriteLine( "Exception retrieving configuration OS Type " + ex.Message );
				return OSType.Unknown;
			}
		}

        /// <summary>
        /// When false, OnSaveToDB treats the save as an import and rewrites the core name and
        /// certificates in Settings.
        /// </summary>
        [XmlIgnore]
        public bool LocalSave
        {
            get { return _localSave; }
            set { _localSave = value; }
        }

        /// <summary>
        /// Returns a list index, not the number itself. Example: "Cfg", "Cfg (2)" and "Cfg (10)"
        /// are parsed from the last '(' to the final ')' as 2 and 10, so the index of "Cfg (10)" is
        /// returned. When no name ends in a numbered suffix, the index stays 0 and the first result
        /// is chosen.
        /// </summary>
        private int GetHighestFileNumberIndex(List<Exportable> results)
        {
            int result = -1;
            int foundResult = 0;
            for (int i = 0; i < results.Count; i++)
            {
                if (results[i].Name.EndsWith(")"))
                {
                    // Parse number from filename.
                    int j = results[i].Name.LastIndexOf('(');
                    if (-1 != j)
                    {
                        int tmp;
                        if (int.TryParse(results[i].Name.Substring(j + 1, results[i].Name.Length - j - 2), out tmp) && tmp > result)
                        {
                            result = tmp;
                            foundResult = i;
                        }
                    }
                }
            }
            return foundResult;
        }

        public override Exportable FindDuplicate()
        {
            try
            {
                // Matches this Name exactly or followed by a numbered suffix, excluding
                // this record's own ID and narrowed further by And_EnumerateFilter. Example:
                // "Cfg", "Cfg (1)" and "Cfg (3)" all match, and the "(3)" record is returned.
                string sql = SelectPrefix + string.Format("WHERE (e.Name = ? OR e.Name LIKE ?) AND e.{0} != ? {1}", IDColumn, And_EnumerateFilter);
                List<Exportable> results = Exportable.LoadFromDBWithSQL(typeof(EClientConfig), sql, Name, Name + " (%)", ID);

                if (results.Count == 0)
                {
                    return null;
                }
                else
                {
                    return (EClientConfig)results[GetHighestFileNumberIndex(results)];
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as having no duplicate.
                RollingLog.Log(ex.ToString());
                return null;
            }
            
        }

        /// <summary>
        /// called before exporting the item...
        /// </summary>
        public override void BeforeExport()
        {
            // During a database save the cached references must survive, because OnSaveToDB saves
            // from them after this runs.
            if (ExportableSaveState.SavingToDB)
            {
                base.BeforeExport();
                RollingLog.Log("EClientConfig.BeforeExport ({0}): NOT clearing referenced items", Name);
                return;
            }

            // replace selected behaviors by guids
            ConvertBehaviorIDsToGuids();

            // The conversion runs first, so the caches cleared next reload against guid
            // references. The remediation server getters need no reset because they never cache.
            RollingLog.Log("EClientConfig.BeforeExport ({0}): clearing referenced items to force them to reload.", Name);

            // clear all "referenced" items to force it to reload...
            __ReferencedAgentWatcher = null;
            __ReferencedBehaviors = null;
            __ReferencedCustomDataForms = null;
            __ReferencedDesktopManagerBranding = null;
            __ReferencedAlertRulesets = null;
            __ReferencedXdds = null;
            __ReferencedPowerManagementDef = null;

            base.BeforeExport();
        }

		/// <summary>
		/// Returns the core name that CbaDataObject reads from Settings. Any failure, including
		/// null or malformed Settings, gives an empty string.
		/// </summary>
		public string GetConfigurationCoreName()
		{
			string coreName = string.Empty;

			try 
			{
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(Settings);
                CbaDataObject cbaObj = new CbaDataObject();
                cbaObj.OnLoad(doc);
				coreName = cbaObj.CoreName;
			} 
			catch( Exception ex ) 
			{
				Trace.WriteLine( "Exception retrieving fqdn name " + ex.Message );
			}

			return coreName;
		}

		/// <summary>
		/// Asks the core's anonymous software distribution web service, reached over HTTP by the
		/// database's core name, for its fully qualified name. The result is empty when the call
		/// fails. A reply without a dot is logged as a failure but still returned, because fqdn was
		/// assigned before the throw.
		/// </summary>
		public static string GetCoreFQDN()
		{
			string fqdn = string.Empty;

			try 
			{
                PanelManager.CoreAnonSoftDistrib.SoftwareDistribution asd = new PanelManager.CoreAnonSoftDistrib.SoftwareDistribution();
                asd.Url = string.Format( "http://{0}/cyvivia/managementsuite/core/core.anonymous/softwaredistribution.asmx", DB.db.CoreName );
                fqdn = asd.CoreFQDName();

                if (!fqdn.Contains("."))
                {
                    throw (new Exception("Could not determine core FQDN name."));
                }
			} 
			catch( Exception ex ) 
			{
				Trace.WriteLine( "Exception retrieving FQDN name " + ex.Message );
			}
            return fqdn;
		}
        private void ConvertBehaviorIDsToGuids()
        {
            // Null Settings is left as is. An empty string makes LoadXml throw, and the exception
            // is logged below.
            if (Settings == null)
                return;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(Settings);
                
                // The data objects run in this order on one shared XmlDocument, so each sees the
                // edits of the ones before it.
                Type[] dataObjectTypes = new Type[] 
                { 
                    typeof(AntiVirusDataObject), 
                    typeof(VulScanDataObject), 
                    typeof(FirewallDataObject), 
                    typeof(PowerManagementDataObject),
                    typeof(HighFreqVulScanDataObject),
                    typeof(CustomVariablesDataObject),
                    typeof(LDSecurityDataObject)
                };
                
                foreach (Type t in dataObjectTypes)
                {
                    // Each type must derive from ClientConfigDataObject and have a public
                    // parameterless constructor; otherwise the call throws and is logged. OnLoad
                    // reads the object's section and OnOk writes it back into the same document.
                    ClientConfigDataObject dojb = (ClientConfigDataObject)t.GetConstructor(Type.EmptyTypes).Invoke(null);

                    dojb.OnLoad(doc);
                    dojb.OnOk(doc);
                }

                // Settings is reassigned only after every data object succeeds. An exception
                // leaves it unchanged and is only logged.
                Settings = FormatXml(doc);
            }
            catch (System.Exception ex)
            {
                RollingLog.Log(ex.ToString());
            }
       }

        protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
        {
            CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("Entering EClientConfig.OnSaveToDB" );

            if (!this.LocalSave)
            {
                // if not a local save (i.e. we're using export/import), we need to replace the core name from the source
                // core to the new target core....
                string regularCoreName = this.GetCoreName();
                this.ReplaceCoreAttrInSettingsIfNeeded(regularCoreName);
            }

            // SettingHelper parses the current Settings once. Each referenced item is saved first
            // so its final guid is known, that guid is written into the helper, and the helper's
            // text replaces Settings before base.OnSaveToDB stores the record.
            if (whatToSave >= DBLoadSaveLevel.Base)
            {
                SettingHelper helper = new SettingHelper(Settings);

                if (_referencedPowerManagementDef != null)
                {
                    // With several policies each one rewrites the same attribute, so the last
                    // policy saved wins.
                    foreach (PolicyDef def in _referencedPowerManagementDef)
                    {
                        def.SaveToDB(failIfCoresDontMatch, whatToSave);

                        // update our configuration to use this new Guid
                        helper.ReplacePowerManagementSettingGuid(def.Guid);
                    }
                }

                if (_referencedBehaviors != null)
                {
					foreach (EAgentBehavior behav in _referencedBehaviors)
					{
		                // Only behaviors whose guid changed during their own save, compared
		                // ignoring case, are rewritten into the settings.
		                string oldGuid = behav.Guid;

						behav.SaveToDB(failIfCoresDontMatch, whatToSave);

						if (string.Compare(behav.Guid, oldGuid, true) != 0)
						{
                            helper.UpdateAgentBehaviorGuid(behav, oldGuid);
						}

					}
                }

                if (_referencedAgentWatcher != null)
                {
                    // Always saved at Base level, whatever level the caller asked for.
                    _referencedAgentWatcher.SaveToDB(failIfCoresDontMatch, DBLoadSaveLevel.Base);
                }

                if (_referencedCustomDataForms != null)
                {
                    foreach (ECustomDataForm exp in _referencedCustomDataForms)
                    {
                        exp.SaveToDB(failIfCoresDontMatch, whatToSave);
                    }
                }

                if (_referencedDesktopManagerBranding != null)
                {
                    foreach (EDesktopManagerBranding exp in _referencedDesktopManagerBranding)
                    {
                        exp.SaveToDB(failIfCoresDontMatch, whatToSave);
                    }
                }

                if (_referencedAlertRulesets != null)
                {
                    foreach (AlertRuleset exp in _referencedAlertRulesets)
                    {
                        exp.SaveToDB(failIfCoresDontMatch, whatToSave);
                    }
                }

                if (_referencedXdds != null)
                {
                    foreach (EXDD exp in _referencedXdds)
                    {
                        // Discovery entries use their own Save, which takes neither
                        // failIfCoresDontMatch nor the save level.
                        exp.Save();
                    }
                }

                Settings = helper.ToString();
            }

            base.OnSaveToDB(failIfCoresDontMatch, whatToSave);

            if (0 < DefaultConfig)
            {
                // A record that was already default needs no clean-up here. Only a newly default
                // record clears the flag on other records of the same OS type.
                if (!AlreadyExistsAndDefault())
                {
                    CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("EClientConfig OnSaveToDB: {0} is set to be the default config, removing the exisiting default config for ostype = {1}", this.Name, this.OSType);
                    RemoveDefaultValueForOSType();
                }
            }
            else
            {
                // Our item is not default, but instead maybe it is on the target core (we exported an old version of this
                // configuration).  We need to ensure that our configuration series do not have a current default item since the
                // configuration we are getting from the source core just got set to default 0
                if (AlreadyExistsAndDefault())
                {
                    CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("EClientConfig OnSaveToDB: {0} is not the default config on the source core, but it is on the target core. Changing it to default...", this.Name);
                    // The stored record is updated to match the in-memory value. It
                    // drives SaveDefaultCoreName and SetConfigAsDefault later in this call.
                    DefaultConfig = 1;
                    DB.db.ExecuteNonQueryP("Update ClientConfig SET DefaultConfig = ? WHERE ClientConfig_Idn = ?", 1, base.ID);
                }
            }
            //modify build config file.
            if (whatToSave >= DBLoadSaveLevel.Base)
            {
                // The remediation servers are merged even when RebuildConfigs is false.
                SaveRemediationServer();

                if (RebuildConfigs)
                {
                    // SaveViaWebService is static and shared, so it is switched off while the
                    // files are rebuilt and then set back to the value it had.
                    bool oldValue = CyviVia.ManagementSuite.Data.Exportable.SaveViaWebService;
                    CyviVia.ManagementSuite.Data.Exportable.SaveViaWebService = false;
                    try
                    {

                    // A rename is detected by comparing names with the previous record, ignoring
                    // case. Each listed OS type deletes the old name's files in the same way, and
                    // other OS types delete nothing.
                    if ((_previousExportable != null) && (string.Compare(_previousExportable.Name, Name, true) != 0))
                    {
                        // if the old name does not match the new name, we need to clear up the configuration files under the old name
                        // from the logon directory\CBAConfig
                        if (OSType == OSType.Windows || OSType == OSType.WinServer)
                        {
                            ClientCfgPanelManager.DeleteConfigurationFiles(_previousExportable.Name);
                        }
                        else if (OSType == OSType.Macintosh)
                        {
                            ClientCfgPanelManager.DeleteConfigurationFiles(_previousExportable.Name);
                        }
                        else if (OSType == OSType.Linux)
                        {
                            ClientCfgPanelManager.DeleteConfigurationFiles(_previousExportable.Name);
                        }
                        else if (OSType == OSType.HPUX)
                        {
                            ClientCfgPanelManager.DeleteConfigurationFiles(_previousExportable.Name);
                        }
                        else if (OSType == OSType.Solaris)
                        {
                            ClientCfgPanelManager.DeleteConfigurationFiles(_previousExportable.Name);
                        }
                    }
                
                    // Regenerates the files of every configuration that GetConfigurations returns
                    // for this name, resetting the certificate list.
                    RebuildConfigsForNtStaCfgChange(Name, true );

                    if ( 0 < DefaultConfig )
                    {
                        // Stores the configuration's core name in the key-value store under "Agent
                        // Configuration" / "Core Name".
                        SaveDefaultCoreName( GetConfigurationCoreName() );
                    }

                    }
                    finally
                    {
                        CyviVia.ManagementSuite.Data.Exportable.SaveViaWebService = oldValue;
                    }
                } 
            }
            else if (0 < DefaultConfig)
            {
                // Without a Base-level save no files are rebuilt. A default Windows or server
                // configuration still gets its existing ini copied over the default ini.
                CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("EClientConfig.OnSaveToDB - DefaultConfig = " + DefaultConfig.ToString() + " whatToSave = " + whatToSave.ToString());
                SetConfigAsDefault();
            }

        }

        private void SaveRemediationServer()
        {
            // Without a primary server there is nothing to merge, and any backup is ignored.
            if (_remediationServer == null)
                return;

            // A null load starts a new list.
            ArrayList servers = CyviVia.ManagementSuite.ScanAndBlock.Winconsole.RemediationServersIO.Load();
            if (servers == null)
                servers = new ArrayList();

            // i is the number of servers to merge, 1 or 2, and j selects the primary first and
            // then the backup.
            for (int i = (_remediationBackupServer == null ? 1 : 2), j = 0; j < i; j++)
            {
                CyviVia.ManagementSuite.ScanAndBlock.Winconsole.RemediationServer srv = null;
                if (j == 0)
                    srv = _remediationServer;
                else if (j == 1)
                    srv = _remediationBackupServer;

                // Searches from the end, so the last entry with the same name (ignoring case) is
                // replaced in place. Otherwise the server is appended. Example: stored [A, B],
                // primary b and backup C give [A, b, C].
                int index = servers.Count - 1;
                for (; index >= 0; index--)
                {
                    if (string.Compare((servers[index] as CyviVia.ManagementSuite.ScanAndBlock.Winconsole.RemediationServer).ServerName, srv.ServerName, true) == 0)
                    {
                        servers[index] = srv;
                        break;
                    }
                }

                if (index == -1)
                {
                    servers.Add(srv);
                }
            }
            CyviVia.ManagementSuite.ScanAndBlock.Winconsole.RemediationServersIO.Save(servers);
        }

        public static void SaveDefaultCoreName(string core)
        {
            CyviVia.ManagementSuite.KeyValue.KeyValue kv = new CyviVia.ManagementSuite.KeyValue.KeyValue();
            // Writes through the database's connection string, so the value is shared by
            // everything that reads this key.
            kv.SetStringValue(CyviViaDatabase.Get().ConnectionString, "Agent Configuration", "Core Name", core);
        }

        private void SetConfigAsDefault()
        {
            // Copies <Name>.ini in the ldlogon path over DefaultClient.ini for Windows or
            // DefaultServer.ini for WinServer. Other OS types and non-default configurations do
            // nothing. File.Copy throws if the source ini is missing, so this must follow
            // CreateIni.
            if (0 < DefaultConfig)
            {
                if ((ClientConfig.OSType.Windows == this.OSType) || (ClientConfig.OSType.WinServer == this.OSType))
                {
                    // copy the newly created file over to the DefaultClient.ini or DefaultServer.ini since this is the default configuration.  Copying this
                    // file over will allow the configuration changes to take place on the next update of the agent image....
                    string newFile = Path.Combine(DB.LDLogonPath, Name + ".ini");
                    string defaultFile = Path.Combine(DB.LDLogonPath, "Default" + (ClientConfig.OSType.Windows == this.OSType ? "Client" : "Server") + ".ini");

                    RollingLog.Log("Copying " + newFile + " to " + defaultFile);

                    File.Copy(newFile, defaultFile, true);
                }
            }
        }

        private bool AlreadyExistsAndDefault()
        {
            // Reads the default flag of _previousExportable. When there is no previous record, the
            // answer is false.
            return (_previousExportable != null && ((EClientConfig)_previousExportable).DefaultConfig > 0);
        }

        private void RemoveDefaultValueForOSType()
        {
            //Note: we specifically do not want to use the SaveRecordStamp function, to do so updates the _previousExportable to match our current values and screws up things that are 
            // happening when we actually do save the object to the database.....
            string sql = "Update ClientConfig SET DefaultConfig = ?, Revision = Revision + 1, LastSavedDate = #CURRENT_DATE#, LastSavedBy = ? WHERE DefaultConfig = ? AND OsType = ? AND ClientConfig_Idn != ?";
            // Sets DefaultConfig to 0 on every other record of this OS type whose value is 1,
            // bumps its Revision and stamps the date and current user. This record is excluded by
            // its ID.
            DB.db.ExecuteNonQueryP(sql, 0, Exportable.CurrentUserName, 1, (int)this.OSType, base.ID);
        }

        private string GetCoreName()
        {
            // Reads the core name through a fresh database object.
            return DB.GetFresh().CoreName;
        }

        public void ReplaceCoreAttrInSettingsIfNeeded(string corename)
        {
            // Skips the rewrite when the target core name equals SourceCore; the comparison is
            // exact and case-sensitive.
            if (corename == this.SourceCore)
                return;            

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string settings = Settings;
            doc.LoadXml(settings);

            // Macintosh keeps its authentication data in a MacCba element; every other OS type
            // uses Agent_AuthenticationSettings.
            string authTag = "Agent_AuthenticationSettings";
            if (this.OSType == OSType.Macintosh)
            {
                authTag = "MacCba";
            }
            XmlNodeList elements = doc.GetElementsByTagName(authTag);

            XmlNode settingsNode = doc.DocumentElement;

            // A brand-new element replaces the old one. It keeps only the Path attribute, the
            // certificate children and the CoreName, set to the FQDN when the name differs.
            XmlElement auth = doc.CreateElement(authTag);
            foreach (XmlNode node in elements)
            {
                // The trusted certificate list comes from this core. The entries become
                // Certificates children with attributes CERT0, CERT1 and so on, each holding the
                // item's KEY.
                GetCoreInfo info = new GetCoreInfo();
                ArrayList arCert = new ArrayList();
                info.GetTrustedCertificateList(arCert);

                int counter = 0;
                foreach (CheckedListBoxItem item in arCert)
                {
                    XmlElement cert = doc.CreateElement("Certificates");
                    string KeyValue = String.Format("CERT{0}", counter);

                    cert.SetAttribute(KeyValue, item.KEY);

                    auth.AppendChild(cert);
                    counter++;
                }

                XmlAttributeCollection attribs = node.Attributes;
                XmlNode attrNode = attribs.GetNamedItem("Path");

                if (attrNode != null)
                {
                    auth.SetAttribute("Path", attrNode.Value);
                }

                attrNode = attribs.GetNamedItem("CoreName");
                // When the name differs, the new CoreName is set to the value from
                // GetCoreFQDN, which may be empty if the lookup failed; otherwise it is kept.
                if (attrNode != null && attrNode.Value != corename)
                {
                    string fqdn = GetCoreFQDN();
                    RollingLog.Log(String.Format("Changing core name from {0} to {1}", attrNode.Value, fqdn));
                    auth.SetAttribute("CoreName", fqdn);
                }
                else if (attrNode != null)
                {
                    auth.SetAttribute("CoreName", attrNode.Value);
                }
                // ReplaceChild needs the node to be a direct child of the document element, or it
                // throws to the caller. The break limits the work to the first matching element.
                settingsNode.ReplaceChild(auth, node);
                break;
            }

            // Even when no authentication element exists, Settings is rewritten as reformatted
            // XML.
            Settings = FormatXml(doc);
        }

        public static string FormatXml(XmlDocument xmldoc)
        {
            // Serializes the document with indentation into a string. The writer is flushed and
            // closed before the builder is read, so no output is lost.
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);
            XmlTextWriter xtw = new XmlTextWriter(sw);
            xtw.Formatting = Formatting.Indented;
            xmldoc.WriteTo(xtw);
            xtw.Flush();
            xtw.Close();
            return sb.ToString();
        }

        public override void OnDeleteFromDB()
        {
            // The base deletion runs first, then the files named after this configuration are
            // removed.
            base.OnDeleteFromDB();

            ClientCfgPanelManager.DeleteConfigurationFiles(this.Name);
        }

        public static int GetClientConfigIdn(string configname)
        {
            int result = -1;
            // Uses an exact name match and takes only the first row. It returns -1 when there is
            // none, and the fresh connection is disposed on exit.
            using (CyviViaDatabase database = CyviViaDatabase.GetFresh())
            {
                string sql = "SELECT * FROM ClientConfig WHERE Name = ?";
                DataTable dt = database.ExecuteDataTableP(sql, configname);
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        result = Convert.ToInt32(dr["ClientConfig_Idn"]);
                        break;
                    }
                }
            }
            return result;
        }

        public static bool RebuildConfigsForNtStaCfgChange(string configurationName, bool resetCertList )
        {
            // Rebuilds the on-disk files for each configuration returned for the name, choosing
            // the builder by OS type.
            RollingLog.Log("Entering RebuildConfigsForNtStaCfgChange for " + configurationName);

            bool result = true;
            try
            {
                Hashtable configHash = ClientCfgPanelManager.GetConfigurations(configurationName);

                foreach (string tempConfigName in configHash.Keys)
                {
                    EClientConfig theConfig = (EClientConfig)configHash[tempConfigName];
                    if (ClientConfig.OSType.Windows == theConfig.OSType || ClientConfig.OSType.WinServer == theConfig.OSType)
                    {
                        RollingLog.Log("RebuildConfigsForNtStaCfgChange processing " + theConfig.Name);

                        ClientCfgPanelManager cfgMan = new ClientCfgPanelManager();
                        // For WinServer, the OS type and RTPlus on the StartDataObject are set
                        // before OnLoad runs.
                        if (ClientConfig.OSType.WinServer == theConfig.OSType)
                        {
                            cfgMan.OsType = theConfig.OSType;
                            for (int i = 0; i < cfgMan.DataObjects.Length; i++)
                            {
                                if (typeof(StartDataObject) == cfgMan.DataObjects[i].GetType())
                                {
                                    ((StartDataObject)cfgMan.DataObjects[i]).RTPlus = true;
                                    break;
                                }
                            }
                        }
                        cfgMan.Idn = theConfig.ID;
                        cfgMan.Name = tempConfigName;
                        cfgMan.OnLoad(null);
                        cfgMan.Default = theConfig.DefaultConfig;

                        if (resetCertList)
                        {
                            cfgMan.ResetCertList();
                        }

                        // SetConfigAsDefault runs only when BuildMsiFromDataObject and CreateIni
                        // both succeed and the configuration is default. A failure in either step
                        // skips the remaining steps and leaves result unchanged.
                        if (cfgMan.BuildMsiFromDataObject())
                            if (cfgMan.CreateIni())
								if (theConfig.DefaultConfig > 0)
									theConfig.SetConfigAsDefault();
                    }
                    else if (ClientConfig.OSType.Macintosh == theConfig.OSType)
                    {
                        MacClientCfgPanelManager cfgMan = new MacClientCfgPanelManager();

                        cfgMan.Idn = theConfig.ID;
                        cfgMan.Name = tempConfigName;
                        cfgMan.OnLoad(null);
                        cfgMan.Default = theConfig.DefaultConfig;
                        // Macintosh writes only the configuration files. Its OnOk result is stored
                        // in result, so the last Macintosh configuration processed decides the
                        // return value.
                        cfgMan.CreateConfigFilesOnly = true;

                        result = cfgMan.OnOk(null);
                    }
                    else if (theConfig.OSType == ClientConfig.OSType.Linux)
                    {
                        // Linux, HPUX and Solaris build their files directly from the name and
                        // Settings, without loading a panel manager.
                        LinuxClientCfgPanelManager.BuildConfigurationFiles(theConfig.Name, theConfig.Settings);
                    }
                    else if (theConfig.OSType == ClientConfig.OSType.HPUX)
                    {
                        HPUXClientCfgPanelManager.BuildConfigurationFiles(theConfig.Name, theConfig.Settings);
                    }
                    else if (theConfig.OSType == ClientConfig.OSType.Solaris)
                    {
                        SolarisClientCfgPanelManager.BuildConfigurationFiles(theConfig.Name, theConfig.Settings);
                    }
                }
                {   // tell CAP to reload configs
                    // This runs inside the try after the loop, so it is skipped when an exception
                    // stops the loop.
                    PluginConfigWriter cfgWriter = ServerCfgPanelManager.LoadPluginConfigWriter();
                    if (cfgWriter != null)
                    {
                        cfgWriter.UpdateAllConfigs();
                    }
                }

            }
            catch (System.Exception ex)
            {
                // Exceptions are logged and result is returned as it stood.
                RollingLog.Log("Exception rebuilding configs: {0}", ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Convert between GUIDs and IDNs in the XML settings.
        /// </summary>
        private class SettingHelper
        {
            /// <summary>
            /// Holds one parsed document per helper; all edits apply to it until ToString
            /// serializes it.
            /// </summary>
            private XmlDocument xmlDoc = new XmlDocument();

            public SettingHelper(string settings)
            {
                // Settings must be well-formed XML; LoadXml throws otherwise, and the exception
                // leaves OnSaveToDB.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(settings);
            }

            public void ReplacePowerManagementSettingGuid(string guid)
            {
                // Takes the tag and attribute names from a fresh PowerManagementDataObject, so the
                // location always matches what that data object reads.
                PowerManagementDataObject powerManagementDataObject = new PowerManagementDataObject();

                this.UpdateIDAttribute(powerManagementDataObject.tagName, powerManagementDataObject.IDAttributeName, guid);
            }

            public void UpdateAgentBehaviorGuid(EAgentBehavior ab, string oldGuid)
            {
                // Rewrites every referenced behavior location that still holds the old guid.
                foreach (ReferencedBehaviorInfo bt in _referencedBehaviorTypes)
                {
                    XmlNodeList nodeList = this.xmlDoc.GetElementsByTagName(bt.TypeInfo.ElementName);
                    if (nodeList.Count == 0)
                        continue;
                    XmlNode attrNode = nodeList[0].Attributes.GetNamedItem(bt.TypeInfo.AttrName);
                    if (attrNode != null && string.Compare(attrNode.Value, oldGuid, true) == 0)
                        this.UpdateIDAttribute(bt.TypeInfo.ElementName, bt.TypeInfo.AttrName, ab.Guid);
                }
            }

            private void UpdateIDAttribute(string tagName, string idAttrName, string newValue)
            {
                // Changes only the first element with the tag, and does nothing when there is
                // none. Removing and re-appending the attribute moves it to the end of the
                // attribute list.
                XmlNodeList nodeList = this.xmlDoc.GetElementsByTagName(tagName);

                if (nodeList.Count > 0)
                {
                    nodeList[0].Attributes.RemoveNamedItem(idAttrName);
                    XmlAttribute attr = this.xmlDoc.CreateAttribute(idAttrName);
                    attr.Value = newValue;
                    nodeList[0].Attributes.Append(attr);
                }
            }

            public override string ToString()
            {
                // Returns the edited document as indented XML, in the same format
                // ConvertBehaviorIDsToGuids and ReplaceCoreAttrInSettingsIfNeeded produce.
                return FormatXml(this.xmlDoc);
            }
        }
#endregion
	}
}
