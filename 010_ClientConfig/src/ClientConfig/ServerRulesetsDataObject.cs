/*
 * Keeps the monitoring and alerting ruleset values and maps them to attributes of the components
 * named monitoring and alerting. The element and attribute names sit in public instance fields.
 * The two ruleset values live in csMonitorRulesetFile and csAlertingRulesetFile; OnLoad fills them
 * and OnOk writes them back.
 */
using System;
using System.Xml;
using ClientConfig;

namespace ClientConfig
{
    /// <summary>
    /// Represents data object in the system with respect to a client configuration server setting.
    /// </summary>
    public class ServerRulesetsDataObject : ServerDataObject
    {
        public string csMonitoring = "monitoring";
        public string csAlerting = "alerting";
        public string csAlertingRuleset = "alertingruleset";
        public string csMonitingRuleset = "monitoringruleset";

        /// <summary>
        /// Both start empty and stay empty when the matching element or attribute is absent. In
        /// that case OnOk passes the empty string to SetAttr.
        /// </summary>
        public string csMonitorRulesetFile = string.Empty;
        public string csAlertingRulesetFile = string.Empty;
        /// <summary>
        /// Persists data.
        /// </summary>
        /// <returns>Returns true if behavoir was successful.</returns>
        public override bool OnOk(XmlDocument settings)
        {
            // Walks every component element without stopping, so each element named monitoring or
            // alerting is updated. Each component element must carry a name attribute, or reading
            // Value throws.
            XmlNodeList components = settings.GetElementsByTagName(csComponent);

            foreach (XmlElement component in components)
            {
                XmlAttributeCollection attr = component.Attributes;
                string componentName = attr.GetNamedItem(csName).Value;
                if (componentName.ToLower() == csMonitoring)
                {
                    SetAttr(settings, attr, csMonitingRuleset, csMonitorRulesetFile);
                }
                if (componentName.ToLower() == csAlerting)
                {
                    SetAttr(settings, attr, csAlertingRuleset, csAlertingRulesetFile);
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
            XmlNodeList components = settings.GetElementsByTagName(csComponent);

            foreach (XmlElement component in components)
            {
                XmlAttributeCollection attr = component.Attributes;
                string componentName = attr.GetNamedItem(csName).Value;
                if (componentName.ToLower() == csMonitoring)
                {
                    // A missing attribute leaves the current value in place. If several monitoring
                    // elements exist, the last one that has the attribute wins.
                    XmlNode node = attr.GetNamedItem(csMonitingRuleset);
                    if (node != null) { csMonitorRulesetFile = node.Value; }
                }
                if (componentName.ToLower() == csAlerting)
                {
                    XmlNode node = attr.GetNamedItem(csAlertingRuleset);
                    if (node != null) { csAlertingRulesetFile = node.Value; }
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
