/*
 * Holds the high-frequency vulnerability scan settings: an on/off flag, one of six interval
 * labels, an agent behavior ID and a logged-in state. OnOk and OnLoad write and read them as
 * attributes of a HighFreqVulScan element. When the flag is on and Pm.msiApi is set, BuildMsi
 * formats the agent behavior through the PatchForm tool and maps the interval label to seconds. It
 * then deletes and re-adds LOCALSCH.EXE task 557.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;
using CyviVia.ManagementSuite.SimpleMsi;

namespace ClientConfig
{
    public class HighFreqVulScanDataObject : ClientConfigDataObject
    {
        /// <summary>
        /// Must stay in the same order and length as the seconds table in BuildMsi, which is
        /// indexed by the position of FrequencyNumber in this array.
        /// </summary>
        public static string[] frequencyOptions = new string[6] {"30 Minutes", "1 Hour", "2 Hours", "4 Hours", "6 Hours", "8 Hours"};

        private bool _highFreqVulScanEnable;
        private string _frequencyNumber;
        private string _agentBehavior;
        /// <summary>
        /// Only UserLoggedIn changes the task arguments in BuildMsi; every other state builds the
        /// same command.
        /// </summary>
        private LocalSchedulerListItem.MachineLockedStateEnum _loggedInState;

        #region Public Properties

        public bool HighFreqVulScanEnable
        {
            set
            {
                _highFreqVulScanEnable = value;
            }
            get
            {
                return _highFreqVulScanEnable;
            }
        } // HighFreqVulScanEnable

        public string FrequencyNumber
        {
            set
            {
                _frequencyNumber = value;
            } //Set

            get
            {
                return _frequencyNumber;
            } // Get
        } // FrequencyNumber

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

        public LocalSchedulerListItem.MachineLockedStateEnum LoggedInState
        {
            set
            {
                _loggedInState = value;
            }
            get
            {
                return _loggedInState;
            }
        } // Logged in state

        #endregion Public Properties

        /////////////////////////////////////////////////////////////////////////////
        // CONSTRUCTORS
        /////////////////////////////////////////////////////////////////////////////
        public HighFreqVulScanDataObject()
        {
            tagName = "HighFreqVulScan";
            
            HighFreqVulScanEnable = false;
            // Defaults to the first label so that BuildMsi finds the value in frequencyOptions.
            FrequencyNumber = frequencyOptions[0];
            AgentBehavior = "";
            LoggedInState = LocalSchedulerListItem.MachineLockedStateEnum.Unlocked;
        } // HighFreqVulScanDataObject - constructor	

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
                AppendAttribute("HighFreqVulScanEnable", HighFreqVulScanEnable == true ? @"true" : @"false");
                AppendAttribute("FrequencyNumber", this.FrequencyNumber );
                AppendAttribute("AgentBehavior", this.AgentBehavior);
                // Written as the enum member name, which Enum.Parse in OnLoad turns back into the
                // same value; a failed parse there keeps the previous state.
                AppendAttribute("LoggedInState", this.LoggedInState.ToString());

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
            get { return VulScanDataObject.AgentBehaviorType; }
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
                    XmlNode currentNode = attributes.GetNamedItem("HighFreqVulScanEnable");
                    // Only the exact "true" that OnOk writes enables the scan; a missing attribute
                    // keeps the current value.
                    if (currentNode != null)
                        HighFreqVulScanEnable = currentNode.Value.Equals(@"true");

                    currentNode = attributes.GetNamedItem("FrequencyNumber");
                    // Stored as read, without being checked against frequencyOptions, so an
                    // unknown label only fails later, in BuildMsi.
                    if (currentNode != null)
                        FrequencyNumber = currentNode.Value;                        

                    currentNode = attributes.GetNamedItem("AgentBehavior");
                    if (currentNode != null)
                        AgentBehavior = ConvertIDToGuid(currentNode.Value);

                    currentNode = attributes.GetNamedItem("LoggedInState");
                    if (null != currentNode)
                    {
                        try
                        {
                            LoggedInState = (LocalSchedulerListItem.MachineLockedStateEnum) Enum.Parse( typeof( LocalSchedulerListItem.MachineLockedStateEnum), currentNode.Value );
                        }
                        catch {} //sometimes parse will fail, that's ok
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
                string agentBehaviors = "";

                // With the flag off or no msiApi, nothing is added, the method still returns true,
                // and an existing task 557 is not deleted.
                if (Pm.msiApi != null && this.HighFreqVulScanEnable)
                {
                    // If GetTool returns null or an object without IAgentBehavior, agentBehaviors
                    // stays empty and the task is still created with an empty /cmd value. When the
                    // formatting call throws, BuildMsi returns false and task 557 is left as it
                    // was.
                    CyviVia.ManagementSuite.WinConsole.Tools.IAgentBehavior o = CyviVia.ManagementSuite.WinConsole.FormMain.GetTool("PatchForm", false, true) as CyviVia.ManagementSuite.WinConsole.Tools.IAgentBehavior;

                    //must be in the 7.2+ winconsole in order to resolve behaviors
                    if (o != null)
                    {
                        try
                        {
                            agentBehaviors = o.FormatAgentBehaviorForCommandline(System.Convert.ToString(this.AgentBehavior), false);
                            agentBehaviors += " /log=vulscan_highfreq.log";
                        }
                        catch (Exception exc)
                        {
                            //Something's very wrong, don't let the script go out, it might be ok
                            //if we build it from here, probably just a 7.0 winconsole
                            throw;
                        }
                    }


                    string localSchedArgs = "";
                    int seconds;
                    int[] sec = { 1800, 3600, 7200, 14400, 21600, 28800 };
                    // Maps the label to seconds by position: "2 Hours" is index 2 and gives 7200.
                    // A label not in frequencyOptions makes IndexOf return -1, the array access
                    // throws, and BuildMsi returns false without adding the task.
                    seconds = sec[Array.IndexOf(frequencyOptions, FrequencyNumber)];

                    // Example: UserLoggedIn with "1 Hour" gives "/user /freq=3600", and any other
                    // state gives " /freq=3600".
                    if (LoggedInState == LocalSchedulerListItem.MachineLockedStateEnum.UserLoggedIn)
                    {
                        localSchedArgs += "/user";
                    }

                    localSchedArgs += string.Format(" /freq={0}", seconds);

                    // Full example: /taskid=557 /exe="[LDCLIENT]\vulScan.exe" /cmd="B
                    // /log=vulscan_highfreq.log" /user /freq=3600, where B is the formatted
                    // behavior text.
                    string cmd = String.Format(@"/taskid=557 /exe=""[LDCLIENT]\vulScan.exe"" /cmd=""{0}"" {1}", agentBehaviors, localSchedArgs);

                    //delete task and recreate it		
                    Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", "/del /taskid=557", RunType.SIMPLEMSI_RUNUSECURRENT, true);
                    // The delete is issued before the add because both name task 557.
                    Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", cmd, RunType.SIMPLEMSI_RUNSILENT, true);
                } // if

				iRetValue = true;
			} // try
			catch (Exception exc)
			{
				iRetValue = false;			
			} // catch

			return iRetValue;
		} // BuildMsi - method

    } // class HighFreqVulScanDataObject
} // namespace ClientConfig
