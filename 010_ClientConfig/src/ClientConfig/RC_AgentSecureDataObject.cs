/*
 * Holds the remote control agent security settings: the authentication type plus two user lists,
 * one of operators and one of view-only members. OnLoad reads them from the RC_AgentSecure
 * element, where the type is stored as a name from stringRCAuthType and the lists as attributes of
 * Members and ViewOnly child elements, and OnOk writes the same layout back. BuildMsi turns the
 * settings into installer actions through the panel manager's MSI API. These are local group
 * membership for the types that need groups, the SecurityType and alert mapping registry values,
 * and issuser.exe runs that depend on whether certificate authentication is chosen. A new object
 * starts with integrated security and the current Windows user as the only operator.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Collections;
using System.Windows.Forms;
using CyviVia.ManagementSuite.SimpleMsi;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.WinConsole;
using MsiOSType = CyviVia.ManagementSuite.SimpleMsi.OSType;

namespace ClientConfig
{
    public class RC_AgentSecureDataObject : ClientConfigDataObject
    {
        // this array needs to match the RemoteControlSecurityType enum
        public string[] stringRCAuthType = { "LocalTemplate", "", "NTSecurity", "", "", "", "CertificateBased", "", "CertificateBased", "IntegratedSecurity"};
        /// <summary>
        /// Values 0 through 9, from MinValue to MaxValue, index stringRCAuthType, and the number is
        /// also what BuildMsi writes as the SecurityType registry value.
        /// </summary>
        public enum RemoteControlSecurityType
        {
            MinValue = 0,
            LocalTemplate = MinValue,
            SecServ = 1,
            NT = 2,
            NTNoEncryption = 3,
            CSL = 4,
            NetWare = 5,
            KaanapaliCertificate = 6,
            ResidentBroker = 7,
            Certificate = 8,
            Integrated = 9,
            MaxValue = Integrated,
            // The pages' names of the same types.
            localSecurity = LocalTemplate,
            DefaultLocalTemplate = LocalTemplate,
            NTSecurity = NT,
            integratedSecurity = Integrated,
            DefaultIntegratedSecurity = Integrated
        }
        // constructor
        public RC_AgentSecureDataObject()
        {
            // Defaults to Integrated, which needs no local groups in BuildMsi.
            _rcAuthType = RC_AgentSecureDataObject.RemoteControlSecurityType.Integrated;
            _userList = new ArrayList();
            _userList.Clear();
            _viewOnlyList = new ArrayList();
            _viewOnlyList.Clear();
            // The current user becomes the first operator; OnLoad clears this entry when settings
            // are loaded.
            _userList.Add(GetInitializeMembers());
            tagName = "RC_AgentSecure";
        }
        //property
        private RemoteControlSecurityType _rcAuthType;
        /// <summary>
        /// Maps a stored name back to a type, checking in order LocalTemplate, NTSecurity,
        /// CertificateBased and IntegratedSecurity; entries 6 and 8 of the array both read
        /// CertificateBased, and that name always maps back to Certificate (8).
        /// </summary>
        public RemoteControlSecurityType GetRCAuthType(string rcAuthenticationType)
        {
            if (rcAuthenticationType == stringRCAuthType[(int)RC_AgentSecureDataObject.RemoteControlSecurityType.LocalTemplate])
            {
                return RC_AgentSecureDataObject.RemoteControlSecurityType.MinValue;
            }
            else if (rcAuthenticationType == stringRCAuthType[(int)RC_AgentSecureDataObject.RemoteControlSecurityType.NT])
            {
                return RC_AgentSecureDataObject.RemoteControlSecurityType.NT;
            }
            else if (rcAuthenticationType == stringRCAuthType[(int)RC_AgentSecureDataObject.RemoteControlSecurityType.Certificate])
            {
                return RC_AgentSecureDataObject.RemoteControlSecurityType.Certificate;
            }
            else if (rcAuthenticationType == stringRCAuthType[(int)RC_AgentSecureDataObject.RemoteControlSecurityType.Integrated])
            {
                return RC_AgentSecureDataObject.RemoteControlSecurityType.Integrated;
            }
            
            // Any unmatched text, including the empty name written for types whose array entry is
            // empty, falls back to LocalTemplate.
            return RC_AgentSecureDataObject.RemoteControlSecurityType.MinValue;
        }

        private ArrayList _userList = null;
        /// <summary>
        /// View-only accounts, in the same format as _userList.
        /// </summary>
        private ArrayList _viewOnlyList = null;
        /// <summary>
        /// When true, BuildMsi skips installing the View Only group, although it still removes that
        /// group first.
        /// </summary>
        private bool _notInstallViewOnlyGroup = false;
        public RemoteControlSecurityType RCAuthType
        {
            get
            {
                return _rcAuthType;
            }
            set
            {
               _rcAuthType = value;
            }
        }
        public ArrayList UserList
        {
            get
            {
                return _userList;
            }
            set
            {
                _userList = value;
            }
        }
        public ArrayList ViewOnlyList
        {
            get
            {
                return _viewOnlyList;
            }
            set
            {
                _viewOnlyList = value;
            }
        }

        public bool NotInstallViewOnlyGroup
        {
            get { return _notInstallViewOnlyGroup; }
            set { _notInstallViewOnlyGroup = value; }
        }

        public override bool OnOk(XmlDocument settings)
        {
            bool bSuccess = false;

            /*** In case the customer uses inventory-only license ***/
            if( IsLicenseInventoryOnly() || IsLicensePatchOnly() )
                return true;

            // Here the license check comes before InitXmlDoc, so an inventory-only or patch-only
            // license returns true without InitXmlDoc ever being called.
            try
            {
				if (InitXmlDoc(settings) == false)
					return false;

                // Stores the type by its array name; for example, Integrated (9) is written as
                // IntegratedSecurity.
                AppendAttribute("RCAgent", stringRCAuthType[(int)_rcAuthType]);

                // Operators go into a Members child as User0, User1 and so on, so three operators
                // give User0 to User2; on load only the attribute values matter, not their names.
                CreateChild("Members");
                int i = 0;
                for (i = 0; i < _userList.Count; i++)
                {
                    string name = string.Format("User{0}", i);
                    AppendAttribute(name, (string)_userList[i]);
                }
                AppendChild();

                // View-only members use the same User numbering, starting again at 0 inside the
                // ViewOnly child.
                CreateChild("ViewOnly");
                i = 0;
                for (i = 0; i < _viewOnlyList.Count; i++)
                {
                    string name = string.Format("User{0}", i);
                    AppendAttribute(name, (string)_viewOnlyList[i]);
                }
                AppendChild();
                // Written after the ViewOnly child is closed; OnLoad reads it from the
                // RC_AgentSecure element's own attributes.
                AppendAttribute("NotInstallViewOnlyGroup", _notInstallViewOnlyGroup ? "true" : "false");

                FinalizeXmlDoc();
                bSuccess = true;
            }
            catch (Exception)
            {
                bSuccess = false;
            }
            return bSuccess;
        }

        /// <summary>
        /// Joins the entries with [~] markers, with one at the start and one at the end: [a, b]
        /// gives [~]a[~]b[~], and an empty list gives [~]. The PermittedViewers value in BuildMsi
        /// uses the same format.
        /// </summary>
        private string BuildRegMultiString(ArrayList list)
        {
            string UMultiString = "[~]";
            for (int i = 0; i < list.Count; i++)
            {
                UMultiString = UMultiString + (string)list[i] + "[~]";
            }
            return UMultiString;
        }

        private string GetInitializeMembers()
        {
            string strMember;
            if (isDomainUserLogin())
                strMember = Environment.UserDomainName + "\\" + Environment.UserName;
            else
                strMember = Environment.UserName;

            return strMember;
        }

        private bool isDomainUserLogin()
        {
            string ComputerName = Environment.MachineName;
            string LogonDomain = Environment.UserDomainName;

            // Compares the logon domain with the machine name, ignoring case; a match means a
            // local account, so domain PC1 on machine pc1 gives false.
            return (!LogonDomain.ToLower().Equals(ComputerName.ToLower()));
        }


        public override bool OnLoad(XmlDocument settings)
        {
            bool bSuccess = false;
            try
            {
                // Both lists are emptied first, so the constructor's default operator is dropped,
                // and a document without a Members child leaves no operators.
                _userList.Clear();
                _viewOnlyList.Clear();
                XmlNodeList list = settings.GetElementsByTagName(tagName);

                // Every RC_AgentSecure element is read; list entries from several elements add up,
                // while RCAgent and NotInstallViewOnlyGroup keep the last value found.
                foreach (XmlNode node in list)
                {
                    XmlAttributeCollection attrs = node.Attributes;

                    XmlNode tempnode = attrs.GetNamedItem("RCAgent");
                    if (tempnode != null)
                    {
                        _rcAuthType = GetRCAuthType(tempnode.Value);
                    }

                    // Only children named Members or ViewOnly are read; every attribute on them is
                    // added in document order whatever its name, so Members with User0=A and
                    // User1=B gives [A, B].
                    for (int i = 0; i < node.ChildNodes.Count; i++)
                    {
                        if (node.ChildNodes[i].Name.Equals("Members") || node.ChildNodes[i].Name.Equals("ViewOnly"))
                        {
                            XmlNode cn = node.ChildNodes[i];
                            if (cn != null)
                            {
                                XmlAttributeCollection cnattrs = cn.Attributes;
                                if (node.ChildNodes[i].Name.Equals("Members"))
                                {
                                    foreach (XmlNode item in cnattrs)
                                    {
                                        _userList.Add(item.Value.ToString());
                                    }
                                }
                                else
                                {
                                    foreach (XmlNode item in cnattrs)
                                    {
                                        _viewOnlyList.Add(item.Value.ToString());
                                    }
                                }
                            }
                        }
                    }

                    tempnode = attrs.GetNamedItem("NotInstallViewOnlyGroup");
                    if (tempnode != null)
                    {
                        // Only the exact text "true" turns the flag on.
                        _notInstallViewOnlyGroup = tempnode.Value.Equals("true");
                    }
                }
                bSuccess = true;
            }
            catch (Exception)
            {
                bSuccess = false;
            }
            return bSuccess;
        }

        //
        // Older versions of wuserver32 didn't support the usergroups that newer
        // versions of wuserver32 support. To get around this, controller will set the 
        // security type to NTNoEncryption for multi-platform nodes. The local agent's
        // rcdiscovery registry key determines what is actually installed. If not checked,
        // the user and viewonly groups don't even show up.
        //
        bool AuthTypeRequiresGroups(RemoteControlSecurityType type)
        {
            // Only ResidentBroker, NT and NTNoEncryption return true; the default Integrated and
            // Certificate return false, so BuildMsi skips group handling for them.
            bool bRequiresGroups = false;
            switch (type)
            {
                case RemoteControlSecurityType.ResidentBroker:
                case RemoteControlSecurityType.NT:
                case RemoteControlSecurityType.NTNoEncryption:
                    {
                        bRequiresGroups = true;
                        break;
                    }
            }//switch
            return bRequiresGroups;
        }


        /// <summary>
        /// Use msi api to add/modify registry value.
        /// </summary>
        public override bool BuildMsi()
        {
            bool bResult = false;
            try
            {
                // This check sits inside the try, so a missing MSI API returns false before any
                // call is made.
                if (Pm.msiApi == null)
                    return false;

                // Group removal and refill, and the PermittedViewers value, happen only for types
                // where AuthTypeRequiresGroups is true.
                if (AuthTypeRequiresGroups(_rcAuthType))
                {
                    // clear local groups first!
                    Pm.msiApi.RemoveLocalGroup("Remote Control Operators");
                    Pm.msiApi.RemoveLocalGroup("Remote Control View Only");

                    // fill new local groups
                    int i;
                    for (i = 0; i < _userList.Count; i++)
                    {
                        // Each operator is added with its own call, in list order.
                        Pm.msiApi.InstallLocalGroup("Remote Control Operators", (string)_userList[i]);
                    }
                    if (!_notInstallViewOnlyGroup)
					{
						for(i=0;i<_viewOnlyList.Count;i++)
						{
							Pm.msiApi.InstallLocalGroup("Remote Control View Only", (string)_viewOnlyList[i]);
						}
						// With no view-only members, one call with an empty member name is still
						// made for the View Only group.
						if (_viewOnlyList.Count == 0)
						{
							Pm.msiApi.InstallLocalGroup("Remote Control View Only", "");
						}
					}

                    //
                    // Remote control needs the users in the Remote Control Operators group
                    // to be in wuser32's PermittedViewers key.
					//
					Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\WUSER32", "PermittedViewers", "[~]Remote Control Operators[~]");
				}

				//
                // start/stop/modify registry value used only by RC
                // please set those values only when you use RC
                //
                Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\WUSER32", "SecurityType", (int)_rcAuthType);
				// The SecurityType value just above gets the enum number, for example 9 for
				// Integrated; these six alert mapping values are written for every authentication
				// type, with MsiOSType.All.
				Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\LDWM\\Alert Mappings", "Start Remote Control Session", "[REMOTE_CONTROL_SESSION_START]", MsiOSType.All);
                Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\LDWM\\Alert Mappings", "Stop Remote Control Session", "[REMOTE_CONTROL_SESSION_STOP]", MsiOSType.All);
                Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\LDWM\\Alert Mappings", "File Transfer", "[REMOTE_CONTROL_FILE_TRANSFER]", MsiOSType.All);
                Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\LDWM\\Alert Mappings", "Remote Execute", "[REMOTE_CONTROL_REMOTE_EXECUTE]", MsiOSType.All);
                Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\LDWM\\Alert Mappings", "Reboot Workstation", "[REMOTE_CONTROL_REBOOT_WORKSTATION]", MsiOSType.All);
                Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\LDWM\\Alert Mappings", "Chat", "[REMOTE_CONTROL_CHAT]", MsiOSType.All);

                // Certificate (8) registers issuser.exe under App Paths and runs it with
                // /register; every other type, KaanapaliCertificate included, takes the else
                // branch, which installs and starts it.
                if (_rcAuthType == RemoteControlSecurityType.Certificate)
                {
                    Pm.msiApi.AddRegistryValue("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\issuser.exe", "", "[LDCLIENT]\\issuser.exe");
                    Pm.msiApi.AddRegistryValue("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\issuser.exe", "Path", "[LDCLIENT]");

                    Pm.msiApi.RunApplication("[LDCLIENT]\\issuser.exe", "/register",
                        MsiOSType.WinNT, RunType.Register, true);
                }
                else
                {
                    Pm.msiApi.RunApplication("[LDCLIENT]\\issuser.exe", "/install /nouninstall /silent", MsiOSType.WinNT, RunType.Register, true);
                    Pm.msiApi.RunApplication("[LDCLIENT]\\issuser.exe", "/start", MsiOSType.WinNT, RunType.Register, false);
                }

                // Added for every authentication type, marked RunType.Remove, after the register
                // or install runs above.
                Pm.msiApi.RunApplication("[LDCLIENT]\\issuser.exe", "/remove", MsiOSType.WinNT, RunType.Remove, false);

                bResult = true;
            }
            catch (Exception)
            {
                // Any exception makes BuildMsi return false; this method does not undo MSI API
                // calls made before it.
                bResult = false;
            }
            return bResult;
        }
    }//class RC_AgentSecureDataObject
}
