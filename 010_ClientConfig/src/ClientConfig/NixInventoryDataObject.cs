/*
 * Holds how often UNIX-style agents run their inventory scan from cron, stored as the enum name in
 * a "CronSetting" attribute. The value defaults to Daily. OnOk writes the name and OnLoad parses
 * it back, each returning false on any failure.
 */
using System;
using System.Xml;
using DALSALOR = CyviVia.ManagementSuite.Data;

namespace ClientConfig
{
    #region NixInventoryDataObject
    /// <summary>
    /// Summary description for NixInventoryDataObject.
    /// </summary>
    public class NixInventoryDataObject : ClientConfigDataObject
    {
        /// <summary>
        /// Only these three periods exist. Their names, not their numbers, are what is saved and
        /// what the Solaris writer passes on.
        /// </summary>
        public enum CronInventorySettings
        {
            Daily = 0,
            Weekly = 1,
            Monthly = 2
        }
        /// <summary>
        /// Starts at Daily, both as the enum's zero value and through SetDefaultValues.
        /// </summary>
        private CronInventorySettings _cronSettings;

        public CronInventorySettings CronSettings
        {
            get { return _cronSettings; }
            set { _cronSettings = value; }
        }

        public NixInventoryDataObject()
        {
            tagName = "NixInventory";
            SetDefaultValues();
        }

        public override void SetDefaultValues()
        {
            CronSettings = CronInventorySettings.Daily;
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

            // The enum is saved by name, for example "Weekly" rather than 1.
            try
            {
                /************************************************
                Now add your attributes here, you have to worry 
                about over-ridding the same attribute names so 
                choose your attribute names carefully.
                ************************************************/
                AppendAttribute("CronSetting", CronSettings.ToString());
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
                XmlNodeList list = settings.GetElementsByTagName(tagName);
                foreach (XmlNode node in list)
                {
                    XmlAttributeCollection attribList = node.Attributes;
                    XmlNode attribNode = attribList.GetNamedItem("CronSetting");
                    if (attribNode != null)
                    {
                        // Parsing is case-sensitive, so "weekly" throws and the load returns
                        // false. Enum.Parse also accepts a numeric string such as "1", which gives
                        // Weekly.
                        CronSettings = (CronInventorySettings)Enum.Parse(typeof(CronInventorySettings), attribNode.Value, false);
                    }
                    // Set inside the loop, so a document without any matching element makes this
                    // method return false.
                    bSuccess = true;
                }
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
