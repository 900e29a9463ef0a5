/*
 * Holds the endpoint security settings of an agent configuration: an on switch, a behavior
 * identifier and a scan schedule inherited from ScheduleDataObject. OnLoad and OnOk move these
 * through the EndpointSecurity element of the settings XML, with the schedule fields handled by
 * the base ReadScheduleItems and WriteScheduleItems. BuildMsi acts only when the settings are
 * enabled; it writes the behavior to the registry and adds scheduled vulscan tasks. SetSettings
 * separately writes an install step into a user-interface INI.
 */
using System;
using System.IO;
using System.Xml;

using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;
using CyviVia.ManagementSuite.SimpleMsi;

namespace ClientConfig
{
    public class LDSecurityDataObject : ScheduleDataObject
	{
		public LDSecurityDataObject()
		{
		    // Starting Behavior as empty means the Length checks in SetSettings and BuildMsi never
		    // see null unless something later assigns null.
		    Behavior = "";
            tagName = "EndpointSecurity";
            UserLoggedIn = false;
            DelayAfterLogin = 1;
            // The default schedule runs every 1 day between hours 1 and 10 with a random delay.
            // Because FrequencyEnabled is true, BuildMsi adds the scheduled task unless this is
            // turned off.
            SchedulerItem.FrequencyEnabled = true;
            SchedulerItem.MachineLockedState = LocalSchedulerListItem.MachineLockedStateEnum.None;
            SchedulerItem.FrequencyValue = 1;
            SchedulerItem.FrequencyType = LocalSchedulerCommandForm.FrequencyTypeEnum.Days;
            SchedulerItem.HourOfDayStart = 1;
            SchedulerItem.HourOfDayEnd = 10;
            SchedulerItem.RandomDelayHours = 1;
            SchedulerItem.RandomDelayChecked = true;
            SchedulerItem.Command = "VULSCAN.EXE";
            SchedulerItem.Parameter = "/CHANGESETTINGS /SHOWUI=FALSE /NOREBOOT";
		}

        //Added for Endpoint Security
        private string     _behavior;
        private bool       _enabled;

        public string Behavior
        {
            get { return _behavior; }
            set { _behavior = value; }
        }

		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

        /// <summary>
        /// Takes @file and creates settings for this Data Object
        /// </summary>
        /// <param name="file">Path to User Interface INI</param>
        public void SetSettings(string file)
        {
            // With no behavior the INI is left untouched. Otherwise EXEC01 is cleared and
            // rewritten, so repeated calls leave a single entry; for example, Behavior abc
            // produces a vulscan.exe line containing /hipsbehavior="abc".
            if (Behavior.Length > 0)
            {
                INIParser ini = new INIParser(file, "Endpoint Security Post Copy");
                ini.csDeletePrivateProfileString("EXEC01");
                ini.csWritePrivateProfileString("EXEC01",
                    string.Format(@"%DEST%\vulscan.exe, /installhips /hipsbehavior=""{0}"" /noupdate /nosync /rebootaction=never /showui=false, INSTALLONLY",
                    Behavior));
            }
        }

		public override bool OnOk(XmlDocument settings) 
		{ 
			if( InitXmlDoc(settings) )
			{
                try
				{
					// The on switch is stored as an attribute with the same name as the element
					// itself.
					AppendAttribute(tagName, (Enabled ? "enable" : "disable"));
					AppendAttribute("HipsBehavior", Behavior);

                    // Schedule attributes are written after this object's own attributes and
                    // before FinalizeXmlDoc. Any exception makes OnOk return false.
                    WriteScheduleItems();

					FinalizeXmlDoc();

					return true;
				}
				catch
				{}
			}
			return false;
		}

        public override Type ExportableType
        {
            get
            {
                return EndpointSecurityType;
            }
        }

        public static Type EndpointSecurityType
        {
            get
            {
                // The type is resolved by name at run time from the patchbiz assembly rather than
                // referenced directly.
                Type catalog = CyviVia.ManagementSuite.Data.ExportableContainer.GetType("patchbiz", "CyviVia.ManagementSuite.PatchBiz.AgentBehaviors.EndpointSecurity");
                return catalog;
            }
        }

		public override bool OnLoad(XmlDocument settings)
		{
            try
            {
                XmlNodeList list = settings.GetElementsByTagName(tagName);

                foreach (XmlNode node in list)
                {
                    XmlAttributeCollection attributes = node.Attributes;
                    XmlNode attribute;

                    attribute = attributes.GetNamedItem(tagName);
                    if (attribute != null)
                    {
                        Enabled = attribute.Value.Equals("enable");
                    }

                    attribute = attributes.GetNamedItem("HipsBehavior");
                    if (attribute != null)
                    {
                        // The stored value is passed through ConvertIDToGuid rather than used as
                        // is.
                        Behavior = ConvertIDToGuid(attribute.Value);
                    }

                    ReadScheduleItems(attributes);
				}
				// If there is no EndpointSecurity element, the method still returns true and
				// leaves all values unchanged.
				return true;
			}
            catch (Exception)
            {}
			return false;
		}

        public override bool BuildMsi()
        {
            // Disabled settings add nothing and report success.
            if (!Enabled)
            {
                return true;
            }

            try
            {
                if (Pm.msiApi != null)
                {
                    if (Behavior.Length > 0)
                    {
                        Pm.msiApi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\WinClient\Vulscan", "HipsBehavior", Behavior);
                    }

                    // The leading space is part of the string, which becomes the /cmd argument of
                    // both tasks.
                    string logName = @" /changesettings /showui=false /noreboot /log=vulscan_LDSecurity.log";

                    string strSchedParam = "";
                    if (UserLoggedIn)
                    {
                        // Each task id is deleted before the task is added again: 564 for the
                        // logged-in task here, 563 for the scheduled one below.
                        strSchedParam = String.Format(@"/taskid=564 /exe=""[LDCLIENT]\vulScan.exe"" /cmd=""{0}"" {1}", logName, UserLoggedInSchedulerParams);
                        Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", @"/del /taskid=564", RunType.Both, false);
                        Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", strSchedParam, RunType.New, false);
                    }

                    // The scheduled task is added when any schedule option is active. With the
                    // constructor defaults, FrequencyEnabled alone meets this condition.
                    if (SchedulerItem.StartTimeEnabled || SchedulerItem.FrequencyEnabled || SchedulerItem.MachineLockedState != LocalSchedulerListItem.MachineLockedStateEnum.None || SchedulerItem.BandwidthEnabled || SchedulerItem.TimeOfDayEnabled || SchedulerItem.DayOfWeekEnabled || SchedulerItem.DayOfMonthEnabled)
                    {
                        strSchedParam = String.Format(@"/taskid=563 /exe=""[LDCLIENT]\vulScan.exe"" /cmd=""{0}"" {1}", logName, LocalSchedulerParams);
                        Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", @"/del /taskid=563", RunType.Both, true);
                        Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", strSchedParam, RunType.New, true);
                    }

                }
                return true;
            }
            catch
            { }
            return false;
        }

    }
}
