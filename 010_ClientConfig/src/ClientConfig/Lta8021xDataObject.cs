/*
 * Holds the network-access quarantine and 802.1x authentication options of an agent configuration
 * and carries them from the settings XML to installer actions. The constructor decides, from
 * licensing and stored core settings, whether the feature is available and which EAP type applies.
 * That EAP type then decides whether OnLoad and OnOk handle the PEAP attributes at all. OnOk saves
 * the options as attributes on the Lta8021xSupport element and, as a side effect, writes or
 * deletes a separate agent-behavior XML file on the core share. BuildMsi runs only when LtaEap is
 * on; it registers the EAP DLL and writes the options as registry values and shortcuts.
 */
using System;
using System.Xml;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Data;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.KeyValue;
using CyviVia.ManagementSuite.SimpleMsi;
using CyviVia.ManagementSuite.Database;

namespace ClientConfig
{
    public class Lta8021xDataObject : ClientConfigDataObject
    {
        public Lta8021xDataObject()
        {
            // The field initializers, including the default EAP type, have already run at this
            // point, so Get802_1xSupport starts from those values.
            tagName = "Lta8021xSupport";

            // Determines if 802.1x is supported by the endpoint   
            Has802_1xSupport = Get802_1xSupport();
        }

        // Check to see if 802.1 is supported by the endpoint
        private LTA_802_1x_Status Get802_1xSupport()
        {
            // The status only rises: NONE when unlicensed, FUNCTION_ALLOWED when licensed, and
            // CORE_802_1X_ENABLED when the core's RADIUS flag is also set.
            LTA_802_1x_Status lta8021xSupport = LTA_802_1x_Status.NONE;

            // Check to see if the core is licensed for 802.1x support
            if (IsSecurityManagementLicensed())
            {
                lta8021xSupport = LTA_802_1x_Status.FUNCTION_ALLOWED;
            }
            else
            {
                // On an unlicensed core the feature is forced off, EapType keeps its field
                // default, and the database is never opened.
                LtaEap = false;
                return lta8021xSupport;
            }

            try
            {
                using (CyviViaDatabase db = CyviViaDatabase.GetFresh())
                {
                    // Both values come from the Lta section of the key-value store.
                    // Convert.ToBoolean treats any nonzero flag as enabled.
                    KeyValue kv = new KeyValue();

                    // Check to see if the [Lta][8021xEnableRadiusServer] is set to enabled.
                    // If it is, Endpoint Security is enabled, including 802.1x
                    if (Convert.ToBoolean(kv.GetIntValue(db.ConnectionString, "Lta", "8021xEnableRadiusServer")))
                    {
                        lta8021xSupport = LTA_802_1x_Status.CORE_802_1X_ENABLED;
                    }
                    
                    // Store the EAP type for future use.
                    EapType = kv.GetIntValue(db.ConnectionString, "Lta", "8021xEAPid");
                }
            }
            catch
            {
            }

            // Any database or store failure is swallowed. The status then stays FUNCTION_ALLOWED
            // and EapType keeps whatever it held, so a licensed core with an unreachable store
            // still allows the feature.
            return lta8021xSupport;
        }
                    
        /// ************************************************************  
        /// *************        Type Definitions       ****************  
        /// ************************************************************  

        public struct ServerInfo
        {
            /// <summary>
            /// Holds one row of the RemediationServer table: the main server name and its backup,
            /// both trimmed.
            /// </summary>
            public string serverName;
            public string backupServer;
        }

        /// ************************************************************  
        /// *************         Data Members          ****************  
        /// ************************************************************ 

        private LTA_802_1x_Status   _802_1xSupport;
        /// <summary>
        /// This is the on switch for the whole feature. BuildMsi adds nothing without it, and OnOk
        /// uses it to decide between creating and deleting the agent-behavior file.
        /// </summary>
        private bool				_ltaEap;
        /// <summary>
        /// Serves as the EAP type until the constructor reads the stored one. It is compared with
        /// EapTypes.eapPeap to decide whether PEAP settings are handled.
        /// </summary>
        private int                 _eapType = 4;
        private bool                _bUseDHCP;
        /// <summary>
        /// Remediation servers reach the behavior XML and the registry only when _bUseDHCP is on.
        /// The second server is also skipped when it is empty.
        /// </summary>
        private string              _remediationServer  = string.Empty;
        private string              _remediationServer2 = string.Empty;
        /// <summary>
        /// Default quarantine timeout. OnLoad falls back to the same 48 when the attribute is
        /// absent.
        /// </summary>
        private int                 _quarantineTimeout  = 48;
        /// <summary>
        /// The PEAP fields below are loaded, saved and installed only when the EAP type equals
        /// EapTypes.eapPeap.
        /// </summary>
        private bool                _peapNoPrompt = false;
        private bool                _peapValidateServer = false;
        private bool                _peapConnServer = false;
        private string              _peapConnServerNames = string.Empty;
        private bool                _peapUseWinUserPassword = false;
        private bool                _peapFastReconn = false;
        /// <summary>
        /// The thumbprint goes to the registry, while the path supplies the file name passed to the
        /// EAP DLL registration.
        /// </summary>
        private string              _peapTrustedRootCertThumbPrint = string.Empty;
        private string              _peapTrustedRootCertName = string.Empty;
        private string              _peapTrustedRootCertPath = string.Empty;


        /// ************************************************************  
        /// *************           Properties          ****************  
        /// ************************************************************ 

        public LTA_802_1x_Status Has802_1xSupport
        {
            get { return _802_1xSupport; }
            set { _802_1xSupport = value; }
        }

        public bool LtaEap
        {
            get { return _ltaEap; }
            set { _ltaEap = value; }
        }

        public int EapType
        {
            get { return _eapType; }
            set { _eapType = value; }
        }
	
        public bool UseDHCP
        {
            get { return _bUseDHCP; }
            set { _bUseDHCP = value; }
        }        

        public string RemediationServer
        {
            get { return _remediationServer; }
            set { _remediationServer = value; }
        }
        public string RemediationServer2
        {
            get { return _remediationServer2; }
            set { _remediationServer2 = value; }
        }

        public int QuarantineTimeout
        {
            get { return _quarantineTimeout; }
            set { _quarantineTimeout = value; }
        }
	
        public bool PeapNoPrompt
        {
            get { return _peapNoPrompt; }
            set { _peapNoPrompt = value; }
        }

        public bool PeapValidateServer
        {
            get { return _peapValidateServer; }
            set { _peapValidateServer = value; }
        }
	
        public bool PeapConnServer
        {
            get { return _peapConnServer; }
            set { _peapConnServer = value; }
        }

        public string PeapConnServerNames
        {
            get { return _peapConnServerNames; }
            set { _peapConnServerNames = value; }
        }

        public bool PeapUseWinUserPassword
        {
            get { return _peapUseWinUserPassword; }
            set { _peapUseWinUserPassword = value; }
        }
	
        public bool PeapFastReconn
        {
            get { return _peapFastReconn; }
            set { _peapFastReconn = value; }
        }

        public string PeapTrustedRootCertThumbPrint
        {
            get { return _peapTrustedRootCertThumbPrint; }
            set { _peapTrustedRootCertThumbPrint = value; }
        }

        public string PeapTrustedRootCertName
        {
            get { return _peapTrustedRootCertName; }
            set { _peapTrustedRootCertName = value; }
        }
	
        public string PeapTrustedRootCertPath
        {
            get { return _peapTrustedRootCertPath; }
            set { _peapTrustedRootCertPath = value; }
        }

        public string PeapTrustedCertFileName
        {
            get
            {
                // Returns the part after the last backslash; for example, C:\certs\root.cer gives
                // root.cer. A path with no backslash, or whose only backslash is its first
                // character, is returned whole, and an empty path gives an empty name.
                int lastPathSep = _peapTrustedRootCertPath.LastIndexOf("\\");
                if (lastPathSep > 0)
                    return _peapTrustedRootCertPath.Substring(lastPathSep+1);
                else
                    return _peapTrustedRootCertPath;
            }
        }

        private string XmlPath
        {
            get
            {
                // Reading this property has a side effect: it creates the AgentBehaviors folder on
                // the core share if it is missing.
                string path = @"\\" + CyviViaDatabase.Get().CoreName + @"\ldlogon\AgentBehaviors";
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                // For example, core CORE1 and Pm.Name Default give
                // \\CORE1\ldlogon\AgentBehaviors\Lta8021x Default.xml, so each configuration name
                // has its own file.
                return path + @"\Lta8021x " + Pm.Name + ".xml";
            }
        }

        /// ************************************************************  
        /// *************         Public Functions        **************  
        /// ************************************************************ 

        public ArrayList GetRememdiationServerNames()
        {
            // Returns an ArrayList of boxed ServerInfo values. The list is empty when the table
            // has no rows and null when any step fails, so callers must check for null.
            try
            {
                ServerInfo strServerInfo;
                strServerInfo.serverName = string.Empty;
                strServerInfo.backupServer = string.Empty;

                ArrayList validServerNames = new ArrayList();

                using (CyviViaDatabase db = CyviViaDatabase.GetFresh())
                {
                    string sql = @"select ServerName, BackupServer from RemediationServer";
                    DataTable dt = db.ExecuteDataTable(sql);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Reusing one struct is harmless because Add boxes a copy of it each time.
                        // Convert.ToString turns a database null into an empty string.
                        strServerInfo.serverName = Convert.ToString(dt.Rows[i][0]).Trim();
                        strServerInfo.backupServer = Convert.ToString(dt.Rows[i][1]).Trim();
                        validServerNames.Add(strServerInfo);
                    }
                }

                return validServerNames;
            }
            catch
            {
                return null;
            }
        }

        /// ************************************************************  
        /// *************    Overridden  Functions        **************  
        /// ************************************************************ 

        private void Create8021xSupportSettingChangeXML()
        {
            // Encoding.Default writes in the system's ANSI code page, and any existing file at
            // XmlPath is overwritten.
            XmlTextWriter Writer = new XmlTextWriter(XmlPath, Encoding.Default);
            try
            {
            Writer.Formatting = Formatting.Indented;

            // Comment describing the XML
            Writer.WriteComment("Agent behavior setting change for 802.1x support");

            //Start the XML document
            Writer.WriteStartElement("Lta802.1xAgentSettings");

            // Booleans here use bool.ToString, so they appear as True or False, unlike the enable
            // and disable words in the settings XML.
            Writer.WriteElementString("EnableDHCP", UseDHCP.ToString());
            
            // Add remediation server names only if DHCP option is enabled
            if (UseDHCP)
            {
                Writer.WriteElementString("RemediationServer", RemediationServer);
                if ((RemediationServer2 != null) && (RemediationServer2.Length > 0))
                    Writer.WriteElementString("RemediationServer2", RemediationServer2);
            }

            // The timeout is always written, whether or not DHCP is on.
            Writer.WriteElementString("QuarantineTimeout", Convert.ToString(QuarantineTimeout));

            //End the XML document
            Writer.WriteEndElement();

            //Stream out the XML
            Writer.Flush();
            }
            finally
            {
                Writer.Close();
            }
        }

        private void Remove8021xSupportSettingChangeXML()
        {
            try
            {
                // File.Delete does nothing when the file is absent. Any other failure, including
                // one from XmlPath creating the folder, is swallowed.
                File.Delete(XmlPath);
            }
            catch
            {
            }
        }

        public override bool OnOk(XmlDocument settings) 
		{
			bool okay = false;

            // If InitXmlDoc fails, nothing is written and false is returned.
            if (InitXmlDoc(settings))
            {
                try
                {
                    // Booleans are stored as the words enable and disable. OnLoad treats anything
                    // other than enable as false.
                    AppendAttribute("Lta8021x", (LtaEap ? "enable" : "disable"));
                    AppendAttribute("UseDHCP", (UseDHCP ? "enable" : "disable"));
                    AppendAttribute("RemediationServer", RemediationServer);
                    // The second server is written only when it is non-empty, so on reload a
                    // missing attribute leaves RemediationServer2 at its current value.
                    if ((RemediationServer2 != null) && (RemediationServer2.Length > 0))
                        AppendAttribute("RemediationServer2", RemediationServer2);
                    AppendAttribute("QuarantineTimeout", Convert.ToString(QuarantineTimeout));

                    // If EAP == PEAP
                    if (EapType == (int)EapTypes.eapPeap)
                    {
                        AppendAttribute("PeapNoPrompt",                 (PeapNoPrompt ? "enable" : "disable"));
                        AppendAttribute("PeapValidateServer",           (PeapValidateServer ? "enable" : "disable"));
                        AppendAttribute("PeapConnServer",               (PeapConnServer ? "enable" : "disable"));
                        AppendAttribute("PeapUseWinUserPassword",       (PeapUseWinUserPassword ? "enable" : "disable"));
                        AppendAttribute("PeapFastReconn",               (PeapFastReconn ? "enable" : "disable"));
                        AppendAttribute("PeapConnServerNames",          PeapConnServerNames);
                        AppendAttribute("PeapTrustedRootCertThumbPrint",PeapTrustedRootCertThumbPrint);
                        AppendAttribute("PeapTrustedRootCertName",      PeapTrustedRootCertName);
                        AppendAttribute("PeapTrustedRootCertPath",      PeapTrustedRootCertPath);
                    }

                    // If creating the agent-behavior file throws after FinalizeXmlDoc, OnOk
                    // returns false even though the settings were already finalized.
                    FinalizeXmlDoc();

                    // Dynamically create/delete the AgentBehavior XML for setting the 802.1x client EAP type
                    // The EAP type must be set before build MSI is called.  
                    // Using the AgentBehaviors XML allows us to dynamically change the EAP type and quarantine selections.
                    if (LtaEap)
                        Create8021xSupportSettingChangeXML();
                    else
                        Remove8021xSupportSettingChangeXML();

                    okay = true;
                }
                catch
                {
                    okay = false;
                }
            }

			return okay;
		}

        public override bool OnLoad(XmlDocument settings)
        {
            bool bRet = false;

            try
            {
                // Each matching element is applied in turn, so later elements overwrite earlier
                // values. Missing attributes leave the current value untouched unless a default is
                // set below.
                XmlNodeList list = settings.GetElementsByTagName(tagName);

                foreach(XmlNode node in list)
                {
                    XmlAttributeCollection attributes = node.Attributes;
                    XmlNode attribute;
                    
                    attribute = attributes.GetNamedItem("Lta8021x");
                    if (attribute != null)
                    {
                        LtaEap = attribute.Value.Equals("enable");
					}

                    attribute = attributes.GetNamedItem("UseDHCP");
                    if (attribute != null)
                    {
                        UseDHCP = attribute.Value.Equals("enable");
                    }

                    attribute = attributes.GetNamedItem("RemediationServer");
                    if (attribute != null)
                    {
                        RemediationServer = attribute.Value;
                    }
                    attribute = attributes.GetNamedItem("RemediationServer2");
                    if (attribute != null)
                    {
                        RemediationServer2 = attribute.Value;
                    }
                    attribute = attributes.GetNamedItem("QuarantineTimeout");
                    if (attribute != null)
                    {
                        // Convert.ToInt32 throws on non-numeric text, which makes the whole load
                        // return false with the earlier attributes already applied.
                        QuarantineTimeout = Convert.ToInt32(attribute.Value);
                    }
                    else
                    {
                        QuarantineTimeout = 48;
                    }

                    // EapType comes from the constructor's read of the core settings, not from
                    // this XML. PEAP attributes are therefore ignored whenever the core's EAP type
                    // is not PEAP.
                    if (EapType == (int)EapTypes.eapPeap)
                    {
                        // Apart from PeapUseWinUserPassword, missing PEAP attributes reset to
                        // false or empty rather than keeping earlier values.
                        attribute = attributes.GetNamedItem("PeapNoPrompt");
                        if (attribute != null)
                            PeapNoPrompt = attribute.Value.Equals("enable");
                        else
                            PeapNoPrompt = false;
                        attribute = attributes.GetNamedItem("PeapValidateServer");
                        if (attribute != null)
                            PeapValidateServer = attribute.Value.Equals("enable");
                        else
                            PeapValidateServer = false;
                        attribute = attributes.GetNamedItem("PeapConnServer");
                        if (attribute != null)
                            PeapConnServer = attribute.Value.Equals("enable");
                        else
                            PeapConnServer = false;
                        attribute = attributes.GetNamedItem("PeapUseWinUserPassword");
                        if (attribute != null)
                            PeapUseWinUserPassword = attribute.Value.Equals("enable");
                        attribute = attributes.GetNamedItem("PeapFastReconn");
                        if (attribute != null)
                            PeapFastReconn = attribute.Value.Equals("enable");
                        else
                            PeapFastReconn = false;
                        attribute = attributes.GetNamedItem("PeapConnServerNames");
                        if (attribute != null)
                            PeapConnServerNames = attribute.Value;
                        else
                            PeapConnServerNames = string.Empty;
                        attribute = attributes.GetNamedItem("PeapTrustedRootCertThumbPrint");
                        if (attribute != null)
                            PeapTrustedRootCertThumbPrint = attribute.Value;
                        else
                            PeapTrustedRootCertThumbPrint = string.Empty;
                        attribute = attributes.GetNamedItem("PeapTrustedRootCertName");
                        if (attribute != null)
                            PeapTrustedRootCertName = attribute.Value;
                        else
                            PeapTrustedRootCertName = string.Empty;
                        attribute = attributes.GetNamedItem("PeapTrustedRootCertPath");
                        if (attribute != null)
                            PeapTrustedRootCertPath = attribute.Value;
                        else
                            PeapTrustedRootCertPath = string.Empty;
                    }
                }
                bRet = true;
            }
            catch (Exception)
            {
                bRet = false;
            }

            return bRet;
        }

        public override bool BuildMsi()
        {
            bool bOk = false;

            try
            {
                // With LtaEap off, nothing is added to the installer and the method still returns
                // true.
                if (LtaEap)
                {
                    // Add the Quarantine Control program
                    if (Pm.InstallCyviViaProgramGroup)
                        Pm.msiApi.InstallShortcut(@"[ProgramMenuFolder][PROGRAM_GROUP]", @"[RESTART_NIC]", @"[LDCLIENT]\nicrestart.exe", @"-r");

                    // Build the parameters for the EAP type.  
                    // If PEAP is selected, add the certificate (if any) to the EAP DLL setup.
                    string certString = "";
                    // The cert argument is added only for PEAP with a certificate path, and it
                    // carries just the file name. For example, PEAP with a path ending in root.cer
                    // gives /i:"N cert=root.cer", where N is EapType; any other type gives /i:"N "
                    // with the trailing space.
                    if (EapType == (int)EapTypes.eapPeap && PeapTrustedRootCertPath.Length > 0)
                        certString = "cert=" + PeapTrustedCertFileName;

                    // Put together the parameters for the registration application.  
                    // Include the space at the end of the EapType so it doesn't get dropped.
                    string param = "/s /i:\"" + EapType + " " + certString + "\" \"[LDCLIENT]\\LtaEap.dll\"";
                    
                    // Install the EAP DLL which will do the 802.1x authentication
                    Pm.msiApi.RunApplication(@"[SystemFolder]\regsvr32.exe", param, OSType.winAll, RunType.New, true);
                    // Now uninstall the EAP DLL to remove the registration.  
                    // We do this so not to lock the EAP DLL.  We'll re-register when needed going forward.
                    Pm.msiApi.RunApplication(@"[SystemFolder]\regsvr32.exe", @"/u /s ""[LDCLIENT]\LtaEap.dll""", OSType.winAll, RunType.Both, true);

                    // Stores the DHCP flag as 1 or 0. All values in this block go under the same
                    // 802.1xSupport key.
                    Pm.msiApi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\802.1xSupport", "QuarantineUseDHCP", (UseDHCP ? 1 : 0), OSType.winAll);

                    // Add rememdiation settings only if UseDHCP is enabled
                    if (UseDHCP)
                    {
                        // Server names are written only with DHCP on, matching the behavior XML,
                        // and the backup only when it is non-empty.
                        Pm.msiApi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\802.1xSupport", "RemediationServer", RemediationServer, OSType.winAll);
                        if ((RemediationServer2 != null) && (RemediationServer2.Length > 0))
                            Pm.msiApi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\802.1xSupport", "RemediationServer2", RemediationServer2, OSType.winAll);
                    }

                    Pm.msiApi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\802.1xSupport", "QuarantineTimeout", QuarantineTimeout, OSType.winAll);

                    // Adds a shortcut that runs vulscan.exe with compliance and NIC-restart
                    // switches, using the executable's icon at index 1. Unlike the NIC-restart
                    // shortcut above, it does not depend on the program-group flag.
                    Pm.msiApi.InstallShortcut(@"[ProgramMenuFolder][PROGRAM_GROUP]", @"[COMPLIANCE_SCAN]", @"[LDCLIENT]\vulscan.exe", @"/compliance2 /restartnic /showui", @"[LDCLIENT]\vulscan.exe,1");

                    // EapType is always recorded, while PEAP values follow only for that type.
                    Pm.msiApi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\802.1xSupport", "EapType", EapType, OSType.winAll);
                    if (EapType == (int)EapTypes.eapPeap)
                    {
                        // Registry names differ from property names: PeapFastReconn becomes
                        // PeapFastReconnect and PeapUseWinUserPassword becomes
                        // PeapMSCHAPV2_WindowUserPassword. Convert.ToInt32 stores the booleans as
                        // 1 or 0.
                        Pm.msiApi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\802.1xSupport", @"PeapValidateServer", Convert.ToInt32(PeapValidateServer), OSType.winAll);
                        Pm.msiApi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\802.1xSupport", @"PeapFastReconnect", Convert.ToInt32(PeapFastReconn), OSType.winAll);
                        Pm.msiApi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\802.1xSupport", @"PeapMSCHAPV2_WindowUserPassword", Convert.ToInt32(PeapUseWinUserPassword), OSType.winAll);
                        // The connection-server, trusted-root and no-prompt values are written
                        // only when server validation is on. The server names additionally need
                        // PeapConnServer.
                        if (PeapValidateServer)
                        {
                            Pm.msiApi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\802.1xSupport", @"PeapValidateServerConnServer", Convert.ToInt32(PeapConnServer), OSType.winAll);
                            if (PeapConnServer)
                            {
                                Pm.msiApi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\802.1xSupport", @"PeapValidateServerConnServerNames", PeapConnServerNames, OSType.winAll);
                            }
                            Pm.msiApi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\802.1xSupport", @"PeapValidateServerTrustedRoots", PeapTrustedRootCertThumbPrint, OSType.winAll);
                            Pm.msiApi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\802.1xSupport", @"PeapValidateServerNoPrompt", Convert.ToInt32(PeapNoPrompt), OSType.winAll);
                        }
                    }
                }

                bOk = true;
            }
            catch
            {
                // Any exception returns false, possibly after some installer entries were already
                // added.
                bOk = false;
            }
            
            return bOk;
        }

    }


}
