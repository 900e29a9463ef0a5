/*
 * Keeps the list of alert rule sets that an agent configuration uses, moves it to and from the
 * settings XML, and writes one installer registry value per rule set. The constructor seeds a
 * single default entry. OnLoad replaces the list with rows from the AlertRulesets table, looked up
 * by each internal name stored in the XML. OnOk writes each entry back as a ConfigItem child.
 * BuildMsi turns the same list into registry values that point at each rule set's file on the
 * core.
 */
using System;
using System.Data;
using System.Xml;
using System.Collections;

using CyviVia.ManagementSuite.AlertBiz;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;

namespace ClientConfig {
	public class EventingDataObject : ScheduleDataObject {

		#region Fields
        /// <summary>
        /// Holds EventConfigItem objects. It is never null after construction unless the
        /// EventConfigList setter is given null.
        /// </summary>
        private ArrayList _eventConfigList;
		
		#endregion		
		
		#region Initialization

        public EventingDataObject ()
        {
            tagName = "Eventing";
            string curDateTime = DateTime.Now.ToString();
            // The default entry is stamped with the current local time in the current culture's
            // format. It stays in place whenever OnLoad finds no Eventing element.
            EventConfigItem configItem = new EventConfigItem("DALSALOR Default Rule Set", "0", "dalsalor.default", curDateTime);
            _eventConfigList = new ArrayList();
            _eventConfigList.Add(configItem);
        }
        #endregion

        #region Overridden Functions
        public override bool OnOk(XmlDocument settings) 
		{
			bool bOk = false;
			
			// Without a prepared document nothing is written and the method reports failure.
			if( !InitXmlDoc( settings) ) return false;

			try
			{
                foreach (EventConfigItem eci in _eventConfigList)
                {
                    // Writes one ConfigItem child per list entry, each closed by AppendChild
                    // before the next is created. An empty list writes no children.
                    CreateChild("ConfigItem");
                    AppendAttribute("ConfigName", eci.ConfigName);
                    AppendAttribute("Guid", eci.Guid);
                    AppendAttribute("ConfigInternalName", eci.ConfigInternalName);
                    AppendAttribute("Date", eci.Date);

                    AppendChild();
                }                
				FinalizeXmlDoc();
				bOk = true;
			}
            catch (Exception)
			{
                bOk = false;
			}
			
			return bOk;
		}

        public override bool OnLoad(XmlDocument settings)
        {
            bool bRet = false;

            try
            {
                XmlNodeList list = settings.GetElementsByTagName(tagName);

                foreach (XmlNode node in list)
                {
                    // The list is cleared once per element, so with several Eventing elements only
                    // the last one's rule sets remain.
                    _eventConfigList.Clear();
                    for (int i = 0; i < node.ChildNodes.Count; i++)
                    {
                        string ruleName = string.Empty;
                        string guid = string.Empty;
                        string interalName = string.Empty;
                        string date = string.Empty;

                        XmlNode childNode = node.ChildNodes[i];
                        XmlAttributeCollection attributes = childNode.Attributes;
                        XmlNode attribute;
                        
                        // Only the internal name is taken from the XML. Name, Guid and date are
                        // read afresh from the database, so the stored values of those attributes
                        // are ignored.
                        attribute = attributes.GetNamedItem("ConfigInternalName");
                        if (attribute != null)
                        {                            
                            interalName = attribute.Value;
                            DataRow row = CyviVia.ManagementSuite.Data.DB.db.ExecuteRowP("SELECT * FROM AlertRulesets WHERE RulesetInternalName=?", interalName);
                            if (row != null)
                            {
                                ruleName = row["RulesetName"].ToString();
                                guid = row["Guid"].ToString();
                                date = row["RulesetDate"].ToString();
                                // Entries with any blank field, or whose internal name matches no
                                // row, are dropped. Contains relies on the item's Equals to skip
                                // duplicates.
                                if (ruleName.Length > 0 && guid.Length > 0 && interalName.Length > 0 && date.Length > 0)
                                {
                                    EventConfigItem eci = new EventConfigItem(ruleName, guid, interalName, date);
                                    if (!_eventConfigList.Contains(eci)) { _eventConfigList.Add(eci); }
                                }
                            }
                        }
                    }
                }                
                bRet = true;
            }
            catch (Exception ex)
            {
                // On failure the list may already be cleared or only partly rebuilt.
                RollingLog.Log("EventingDataObj error OnLoad(): {0}", ex.Message);
                bRet = false;
            }

            return bRet;
        }

        public override bool BuildMsi()
        {
            bool bOk = false;

            try
            {
                // When msiApi is null no values are added, yet the method still returns true.
                if (Pm.msiApi != null)
                {
                    const string agentPath = @"SOFTWARE\CyviVia\ManagementSuite\WinClient\Eventing\Configurations";
                    foreach (EventConfigItem eci in EventConfigList)
                    {
                        // For example, internal name dalsalor.default gives a value named
                        // dalsalor.default. Its data is an http address on the core named by
                        // Pm.cbaDataObject.CoreName, ending in
                        // alertrules/dalsalor.default.ruleset.xml.
                        Pm.msiApi.AddRegistryValue(agentPath, eci.ConfigInternalName, string.Format("http://{0}/ldlogon/alertrules/{1}.ruleset.xml", Pm.cbaDataObject.CoreName, eci.ConfigInternalName));
                    }
                }
                bOk = true;
            }
            catch (Exception)
            {
                bOk = false;
            }

            return bOk;
        }
        #endregion        

        #region Properties
        /// <summary>
        /// Gets or sets the list of event configurations
        /// </summary>
        public ArrayList EventConfigList
        {
            get { return _eventConfigList; }
            set { _eventConfigList = value; }
        }

        #endregion

    }
}
