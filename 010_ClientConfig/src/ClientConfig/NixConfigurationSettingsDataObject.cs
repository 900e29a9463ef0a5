/*
 * Holds which optional agent components a UNIX-style client configuration installs, plus whether a
 * 64-bit agent is wanted, and stores them as attributes on one XML element. The constructor sets
 * the tag and then calls the virtual SetDefaultValues, so a subclass override supplies its own
 * defaults even though the subclass constructor body has not run yet. OnOk writes the five flags
 * with InitXmlDoc, AppendAttribute and FinalizeXmlDoc, and OnLoad reads them back from every
 * element with the current tag. Subclasses change only the tag and the defaults.
 */
using System;
using System.Xml;
using DALSALOR = CyviVia.ManagementSuite.Data;

namespace ClientConfig
{
    #region NixConfigurationSettingsDataObject
    public class NixConfigurationSettingsDataObject : ClientConfigDataObject
    {
        private bool _installVulscan;
        private bool _installMonitoring;
        private bool _installSoftwareDistribution;
        private bool _installRemoteControl;
        /// <summary>
        /// Set only through defaults or loading; the Solaris configuration writer turns it into the
        /// Install64BitAgent setting.
        /// </summary>
        private bool _is64bit;

        public NixConfigurationSettingsDataObject()
        {
            tagName = "NIXClientConfiguration";
            // This is a virtual call, so the Linux, HP-UX and Solaris overrides run here. Each of
            // them then sets its own tagName in its constructor, which runs after this one.
            SetDefaultValues();
        }

        #region Properties
        public bool InstallVulscan
        {
            get { return _installVulscan; }
            set { _installVulscan = value; }
        }

        public bool InstallMonitoring
        {
            get { return _installMonitoring; }
            set { _installMonitoring = value; }
        }

        public bool InstallSoftwareDistribution
        {
            get { return _installSoftwareDistribution; }
            set { _installSoftwareDistribution = value; }
        }

        public bool InstallRemoteControl
        {
            get { return _installRemoteControl; }
            set { _installRemoteControl = value; }
        }

        public bool Is64bit
        {
            get { return _is64bit; }
            set { _is64bit = value; }
        }
        #endregion

        /// <summary>
        /// Turns all five flags off. Is64bit is cleared here, whereas the subclass overrides only
        /// ever set it to true.
        /// </summary>
        public override void SetDefaultValues()
        {
            InstallVulscan = false;
            InstallRemoteControl = false;
            InstallSoftwareDistribution = false;
            InstallMonitoring = false;
            Is64bit = false;
        }

        #region Standard Functions
        /// <summary>
        /// Writes the settings to XmlDocument
        /// </summary>
        /// <param name="settings">XmlDocument to write to</param>
        /// <returns>True if settings were saved otherwise, false</returns>
        public override bool OnOk(XmlDocument settings)
        {
            bool bSuccess = false;
            if (!InitXmlDoc(settings))
            {
                return false;
            }

            try
            {
                /************************************************
                Now add your attributes here, you have to worry 
                about over-ridding the same attribute names so 
                choose your attribute names carefully.
                ************************************************/
                AppendAttribute("InstallVulscan", InstallVulscan.ToString());
                AppendAttribute("InstallMonitoring", InstallMonitoring.ToString());
                AppendAttribute("InstallSoftwareDistribution", InstallSoftwareDistribution.ToString());
                AppendAttribute("InstallRemoteControl", InstallRemoteControl.ToString());
                // The attribute name is "Is64Bit" with a capital B even though the property is
                // Is64bit. OnLoad and the Solaris configuration writer read this same spelling.
                AppendAttribute("Is64Bit", Is64bit.ToString());
                FinalizeXmlDoc();
                bSuccess = true;
            }
            catch (System.Exception)
            {
                bSuccess = false;
            }

            return bSuccess;
        }

        /// <summary>
        /// Loads settings from an XmlDocument
        /// </summary>
        /// <param name="settings">XmlDocument to load from</param>
        /// <returns>True if settings were loaded otherwise, false</returns>
        public override bool OnLoad(XmlDocument settings)
        {
            bool bSuccess = false;
            try
            {
                // An empty match list leaves every flag unchanged and still returns true.
                XmlNodeList list = settings.GetElementsByTagName(tagName);
                foreach (XmlNode node in list)
                {
                    XmlAttributeCollection attribList = node.Attributes;
                    XmlNode attribNode = attribList.GetNamedItem("InstallVulscan");
                    if (attribNode != null)
                    {
                        // Any value except the exact string "False" reads as true, matching the
                        // "True"/"False" text that OnOk writes.
                        InstallVulscan = (!"False".Equals(attribNode.Value)) ? true : false;
                    }

                    attribNode = attribList.GetNamedItem("InstallMonitoring");
                    if (attribNode != null)
                    {
                        InstallMonitoring = (!"False".Equals(attribNode.Value)) ? true : false;
                    }

                    attribNode = attribList.GetNamedItem("InstallSoftwareDistribution");
                    if (attribNode != null)
                    {
                        InstallSoftwareDistribution = (!"False".Equals(attribNode.Value)) ? true : false;
                    }

                    attribNode = attribList.GetNamedItem("InstallRemoteControl");
                    if (attribNode != null)
                    {
                        InstallRemoteControl = (!"False".Equals(attribNode.Value)) ? true : false;
                    }

                    attribNode = attribList.GetNamedItem("Is64Bit");
                    if (attribNode != null)
                    {
                        Is64bit = (!"False".Equals(attribNode.Value)) ? true : false;
                    }
                }
                bSuccess = true;
            }
            catch (System.Exception)
            {
                bSuccess = false;
            }
            return bSuccess;
        }
        #endregion
    }
    #endregion
}
