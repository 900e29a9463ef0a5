/*
 * Maps remote control options between properties and two component elements of the settings
 * document. The element named rc carries the security type, the security and view-only group
 * strings, and the floating desktop and system tray flags. The element named noblanker carries the
 * blanker choice in its selected attribute. OnLoad and OnOk each walk every component element
 * without stopping at the first match, so both elements are handled in one pass and a repeated
 * element is read or written again. OnLoad checks each attribute for null and keeps the current
 * value when the attribute is missing.
 */
using System;
using System.Xml;
using ClientConfig;

namespace ClientConfig
{
    /// <summary>
    /// Represents a data object in the system with respect to a client configuration server setting.
    /// </summary>
    public class ServerRemoteControlDataObject : ServerDataObject
    {
        public const string csRemoteControl = "rc";
        public const string csSecurityType = "securitytype";
        public const string csLDBlanker = "noblanker";
        public const string csSecurityGroups = "securitygroups";
        public const string csViewOnlyGroups = "viewonlygroups";
        public const string csFloatingDesktop = "floatingdesktop";
        public const string csFloatingAlways = "floatingalways";
        public const string csSystemTray = "systemtray";
        public const string csSystemAlways = "systemalways";

        /// <summary>
        /// Both tray options default to on and both floating desktop options to off. These values
        /// hold until OnLoad finds the matching attributes.
        /// </summary>
        private bool _systemTray = true;
        private bool _systemAlways = true;
        private string _security_type = string.Empty;
        private string _security_groups = string.Empty;
        private string _viewonly_groups = string.Empty;
        private bool _floatingDesktop = false;
        private bool _floatingAlways = false;
        /// <summary>
        /// True by default. It is stored inverted in the selected attribute of the noblanker
        /// element.
        /// </summary>
        private bool _install_blanker = true;
        public bool FloatingDesktop
        {
            get
            {
                return _floatingDesktop;
            }
            set
            {
                _floatingDesktop = value;
            }
        }
        public bool FloatingAlways
        {
            get
            {
                return _floatingAlways;
            }
            set
            {
                _floatingAlways = value;
            }
        }
        public bool SystemTray
        {
            get
            {
                return _systemTray;
            }
            set
            {
                _systemTray = value;
            }
        }
        public bool SystemAlways
        {
            get
            {
                return _systemAlways;
            }
            set
            {
                _systemAlways = value;
            }
        }
            /// <summary>
        /// Security Type Values.
        /// </summary>
        public string SecurityType
        {
            get
            {
                return _security_type;
            }
            set
            {
                _security_type = value;
            }
        }
        /// <summary>
        /// Associated security groups.
        /// </summary>
        public string SecurityGroups
        {
            get
            {
                return _security_groups;
            }
            set
            {
                _security_groups = value;
            }
        }
        /// <summary>
        /// Associated viewr only control groups.
        /// </summary>
        public string ViewOnlyGroups
        {
            get
            {
                return _viewonly_groups;
            }
            set
            {
                _viewonly_groups = value;
            }
        }
        /// <summary>
        /// Installs a blank screen driver.
        /// </summary>
        public bool InstallBlanker
        {
            get
            {
                return _install_blanker;
            }
            set
            {
                _install_blanker = value;
            }
        }

        /// <summary>
        /// Persists data.
        /// </summary>
        /// <returns>Returns true if behavoir was successful.</returns>
        public override bool OnOk(XmlDocument settings)
        {
            // Each component element must have a name attribute; otherwise GetNamedItem returns
            // null and reading Value throws. The name is lowered before it is compared with the
            // lowercase constants, so case in the document does not matter.
            XmlNodeList components = settings.GetElementsByTagName(csComponent);
            XmlAttributeCollection attr;
            string componentName;
            foreach (XmlElement component in components)
            {
                attr = component.Attributes;
                componentName = attr.GetNamedItem(csName).Value;
                // The else if means one element gets either the rc attributes or the blanker
                // attribute, never both.
                if (componentName.ToLower() == csRemoteControl)
                {
                    SetAttr(settings, attr, csSecurityType, this.SecurityType);
                    // The group strings are passed to SetAttr as held, with no parsing or
                    // splitting.
                    SetAttr(settings, attr, ClientConfig.ServerRemoteControlDataObject.csSecurityGroups, _security_groups);
                    SetAttr(settings, attr, ClientConfig.ServerRemoteControlDataObject.csViewOnlyGroups, _viewonly_groups);
                    SetAttr(settings, attr, ClientConfig.ServerRemoteControlDataObject.csFloatingDesktop, FloatingDesktop ? csTrue : csFalse);
                    SetAttr(settings, attr, ClientConfig.ServerRemoteControlDataObject.csFloatingAlways, FloatingAlways ? csTrue : csFalse);
                    SetAttr(settings, attr, ClientConfig.ServerRemoteControlDataObject.csSystemTray, SystemTray ? csTrue : csFalse);
                    SetAttr(settings, attr, ClientConfig.ServerRemoteControlDataObject.csSystemAlways, SystemAlways ? csTrue : csFalse);
                }
                else if (componentName.ToLower() == csLDBlanker)
                {
                    // InstallBlanker true is written as csNo and false as csYes. OnLoad applies
                    // the same inversion, so the setting survives a round trip.
                    SetAttr(settings, attr, csSelected, InstallBlanker ? csNo : csYes);
                }
            }
            return true;
        }

        /// <summary>
        /// Loads data.
        /// </summary>
        /// <returns>Returns true if behavoir was successful.</returns>
        public override bool OnLoad(XmlDocument settings)
        {
            // Returns true whether or not either element was found. Properties with no matching
            // attribute keep their defaults or earlier values.
            XmlNodeList components = settings.GetElementsByTagName(csComponent);
            XmlAttributeCollection attr;
            string componentName;
            XmlNode node;
            foreach (XmlElement component in components)
            {
                attr = component.Attributes;
                componentName = attr.GetNamedItem(csName).Value;
                if (componentName.ToLower() == csRemoteControl)
                {
                    node = attr.GetNamedItem(csSecurityType);
                    if (node != null) { SecurityType = node.Value; }
                    node = attr.GetNamedItem(csSecurityGroups);
                    if (node != null) { _security_groups = node.Value; }
                    node = attr.GetNamedItem(csViewOnlyGroups);
                    if (node != null) { _viewonly_groups = node.Value; }
                    node = attr.GetNamedItem(csFloatingDesktop);
                    // These flag values are compared with csTrue exactly, without lowering case,
                    // so a value that differs only in case loads as false.
                    if (node != null) { FloatingDesktop = (node.Value == csTrue); }
                    node = attr.GetNamedItem(csFloatingAlways);
                    if (node != null) { FloatingAlways = (node.Value == csTrue); }
                    node = attr.GetNamedItem(csSystemTray);
                    if (node != null) { SystemTray = (node.Value == csTrue); }
                    node = attr.GetNamedItem(csSystemAlways);
                    if (node != null) { SystemAlways = (node.Value == csTrue); }
                }
                else if (componentName.ToLower() == csLDBlanker)
                {
                    node = attr.GetNamedItem(csSelected);
                    // InstallBlanker becomes true only when selected equals csNo exactly. csYes or
                    // any other text sets it to false, the inverse of what OnOk writes.
                    if (node != null) { InstallBlanker = node.Value == csNo; }
                }
            }
            
            return true;
        }

        /// <summary>
        /// Creates Msi files.
        /// </summary>
        /// <returns>Returns true if behavoir was successful.</returns>
        public override bool BuildMsi()
        {
            // Builds nothing and always returns false.
            return false;
        }

    }
}
