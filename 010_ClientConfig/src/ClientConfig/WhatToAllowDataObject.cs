/*
 * Holds the remote-control permission settings for one configuration panel and moves them along
 * three paths. OnLoad fills the fields from the attributes of every element named by tagName, and
 * OnOk writes them back as attributes with the same names. BuildMsi writes them as registry values
 * under the Wuser32 key through Pm.msiApi. The attribute names must match exactly between OnOk and
 * OnLoad; otherwise a saved value is not read back, and the field keeps its default. None of the
 * three methods throws: each returns false when a step fails.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using CyviVia.ManagementSuite.SimpleMsi;

namespace ClientConfig
{
    /// <summary>
    /// Remote Control Data object to hold info about RC panel
    /// </summary>
    public class WhatToAllowDataObject : ClientConfigDataObject
    {
        private bool _remoteControl;
        private bool _draw;
        private bool _reboot;
        private bool _chat;
        private bool _fileTransfer;
        private bool _remoteExecute;
        private bool _remoteExecuteAsAdmin;
        /// <summary>
        /// Kept as a plain number and written unchanged, both as the Permission attribute and as
        /// the Permission Required registry value, so any value that Convert.ToInt32 accepts passes
        /// through without a range check.
        /// </summary>
        private int _permission;
        /// <summary>
        /// Preset to 20 here rather than in the constructor, so it holds 20 until OnLoad finds a
        /// RequestPermissionTimeout attribute.
        /// </summary>
        private int _requestPermissionTimeout = 20;
        /// <summary>
        /// Written to the registry as Single Permission.
        /// </summary>
        private bool _askAll;
        /// <summary>
        /// Stored as the Setting attribute but written to the registry as Modify Settings.
        /// </summary>
        private bool _setting;
        private bool _viewOnly;
        private int _inactivityTimeoutMinutes;
        /// <summary>
        /// When false, BuildMsi writes none of the six custom notification strings, but OnOk still
        /// saves them, so they come back on the next load.
        /// </summary>
        private bool _useCustomNotification;
        private string _customViewNotification = string.Empty;
        private string _customChatNotification = string.Empty;
        private string _customRemoteExecuteNotification = string.Empty;
        private string _customFileTransNotification = string.Empty;
        private string _customRebootNotification = string.Empty;
        private string _customAllPermissionsNotification = string.Empty;

        /// <summary>
        /// Defaults allow every action except remote execute as admin, with permission 0, view-only
        /// and ask-all off, and a 10-minute inactivity timeout. tagName names the XML element that
        /// OnOk writes and OnLoad searches for.
        /// </summary>
        public WhatToAllowDataObject()
        {
            this._remoteControl = true;
            this._draw = true;
            this._reboot = true;
            this._chat = true;
            this._fileTransfer = true;
            this._remoteExecute = true;
            this._remoteExecuteAsAdmin = false;
            this._permission = 0;
            this._askAll = false;
            this._setting = false;
            this._viewOnly = false;
            this._inactivityTimeoutMinutes = 10;
            this.tagName = "RC_WhatToAllowSettings";
        }

        public bool RemoteControl
        {
            get { return _remoteControl; }
            set { _remoteControl = value; }
        }

        public bool Draw
        {
            get { return _draw; }
            set { _draw = value; }
        }

        public bool Reboot
        {
            get { return _reboot; }
            set { _reboot = value; }
        }
        public bool Chat
        {
            get { return _chat; }
            set { _chat = value; }
        }

        public bool FileTransfer
        {
            get { return _fileTransfer; }
            set { _fileTransfer = value; }
        }
        public bool RemoteExecute
        {
            get { return _remoteExecute; }
            set { _remoteExecute = value; }
        }

        public bool RemoteExecuteAsAdmin
        {
            get { return _remoteExecuteAsAdmin; }
            set { _remoteExecuteAsAdmin = value; }
        }

        public int Permission
        {
            get { return _permission; }
            set { _permission = value; }
        }

        public bool AskAll
        {
            get { return _askAll; }
            set { _askAll = value; }
        }

        public bool Setting
        {
            get { return _setting; }
            set { _setting = value; }
        }

        public bool ViewOnly
        {
            get { return _viewOnly; }
            set { _viewOnly = value; }
        }

        public int RequestPermissionTimeout
        {
            get { return _requestPermissionTimeout; }
            set { _requestPermissionTimeout = value; }
        }

        public int InactivityTimeoutMinutes
        {
            get { return _inactivityTimeoutMinutes; }
            set { _inactivityTimeoutMinutes = value; }
        }

        public bool UseCustomNotifiacton
        {
            get { return _useCustomNotification; }
            set { _useCustomNotification = value; }
        }

        public string CustomViewNotification
        {
            get { return _customViewNotification; }
            set { _customViewNotification = value; }
        }

        public string CustomChatNotification
        {
            get { return _customChatNotification; }
            set { _customChatNotification = value; }
        }

        public string CustomRemoteExecuteNotification
        {
            get { return _customRemoteExecuteNotification; }
            set { _customRemoteExecuteNotification = value; }
        }

        /// <summary>
        /// Backs the CustomFileTransferNotification attribute and the Custom File Transfer
        /// Notification registry value, despite the shorter field name.
        /// </summary>
        public string CustomFileTransNotification
        {
            get { return _customFileTransNotification; }
            set { _customFileTransNotification = value; }
        }

        public string CustomRebootNotification
        {
            get { return _customRebootNotification; }
            set { _customRebootNotification = value; }
        }

        /// <summary>
        /// Saved as CustomAllPermissionsNotification but written to the registry as Custom Default
        /// Notification.
        /// </summary>
        public string CustomAllPermissionsNotification
        {
            get { return _customAllPermissionsNotification; }
            set { _customAllPermissionsNotification = value; }
        }

        /// <summary>
        /// Returns false when InitXmlDoc fails or any append throws. When either license check
        /// holds, it returns true without writing any attribute, so callers treat that case as a
        /// successful save.
        /// </summary>
        public override bool OnOk(XmlDocument settings)
        {
            bool done = false;

            if (!InitXmlDoc(settings))
            {
                return false;
            }

            if (IsLicenseInventoryOnly() || IsLicensePatchOnly())
            {
                return true;
            }

            try
            {
                // Booleans are written as the lowercase strings true and false, which is exactly
                // what OnLoad's case-sensitive Equals("true") accepts.
                AppendAttribute("RemoteControl", ((_remoteControl) ? "true" : "false"));
                AppendAttribute("Reboot", ((_reboot) ? "true" : "false"));
                AppendAttribute("Chat", ((_chat) ? "true" : "false"));
                AppendAttribute("FileTransfer", ((_fileTransfer) ? "true" : "false"));
                AppendAttribute("RemoteExecute", ((_remoteExecute) ? "true" : "false"));
                AppendAttribute("RemoteExecuteAsAdmin", ((_remoteExecuteAsAdmin) ? "true" : "false"));
                AppendAttribute("Draw", ((_draw) ? "true" : "false"));
                AppendAttribute("Permission", _permission.ToString());
                AppendAttribute("AskAll", ((_askAll) ? "true" : "false"));
                AppendAttribute("Setting", ((_setting) ? "true" : "false"));
                AppendAttribute("ViewOnly", ((_viewOnly) ? "true" : "false"));
                AppendAttribute("RequestPermissionTimeout", _requestPermissionTimeout.ToString());
                AppendAttribute("InactivityTimeoutMinutes", _inactivityTimeoutMinutes.ToString());
                AppendAttribute("UseCustomNotification", ((_useCustomNotification) ? "true" : "false"));
                AppendAttribute("CustomViewNotification", _customViewNotification);
                AppendAttribute("CustomChatNotification", _customChatNotification);
                AppendAttribute("CustomRemoteExecuteNotification", _customRemoteExecuteNotification);
                AppendAttribute("CustomFileTransferNotification", _customFileTransNotification);
                AppendAttribute("CustomRebootNotification", _customRebootNotification);
                AppendAttribute("CustomAllPermissionsNotification", _customAllPermissionsNotification);
                // Reached only after every append succeeded; an exception earlier skips this call
                // and the method returns false.
                FinalizeXmlDoc();
                done = true;
            }
            catch (Exception)
            {
                done = false;
            }

            return done;
        }

        /// <summary>
        /// A missing attribute leaves its field at the current value, so the constructor defaults
        /// survive. With several matching elements, later ones overwrite earlier ones. With none,
        /// nothing changes and the method still returns true.
        /// </summary>
        public override bool OnLoad(XmlDocument settings)
        {
            bool done = false;

            try
            {
                // GetElementsByTagName matches elements at any depth of the document, in document
                // order.
                XmlNodeList nodeList = settings.GetElementsByTagName(tagName);
                XmlAttributeCollection attList;
                XmlNode attFound;

                foreach (XmlNode xn in nodeList)
                {
                    attList = xn.Attributes;

                    attFound = null;

                    attFound = attList.GetNamedItem("RemoteControl");
                    if (attFound != null)
                    {
                        // Any value other than exactly true, including True or 1, sets the field
                        // to false.
                        _remoteControl = attFound.Value.Equals("true");
                    }

                    attFound = attList.GetNamedItem("Draw");
                    if (attFound != null)
                    {
                        _draw = attFound.Value.Equals("true");
                    }

                    attFound = attList.GetNamedItem("Reboot");
                    if (attFound != null)
                    {
                        _reboot = attFound.Value.Equals("true");
                    }
                    attFound = attList.GetNamedItem("Chat");
                    if (attFound != null)
                    {
                        _chat = attFound.Value.Equals("true");
                    }

                    attFound = attList.GetNamedItem("FileTransfer");
                    if (attFound != null)
                    {
                        _fileTransfer = attFound.Value.Equals("true");
                    }

                    attFound = attList.GetNamedItem("RemoteExecute");
                    if (attFound != null)
                    {
                        _remoteExecute = attFound.Value.Equals("true");
                    }

                    attFound = attList.GetNamedItem("RemoteExecuteAsAdmin");
                    if (attFound != null)
                    {
                        _remoteExecuteAsAdmin = attFound.Value.Equals("true");
                    }

                    attFound = attList.GetNamedItem("Permission");
                    if (attFound != null)
                    {
                        // Convert.ToInt32 throws on non-numeric text. The catch then returns
                        // false: fields read before this point keep their new values, and the
                        // attributes after it are not read.
                        _permission = Convert.ToInt32(attFound.Value);
                    }

                    attFound = attList.GetNamedItem("AskAll");
                    if (attFound != null)
                    {
                        _askAll = attFound.Value.Equals("true");
                    }

                    attFound = attList.GetNamedItem("Setting");
                    if (attFound != null)
                    {
                        _setting = attFound.Value.Equals("true");
                    }

                    attFound = attList.GetNamedItem("ViewOnly");
                    if (attFound != null)
                    {
                        _viewOnly = attFound.Value.Equals("true");
                    }

                    // When parsing fails, TryParse sets the out value to 0, so an attribute of abc
                    // loads as 0, not 20. Unlike Permission, bad text here does not end the load.
                    int requestPermissionTimeout = 20;
                    attFound = attList.GetNamedItem("RequestPermissionTimeout");
                    if (attFound != null)
                    {
                        Int32.TryParse(attFound.Value, out requestPermissionTimeout);
                        _requestPermissionTimeout = requestPermissionTimeout;
                    }

                    attFound = attList.GetNamedItem("InactivityTimeoutMinutes");
                    if (attFound != null)
                    {
                        // Uses the same throwing conversion as Permission, so a bad value here
                        // stops the load before the custom notification strings are read.
                        _inactivityTimeoutMinutes = Convert.ToInt32(attFound.Value);
                    }

                    attFound = attList.GetNamedItem("UseCustomNotification");
                    if (attFound != null)
                    {
                        _useCustomNotification = attFound.Value.Equals("true");
                    }

                    attFound = attList.GetNamedItem("CustomViewNotification");
                    if (attFound != null)
                    {
                        // Strings are taken as they are, so an empty attribute clears the text,
                        // and BuildMsi then skips that value.
                        _customViewNotification = attFound.Value;
                    }

                    attFound = attList.GetNamedItem("CustomChatNotification");
                    if (attFound != null)
                    {
                        _customChatNotification = attFound.Value;
                    }

                    attFound = attList.GetNamedItem("CustomRemoteExecuteNotification");
                    if (attFound != null)
                    {
                        _customRemoteExecuteNotification = attFound.Value;
                    }

                    attFound = attList.GetNamedItem("CustomFileTransferNotification");
                    if (attFound != null)
                    {
                        _customFileTransNotification = attFound.Value;
                    }

                    attFound = attList.GetNamedItem("CustomRebootNotification");
                    if (attFound != null)
                    {
                        _customRebootNotification = attFound.Value;
                    }

                    attFound = attList.GetNamedItem("CustomAllPermissionsNotification");
                    if (attFound != null)
                    {
                        _customAllPermissionsNotification = attFound.Value;
                    }
                }

                done = true;
            }
            catch (Exception)
            {
                done = false;
            }

            return done;
        }

        /// <summary>
        /// Adds the settings to the install package as Wuser32 registry values: booleans become 1
        /// or 0, and numbers pass through unchanged. Returns false without writing anything when
        /// Pm.msiApi is null. Also returns false if any AddRegistryValue call throws, and values
        /// added before that failure are not removed here.
        /// </summary>
        public override bool BuildMsi()
        {
            bool rc = false;

            if (Pm.msiApi == null)
            {
                return false;
            }

            try
            {
                Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\Wuser32", "Allow Takeover", this._remoteControl ? 1 : 0);
                // Allow Draw needs both flags, so _draw true with _remoteControl false writes 0;
                // turning remote control off also turns drawing off in the package.
                Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\Wuser32", "Allow Draw", (this._draw && this._remoteControl) ? 1 : 0);
                Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\Wuser32", "Allow Reboot", this._reboot ? 1 : 0);
                Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\Wuser32", "Allow Chat", this._chat ? 1 : 0);
                Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\Wuser32", "Allow File Transfer", this._fileTransfer ? 1 : 0);
                Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\Wuser32", "Allow Remote Execute", this._remoteExecute ? 1 : 0);
                Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\Wuser32", "Allow Remote Execute As Admin", this._remoteExecuteAsAdmin ? 1 : 0);
                Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\Wuser32", "Permission Required", this._permission);
                Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\Wuser32", "Single Permission", this._askAll ? 1 : 0);
                Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\Wuser32", "ViewOnly", this._viewOnly ? 1 : 0);
                // Both timeouts are written as plain integers; with nothing loaded, they are 20
                // and 10.
                Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\Wuser32", "Request Permission Timeout", this._requestPermissionTimeout);
                Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\Wuser32", "InactivityTimeoutMinutes", this._inactivityTimeoutMinutes);

                // Each custom text is written only when the feature is on and the text is
                // non-empty, so an empty box adds no registry value at all rather than an empty
                // string.
                if (_useCustomNotification)
                {
                    if (!string.IsNullOrEmpty(_customViewNotification))
                    {
                        Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\Wuser32", "Custom View Notification", this._customViewNotification);
                    }

                    if (!string.IsNullOrEmpty(_customChatNotification))
                    {
                        Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\Wuser32", "Custom Chat Notification", this._customChatNotification);
                    }

                    if (!string.IsNullOrEmpty(_customRemoteExecuteNotification))
                    {
                        Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\Wuser32", "Custom Remote Execute Notification", this._customRemoteExecuteNotification);
                    }

                    if (!string.IsNullOrEmpty(_customFileTransNotification))
                    {
                        Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\Wuser32", "Custom File Transfer Notification", this._customFileTransNotification);
                    }

                    if (!string.IsNullOrEmpty(_customRebootNotification))
                    {
                        Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\Wuser32", "Custom Reboot Notification", this._customRebootNotification);
                    }

                    if (!string.IsNullOrEmpty(_customAllPermissionsNotification))
                    {
                        Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\Wuser32", "Custom Default Notification", this._customAllPermissionsNotification);
                    }
                }

                // Written after the optional notifications, so an exception in one of those leaves
                // Modify Settings unwritten.
                Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\Wuser32", "Modify Settings", this._setting ? 1 : 0);

                rc = true;
            }
            catch (Exception)
            {
                rc = false;
            }

            return rc;
        }
    }
}
