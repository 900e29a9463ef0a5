/*
 * Holds the software-monitoring switch for an agent configuration and stores it as a
 * MonitorSoftware attribute on the SoftMon element of the settings XML. When building the
 * installer, it adds steps that stop SoftMon.exe, set its LogApps registry value and restart it in
 * the chosen mode.
 */
using System;
using System.Windows.Forms;
using System.Xml;


using CyviVia.ManagementSuite.PanelObjectInterface;

namespace ClientConfig
{
    public class SoftMonDataObj : ClientConfigDataObject
    {
        private const string SoftMonDataTag = "SoftMon";
        private const string MonitorSoftwareTag = "MonitorSoftware";
        private bool _shouldMonitor = true;

        public SoftMonDataObj()
        {
            tagName = SoftMonDataTag;
        }
        public bool ShouldMonitor
        {
            get
            {
                return _shouldMonitor;
            }
            set
            {
                _shouldMonitor = value;
            }
        }
        public override void SetDefaultValues()
        {            
            // Monitoring defaults to on for every OS type except WinServer.
            ShouldMonitor = !(osType == OSType.WinServer);
        }
        /// <summary>
        /// Captures the current UI state to an XmlDocument
        /// </summary>
        /// <returns>A boolean indicating success</returns>
        public override bool OnOk(XmlDocument settings)
        {
            // Returns false if InitXmlDoc fails, before anything is appended. An exception while
            // appending or finalizing also gives false.
            bool success = false;
            if (!InitXmlDoc(settings))
            {
                return false;
            }

            try
            {
                // Writes the value in lowercase, which matches the exact "true" comparison in
                // OnLoad.
                AppendAttribute(MonitorSoftwareTag, ShouldMonitor ? "true" : "false");

                FinalizeXmlDoc();
                success = true;
            }
            catch (Exception)
            {
                success = false;
            }
            return success;
        }
        /// <summary>
        /// Reads the flag from every SoftMon element, and the last one wins. An element without the
        /// attribute leaves the current value, and any XML error returns false.
        /// </summary>
        public override bool OnLoad(XmlDocument settings)
        {
            try
            {
                XmlNodeList allNodes = settings.GetElementsByTagName(tagName);
                foreach (XmlNode node in allNodes)
                {
                    XmlAttributeCollection atts = node.Attributes;
                    XmlNode myNode = atts.GetNamedItem(MonitorSoftwareTag);
                    if (null != myNode)
                    {
                        // The comparison is case-sensitive: only "true" turns monitoring on, so
                        // "True" reads as false.
                        ShouldMonitor = myNode.Value.Equals("true");
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This is how the agent is told whether to monitor software.  There is now a registry
        /// value that the agent refers to at startup.  This code sets that
        /// registry key value.
        /// </summary>
        /// <returns></returns>
        public override bool BuildMsi()
        {
            bool success = false;
            // Without an msiApi no steps are added and the method returns false.
            if (null == Pm.msiApi)
            {
                return false;
            }
            
            // Stop
            Pm.msiApi.RunApplication("[LDCLIENT]" + "\\" + "SoftMon.exe", "/stop", CyviVia.ManagementSuite.SimpleMsi.RunType.locally, true);
            
            // The stop, registry write, mode switch and start are added in that order, so the
            // program restarts after LogApps already holds 1 or 0.
            Pm.msiApi.AddRegistryValue("Software\\CyviVia\\ManagementSuite\\WinClient\\SoftwareMonitoring",
                                    "LogApps",
                                    ShouldMonitor ? 1 : 0);

            // Start with user preference.
            if (ShouldMonitor)
            {
                Pm.msiApi.RunApplication("[LDCLIENT]" + "\\" + "SoftMon.exe", "/logapps=true", CyviVia.ManagementSuite.SimpleMsi.RunType.locally, true);
            }
            else
            {
                Pm.msiApi.RunApplication("[LDCLIENT]" + "\\" + "SoftMon.exe", "/logapps=false", CyviVia.ManagementSuite.SimpleMsi.RunType.locally, true);
            }

            // The /start step always runs last, whichever mode was chosen.
            Pm.msiApi.RunApplication("[LDCLIENT]" + "\\" + "SoftMon.exe", "/start", CyviVia.ManagementSuite.SimpleMsi.RunType.locally, true);


            success = true;
            return success;
        }
    }
}
