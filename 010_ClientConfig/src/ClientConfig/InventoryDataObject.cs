/*
 * Holds the inventory scanner settings and the scan schedule inherited from ScheduleDataObject.
 * These include whether the client updates from the core automatically, whether it does so over
 * HTTP or a file share, and a manual-scan flag. OnOk writes the flags and then the schedule items
 * to an Inventory element. OnLoad reads them back, then reads further attributes that override the
 * schedule values from ReadScheduleItems when they are present. BuildMsi turns the settings into
 * LOCALSCH.EXE tasks 777, 778 and 779, each deleted before being added again, plus optional
 * program-group shortcuts; one update-source argument is shared by task 777, task 779 and the
 * scanner shortcut.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;
using CyviVia.ManagementSuite.SimpleMsi;


namespace ClientConfig
{
    public class InventoryDataObject : ScheduleDataObject
    {
		/// <summary>
		/// Saved to XML under the attribute name UpdateMethod, not under the property name.
		/// </summary>
		private bool _updateMethodAutomatic;
        private bool _updateUsingHttp;
        private bool _scanManually;

        #region public properties
        /////////////////////////////////////////////////////////////////////////////
        // PUBLIC PROPERTIES
        /////////////////////////////////////////////////////////////////////////////
        public bool UpdateMethodAutomatic
        {
            set
            {
                _updateMethodAutomatic = value;
            } //Set

            get
            {
                return _updateMethodAutomatic;
            } // Get
        } // UpdateMethodAutomatic

        public bool UpdateUsingHttp
        {
            set
            {
                _updateUsingHttp = value;
            } //Set

            get
            {
                return _updateUsingHttp;
            } // Get
        } // UpdateUsingHttp

        public bool ScanManually
        {
            set
            {
                _scanManually = value;
            } //Set

            get
            {
                return _scanManually;
            } // Get
        } // ScanManually
        #endregion public properties
		
        /////////////////////////////////////////////////////////////////////////////
        // CONSTRUCTORS
        /////////////////////////////////////////////////////////////////////////////
        public InventoryDataObject()
        {
            // These defaults hold until OnLoad finds matching attributes. Because FrequencyEnabled
            // is true, BuildMsi creates scheduled task 777 even for settings that were never
            // loaded. HourOfDayStart and HourOfDayEnd are set here, but TimeOfDayEnabled is left
            // as SchedulerItem has it.
            tagName = "Inventory";

            //setup defaults
            ScanManually = false;
            UserLoggedIn = false;
            UpdateMethodAutomatic = true;
            UpdateUsingHttp = true;
            SchedulerItem.IPAddressChangedEnabled = false;
            SchedulerItem.FrequencyEnabled = true;
            SchedulerItem.FrequencyValue = 1;
            SchedulerItem.FrequencyType = LocalSchedulerCommandForm.FrequencyTypeEnum.Weekly;
            SchedulerItem.MachineLockedState = LocalSchedulerListItem.MachineLockedStateEnum.Unlocked;
            SchedulerItem.HourOfDayStart = 1;
            SchedulerItem.HourOfDayEnd = 10;
            SchedulerItem.RandomDelayHours = 1;
            SchedulerItem.RandomDelayChecked = true;
            SchedulerItem.Command = @"LDISCN32.EXE";
            //DelayAfterLoginCheckbox delay of 1 hour
            DelayAfterLogin = 1;
        }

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
                AppendAttribute("UpdateMethod", this._updateMethodAutomatic.ToString());
                // bool.ToString gives "True" or "False", and OnLoad treats only the exact "False"
                // as false.
                AppendAttribute("UsingHttp", this.UpdateUsingHttp.ToString());
                AppendAttribute("ScanManually", this.ScanManually.ToString());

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

        
        private string setupLocalScheduler(string invArgs, string localSchedArgs, int taskid)
        {
            /* check out pm2localschedulerprovider to match this arguments line */
            string LOCALSCHPARMS = @"/taskid={0} /exe=""[LDCLIENT]\LDIScn32.EXE"" /cmd=""/NTT={1}:5007 /S={1} {2} /NOUI"" {3}";
            return String.Format( LOCALSCHPARMS, taskid, Pm.cbaDataObject.CoreName, invArgs, localSchedArgs );
        }

        /// <summary>
        /// Unlike setupLocalScheduler, this adds no /cmd and no core name. Example: 778 and
        /// schedule args S give /taskid=778 /exe="[LDCLIENT]\miniscan.EXE" S.
        /// </summary>
        private string setupMiniScanCmdLine(string localSchedArgs, int taskid)
        {
            /* check out pm2localschedulerprovider to match this arguments line */
            string LOCALSCHPARMS = @"/taskid={0} /exe=""[LDCLIENT]\miniscan.EXE"" {1}";
            return String.Format( LOCALSCHPARMS, taskid, localSchedArgs );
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
					// For each flag, a missing attribute keeps the current value. A present one is
					// false only when it is exactly "False", so "false", "0" or an empty string
					// all read as true.
					XmlNode currentNode = attributes.GetNamedItem("UpdateMethod");
                    if (currentNode != null)
                            this.UpdateMethodAutomatic = ("False" == currentNode.Value) ? false : true;
					
					currentNode = attributes.GetNamedItem("UsingHttp");
                    if (currentNode != null)
                            this.UpdateUsingHttp = ("False" == currentNode.Value) ? false : true;
					
					currentNode = attributes.GetNamedItem("ScanManually");
                    if (currentNode != null)
                            this.ScanManually = ("False" == currentNode.Value) ? false : true;

                    //inventory scan scheduler
                    ReadScheduleItems(attributes);

					// These attributes are read after ReadScheduleItems, so when present they
					// override the schedule values it just set from the same element.
					currentNode = attributes.GetNamedItem("ScanOnRunKey");
                    if (currentNode != null)
                            this.UserLoggedIn = ("False" == currentNode.Value) ? false : true;

					currentNode = attributes.GetNamedItem("ScanOnIpChange");
                    if (currentNode != null)
                            this.SchedulerItem.IPAddressChangedEnabled = ("False" == currentNode.Value) ? false : true;
						
                    currentNode = attributes.GetNamedItem("ScanOnFrequency");
                    if (currentNode != null)
                            this.SchedulerItem.FrequencyEnabled = ("False" == currentNode.Value) ? false : true; 
					
                    // Must be read before FrequencyUnit, which scales the value in place. If
                    // FrequencyUnit appears without FrequencyNumber, the value already held is
                    // scaled instead; for example, the default 1 becomes 7 for "Week".
                    currentNode = attributes.GetNamedItem("FrequencyNumber");
                    if (currentNode != null)
                        this.SchedulerItem.FrequencyValue = Convert.ToInt32(currentNode.Value);
					
                    currentNode = attributes.GetNamedItem("FrequencyUnit");
                    if (currentNode != null) 
                    {
                        // Converts the count to days: FrequencyNumber 2 with "Week" gives 14, and
                        // with "Month" gives 60 (30 per month). Any other unit leaves the count
                        // unchanged before ConvertFrequencyType sets the type.
                        if (currentNode.Value == "Week")
                            this.SchedulerItem.FrequencyValue *= 7;
                        else if (currentNode.Value == "Month")
                            this.SchedulerItem.FrequencyValue *= 30; //lame but close enough ha
                        this.SchedulerItem.FrequencyType = ConvertFrequencyType(currentNode.Value);
                    }

                    currentNode = attributes.GetNamedItem("LoggedInState");
                    if ( null != currentNode )
                    {
                        try
                        {
                            // A failed parse leaves MachineLockedState at its previous value: the
                            // constructor's Unlocked, unless an earlier element changed it.
                            this.SchedulerItem.MachineLockedState = (LocalSchedulerListItem.MachineLockedStateEnum) Enum.Parse( typeof( LocalSchedulerListItem.MachineLockedStateEnum), currentNode.Value );
                        }
                        catch {} //sometimes parse will fail, that's ok
                    }

					currentNode = attributes.GetNamedItem("BetweenHourFromNumber");
                    if (currentNode != null)
                    {
                        // Either hour bound being present turns TimeOfDayEnabled on, which alone
                        // is enough for BuildMsi to create task 777. A non-numeric value makes
                        // Convert.ToInt32 throw, so OnLoad returns false and the attributes after
                        // it are not read.
                        this.SchedulerItem.HourOfDayStart = Convert.ToInt32(currentNode.Value);
                        this.SchedulerItem.TimeOfDayEnabled = true;
                    }
					
                    currentNode = attributes.GetNamedItem("BetweenHourToNumber");
                    if (currentNode != null)
                    {
                        this.SchedulerItem.HourOfDayEnd = Convert.ToInt32(currentNode.Value);
                        this.SchedulerItem.TimeOfDayEnabled = true;
                    }
                        
				} // foreach
				
				// Also reached when no Inventory element exists, which leaves every value as it
				// was.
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
                    string invArgs = "";

                    if (UpdateMethodAutomatic)
                    {
                        if (UpdateUsingHttp)
                            invArgs += String.Format(" /I=HTTP://{0}/ldlogon/ldappl3.ldz", Pm.cbaDataObject.CoreName);
                        else
                            invArgs += String.Format(@" /I=\\{0}\ldlogon\ldappl3.ldz", Pm.cbaDataObject.CoreName);
                    }

                    string localSchedArgs = "";
                    //do we have a scheduled scan?
                    if (SchedulerItem.StartTimeEnabled || SchedulerItem.FrequencyEnabled
                            || SchedulerItem.MachineLockedState != LocalSchedulerListItem.MachineLockedStateEnum.Unlocked
                            || SchedulerItem.BandwidthEnabled || SchedulerItem.TimeOfDayEnabled
                            || SchedulerItem.DayOfWeekEnabled || SchedulerItem.DayOfMonthEnabled )
                    {
                        // Any one of the tested schedule settings is enough to create task 777
                        // with the schedule from LocalSchedulerParams. When all of them are off,
                        // no task is added, and an existing task 777 is not deleted either.
                        localSchedArgs = setupLocalScheduler(invArgs, LocalSchedulerParams, 777);
                        //delete current task if it exists, ignore failure
                        Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", "/del /taskid=777", RunType.SIMPLEMSI_RUNUSECURRENT, false);
                        // The delete must come before the add, since both calls name the same task
                        // id.
                        Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", localSchedArgs, RunType.SIMPLEMSI_RUNSILENT, false ); 
                    }
							
                    // The mini scan task 778 gets only IPChangeSchedulerParams, with no invArgs
                    // and no core name.
                    if (IPCheck)
                    {
                        localSchedArgs = IPChangeSchedulerParams;
                        localSchedArgs = setupMiniScanCmdLine(localSchedArgs, 778 /* Machines taskid*/);
                        if (0 < localSchedArgs.Length)
                        {
                            //delete current task if it exists, ignore failure
                            Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", "/del /taskid=778", RunType.SIMPLEMSI_RUNUSECURRENT, false);
                            Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", localSchedArgs, RunType.SIMPLEMSI_RUNSILENT, false ); 
                        }
                    }

                    if (UserLoggedIn)
                    {
                        // The logon task 779 runs the same scanner command as task 777 but takes
                        // UserLoggedInSchedulerParams as its schedule.
                        localSchedArgs = setupLocalScheduler(invArgs, UserLoggedInSchedulerParams, 779);
                        //delete current task if it exists, ignore failure
                        Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", "/del /taskid=779", RunType.SIMPLEMSI_RUNUSECURRENT, false);
                        Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", localSchedArgs, RunType.SIMPLEMSI_RUNSILENT, false );
                    }

                    if ( Pm.InstallCyviViaProgramGroup )
                    {
                        // The shortcut runs the scanner with the same core and invArgs as the
                        // tasks, but with /V where the tasks use /NOUI.
                        Pm.msiApi.InstallShortcut( @"[ProgramMenuFolder][PROGRAM_GROUP]", "[INVENTORYSCANSHORTCUT]", "[LDCLIENT]\\LDIScn32.exe", String.Format( @"/NTT={0}:5007 /S={0} {1} /V", Pm.cbaDataObject.CoreName, invArgs ) );
                        Pm.msiApi.InstallShortcut(@"[ProgramMenuFolder][PROGRAM_GROUP]", "[EVENT_VIEWER]", @"[LDCLIENT]\ldevtvwr.exe", "");
                    }
                }
                // Returns true even when Pm.msiApi is null and nothing was added. An exception
                // from any RunApplication or InstallShortcut call makes it false, with the earlier
                // calls already made.
                iRetValue = true;
			} // try
			catch (Exception exc)
			{
				iRetValue = false;			
			} // catch

			return iRetValue;
		} // BuildMsi - method

    } // class
} //namespace
