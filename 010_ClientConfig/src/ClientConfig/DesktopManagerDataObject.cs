/*
 * Keeps the desktop launcher settings for one policy panel and carries them between the panel's
 * settings XML, a per-policy client config file and the installer build. OnLoad rebuilds
 * _xAppletList and the flags in a fixed order: first a seeded software installer applet, then
 * values from an older APMLocalSchedulerSettings element, then the DesktopManager element's
 * attributes and child applet records, and finally any known applets that are still missing. OnOk
 * writes the list and flags back through the base-class XML helpers and then regenerates the
 * client config file. BuildMsi copies that file and the portal config to fixed names, adds them
 * and any custom icon or logo through Pm.Cab.AddFile, and queues shortcuts and a Run registry
 * value according to the flags.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Resources;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using CyviVia.ManagementSuite.KeyValue;
using CyviVia.ManagementSuite.SimpleMsi;
using CyviVia.ManagementSuite.Diagnostics;
using PanelManager;

namespace ClientConfig
{
    public class DesktopManagerDataObject : ClientConfigDataObject
    {
        /// <summary>
        /// Keyed by applet name. OnLoad rebuilds it, and OnOk and GenerateClientConfigFile
        /// enumerate it. The field is public as well as the property, so outside code can replace
        /// or change it directly.
        /// </summary>
        public Dictionary<string, AppletInfo> _xAppletList = new Dictionary<string, AppletInfo>();

        private bool _installToDesktop;
        private bool _installToStartMenu;
        /// <summary>
        /// The only flag that starts as true. OnLoad reads the stored attribute only while the flag
        /// is still true, and a missing attribute keeps it true.
        /// </summary>
        private bool _installToProgramGroup = true;
        private bool _runOnLogon;
        private bool _allowToLockDown;

        private string _appTitle;
        /// <summary>
        /// Starts as empty rather than null, so OnOk can call ToString on it even if no
        /// CustomMessage attribute was ever loaded.
        /// </summary>
        private string _customMessage = string.Empty;
        private string _customIconFile;
        private string _customLogoFile;

        /// <summary>
        /// Looked up in the executing assembly by resource base name. The constructor uses it only
        /// for the default application title.
        /// </summary>
        ResourceManager _resources = new ResourceManager("PanelManager.Resource1", Assembly.GetExecutingAssembly());

        public Dictionary<string, AppletInfo> xAppletList
        {
            get
            {
                return _xAppletList;
            }

            set
            {
                _xAppletList = value;
            }
        }

        public bool InstallToDesktop
        {
            get
            {
                return _installToDesktop;
            }

            set
            {
                _installToDesktop = value;
            }
        }

        public bool InstallToStartMenu
        {
            get
            {
                return _installToStartMenu;
            }

            set
            {
                _installToStartMenu = value;
            }
        }

        public bool InstallToProgramGroup
        {
            get
            {
                return _installToProgramGroup;
            }

            set
            {
                _installToProgramGroup = value;
            }
        }

        public bool RunOnLogon
        {
            get
            {
                return _runOnLogon;
            }

            set
            {
                _runOnLogon = value;
            }
        }

        public bool AllowToLockDown
        {
            get
            {
                return _allowToLockDown;
            }

            set
            {
                _allowToLockDown = value;
            }
        }

        public string AppTitle
        {
            get
            {
                return _appTitle;
            }

            set
            {
                _appTitle = value;
            }
        }

        public string CustomMessage
        {
            get
            {
                return _customMessage;
            }

            set
            {
                _customMessage = value;
            }
        }

        /// <summary>
        /// True only when CustomIconFile is neither null nor empty. BuildMsi and
        /// AddConfigSettingsToMSI use it to decide whether to package the icon and pass it to the
        /// shortcuts.
        /// </summary>
        public bool UseCustomIcon
        {
            get { return String.IsNullOrEmpty(_customIconFile) ? false : true; }
        }

        public string CustomIconFile
        {
            get
            {
                return _customIconFile;
            }

            set
            {
                _customIconFile = value;
            }
        }

        public bool UseCustomLogo
        {
            get { return String.IsNullOrEmpty(_customLogoFile) ? false : true; }
        }

        public string CustomLogoFile
        {
            get
            {
                return _customLogoFile;
            }

            set
            {
                _customLogoFile = value;
            }
        }

        /// <summary>
        /// The executable name that BuildMsi runs from [LDCLIENT] after it places a desktop
        /// shortcut.
        /// </summary>
        public static string RefreshDesktopIconsExe
        {
            get
            {
                return "policy.client.refreshdesktop.exe";
            }
        }

        // get config file name for client mgr
        public string ClientManagerConfigFileName
        {
            // Each policy gets its own file name. For example, a Pm.Name of "Sales" gives
            // "DesktopManagerCfg_Sales.xml".
            get { return string.Format("DesktopManagerCfg_{0}.xml", Pm.Name); }
        }

        // get abs path of config file name for client mgr
        public string ClientManagerConfigFilePath
        {
            // OnLoad and AddConfigSettingsToMSI check whether this file exists before they
            // regenerate it.
            get { return Path.Combine(ClientCfgPanelManager.LDLogonDir, ClientManagerConfigFileName); }
        }

        /// <summary>
        /// Sets tagName, which OnLoad searches for, and fills the default title from resources.
        /// Icon and logo start empty, so UseCustomIcon and UseCustomLogo are false until a path is
        /// loaded or set.
        /// </summary>
        public DesktopManagerDataObject():base()
        {
            tagName = "DesktopManager";

            _appTitle = _resources.GetString("DesktopManager.DefaultAppTitle");
            _customIconFile = string.Empty;
            _customLogoFile = string.Empty;
            
            _xAppletList.Clear();
        }

        /// <summary>
        /// when OK is pressed, copy all the settings to xmldocument
        /// called every time when OK is pressed
        /// </summary>
        /// <returns></returns>
        public override bool OnOk(XmlDocument settings)
        {
            bool bRet = false;

            // The XML helpers below depend on InitXmlDoc. If it fails, nothing is written and the
            // client config file is left as it was.
            if (!InitXmlDoc(settings))
                return false;

            try
            {
                AppletInfo appletInfo;

                foreach (KeyValuePair<string, AppletInfo> entry in _xAppletList)
                {
                    // Each applet becomes an Applet element with name, isSelected and
                    // isComponentActive. OnLoad reads these as children of the DesktopManager
                    // element and the settings after this loop as that element's attributes.
                    CreateChild("Applet");

                    appletInfo = entry.Value;

                    AppendAttribute("name", appletInfo.Name);
                    AppendAttribute("isSelected", appletInfo.IsSelected ? "true" : "false");
                    AppendAttribute("isComponentActive", appletInfo.IsComponentActive ? "true" : "false");

                    AppendChild();
                }

                // Booleans are written in lower case because bool.ToString gives "True" and OnLoad
                // compares with a case-sensitive Equals("true").
                AppendAttribute("InstallToDesktop", InstallToDesktop.ToString().ToLower());
                AppendAttribute("InstallToStartMenu", InstallToStartMenu.ToString().ToLower());
                AppendAttribute("InstallToProgramGroup", InstallToProgramGroup.ToString().ToLower());
                AppendAttribute("RunOnLogon", RunOnLogon.ToString().ToLower());
                AppendAttribute("AllowToLockDown", AllowToLockDown.ToString().ToLower());
                AppendAttribute("AppTitle", AppTitle.ToString());
                AppendAttribute("CustomMessage", CustomMessage.ToString());
                // Icon and logo paths are stored in lower case, and an empty string is stored when
                // they are null or empty. AddConfigSettingsToMSI later combines these values with
                // the LDLogon directory.
                AppendAttribute("CustomIconFile", String.IsNullOrEmpty(CustomIconFile) ? string.Empty : CustomIconFile.ToString().ToLower());
                AppendAttribute("CustomLogoFile", String.IsNullOrEmpty(CustomLogoFile) ? string.Empty : CustomLogoFile.ToString().ToLower());

                FinalizeXmlDoc();

                // Runs after FinalizeXmlDoc, so every OK rewrites the client config file.
                // GenerateClientConfigFile logs and swallows its own exceptions, so a failure
                // there still leaves bRet true.
                GenerateClientConfigFile();

                bRet = true;
            }
            catch (Exception e)
            {
                // Exceptions from the XML helpers are written to the console only, and the panel
                // gets false.
                bRet = false;
                System.Console.WriteLine(e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// when panel is loaded, 
        /// initialize all available applets
        /// called every time when panel is loaded
        /// </summary>
        /// <returns></returns>
        public override bool OnLoad(XmlDocument settings)
        {
            XmlNodeList itemList = null;
            AppletInfo portalApplet =new AppletInfo();

            // The list is cleared and the software installer is added first, selected and active,
            // so it is present even when the settings hold no applet data.
            _xAppletList.Clear();

            // adding software installation component in advance as a default behavior
            portalApplet.Name = "internal.client.software_installer.name";
            portalApplet.IsComponentActive = true;
            portalApplet.IsSelected = true;
            _xAppletList.Add("internal.client.software_installer.name", portalApplet);

            try
            {
                // load default action setting from APM old policy
                itemList = settings.GetElementsByTagName("APMLocalSchedulerSettings");
                // The older element is read before the DesktopManager element. Flags that it sets
                // to true are then kept, because the later block reads each of those attributes
                // only while its flag is false, except InstallToDesktop, whose stored value wins.
                if (itemList.Count != 0)
                {
                    foreach (XmlNode node in itemList)
                    {
                        XmlAttributeCollection propertyList = node.Attributes;

                        // Values are compared with "true" exactly, so a missing attribute or a
                        // value such as "True" gives false.
                        XmlNode attribute = propertyList.GetNamedItem("LaunchPadDesktopIcon");
                        InstallToDesktop = attribute != null ? attribute.Value.Equals("true") : false;

                        attribute = propertyList.GetNamedItem("LaunchPadStartMenuRootIcon");
                        InstallToStartMenu = attribute != null ? attribute.Value.Equals("true") : false;

                        attribute = propertyList.GetNamedItem("LaunchPadProgramGroupIcon");
                        AppletInfo ai = new AppletInfo();
                        ai.Name = "internal.client.launchpad.name";
                        ai.IsComponentActive = true;
                        // The launchpad applet's selection comes from the program group icon
                        // attribute, not from a separate applet attribute.
                        ai.IsSelected = attribute == null ? false : attribute.Value.Equals("true");
                        _xAppletList.Add("internal.client.launchpad.name", ai);

                        attribute = propertyList.GetNamedItem("RunPortalAtLogon");
                        RunOnLogon = attribute != null ? attribute.Value.Equals("true") : false;

                        // RunOnLogon ends up true when either RunPortalAtLogon or
                        // RunLaunchPadAtLogon is "true".
                        if (!RunOnLogon)
                        {
                            attribute = propertyList.GetNamedItem("RunLaunchPadAtLogon");
                            RunOnLogon = attribute != null ? attribute.Value.Equals("true") : false;
                        }

                        attribute = propertyList.GetNamedItem("LaunchPadBlockClosing");
                        AllowToLockDown = attribute != null ? attribute.Value.Equals("true") : false;
                    }
                }
            }
            catch (Exception ex)
            {
                //button event, so could not return exception for handling
                RollingLog.Log("Error in OnLoad " + ex.StackTrace);
            }

            try
            {
                itemList = settings.GetElementsByTagName(tagName);
                foreach (XmlNode node in itemList)
                {
                    XmlAttributeCollection propertyList = node.Attributes;
                    XmlNode attribute = null;

                    // only apply default action setting from APM old policy if it's first time policy setup
                    attribute = propertyList.GetNamedItem("InstallToDesktop");
                    if (!InstallToDesktop || attribute != null)
                    {
                        InstallToDesktop = attribute != null ? attribute.Value.Equals("true") : false;
                    }

                    if (!InstallToStartMenu)
                    {
                        attribute = propertyList.GetNamedItem("InstallToStartMenu");
                        InstallToStartMenu = attribute != null ? attribute.Value.Equals("true") : false;
                    }
                                       
                    // by default install to program group is true
                    if (InstallToProgramGroup)
                    {
                        attribute = propertyList.GetNamedItem("InstallToProgramGroup");
                        InstallToProgramGroup = attribute != null ? attribute.Value.Equals("true") : true;
                    }

                    if (!RunOnLogon)
                    {
                        attribute = propertyList.GetNamedItem("RunOnLogon");
                        RunOnLogon = attribute != null ? attribute.Value.Equals("true") : false;
                    }

                    if (!AllowToLockDown)
                    {
                        attribute = propertyList.GetNamedItem("AllowToLockDown");
                        AllowToLockDown = attribute != null ? attribute.Value.Equals("true") : false;
                    }

                    // Each string attribute replaces the current value only when it is present.
                    // Otherwise the constructor default or the value from an earlier load stays.
                    attribute = propertyList.GetNamedItem("AppTitle");
                    AppTitle = attribute != null ? attribute.Value : AppTitle;

                    attribute = propertyList.GetNamedItem("CustomMessage");
                    CustomMessage = attribute != null ? attribute.Value : CustomMessage;

                    attribute = propertyList.GetNamedItem("CustomIconFile");
                    CustomIconFile = attribute != null ? attribute.Value : CustomIconFile;

                    attribute = propertyList.GetNamedItem("CustomLogoFile");
                    CustomLogoFile = attribute != null ? attribute.Value : CustomLogoFile;

                    XmlNodeList childs = node.ChildNodes;
                    // Any child node, including whitespace text, clears the list, which drops the
                    // seeded entries. ValidateAppletList later adds any missing known applet back
                    // as unselected. For example, if only launchpad is stored, the software
                    // installer returns with IsSelected false.
                    if (childs.Count > 0)
                    {
                        _xAppletList.Clear();
                    }
                    foreach (XmlNode child in childs)
                    {
                        // An Applets element holds one record per attribute value. Records that
                        // GetAppletInfo cannot parse are skipped.
                        if (child.Name.Equals("Applets", StringComparison.CurrentCultureIgnoreCase))
                        {
                            XmlAttributeCollection types = child.Attributes;
                            foreach (XmlNode type in types)
                            {
                                AppletInfo ai = new AppletInfo();
                                if (GetAppletInfo(type.Value, out ai) && !_xAppletList.ContainsKey(ai.Name))
                                {
                                    _xAppletList.Add(ai.Name, ai);
                                }
                            }

                            continue;
                        }

                        // This is the element format OnOk writes. Missing attributes default to
                        // false or empty, and entries with no name or a name already in the list
                        // are skipped, so the first occurrence wins.
                        if (child.Name.Equals("Applet", StringComparison.CurrentCultureIgnoreCase))
                        {
                            AppletInfo ai = new AppletInfo();

                            XmlAttributeCollection types = child.Attributes;

                            XmlNode type = null;

                            type = types.GetNamedItem("name");
                            ai.Name = type != null ? type.Value : string.Empty;

                            type = types.GetNamedItem("isSelected");
                            ai.IsSelected = type != null ? type.Value.Equals("true") : false;

                            type = types.GetNamedItem("isComponentActive");
                            ai.IsComponentActive = type != null ? type.Value.Equals("true") : false;

                            ai.ComponentType = GetAppletComponent(ai.Name);

                            if (!string.IsNullOrEmpty(ai.Name) && !_xAppletList.ContainsKey(ai.Name))
                            {
                                _xAppletList.Add(ai.Name, ai);
                            }

                            continue;
                        }
                    }             

                    // validate all the available applets
                    ValidateAppletList();
                }

				// generate client config xml when first enter the panel
                if (!File.Exists(ClientManagerConfigFilePath))
                {
                    GenerateClientConfigFile();
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("Error in OnLoad " + e.StackTrace);
                // Errors in this block make OnLoad return false. Errors in the older-element block
                // above are only logged.
                return false;
            }

            return true;
        }

        /// <summary>
        /// when build package, we are handling msi settings
        /// </summary>
        /// <returns></returns>
        public override bool BuildMsi()
        {
            bool bRet = false;

            // Without msiApi nothing is queued, and the build gets false.
            if (Pm.msiApi == null)
                return false;

            try
            {
                // Check if this Component is active or not
                if (!Pm.IsComponentActive(ComponentType.DesktopManager))
                    return true;

                // Config files are packaged before the shortcuts are queued.
                AddConfigSettingsToMSI();

                // Install Shortcuts if needed
                string iconPath = CustomIconFile;
                string tmpPath = CustomIconFile;

                if (UseCustomIcon)
                {
                    // The icon path is reduced to its last backslash segment, and the file is
                    // expected in [LDCLIENT] on the client. For example, "c:\art\app.ico" becomes
                    // "[LDCLIENT]\app.ico". Split always returns at least one element, so index is
                    // never negative.
                    int index = CustomIconFile.Split('\\').Length - 1;
                    if (index >= 0)
                    {
                        iconPath = CustomIconFile.Split('\\')[index];
                        tmpPath = (String)iconPath.Clone();
                    }
                    iconPath = string.Format(@"[LDCLIENT]\{0}", iconPath);
                }

                // Bracketed names are Windows Installer formatted property references, which are
                // resolved on the client when the package installs.
                string shortcutFileName = @"[DESKTOPMANAGER_SHORTCUT]";

                if (InstallToDesktop)
                {
                    // A custom icon also adds the "/compliance2" argument and the icon path to the
                    // shortcut. Otherwise the argument is empty and no icon is given.
                    if (UseCustomIcon)
                        Pm.msiApi.InstallShortcut(@"[DesktopFolder]", shortcutFileName, @"[LDCLIENT]\DesktopManager.exe", @"/compliance2", iconPath);
                    else
                        Pm.msiApi.InstallShortcut(@"[DesktopFolder]", shortcutFileName, @"[LDCLIENT]\DesktopManager.exe", @"");

                    // Refresh Desktop icons
                    Pm.msiApi.RunApplication(@"[LDCLIENT]\" + RefreshDesktopIconsExe, "", RunType.RunSystemAccount, true);
                    // The refresh tool is queued twice, once for each run type, RunSystemAccount
                    // and RunSystemAccountAtUser.
                    Pm.msiApi.RunApplication(@"[LDCLIENT]\" + RefreshDesktopIconsExe, "", RunType.RunSystemAccountAtUser, true);
                }

                if (InstallToStartMenu)
                {
                    if (UseCustomIcon)
                        Pm.msiApi.InstallShortcut(@"[StartMenuFolder]", shortcutFileName, @"[LDCLIENT]\DesktopManager.exe", @"/compliance2", iconPath);
                    else
                        Pm.msiApi.InstallShortcut(@"[StartMenuFolder]", shortcutFileName, @"[LDCLIENT]\DesktopManager.exe", @"");
                }

                // A program group shortcut needs both this setting and the Pm flag checked here.
                if (InstallToProgramGroup && Pm.InstallCyviViaProgramGroup)
                {
                    if (UseCustomIcon)
                        Pm.msiApi.InstallShortcut(@"[ProgramMenuFolder][PROGRAM_GROUP]", shortcutFileName, @"[LDCLIENT]\DesktopManager.exe", @"/compliance2", iconPath);
                    else
                        Pm.msiApi.InstallShortcut(@"[ProgramMenuFolder][PROGRAM_GROUP]", shortcutFileName, @"[LDCLIENT]\DesktopManager.exe", @"");
                }

                if (RunOnLogon)
                {
                    // Set runtime value
                    Pm.msiApi.AddProperty("LogonDesktopManagerRunKey", "\"[LDCLIENT]\\DesktopManager.exe\"", @"[LDCLIENT]\DesktopManager.exe");
                    // The Run value points at the LogonDesktopManagerRunKey property, which holds
                    // the quoted executable path, so a [LDCLIENT] path with spaces is kept as one
                    // command.
                    Pm.msiApi.AddRegistryValue("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", "LDDesktopManager", "[LogonDesktopManagerRunKey]");
                }

                bRet = true;
            }
            catch (Exception e)
            {
                // Any exception is logged with its stack trace, and the build gets false.
                RollingLog.Log("Error in BuildMsi" + e.StackTrace);
                bRet = false;
            }

            return bRet;
        }

        private void AddConfigSettingsToMSI()
        {
            // The per-policy file is copied to a fixed name, so every policy packages its settings
            // as DesktopManagerCfg.xml. File.Copy overwrites any earlier copy.
            string desktopManagerCfgSource = Path.Combine(ClientCfgPanelManager.LDLogonDir, "DesktopManagerCfg.xml");
            string portalCfgSource = Path.Combine(ClientCfgPanelManager.LDLogonDir, "PortalCfg.xml");

            // after msi build, client config xml will be gone, so regenerate the xml file before build
            if (!File.Exists(ClientManagerConfigFilePath))
            {
                GenerateClientConfigFile();
            }

            File.Copy(ClientManagerConfigFilePath, desktopManagerCfgSource, true);

            // The portal settings are regenerated before being copied, so the package holds their
            // current state.
            Pm.apmPortalConfigDataObject.CreatePortalConfigSettingXML();
            File.Copy(Pm.apmPortalConfigDataObject.XmlPath, portalCfgSource, true);

            if (File.Exists(desktopManagerCfgSource))
            {
                // Only copies that exist are added. Each one is also recorded in
                // Pm.NeedToDeleteCabTmpFiles.
                Pm.Cab.AddFile(desktopManagerCfgSource);
                Pm.NeedToDeleteCabTmpFiles.Add(desktopManagerCfgSource);
            }

            if (File.Exists(portalCfgSource))
            {
                Pm.Cab.AddFile(portalCfgSource);
                Pm.NeedToDeleteCabTmpFiles.Add(portalCfgSource);
            }
           
            string fileName = string.Empty;

            // Path.Combine returns the second argument unchanged when it is rooted. So
            // "c:\art\app.ico" is added as is, while "app.ico" is taken from the LDLogon
            // directory. Icon and logo files are not recorded in the temporary-file list.
            if (UseCustomIcon)
            {
                fileName = Path.Combine(ClientCfgPanelManager.LDLogonDir, CustomIconFile);
                Pm.Cab.AddFile(fileName);
            }

            if (UseCustomLogo)
            {
                fileName = Path.Combine(ClientCfgPanelManager.LDLogonDir, CustomLogoFile);
                Pm.Cab.AddFile(fileName);
            }
        }

        private void GenerateClientConfigFile()
        {
            RollingLog.Log("Generating Desktop Manager Configuration File");

            try
            {
                // Only applets that are both active and selected are marked to show. Others are
                // not mentioned in the file at all.
                EClientManagerConfig clientManagerConfig = new EClientManagerConfig();

                AppletInfo appletInfo;
                foreach (KeyValuePair<string, AppletInfo> entry in _xAppletList)
                {
                    appletInfo = entry.Value;

                    if (appletInfo.IsComponentActive && appletInfo.IsSelected)
                    {
                        clientManagerConfig.SetAppletToShowInClientManager(appletInfo.Name, true);
                    }
                }

                clientManagerConfig.XmlTitle = AppTitle;
                clientManagerConfig.XmlCorpMessage = CustomMessage;
                clientManagerConfig.XmlIconFilePath = CustomIconFile;
                clientManagerConfig.XmlCorpLogoFilePath = CustomLogoFile;
                clientManagerConfig.XmlIsLockedDown = AllowToLockDown;

                clientManagerConfig.CreateXml(ClientCfgPanelManager.LDLogonDir, ClientManagerConfigFileName);
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so callers such as OnOk and OnLoad cannot tell
                // whether the file was written.
                RollingLog.Log(e.StackTrace);
            }
        }

        /// <summary>
        /// get applet info from record in GSC
        /// </summary>
        /// <param name="infoString"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        private bool GetAppletInfo(string infoString, out AppletInfo info)
        {
            bool bRet = true;

            info = new AppletInfo();

            try
            {
                // A record is "name;selected;active", where "1" means true. For example,
                // "internal.client.launchpad.name;1;0" gives selected true and active false. A
                // record with no semicolon is taken as a bare name, both selected and active.
                string[] strings = infoString.Split(';');

                // non-compliant gsc record
                if (strings.Length > 1)
                {
                    info.Name = strings[0];
                    info.IsSelected = strings[1] == "1";
                    info.IsComponentActive = strings[2] == "1";
                }
                else // compatible with all applets
                {
                    info.Name = strings[0];
                    info.IsSelected = true;
                    info.IsComponentActive = true;
                }

                info.ComponentType = GetAppletComponent(info.Name);
            }
            catch (Exception e)
            {
                // Any exception while splitting or indexing is caught, so the method returns false
                // and OnLoad skips the record.
                bRet = false;
                System.Console.WriteLine(e.Message);
            }
            
            return bRet;
        }

        /// <summary>
        /// get corresponding component for a specific applet name
        /// </summary>
        /// <param name="appletName"></param>
        /// <returns></returns>
        public ComponentType GetAppletComponent(string appletName)
        {
            // Both known applet names, and any other name, map to SoftwareDistribution.
            ComponentType ct = ComponentType.SoftwareDistribution;

            switch(appletName)
            {
                case "internal.client.launchpad.name":
                case "internal.client.software_installer.name":
                    {
                        ct = ComponentType.SoftwareDistribution;

                        break;
                    }
            }

            return ct;
        }

        /// <summary>
        /// handling those applets which are not record in current gsc
        /// </summary>
        private void ValidateAppletList()
        {
            // Adds every applet from GetAllApplets that is not already listed, as active but
            // unselected. Entries already present are left unchanged.
            AppletInfo ai = new AppletInfo();

            ArrayList applets = GetAllApplets();
            foreach (string name in applets)
            {
                if (!_xAppletList.ContainsKey(name))
                {
                    ai = new AppletInfo();

                    ai.Name = name;
                    ai.IsSelected = false;
                    ai.IsComponentActive = true;

                    ai.ComponentType = GetAppletComponent(ai.Name);

                    _xAppletList.Add(ai.Name, ai);
                }
            }
        }

        /// <summary>
        /// we are currently support 2 applets in DM, so enumerate all of them
        /// if more applets are added, need to update here
        /// </summary>
        /// <returns></returns>
        public ArrayList GetAllApplets()
        {
            // The same two names that OnLoad seeds and reads from the older settings.
            ArrayList applets = new ArrayList();

            applets.Add("internal.client.launchpad.name");
            applets.Add("internal.client.software_installer.name");

            return applets;
        }
    }
}
