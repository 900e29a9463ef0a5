/*
 * Holds an ordered list of application repair entries and stores them as numbered attributes on
 * one "ApplicationRepairListsSettings" element. OnOk writes ApplicationRepair0, ApplicationRepair1
 * and so on from each item's ToString. OnLoad clears the list and appends every attribute value it
 * finds.
 */
using System;
using System.Xml;
using System.Collections;
using DALSALOR = CyviVia.ManagementSuite.Data;

namespace ClientConfig
{
    /// <summary>
    /// Summary description for AppHealingListDataObject.
    /// </summary>
    public class AppHealingListDataObject : ClientConfigDataObject
    {
        /// <summary>
        /// Untyped list. After a load, every item is a string, whatever type was stored before
        /// saving.
        /// </summary>
        private ArrayList _repairList;

        public AppHealingListDataObject()
        {
            tagName = "ApplicationRepairListsSettings";
            _repairList = new ArrayList();
        }

        #region Properties
        /// <summary>
        /// The setter replaces the list object itself, so a caller that keeps the old reference no
        /// longer sees changes made through this object.
        /// </summary>
        public ArrayList RepairList
        {
            get { return _repairList; }
            set { _repairList = value; }
        }
        #endregion

        #region Standard Functions
        /// <summary>
        /// Writes the settings to XmlDocument.
        /// </summary>
        /// <param name="settings">XmlDocument to write to.</param>
        /// <returns>True if settings were saved otherwise, false.</returns>
        public override bool OnOk(XmlDocument settings)
        {
            bool bSuccess = false;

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

                int idx = 0;
                // A null item throws on ToString, ending the save with false.
                foreach (object row in _repairList)
                {
                    // The index follows list order, so an item's attribute name changes when items
                    // before it are removed.
                    string str = String.Format("ApplicationRepair{0}", idx);
                    AppendAttribute(str, row.ToString());
                    idx++;
                }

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
                // Cleared first, so a document without the element leaves the list empty rather
                // than keeping old entries.
                _repairList.Clear();
                XmlNodeList list = settings.GetElementsByTagName(tagName);
                foreach (XmlNode node in list)
                {
                    XmlAttributeCollection attribList = node.Attributes;
                    // Attribute names are not checked: every attribute on the element becomes an
                    // entry, in the element's attribute order.
                    foreach (XmlNode n in attribList)
                    {
                        XmlNode attribNode = n;
                        _repairList.Add(attribNode.Value.ToString());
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

        #region Build

        /// <summary>
        /// Adds no registry values. It returns false when Pm.msiApi is null and true otherwise.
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
