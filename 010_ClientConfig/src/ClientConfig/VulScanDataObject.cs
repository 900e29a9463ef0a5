/*
 * Holds the vulnerability scan settings: two flags that suppress automatic repair and reboot, an
 * agent behavior ID, and the scan schedule inherited from ScheduleDataObject. OnOk writes them to
 * a VulScan element as lowercase "true"/"false" values. OnLoad reads them back and, after
 * ReadScheduleItems, applies further attributes that override the schedule when present. BuildMsi
 * turns the flags into two argument forms: a /norepair /noreboot form for task commands and
 * shortcuts, and an /autofix /rebootAction form written to the registry. It also adds a shortcut,
 * the logon task 562 and the scheduled task 555.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;
using CyviVia.ManagementSuite.SimpleMsi;
using Version=System.Version;

namespace ClientConfig
{
	public class VulScanDataObject : ScheduleDataObject
	{
        private bool _neverReboot;
        private bool _neverAutoFix;
        private string _agentBehavior;

        #region public properties

        /////////////////////////////////////////////////////////////////////////////
		// PUBLIC PROPERTIES
		/////////////////////////////////////////////////////////////////////////////
		public bool NeverReboot
		{
			set
			{
				_neverReboot = value;
			} //Set

			get
			{
				return _neverReboot;
			} // Get
		} // NeverReboot
		
		public bool NeverAutoFix
		{
			set
			{
				_neverAutoFix = value;
			} //Set

			get
			{
				return _neverAutoFix;
			} // Get
		} // NeverAutoFix

        public string AgentBehavior
        {
            set
            {
                _agentBehavior = value;
            }
            get
            {
                return _agentBehavior;
            }
        } // AgentBehavior

        #endregion public properties

        /// <summary>
        /// Server operating systems get both NeverAutoFix and NeverReboot on, and every other
        /// osType gets both off; for example, osType WinServer yields true and true.
        /// </summary>
        public override void SetDefaultValues()
        {
            this.NeverAutoFix = (osType == OSType.WinServer);
            this.NeverReboot = (osType == OSType.WinServer);
        }

		/////////////////////////////////////////////////////////////////////////////
		// CONSTRUCTORS
		/////////////////////////////////////////////////////////////////////////////
		public VulScanDataObject()
		{
            tagName = "VulScan";
            // Names AgentBehavior as the base class's ID attribute, the same attribute OnOk writes
            // and OnLoad passes through ConvertIDToGuid.
            IDAttributeName = "AgentBehavior";
            
			UserLoggedIn		= false;
            DelayAfterLogin		= 1;
			NeverAutoFix		= false;
            NeverReboot			= false;
            // Starts empty, not null, because BuildMsi reads AgentBehavior.Length; an empty value
            // means no AgentBehavior registry value is written.
            this.AgentBehavior = "";
            SchedulerItem.FrequencyEnabled = true;
            SchedulerItem.MachineLockedState = LocalSchedulerListItem.MachineLockedStateEnum.Unlocked;
            SchedulerItem.FrequencyValue = 1;
            SchedulerItem.FrequencyType = LocalSchedulerCommandForm.FrequencyTypeEnum.Weekly;
            SchedulerItem.HourOfDayStart = 1;
            SchedulerItem.HourOfDayEnd = 10;
            SchedulerItem.RandomDelayHours = 1;
            SchedulerItem.RandomDelayChecked = true;
            SchedulerItem.Command = @"VULSCAN.EXE";
		} // VulScanDataObject - constructor	

		/////////////////////////////////////////////////////////////////////////////
		// Save out the settings in the UI to the XmlDoc.
		// returns true if XmlDocument has been defined.
		// returns false if XmlDocument is NULL.
		//
		// Test this if you are lost, to see the ap save format
		/////////////////////////////////////////////////////////////////////////////
		public override bool OnOk(XmlDocument settings)
		{
			bool iRetVal = false;
			//using XML document                       
			if (!InitXmlDoc(settings)) return false;

            try
            {
                //add attribute
                AppendAttribute("NeverReboot", NeverReboot == true ? @"true" : @"false");
                // Both flags are written in lowercase because OnLoad accepts only the exact string
                // "true".
                AppendAttribute("NeverAutofix", NeverAutoFix == true ? @"true" : @"false");
                AppendAttribute("AgentBehavior", this.AgentBehavior);

                //add scheduled items
                WriteScheduleItems();

                FinalizeXmlDoc();
                iRetVal = true;
            } // try
            catch (Exception exc)
            {
                iRetVal = false;
            } // catch

			return iRetVal;
		}
        public override Type ExportableType
        {
            get { return AgentBehaviorType; }
        }

        public static Type AgentBehaviorType
        {
            // The type is resolved through ExportableContainer each time this property is read;
            // HighFreqVulScanDataObject returns it as its ExportableType too.
            get { return CyviVia.ManagementSuite.Data.ExportableContainer.GetType("patchbiz", "CyviVia.ManagementSuite.PatchBiz.AgentBehaviors.AgentBehavior"); }
        }

		/////////////////////////////////////////////////////////////////////////////
		// Load the settings in the XmlDoc into "this".
		// The Properties page will call this method to repopulate the user interface.
		/////////////////////////////////////////////////////////////////////////////
		public override bool OnLoad(XmlDocument settings)
		{
			bool iRetVal			= false;

            try
            {
                XmlNodeList nodeList = settings.GetElementsByTagName(tagName);

                foreach (XmlNode node in nodeList)
                {
                    XmlAttributeCollection attributes = node.Attributes;
                    // Unlike InventoryDataObject, these flags are true only for the exact string
                    // "true", so any other value, including "True", reads as false. A missing
                    // attribute keeps the current value.
                    XmlNode currentNode = attributes.GetNamedItem("NeverReboot");
                    if (currentNode != null)
                        NeverReboot = currentNode.Value.Equals(@"true");

                    currentNode = attributes.GetNamedItem("NeverAutofix");
                    if (currentNode != null)
                        NeverAutoFix = currentNode.Value.Equals(@"true");

                    // The stored ID goes through ConvertIDToGuid before use; a missing attribute
                    // keeps the current AgentBehavior.
                    currentNode = attributes.GetNamedItem("AgentBehavior");
                    if (currentNode != null)
                        AgentBehavior = ConvertIDToGuid(currentNode.Value);

                    //schedule items
                    ReadScheduleItems(attributes);

                    // Read after ReadScheduleItems, so this attribute and the ones after it
                    // override its values when present. Registry sets the logon scan and Frequency
                    // sets FrequencyEnabled.
                    currentNode = attributes.GetNamedItem("Registry");
                    if (currentNode != null)
                        UserLoggedIn = currentNode.Value.Equals(@"true");

                    currentNode = attributes.GetNamedItem("Frequency");
                    if (currentNode != null)
                        SchedulerItem.FrequencyEnabled = currentNode.Value.Equals(@"true");

                    // This flag follows the other convention: only the exact "False" clears it, so
                    // a lowercase "false" sets it.
                    currentNode = attributes.GetNamedItem("ScanOnIpChange");
                    if (currentNode != null)
                        this.SchedulerItem.IPAddressChangedEnabled = ("False" == currentNode.Value) ? false : true;

                    currentNode = attributes.GetNamedItem("LoggedInState");
                    if (null != currentNode)
                    {
                        try
                        {
                            SchedulerItem.MachineLockedState = (LocalSchedulerListItem.MachineLockedStateEnum)Enum.Parse(typeof(LocalSchedulerListItem.MachineLockedStateEnum), currentNode.Value);
                        }
                        catch { } //sometimes parse will fail, that's ok
                    }
					
                    // Read before FrequencyUnit, which scales the number in place: 3 with "Week"
                    // gives 21, and with "Month" gives 90.
                    currentNode = attributes.GetNamedItem("FrequencyNumber");
                    if (currentNode != null)
                        SchedulerItem.FrequencyValue = Convert.ToInt32(currentNode.Value);

                    currentNode = attributes.GetNamedItem("FrequencyUnit");
                    if (currentNode != null)
                    {
                        if (currentNode.Value == "Week")
                            SchedulerItem.FrequencyValue *= 7;
                        else if (currentNode.Value == "Month")
                            SchedulerItem.FrequencyValue *= 30; //lame but close enough ha
                        SchedulerItem.FrequencyType = ConvertFrequencyType(currentNode.Value);
                    }

                    currentNode = attributes.GetNamedItem("BetweenHourFromNumber");
                    if (currentNode != null)
                    {
                        // Either hour bound being present turns TimeOfDayEnabled on, which by
                        // itself makes BuildMsi add task 555. A non-numeric value throws, and
                        // OnLoad returns false with the rest unread.
                        SchedulerItem.HourOfDayStart = Convert.ToInt32(currentNode.Value);
                        SchedulerItem.TimeOfDayEnabled = true;
                    }

                    currentNode = attributes.GetNamedItem("BetweenHourToNumber");
                    if (currentNode != null)
                    {
                        SchedulerItem.HourOfDayEnd = Convert.ToInt32(currentNode.Value);
                        SchedulerItem.TimeOfDayEnabled = true;
                    }

                } // foreach

                iRetVal = true;
            } // try
            catch (Exception exc)
            {
                iRetVal = false;
            } // catch

			return iRetVal;
		} // OnLoad
	
		/////////////////////////////////////////////////////////////////////////////
		/// Method that should be overwritten by each derivation 
		/// to add Msi Elements
		/////////////////////////////////////////////////////////////////////////////
		public override bool BuildMsi()
		{
			bool iRetValue		= false;

			try
            {

                if (Pm.msiApi != null)
                {
                    // Example: with both flags set this becomes " /norepair /noreboot". With
                    // neither set it stays empty, and the shortcut then gets only " /showui=true".
                    string registryArgs = "";
                    if (NeverAutoFix)
                    {
                        registryArgs += " /norepair";
                    }
                    if (NeverReboot)
                    {
                        registryArgs += " /noreboot";
                    }

                    // Add showui=true on shortcuts - Showui is still supported on 9x agents
                    string shortcutArgs = registryArgs + " /showui=true";


                    // A null AgentBehavior makes Length throw, so BuildMsi returns false; the
                    // constructor's empty string avoids that.
                    if (this.AgentBehavior.Length > 0)
                    {
                        Pm.msiApi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\WinClient\Vulscan", "AgentBehavior", this.AgentBehavior);
                    }

                    if (Pm.InstallCyviViaProgramGroup)
                    {
                        Pm.msiApi.InstallShortcut(@"[ProgramMenuFolder][PROGRAM_GROUP]", "[VULNERABILITY_SCAN]", @"[LDCLIENT]\vulscan.exe", shortcutArgs);
                    }

                    string localSchedArgs;

                    if (UserLoggedIn)
                    {
                        // Only ever 1 log on script now.
                        // Don't ever use /showui=true in scheduled scans.
                        // It will cause an error in Win NT/2K because the
                        // user is not supposed to be logged on then. The
                        // error trips up LDPatch and LDnetmon.
                        localSchedArgs = UserLoggedInSchedulerParams;
                        // The logon task passes registryArgs inside the quoted /cmd value, for
                        // example /cmd=" /norepair", followed by UserLoggedInSchedulerParams.
                        string cmd = String.Format(@"/taskid=562 /exe=""[LDCLIENT]\vulScan.exe"" /cmd=""{0}"" {1}", registryArgs, localSchedArgs);
                        if (0 < cmd.Length)
                        {
                            //delete task and recreate it
                            Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", "/del /taskid=562", RunType.SIMPLEMSI_RUNUSECURRENT, false);
                            Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", cmd, RunType.SIMPLEMSI_RUNSILENT, false);
                        }
                    }

                    // Build up args
                    string tArgs1 = "";
                    // Example: both flags give "/autofix=false /rebootAction=never", and only
                    // NeverReboot gives "/rebootAction=never". The CommandLine value is written
                    // even when empty. Its key differs from the AgentBehavior key only in letter
                    // case, and Windows registry key names are case-insensitive, so both values
                    // land in the same key.
                    if (NeverAutoFix)
                    {
                        tArgs1 += @"/autofix=false ";
                    }
                    if (NeverReboot)
                    {
                        tArgs1 += "/rebootAction=never";
                    }

                    // Write args to registry (comand line args can be too long for MSI.
                    Pm.msiApi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\Winclient\VulScan", @"CommandLine", tArgs1);





                    // do we have a scheduled scan?
                    if (SchedulerItem.StartTimeEnabled || SchedulerItem.FrequencyEnabled
                            || SchedulerItem.MachineLockedState != LocalSchedulerListItem.MachineLockedStateEnum.Unlocked
                            || SchedulerItem.BandwidthEnabled || SchedulerItem.TimeOfDayEnabled
                            || SchedulerItem.DayOfWeekEnabled || SchedulerItem.DayOfMonthEnabled)
                    {
                        // Task 555 uses registryArgs, not tArgs1, and takes its schedule from
                        // LocalSchedulerParams under the same trigger test as the inventory task.
                        // The last RunApplication argument is true here, where task 562 passes
                        // false.
                        string cmd = String.Format(@"/taskid=555 /exe=""[LDCLIENT]\vulScan.exe"" /cmd=""{0}"" {1}", registryArgs, LocalSchedulerParams);

                        //delete task and recreate it		
                        Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", "/del /taskid=555", RunType.SIMPLEMSI_RUNUSECURRENT, true);
                        Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", cmd, RunType.SIMPLEMSI_RUNSILENT, true);
                    }
                } // if

				// Returns true with nothing added when Pm.msiApi is null.
				iRetValue = true;
			} // try
			catch (Exception exc)
			{
				iRetValue = false;			
			} // catch

			return iRetValue;
		} // BuildMsi - method

    } // class VulScanDataObject
} // namespace ClientConfig
