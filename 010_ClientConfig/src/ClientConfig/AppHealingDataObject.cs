/*
 * Holds the application self-repair options: whether healing is disabled, two numeric settings
 * kept as text, and five user-interface switches. OnOk and OnLoad convert them to and from
 * lowercase "true"/"false" attributes on an "Application_Healing" element. BuildMsi writes them as
 * installer registry values, packing the switches into a single UIFlags number. When the license
 * is restricted, OnOk reports success without writing anything.
 */
using System;
using System.Xml;
using DALSALOR = CyviVia.ManagementSuite.Data;

namespace ClientConfig
{
	/// <summary>
	/// Summary description for AppHealingDataObject.
	/// </summary>
    public class AppHealingDataObject : ClientConfigDataObject
    {
        private bool _disable;
        /// <summary>
        /// Timeout and Healing stay null until set or loaded. OnOk and BuildMsi call Trim on them,
        /// so a null value makes those calls fail and return false.
        /// </summary>
        private string _timeout;
        private string _healing;
        private bool _feedback;
        private bool _package;
        private bool _delay;
        private bool _cancel;
        private bool _screen;

        public AppHealingDataObject()
        {
            tagName = "Application_Healing";
        }

        public bool Disable
        {
            get { return _disable; }
            set { _disable = value; }
        }

        public string Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }

        public string Healing
        {
            get { return _healing; }
            set { _healing = value; }
        }

        public bool Feedback
        {
            get { return _feedback; }
            set { _feedback = value; }
        }

        public bool Package
        {
            get { return _package; }
            set { _package = value; }
        }

        public bool Delay
        {
            get { return _delay; }
            set { _delay = value; }
        }

        public bool Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }

        public bool Screen
        {
            get { return _screen; }
            set { _screen = value; }
        }

        #region Standard Functions
        /// <summary>
        /// Writes the settings to XmlDocument.
        /// </summary>
        /// <param name="settings">XmlDocument to write to.</param>
        /// <returns>True if settings were saved otherwise, false.</returns>
        public override bool OnOk(XmlDocument settings)
        {
            bool bSuccess = false;

            // Checked before InitXmlDoc, so a restricted license leaves the document untouched and
            // still returns true.
            if (IsLicenseRestricted())
            {
                return true;// pretend like this plugin is o.k.
            }

            try
            {
                if (!InitXmlDoc(settings))
                {
                    return false;
                }

                // Booleans are written in lowercase, the only spelling OnLoad treats as true.
                AppendAttribute("Disable", _disable ? "true" : "false");
                // Saved trimmed. The text is not checked as a number here, only when BuildMsi
                // converts it.
                AppendAttribute("Timeout", _timeout.Trim());
                AppendAttribute("Healing", _healing.Trim());
                AppendAttribute("Feedback", _feedback ? "true" : "false");
                AppendAttribute("Package", _package ? "true" : "false");
                AppendAttribute("Delay", _delay ? "true" : "false");
                AppendAttribute("Cancel", _cancel ? "true" : "false");
                AppendAttribute("Screen", _screen ? "true" : "false");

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
        /// Loads settings from an XmlDocument.
        /// </summary>
        /// <param name="settings">XmlDocument to load from.</param>
        /// <returns>True if settings were loaded otherwise, false.</returns>
        public override bool OnLoad(XmlDocument settings)
        {
            bool bSuccess = false;

            try
            {
                // Later matching elements overwrite earlier ones, and absent attributes keep the
                // current values.
                XmlNodeList list = settings.GetElementsByTagName(tagName);
                foreach (XmlNode node in list)
                {
                    XmlAttributeCollection attribList = node.Attributes;
                    XmlNode attribNode = attribList.GetNamedItem("Disable");
                    if (attribNode != null)
                    {
                        // Only the exact lowercase "true" gives true, so "True" or "1" read as
                        // false for every switch.
                        _disable = attribNode.Value.Equals("true");
                    }

                    attribNode = attribList.GetNamedItem("Timeout");
                    if (attribNode != null)
                    {
                        _timeout = attribNode.Value.ToString();
                    }

                    attribNode = attribList.GetNamedItem("Healing");
                    if (attribNode != null)
                    {
                        _healing = attribNode.Value.ToString();
                    }

                    attribNode = attribList.GetNamedItem("Feedback");
                    if (attribNode != null)
                    {
                        _feedback = attribNode.Value.Equals("true");
                    }

                    attribNode = attribList.GetNamedItem("Package");
                    if (attribNode != null)
                    {
                        _package = attribNode.Value.Equals("true");
                    }

                    attribNode = attribList.GetNamedItem("Delay");
                    if (attribNode != null)
                    {
                        _delay = attribNode.Value.Equals("true");
                    }

                    attribNode = attribList.GetNamedItem("Cancel");
                    if (attribNode != null)
                    {
                        _cancel = attribNode.Value.Equals("true");
                    }

                    attribNode = attribList.GetNamedItem("Screen");
                    if (attribNode != null)
                    {
                        _screen = attribNode.Value.Equals("true");
                    }
                }

                // Returns true even when no element matched, leaving every field as it was.
                bSuccess = true;
            }
            catch (System.Exception)
            {
                bSuccess = false;
            }
            return bSuccess;
        }

        #endregion

        #region Build

        /// <summary>
        /// Writes three registry values from the saved settings and one flags value built from the
        /// switches, all under the same Agent key through Pm.msiApi. Returns false when no API is
        /// available or when any step throws. Values added before a failure stay added.
        /// </summary>
        public override bool BuildMsi()
        {
            bool bSuccess = false;

            try
            {
                // Check for API
                if (Pm.msiApi == null)
                {
                    return false;
                }

                Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\LDWM\AppHealing\Agent", "DisableHealing", (_disable) ? 1 : 0);
                // Convert.ToInt32 throws FormatException on non-numeric text and OverflowException
                // on values outside int. Either one ends the build with false after DisableHealing
                // has already been added.
                Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\LDWM\AppHealing\Agent", "DialogTimeout", Convert.ToInt32(_timeout.Trim()));
                Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\LDWM\AppHealing\Agent", "MinHealDelta", Convert.ToInt32(_healing.Trim()));

                // calculate user interface flags
                int flags = 0;
                // Feedback sets its bit when on, while the other four switches set a bit when
                // their option is off. For example, feedback on, package on, delay off, cancel on
                // and screen off give 0x1000 | 0x4000 | 0x2 = 0x5002.
                if (_feedback)
                {
                    flags = flags | 0x00001000;  // CUSTOMER_FEED_BACK
                }

                if (!_package)
                {
                    flags = flags | 0x00002000;  // IGNORE_PACKAGED_PRODUCTS
                }

                if (!_delay)
                {
                    flags = flags | 0x00004000; // DISABLE_DELAY_SCREEN
                }

                if (!_cancel)
                {
                    flags = flags | 0x00000001; // DISABLE_CANCEL
                }

                if (!_screen)
                {
                    flags = flags | 0x00000002; // DISABLE_ALERTSCREEN
                }

                // With feedback off and every other switch on, no bit is set and UIFlags is
                // written as 0.
                Pm.msiApi.AddRegistryValue(@"SOFTWARE\Intel\CyviVia\LDWM\AppHealing\Agent", "UIFlags", flags);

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
}
