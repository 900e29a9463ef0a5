/*
 * Holds the remote-control options pushed to Mac agents and converts them to and from attributes
 * on a single "MacRemoteControl" XML element. OnOk opens the element through InitXmlDoc, appends
 * one attribute per option and closes it with FinalizeXmlDoc. OnLoad finds every element with that
 * tag and copies back whichever attributes are present. Both methods return false instead of
 * throwing when any step fails. The security type is stored as a name string, mapped to and from
 * the enum by a new RC_AgentSecureDataObject created for each call.
 */
using System;
using System.Xml;
using DALSALOR = CyviVia.ManagementSuite.Data;

namespace ClientConfig
{
    #region MacRemoteControlDataObject
    /// <summary>
    /// Summary description for MacRemoteControlDataObject.
    /// </summary>
    public class MacRemoteControlDataObject : ClientConfigDataObject
    {
        /// <summary>
        /// Stays false until set or loaded. OnLoad parses it strictly with Convert.ToBoolean,
        /// unlike the permission flags below.
        /// </summary>
        private bool _userControlFilter;
        private int _bitDepth;
        /// <summary>
        /// The permission flags all start enabled, so an element that lacks one of these attributes
        /// leaves that permission on.
        /// </summary>
        private bool _openApplicationsAndFiles = true;
        private bool _copyItems = true;
        private bool _deleteAndRenameItems = true;
        private bool _lockKeyboardAndMouse = true;
        private bool _blankScreen = true;
        private bool _restartAndShutDown = true;
        private bool _controlAndObserve = true;
        private bool _showWhenBeingObserved = true;
        /// <summary>
        /// Written as text by indexing stringRCAuthType with the enum's integer value and read back
        /// through GetRCAuthType, so the two must stay in step.
        /// </summary>
        private RC_AgentSecureDataObject.RemoteControlSecurityType _securityType = RC_AgentSecureDataObject.RemoteControlSecurityType.Integrated;
        public MacRemoteControlDataObject()
        {
            tagName = "MacRemoteControl";
        }

        #region Properties
        public bool UserControlFilter
        {
            get { return _userControlFilter; }
            set { _userControlFilter = value; }
        }

        public int BitDepth
        {
            get { return _bitDepth; }
            set { _bitDepth = value; }
        }

        public bool OpenApplicationsAndFiles
        {
            get { return _openApplicationsAndFiles; }
            set { _openApplicationsAndFiles = value; }
        }

        public bool CopyItems
        {
            get { return _copyItems; }
            set { _copyItems = value; }
        }

        public bool DeleteAndRenameItems
        {
            get { return _deleteAndRenameItems; }
            set { _deleteAndRenameItems = value; }
        }

        public bool LockKeyboardAndMouse
        {
            get { return _lockKeyboardAndMouse; }
            set { _lockKeyboardAndMouse = value; }
        }

        public bool BlankScreen
        {
            get { return _blankScreen; }
            set { _blankScreen = value; }
        }

        public bool RestartAndShutDown
        {
            get { return _restartAndShutDown; }
            set { _restartAndShutDown = value; }
        }

        public bool ControlAndObserve
        {
            get { return _controlAndObserve; }
            set { _controlAndObserve = value; }
        }

        public bool ShowWhenBeingObserved
        {
            get { return _showWhenBeingObserved; }
            set { _showWhenBeingObserved = value; }
        }

        public RC_AgentSecureDataObject.RemoteControlSecurityType SecurityType
        {
            get { return _securityType; }
            set { _securityType = value; }
        }
        #endregion

        #region Standard Functions
        /// <summary>
        /// Returns false without writing when InitXmlDoc rejects the document, and returns false
        /// when any append throws. The element is finalized only after every attribute has been
        /// appended.
        /// </summary>
        public override bool OnOk(XmlDocument settings)
        {
            bool bSuccess = false;
            if (!InitXmlDoc(settings))
            {
                return false;
            }

            try
            {
                // bool.ToString gives "True" or "False", which is the spelling the lenient reader
                // in OnLoad compares against.
                AppendAttribute("UserControlFilter", _userControlFilter.ToString());
                AppendAttribute("BitDepth", _bitDepth.ToString());
                RC_AgentSecureDataObject obj = new RC_AgentSecureDataObject();
                // An enum value whose integer falls outside stringRCAuthType makes the index
                // throw, and the catch turns that into a false result.
                AppendAttribute("SecurityType", obj.stringRCAuthType[(int)_securityType]);
                AppendAttribute("OpenApplicationsAndFiles", _openApplicationsAndFiles.ToString());
                AppendAttribute("CopyItems", _copyItems.ToString());
                AppendAttribute("DeleteAndRenameItems", _deleteAndRenameItems.ToString());
                AppendAttribute("LockKeyboardAndMouse", _lockKeyboardAndMouse.ToString());
                AppendAttribute("BlankScreen", _blankScreen.ToString());
                AppendAttribute("RestartAndShutDown", _restartAndShutDown.ToString());
                AppendAttribute("ControlAndObserve", _controlAndObserve.ToString());
                AppendAttribute("ShowWhenBeingObserved", _showWhenBeingObserved.ToString());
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
        /// Every element with the tag is applied in document order, so when several exist a later
        /// one overwrites values from an earlier one. Attributes that are absent keep the current
        /// field value.
        /// </summary>
        public override bool OnLoad(XmlDocument settings)
        {
            bool bSuccess = false;
            try
            {
                XmlNodeList list = settings.GetElementsByTagName(tagName);
                foreach (XmlNode node in list)
                {
                    XmlAttributeCollection attribList = node.Attributes;
                    XmlNode attribNode = attribList.GetNamedItem("UserControlFilter");
                    if (attribNode != null)
                    {
                        // Convert.ToBoolean accepts "True" or "False" in any case and throws
                        // FormatException on anything else. That ends the load with false and
                        // leaves the attributes after this one unread.
                        _userControlFilter = System.Convert.ToBoolean(attribNode.Value);
                    }

                    attribNode = attribList.GetNamedItem("SecurityType");
                    if (attribNode != null)
                    {
                        RC_AgentSecureDataObject obj = new RC_AgentSecureDataObject();
                        _securityType = obj.GetRCAuthType(attribNode.Value);
                    }

                    attribNode = attribList.GetNamedItem("BitDepth");
                    if (attribNode != null)
                    {
                        // A non-numeric value also throws here, so only the fields already read
                        // keep their new values.
                        _bitDepth = System.Convert.ToInt32(attribNode.Value);
                    }

                    attribNode = attribList.GetNamedItem("OpenApplicationsAndFiles");
                    if (attribNode != null)
                    {
                        // Only the exact string "False" turns a flag off; "false", "0" or an empty
                        // value all read as true. The same rule applies to each permission below.
                        _openApplicationsAndFiles = (!"False".Equals(attribNode.Value)) ? true : false;
                    }

                    attribNode = attribList.GetNamedItem("CopyItems");
                    if (attribNode != null)
                    {
                        _copyItems = (!"False".Equals(attribNode.Value)) ? true : false;
                    }

                    attribNode = attribList.GetNamedItem("DeleteAndRenameItems");
                    if (attribNode != null)
                    {
                        _deleteAndRenameItems = (!"False".Equals(attribNode.Value)) ? true : false;
                    }

                    attribNode = attribList.GetNamedItem("LockKeyboardAndMouse");
                    if (attribNode != null)
                    {
                        _lockKeyboardAndMouse = (!"False".Equals(attribNode.Value)) ? true : false;
                    }

                    attribNode = attribList.GetNamedItem("BlankScreen");
                    if (attribNode != null)
                    {
                        _blankScreen = (!"False".Equals(attribNode.Value)) ? true : false;
                    }

                    attribNode = attribList.GetNamedItem("RestartAndShutDown");
                    if (attribNode != null)
                    {
                        _restartAndShutDown = (!"False".Equals(attribNode.Value)) ? true : false;
                    }

                    attribNode = attribList.GetNamedItem("ControlAndObserve");
                    if (attribNode != null)
                    {
                        _controlAndObserve = (!"False".Equals(attribNode.Value)) ? true : false;
                    }

                    attribNode = attribList.GetNamedItem("ShowWhenBeingObserved");
                    if (attribNode != null)
                    {
                        _showWhenBeingObserved = (!"False".Equals(attribNode.Value)) ? true : false;
                    }
                }
                // Success means no exception was thrown, not that an element was found. A document
                // with no matching tag returns true and changes nothing.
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
