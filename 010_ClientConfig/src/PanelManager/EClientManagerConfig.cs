/*
 * Holds one client launcher configuration. It has stored columns (description, settings XML, three
 * shortcut flags) and in-memory fields for title, icon, logo, message, window behaviour and applet
 * visibility. The in-memory fields are the working copy. CreateClientCfgXml serialises them into
 * ClientCfgXML before every save or export, and ParseClientCfgXml reads ClientCfgXML back into
 * them after every load or import. The applet list is fixed at construction to two entries. Only
 * their visibility is persisted, by listing each visible applet's text under the navigation
 * element. Database work goes through the Exportable base methods SaveToDB, EnumerateInDB,
 * LoadFromDBByColumn and DeleteFromDB.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;

using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.XDD.WinConsole;
using ClientConfig;

namespace PanelManager
{
    public class EClientManagerConfig : Exportable
    {
        /// <summary>
        /// One navigation entry. Its Text is the key that lookups and the saved XML use to identify
        /// it.
        /// </summary>
        public class Applet
        {
            public string Text;
            public string ToolTip;
            public string ImagePath;
            public int ResourceIdIndex;
            public string ProgramFilePath;
            public bool ShowInClientManager;
            public ComponentType componentType;

            public Applet()
            {
            }

            public Applet(string text, string toolTip, string imagePath, 
                int resourceIdIndex, string programFilePath, ComponentType componentType)
            {
                Text = text;
                ToolTip = toolTip;
                ImagePath = imagePath;
                ResourceIdIndex = resourceIdIndex;
                ProgramFilePath = programFilePath;
                // New applets start hidden, and only SetAppletToShowInClientManager or parsing
                // turns them on.
                this.ShowInClientManager = false;
                this.componentType = componentType;
            }
        }

        // XML constants
        private const string DESKTOP_CONTROLS = "DesktopControls";
        private const string APP_TITLE_NODE = "AppTitle";
        private const string CORP_MESSAGE = "CorpMessage";
        private const string LD_ICON_PATH = "LDIconPath";
        private const string CORP_LOGO_PATH = "CorpLogoPath";
        private const string ALLOW_TO_RESIZE = "AllowToResize";
        private const string ALLOW_TO_CLOSE = "AllowToClose";
        private const string SHOW_NAVIGATION = "ShowNavigation";
        private const string PRIMARY_NAV_ELEM = "PrimaryNavigationElement";
        private const string TEXT = "Text";

        /// <summary>
        /// These are the texts written for boolean elements. Parsing compares them with ==, so a
        /// value such as "True" does not match.
        /// </summary>
        private static readonly string TRUE_STRING = "true";
        private static readonly string FALSE_STRING = "false";

        public const string PORTAL_NAME = "internal.client.software_installer.name";
        public const string LAUNCHPAD_NAME = "internal.client.launchpad.name";

        [EColumn]
        public string Description = string.Empty;
        /// <summary>
        /// ClientCfgXML is the serialised form of the Xml fields below. It is rewritten by
        /// CreateClientCfgXml and read by ParseClientCfgXml.
        /// </summary>
        [EColumn]
        public string ClientCfgXML = string.Empty;
        /// <summary>
        /// The shortcut flags are stored as integers 0 or 1 and are exposed through the Is*
        /// properties.
        /// </summary>
        [EColumn]
        private int AddLinkToDesktop;
        [EColumn]
        private int AddLinkToStartMenu;
        [EColumn]
        private int AddLinkToLDProgramGroup;

        /// <summary>
        /// An empty string in these fields means the default is used, which is what the
        /// XmlUseDefault* properties test.
        /// </summary>
        public string XmlTitle = string.Empty;
        public string XmlIconFilePath = string.Empty;
        public string XmlCorpLogoFilePath = string.Empty;
        public string XmlCorpMessage = string.Empty;

        /// <summary>
        /// These defaults (resizable, closable, navigation bar shown) remain when loaded XML lacks
        /// the matching element.
        /// </summary>
        public bool XmlAllowToSize = true;
        public bool XmlIsLockedDown;
        public bool XmlShowNavigationBar = true;

        private List<Applet> applets = new List<Applet>();

        public EClientManagerConfig()
        {
            // Setting IsBase to false writes "NonBase" into Notes.
            Name = string.Empty;
            IsBase = false;
            CreateAllAppletList();
            MustSaveAtCore = true;
        }

        // Exportable overriden properties/methods
        public override string TableName
        {
            get { return "CM_CONFIG"; }
        }

        // PanelManagerLib Helper functions
        public bool IsAddLinkToDesktop
        {   
            get
            {   
                // Only exactly 1 reads as true, so any other stored number reads as false.
                return AddLinkToDesktop == 1;
            }
            set
            { 
                if (value)
                {
                    AddLinkToDesktop = 1;
                } else
                {
                    AddLinkToDesktop = 0;
                }
            }
        }

        public bool IsAddLinkToStartMenu
        {  
            get
            {   
                return AddLinkToStartMenu == 1;
            }
            set
            {   
                if (value)
                {
                    AddLinkToStartMenu = 1;
                } else
                {
                    AddLinkToStartMenu = 0;
                }
            }
        }

        public bool IsAddLinkToLDProgramGroup
        {   get
            {   
                return AddLinkToLDProgramGroup == 1;
            }
            set
            {   
                if (value)
                {
                    AddLinkToLDProgramGroup = 1;
                } else
                {
                    AddLinkToLDProgramGroup = 0;
                }
            }
        }

        public bool IsBase
        {   
            get
            {
                // Base status is kept in Notes. Null or any text other than "Base" reads as false.
                return ((Notes != null) && (Notes == "Base"));
            }
            set
            {   
                if (value)
                {
                    Notes = "Base";
                } else
                {
                    Notes = "NonBase";
                }
            }
        }

        public bool XmlUseDefaultTitleText { 
            get
            {
                // The title counts as default only when it is exactly empty. Parsing never copies
                // an empty title in, so a field that is already set stays set.
                return XmlTitle == string.Empty;
            } 
        }
    
        public bool XmlUseDefaultIcon 
        { 
            get
            {
                return XmlIconFilePath == string.Empty;
            }
        }

        public bool XmlUseDefaultCorpLogo
        { 
            get
            {
                return XmlCorpLogoFilePath == string.Empty;
            }
        }

        // Methods to bootstrap applet list
        private void CreateAllAppletList()
        {
            // Both applets are Software Distribution components, and both start hidden.
            Applet launchpad = new Applet(LAUNCHPAD_NAME, "internal.client.launchpad.tooltip", @"res\applet01.bmp", 
                1, "policy.client.launchpad.exe", ComponentType.SoftwareDistribution);
            Applet portal = new Applet(PORTAL_NAME, "internal.client.software_installer.tooltip", @"res\applet02.bmp",
                2, "SoftwareInstaller.exe", ComponentType.SoftwareDistribution);

            applets.Add(launchpad);
            applets.Add(portal);
        }

        // Helper method to lookup applet by name
        private Applet LookUpAppletByName(string name)
        {   
            // A linear search with an exact, case-sensitive match on Text. It returns the first
            // hit, or null when no applet has that name.
            foreach (Applet curApplet in applets)
            {
                if (curApplet.Text == name)
                {
                    return curApplet;
                }
            }

            return null;
        }

        // Methods to create and parse XML Config File
        private void CreateClientCfgXml()
        {
            // Builds a new document on every call. ClientConfiguration contains DesktopControls
            // (title, message, icon, logo and three booleans) and Navigation. Navigation holds a
            // PrimaryNavigationElement named internal.category.software that gets one applet
            // element per visible applet.
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode confRoot = xmlDoc.AppendChild(xmlDoc.CreateElement("ClientConfiguration"));

            XmlNode desktopControls = confRoot.AppendChild(xmlDoc.CreateElement(DESKTOP_CONTROLS));
            XmlNode navigation = confRoot.AppendChild(xmlDoc.CreateElement("Navigation"));

            XmlNode appTitle = desktopControls.AppendChild(xmlDoc.CreateElement(APP_TITLE_NODE));
            appTitle.InnerText = XmlTitle; 
            
            XmlNode corpMessage = desktopControls.AppendChild(xmlDoc.CreateElement(CORP_MESSAGE));
            corpMessage.InnerText = XmlCorpMessage;
 
            XmlNode ldIcon = desktopControls.AppendChild(xmlDoc.CreateElement(LD_ICON_PATH));
            // A default icon is written as an empty element rather than left out. Parsing then
            // sees empty text and keeps the default.
            if (!XmlUseDefaultIcon)
            {
                ldIcon.InnerText = XmlIconFilePath;
            }

            XmlNode corpLogo = desktopControls.AppendChild(xmlDoc.CreateElement(CORP_LOGO_PATH));
            if (!XmlUseDefaultCorpLogo)
            {
                corpLogo.InnerText = XmlCorpLogoFilePath;
            }

            XmlNode allowResize = desktopControls.AppendChild(xmlDoc.CreateElement(ALLOW_TO_RESIZE));
            if (XmlAllowToSize)
            {
                allowResize.InnerText = TRUE_STRING;
            }
            else
            {
                allowResize.InnerText = FALSE_STRING;
            }


            XmlNode allowClose = desktopControls.AppendChild(xmlDoc.CreateElement(ALLOW_TO_CLOSE));
            // AllowToClose is the inverse of XmlIsLockedDown: a locked-down configuration writes
            // "false".
            if (!XmlIsLockedDown)
            {
                allowClose.InnerText = TRUE_STRING;
            }
            else
            {
                allowClose.InnerText = FALSE_STRING;
            }

            XmlNode showNav = desktopControls.AppendChild(xmlDoc.CreateElement(SHOW_NAVIGATION));
            if (XmlShowNavigationBar)
            {
                showNav.InnerText = TRUE_STRING;
            }
            else
            {
                showNav.InnerText = FALSE_STRING;
            }
           
            XmlAttribute primaryNavName = xmlDoc.CreateAttribute("name");
            primaryNavName.Value = "internal.category.software";

            XmlNode primaryNavElement = navigation.AppendChild(xmlDoc.CreateElement(PRIMARY_NAV_ELEM));
            primaryNavElement.Attributes.Append(primaryNavName);

            // Add all the applets that should be visible
            foreach (Applet curApplet in applets)
            {
                // Hidden applets are left out entirely. For example, with the launchpad visible
                // and the portal hidden, only one applet element is written, with Text
                // internal.client.launchpad.name and ResourceIDIndex 1.
                if (curApplet.ShowInClientManager)
                {
                    XmlNode appletElement =
                        primaryNavElement.AppendChild(xmlDoc.CreateElement("applet"));
                    
                    XmlNode text =
                        appletElement.AppendChild(xmlDoc.CreateElement(TEXT));
                    text.InnerText = curApplet.Text;
                   
                    XmlNode toolTip =
                        appletElement.AppendChild(xmlDoc.CreateElement("Tooltip"));
                    toolTip.InnerText = curApplet.ToolTip;
            
                    XmlNode imagePath =
                        appletElement.AppendChild(xmlDoc.CreateElement("ImagePath"));
                    imagePath.InnerText = curApplet.ImagePath;

                    XmlNode resouceIdIndex =
                        appletElement.AppendChild(xmlDoc.CreateElement("ResourceIDIndex"));
                    resouceIdIndex.InnerText = curApplet.ResourceIdIndex.ToString();

                    XmlNode programFilePath =
                        appletElement.AppendChild(xmlDoc.CreateElement("ProgramFilePath"));
                    programFilePath.InnerText = curApplet.ProgramFilePath;
                }
            }
            
            // Replaces ClientCfgXML with the indented text of the new document. Any earlier text
            // is discarded.
            ClientCfgXML = FormatXml(xmlDoc).ToString();
        }

        private void ParseClientCfgXml()
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            // Throws if ClientCfgXML is empty or malformed. LoadXml catches this, but
            // FetchClientManagerConfigByName does not.
            xmlDoc.LoadXml(ClientCfgXML);

            // Top-level parsing
            XmlNodeList desktopControlsList = xmlDoc.GetElementsByTagName(DESKTOP_CONTROLS);          
            // GetElementsByTagName searches the whole document. The desktop fields are read only
            // when exactly one DesktopControls element exists; with none or several, they keep
            // their current values.
            if (desktopControlsList.Count == 1)
            {
                foreach (XmlNode childNode in desktopControlsList[0].ChildNodes)
                {
                    if (childNode.Name == APP_TITLE_NODE)
                    {
                        // Only set value if not an empty string
                        if (!string.IsNullOrEmpty(childNode.InnerText))
                        XmlTitle = childNode.InnerText;
                    }
                    else if (childNode.Name == CORP_MESSAGE)
                    {
                        // Only set value if not an empty string
                        if (!string.IsNullOrEmpty(childNode.InnerText))
                        XmlCorpMessage = childNode.InnerText;
                    }
                    else if (childNode.Name == LD_ICON_PATH)
                    {
                        // Only set value if not an empty string
                        if (!string.IsNullOrEmpty(childNode.InnerText))
                        XmlIconFilePath = childNode.InnerText;
                    }
                    else if (childNode.Name == CORP_LOGO_PATH)
                    {
                        // Only set value if not an empty string
                        if (!string.IsNullOrEmpty(childNode.InnerText))
                        XmlCorpLogoFilePath = childNode.InnerText;
                    }
                    else if (childNode.Name == ALLOW_TO_RESIZE)
                    {
                        // Any text other than exactly "true", including empty or "True", turns
                        // resizing off.
                        if (TRUE_STRING == childNode.InnerText)
                        {
                            XmlAllowToSize = true;
                        }
                        else
                        {
                            XmlAllowToSize = false;
                        }
                    }
                    else if (childNode.Name == ALLOW_TO_CLOSE)
                    {
                        // Only exactly "false" locks the window down. Any other text, including
                        // empty, leaves it closable, unlike the resize and navigation checks.
                        if (FALSE_STRING == childNode.InnerText)
                        {
                            XmlIsLockedDown = true;
                        }
                        else
                        {
                            XmlIsLockedDown = false;
                        }

                    }
                    else if (childNode.Name == SHOW_NAVIGATION)
                    {
                        // As with resizing, only exactly "true" shows the navigation bar.
                        if (TRUE_STRING == childNode.InnerText)
                        {
                            XmlShowNavigationBar = true;
                        }
                        else
                        {
                            XmlShowNavigationBar = false;
                        }
                    }
                }
            }

            // Navigation parsing
            XmlNodeList primaryNavElements = xmlDoc.GetElementsByTagName(PRIMARY_NAV_ELEM);
            // Applets are read only when exactly one PrimaryNavigationElement exists. Each of its
            // children names an applet through its first Text child.
            if (primaryNavElements.Count == 1)
            {
                foreach (XmlNode curNode in primaryNavElements[0].ChildNodes)
                {
                    // Acquire the text 
                    XmlNodeList curAppletNodes = curNode.ChildNodes;
                    string appletText = null;
                    // If a child has several Text elements, the first one decides the applet.
                    foreach (XmlNode accessNode in curAppletNodes)
                    {
                        if (accessNode.Name == TEXT)
                        {
                            appletText = accessNode.InnerText;
                            break;
                        }
                    }
                    
                    // Check to see if its in the list of applets
                    if (appletText != null)
                    {
                        // Parsing only ever turns applets on, so it relies on the applets starting
                        // hidden on a new object. Names with no matching applet are ignored. For
                        // example, a child whose Text is internal.client.software_installer.name
                        // makes the portal visible and leaves the launchpad unchanged.
                        SetAppletToShowInClientManager(appletText, true);
                    }
                }
            }
        }

        // Helper function that formats xmlDoc to be more readable for human
        // eyes
        private StringBuilder FormatXml(XmlDocument xmlDoc)
        {
            // The writer writes into sb through the StringWriter. Flush and Close run before
            // returning so that all the text is in the builder, and the caller turns it into a
            // string.
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);
            XmlTextWriter xtw = new XmlTextWriter(sw);
            xtw.Formatting = Formatting.Indented;
            xmlDoc.WriteTo(xtw);
            xtw.Flush();
            xtw.Close();
            return sb;
        }

        // Helper method to set/get the show/hide state of an applet in the
        // client manager navigation bar
        public void SetAppletToShowInClientManager(string name, bool toShow)
        {
            // Unknown names are ignored without any error.
            Applet appletToChange = LookUpAppletByName(name);
            if (appletToChange != null)
            {
                appletToChange.ShowInClientManager = toShow;
            }
        }

        public bool IsAppletToShowInClientManager(string name)
        {
            Applet applet = LookUpAppletByName(name);
            if (applet != null)
            {
                return applet.ShowInClientManager;
            }

            // An unknown name reads as hidden.
            return false;
        }

        // Helper method to generate list of possible applet names to display in list box 
        public List<string> FetchAppletNames()
        {
            List<string> list = new List<string>();
            foreach (Applet applet in applets)
            {
                list.Add(applet.Text);
            }
            return list;
        }

        // For exporting the list
        public List<Applet> GetApplets()
        {
            // Returns the list object itself, so a caller that changes entries changes this
            // configuration.
            return applets;
        }

        // Method to save the config to the DB
        public bool Save()
        {
            // A null or empty name returns false without building XML or touching the database.
            if (String.IsNullOrEmpty(Name))
            {
                // Make sure the client cfg has a name
                return false;   
            }
            else
            {
                // Regenerates ClientCfgXML from the working fields first, so the stored XML
                // reflects the current edits.
                CreateClientCfgXml();
                // Try to access the database
                SaveToDB();
                // The result depends only on the name check above.
                return true;
            }
        }

        // Method to generate a list of configurations for display
        public List<string> FetchConfigNames()
        {
            List<string> list = new List<string>(); 
            CyviVia.ManagementSuite.Data.DBLoadSaveLevel level = DBLoadSaveLevel.Basic;
            // Only the Name of each returned configuration is collected, in the order
            // EnumerateInDB gives them.
            List<CyviVia.ManagementSuite.Data.Exportable> configs = EnumerateInDB(level);
            foreach (Exportable config in configs)
            {
                list.Add(config.Name);
            }
            return list;
        }

        // Helper method to create an EClientManagerConfig based on name
        public static EClientManagerConfig FetchClientManagerConfigByName(string name)
        {
            List<Exportable> configs = 
                LoadFromDBByColumn(typeof(EClientManagerConfig), "Name", name);
            
            EClientManagerConfig returnedConfig = null;

            // No matching row gives null. When several rows share the name, the first one is used.
            if (configs != null && configs.Count > 0)
            {
                returnedConfig = (EClientManagerConfig)configs[0];
                // Only the columns come from the database, so parsing is needed to fill the Xml
                // fields and applet visibility. Without it they would stay at their defaults.
                returnedConfig.ParseClientCfgXml();
            }

            return returnedConfig;                    
        }

        // Method to delete this configuration from the DB
        public void DeleteConfig()
        {
            DeleteFromDB();
        }

        // Method to copy a configuration. Loads the original configuration
        // by name from the DB and saves a clone of it under the new name
        public static bool CopyConfig(string origName, string newName)
        {
            // An unknown original name makes the method return false before anything is saved.
            EClientManagerConfig oldConfig = FetchClientManagerConfigByName(origName);
            if (oldConfig != null)
            {
                EClientManagerConfig newConfig = new EClientManagerConfig();

                // First set the names and clone the basics
                newConfig.Name = newName;
                // IsBase is not copied. The new object keeps the NonBase setting from its
                // constructor, so a copy of a base configuration is not a base configuration.
                newConfig.Description = oldConfig.Description;
                newConfig.AddLinkToDesktop = oldConfig.AddLinkToDesktop;
                newConfig.AddLinkToStartMenu = oldConfig.AddLinkToStartMenu;
                newConfig.AddLinkToLDProgramGroup = oldConfig.AddLinkToLDProgramGroup;
                newConfig.XmlTitle = oldConfig.XmlTitle;
                newConfig.XmlIconFilePath = oldConfig.XmlIconFilePath;
                newConfig.XmlCorpLogoFilePath = oldConfig.XmlCorpLogoFilePath;
                newConfig.XmlCorpMessage = oldConfig.XmlCorpMessage;
                // This assigns the same list object, so the original and the copy share applet
                // entries and their visibility flags from this point on.
                newConfig.applets = oldConfig.applets;
                newConfig.XmlAllowToSize = oldConfig.XmlAllowToSize;
                newConfig.XmlIsLockedDown = oldConfig.XmlIsLockedDown;
                newConfig.XmlShowNavigationBar = oldConfig.XmlShowNavigationBar;

                // Save the new config
                return newConfig.Save();
            }
            return false;
        }

        public bool CreateXml(string destDir, string fileName)
        {
            bool retVal = true;

            // Get the xml prepared
            CreateClientCfgXml();

            // Need to ensure the xml file being written does not 
            // already exist before attempting the write
            string outFile = destDir + Path.DirectorySeparatorChar + fileName;
            // The path is the directory, a separator and the file name; for example, C:\out and
            // cfg.xml give C:\out\cfg.xml. Exceptions from the file calls are not caught, so the
            // method either throws or returns true.
            if (File.Exists(outFile))
            {
                File.Delete(outFile);
            }

            // Write that file out...
            using (StreamWriter sw = File.CreateText(outFile))
            { 
                sw.Write(ClientCfgXML);
            }

            return retVal;
        }

        public static bool LoadXml(string destDir, string fileName, ref EClientManagerConfig config)
        {
            bool retVal = true;
            // The caller's reference is replaced before any reading happens. On failure it still
            // gets a new object holding whatever was set before the error.
            config = new EClientManagerConfig();

            try
            {
                string inFile = destDir + Path.DirectorySeparatorChar + fileName;

                using (StreamReader sr = File.OpenText(inFile))
                {
                    // Only the XML is imported. Name stays empty, so Save returns false until a
                    // name is set.
                    config.ClientCfgXML = sr.ReadToEnd();
                }

                config.ParseClientCfgXml();
            }
            catch (Exception)
            {
                // Any exception, such as a missing file, a read error or malformed XML, produces
                // false instead of propagating.
                retVal = false;
            }

            return retVal;
        }
    }
}
