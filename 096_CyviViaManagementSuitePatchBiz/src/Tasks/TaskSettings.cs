/*
 * Stores the options of one patch task and turns them into two outputs: an XML string for saving,
 * and the command line the endpoint agent runs. TaskSettingsBase holds the options all task types
 * share and builds the leading part of every command line. Each derived class adds its own fields,
 * equality check and switches. TaskSettings.EncodeTaskSettings writes a VulscanSettings element,
 * with the shared options as attributes and the per-type options as child elements.
 * InterpretTaskSettings reads that XML back. It starts from a placeholder object and swaps in the
 * typed object once the TaskType attribute has been seen.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Resources;
using System.Data;

using System.Diagnostics;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PatchBiz.AgentBehaviors;

namespace CyviVia.ManagementSuite.PatchBiz.Tasks
{
    /*****
     * Task Settings Base Class
     * 
     * Holds each option that can possibly be set inside a vulscan setting.  
     * It is inherited from by vulscan, repair, delete and reboot task objects.
     */
    public abstract class TaskSettingsBase
    {
        /// <summary>
        /// Each derived constructor sets this. It picks the derived type in CreateFromString, and
        /// it guards the casts in Matches and EncodeTaskSettings.
        /// </summary>
        public PatchTaskType TaskType;
        /// <summary>
        /// Both "-1" and an empty string mean no behavior. Any other value is passed as the GUID to
        /// FindWithGuid, and EncodeTaskSettings writes it as an attribute.
        /// </summary>
        public String AgentBehavior = "-1";
        public Boolean ShowUi = true;
        /// <summary>
        /// Sent to the agent only for Windows tasks that show UI.
        /// </summary>
        public Int32 AutoRebootTimeout = 30;
        public Int32 AutoCloseTimeout = -1;	// -1 == infinate
        /// <summary>
        /// When false, GetBaseCommandLine returns an empty string and RepairSettings emits its "-x"
        /// form instead of the Windows switches.
        /// </summary>
        public Boolean IsWindows = true;

        public TaskSettingsBase()
        {
        }

        /// <summary>
        /// Each override starts from GetBaseCommandLine and appends switches that each begin with a
        /// space.
        /// </summary>
        public abstract String GetCommandLine();
            
        public String GetTaskTypeString()
        {
            // These names are what EncodeTaskSettings writes and what CreateFromString accepts, so
            // the two must stay in step for a round trip through XML.
            switch(TaskType)
            {
                case PatchTaskType.SCAN: return "SCAN";
                case PatchTaskType.REPAIR: return "REPAIR";
                case PatchTaskType.UNINSTALL: return "UNINSTALL";
                case PatchTaskType.REBOOT: return "REBOOT";
            }
            // TaskSettingsBehaviorOnly has no matching case and ends up here. CreateFromString has
            // no case for "UNKNOWN", so it returns null for this name.
            return "UNKNOWN";
        }
        
        /*****
		 *Create a derived settings object from extracting the properties from another settings object.
		 */
        public static TaskSettingsBase CreateFromString(String str, TaskSettingsBase extraSettings)
        {
            TaskSettingsBase trynew=null;
            // Any name not listed, including "UNKNOWN", leaves trynew null, and null is returned
            // without touching extraSettings.
            switch(str)
            {
                case "SCAN": trynew = new ScanSettings(); break;
                case "REPAIR": trynew = new RepairSettings(); break;
                case "UNINSTALL": trynew = new UninstallSettings(); break;
                case "REBOOT": trynew = new RebootSettings(); break;
            }
            if (trynew != null)
            {
                // Only these four shared options carry over. IsWindows is not copied, so the new
                // object has the default true until it is set again.
                trynew.AgentBehavior = extraSettings.AgentBehavior;
                trynew.AutoCloseTimeout = extraSettings.AutoCloseTimeout;
                trynew.AutoRebootTimeout = extraSettings.AutoRebootTimeout;
                trynew.ShowUi = extraSettings.ShowUi;
            }
            return trynew;
        }

        public String GetBaseCommandLine()
        {
            StringBuilder cmdLineBuffer = new StringBuilder();
			if(IsWindows)
			{
				// Behaviors are skipped both for the "-1" default and for an empty value.
				if(String.IsNullOrEmpty(AgentBehavior)==false && AgentBehavior!="-1")
				{
					// The text appended here is produced entirely by the behavior object.
					AgentBehaviors.AgentBehavior behavior = AgentBehaviors.AgentBehavior.FindWithGuid((BehaviorTypeEnum)(-1), AgentBehavior);
					cmdLineBuffer.Append(behavior.FormatAgentBehaviorForCommandline());
				}
				// Example: ShowUi true and the defaults give " /showui=true /AutoRebootTimeout=30
				// /AutoCloseTimeout=-1".
				cmdLineBuffer.AppendFormat(" /showui={0}", ShowUi ? "true" : "false");

				// Add a few extra things if we are showing UI
				if(ShowUi)
				{
					cmdLineBuffer.AppendFormat(" /AutoRebootTimeout={0}", AutoRebootTimeout);
					cmdLineBuffer.AppendFormat(" /AutoCloseTimeout={0}", AutoCloseTimeout);
				}
			}
			
			// This is empty for non-Windows tasks. Otherwise it begins with a space, or with the
			// behavior's own text.
			return cmdLineBuffer.ToString();
        }

        /// <summary>
        /// IsWindows is not compared. other must be non-null.
        /// </summary>
        public bool DoesBaseObjectMatch(TaskSettingsBase other)
        {
            if(TaskType == other.TaskType &&
                AgentBehavior == other.AgentBehavior &&
                ShowUi == other.ShowUi &&
                AutoRebootTimeout == other.AutoRebootTimeout &&
                AutoCloseTimeout == other.AutoCloseTimeout)
                return true;
            return false;
        }


    }

    /// <summary>
    /// Scan task. Nine content flags choose what the agent scans, and two options control fixing
    /// and cancelling.
    /// </summary>
    public class ScanSettings : TaskSettingsBase
    {

        /// <summary>
        /// ScanVulnerabilities through ScanAV become the digits 0 through 8 in the "/scan" switch,
        /// in the order of these fields.
        /// </summary>
        public Boolean ScanVulnerabilities;
        public Boolean ScanSpyware;
        public Boolean ScanSecurityThreats;
        public Boolean ScanCyviviaUpdates;
        public Boolean ScanCustom;
        public Boolean ScanBlocker;
        public Boolean ScanOtherSoftware;
        public Boolean ScanDrivers;
        public Boolean ScanAV;

        public Boolean AutoFix=true;
        public Boolean AllowUserCancelScan=true;

        public ScanSettings() :base()
        {
            TaskType = PatchTaskType.SCAN;
        }

        /// <summary>
        /// AutoFix and AllowUserCancelScan are not part of this comparison.
        /// </summary>
        public bool Matches(TaskSettingsBase test)
        {
            if(DoesBaseObjectMatch(test))
            {
                ScanSettings other = (ScanSettings)test;
                if (AgentBehavior == other.AgentBehavior &&
                    ScanBlocker == other.ScanBlocker &&
                    ScanCustom == other.ScanCustom &&
                    ScanCyviviaUpdates == other.ScanCyviviaUpdates &&
                    ScanSecurityThreats == other.ScanSecurityThreats &&
                    ScanSpyware == other.ScanSpyware &&
                    ScanVulnerabilities == other.ScanVulnerabilities &&
                    ScanOtherSoftware == other.ScanOtherSoftware &&
                    ScanDrivers == other.ScanDrivers &&
                    ScanAV == other.ScanAV)
                    return true;
            }
            return false;
        }
		
        public override string GetCommandLine()
        {
			String sBaseCmdLine = GetBaseCommandLine();
            
			String sCmd = "";

            // Generate a string from ALL boolean values from the 
            // scanSettings   It's extremely important that the order of
            // This is the same as in Difference.cs file
            StringBuilder cmdLine = new StringBuilder(sBaseCmdLine);
			if(IsWindows)
			{

				// /autofix is sent on every Windows scan. AllowUserCancelScan is added only when
				// UI is shown.
				cmdLine.AppendFormat(" /autofix={0}", AutoFix ? "true" : "false");
				if(ShowUi)
					cmdLine.AppendFormat(" /AllowUserCancelScan={0}", AllowUserCancelScan ? "true" : "false");

				// The digits are added in a fixed order. For example, ScanVulnerabilities,
				// ScanCustom and ScanAV set give " /scan=048".
				if (ScanVulnerabilities == true)  sCmd += "0";
				if (ScanSpyware == true)  sCmd += "1";
				if (ScanSecurityThreats == true) sCmd += "2";
				if (ScanCyviviaUpdates == true) sCmd += "3"; 
				if (ScanCustom == true) sCmd += "4";
				if (ScanBlocker == true) sCmd += "5";
				if (ScanOtherSoftware == true) sCmd += "6";
				if (ScanDrivers == true) sCmd += "7";
				if (ScanAV == true) sCmd += "8";

				// With no flag set, the /scan switch is left out entirely.
				if (sCmd.Length > 0)
					cmdLine.AppendFormat(" /scan={0}", sCmd);

			}
                
            return cmdLine.ToString();
        }
    }



    /// <summary>
    /// Repair task for a single vulnerability or a group. The target is held in Id, and IsGroup
    /// says which kind it is.
    /// </summary>
    public class RepairSettings : TaskSettingsBase
    {
        /// <summary>
        /// This selects "/repair group=" rather than "/repair vulnerability=" on the command line,
        /// and the GroupId rather than VulId element in XML.
        /// </summary>
        public Boolean IsGroup;
        public String Id;


        public enum RebootActions
        {
            RebootNever = 0,
            RebootAlways = 1,
            RebootIfNeeded = 2
        }

        public Boolean PeerDownload=true;
        public Boolean AllowUserCancelReboot=true;
        /// <summary>
        /// The constructor sets this to RebootIfNeeded.
        /// </summary>
        public RebootActions RebootAction;

        public RepairSettings() :base()
        {
            TaskType = PatchTaskType.REPAIR;
            Id = "";
            RebootAction = RebootActions.RebootIfNeeded;
        }

        /// <summary>
        /// Besides the base fields, only Id is compared. IsGroup, PeerDownload,
        /// AllowUserCancelReboot and RebootAction are ignored.
        /// </summary>
        public bool Matches(TaskSettingsBase test)
        {
            if (DoesBaseObjectMatch(test))
            {
                RepairSettings other = (RepairSettings)test;

                if (AgentBehavior == other.AgentBehavior &&
                    Id == other.Id)
                    return true;
            }

            return false;
        }
		
        public override string GetCommandLine()
        {
            StringBuilder  retVal = new StringBuilder(GetBaseCommandLine());			

			//Verifying IsWindows value otherwise generate command for agent on linux
			if(IsWindows)
			{
				// Windows agents get the peer, cancel and reboot switches before the repair
				// target.
				retVal.AppendFormat(" /PeerDownload={0}", PeerDownload ? "true" : "false");
				retVal.AppendFormat(" /AllowUserCancelReboot={0}", AllowUserCancelReboot ? "true" : "false");
				retVal.AppendFormat(" /RebootAction={0}", GetRebootActionString());
				if (IsGroup)
					retVal.AppendFormat(" /repair group={0}", Id);
				else
					retVal.AppendFormat(" /repair vulnerability={0}", Id);
			}
			else	//generate command line for agent on linux
			{
				// Non-Windows agents get only the target, because the base part is empty. For
				// example, Id "42" gives " -x 42".
				retVal.AppendFormat(" -x {0}", Id);
			}

            return retVal.ToString();
        }

        /// <summary>
        /// Returns the spellings used in the /RebootAction switch and in the RebootAction XML
        /// element. These differ from the enum member names.
        /// </summary>
        public string GetRebootActionString()
        {
            switch (RebootAction)
            {
                case RebootActions.RebootAlways: return "always";
                case RebootActions.RebootNever: return "never";
                case RebootActions.RebootIfNeeded: return "rebootIfNeeded";
                default: return "unknown";
            }
        }

        /// <summary>
        /// Matches the enum member names exactly and with case. Any other string, including null,
        /// yields RebootIfNeeded.
        /// </summary>
        public static RebootActions RebootActionFromString(String str)
        {
            switch (str)
            {
                case "RebootAlways": return RebootActions.RebootAlways;
                case "RebootNever": return RebootActions.RebootNever;
                case "RebootIfNeeded": return RebootActions.RebootIfNeeded;
            }
            return RebootActions.RebootIfNeeded;
        }

    }



    /// <summary>
    /// Uninstall task, identified by ShortName.
    /// </summary>
    public class UninstallSettings : TaskSettingsBase
    {
        public String ShortName;

        public UninstallSettings() :base()
        {
            TaskType = PatchTaskType.UNINSTALL;
            ShortName = "";
        }

        public bool Matches(TaskSettingsBase test)
        {
            if (DoesBaseObjectMatch(test))
            {
                UninstallSettings other = (UninstallSettings)test;

                if (AgentBehavior == other.AgentBehavior &&
                    ShortName == other.ShortName)
                    return true;
            }

            return false;
        }
		
        public override string GetCommandLine()
        {
            // Appended whatever IsWindows is. On a non-Windows task the result is " /uninstall="
            // followed by ShortName.
            return GetBaseCommandLine() + " /uninstall=" + ShortName;
        }
    }


    public class RebootSettings : TaskSettingsBase
    {


        public RebootSettings():base()
        {
            // A reboot task has no options of its own beyond the shared ones.
            TaskType = PatchTaskType.REBOOT;
        }


        public bool Matches(TaskSettingsBase test)
        {
            if (DoesBaseObjectMatch(test))
            {
                RebootSettings other = (RebootSettings)test;

                if (AgentBehavior == other.AgentBehavior)
                    return true;
            }

            return false;

        }

        public override string GetCommandLine()
        {
			// On a non-Windows task the base part is empty, so the result is just " /reboot".
			return GetBaseCommandLine() + " /reboot";
        }
    }

    /// <summary>
    /// Has TaskType UNKNOWN. InterpretTaskSettings uses it as the starting object to hold shared
    /// attributes until a TaskType attribute names the real type.
    /// </summary>
    public class TaskSettingsBehaviorOnly : TaskSettingsBase
    {
        public TaskSettingsBehaviorOnly() : base()
        {
            TaskType = PatchTaskType.UNKNOWN;
        }

        public bool Matches(TaskSettingsBase test)
        {
            return DoesBaseObjectMatch(test);
        }

        public override string GetCommandLine()
        {
            return GetBaseCommandLine();
        }

    }


    /****
     * Generic Task settings class, provides various generic methods.
     */
    public class TaskSettings
    {
        public TaskSettings()
        {
        }

        /****
         * Converts an XML string into a task settings object and returns it.
         */
        public static TaskSettingsBase InterpretTaskSettings(String settings)
        {
            // The XML text is encoded as UTF-8 into a memory stream so that XmlTextReader can read
            // it from the start.
            Stream stream = new MemoryStream();
            byte[] toWrite = System.Text.Encoding.UTF8.GetBytes(settings);
            stream.Write(toWrite, 0, toWrite.Length);
            stream.Seek(0, SeekOrigin.Begin);
            XmlTextReader rdr = new XmlTextReader(stream);

            // If the XML has no known TaskType attribute, this behavior-only object is what gets
            // returned.
            TaskSettingsBase ts = new TaskSettingsBehaviorOnly();

            while (rdr.Read())
            {
                if (rdr.NodeType == XmlNodeType.Element)
                {
                    #region Vul Scan and repair settings
                    // Element names are matched wherever they appear, in any order. Names that are
                    // not listed are ignored.
                    switch (rdr.Name)
                    {

                        case "VulscanSettings":
						{
                            // Attributes are applied in document order, so values read before
                            // TaskType are set on the placeholder. Only the four fields
                            // CreateFromString copies survive the swap.
                            while (rdr.MoveToNextAttribute())
                            {
                                switch (rdr.Name)
                                {
                                    case "TaskType":
                                    {
                                        // The current object's shared options carry over into the
                                        // newly created typed object.
                                        ts = TaskSettingsBase.CreateFromString(rdr.Value, ts);
                                        break;
                                    }
                                    case "AgentBehavior":
                                    {
                                        ts.AgentBehavior = rdr.Value;
                                        break;
                                    }
                                    case "ShowUI":
                                    {
                                        // Convert.ToBoolean accepts "True" or "False" in any case,
                                        // which matches what bool.ToString writes in
                                        // EncodeTaskSettings.
                                        ts.ShowUi = Convert.ToBoolean(rdr.Value);
                                        break;
                                    }
                                    case "AutoRebootTimeout":
                                    {
                                        ts.AutoRebootTimeout = Convert.ToInt32(rdr.Value);
                                        break;
                                    }
                                    case "AutoCloseTimeout":
                                    {
                                        ts.AutoCloseTimeout = Convert.ToInt32(rdr.Value);
                                        break;
                                    }
                                    case "IsWindows":
                                    {
                                        ts.IsWindows = Convert.ToBoolean(rdr.Value);
                                        break;
                                    }
                                    default:
                                    {
                                        break;
                                    }
                                }
                            }
							break;
						}
                        // The field is an out argument, so it is always overwritten. If TaskType
                        // differs or no text is found, it becomes false, or "" for strings.
                        case "AutoFix":
							{
                                AssignValue(ref rdr, ts, PatchTaskType.SCAN,
                                     out ((ScanSettings)ts).AutoFix);
								break;
							}

                        case "AllowUserCancelScan":
							{
                                AssignValue(ref rdr, ts, PatchTaskType.SCAN,
                                     out ((ScanSettings)ts).AllowUserCancelScan);
								break;
							}

                        case "ScanVulnerabilities":
							{
                                AssignValue(ref rdr, ts, PatchTaskType.SCAN,
                                     out ((ScanSettings)ts).ScanVulnerabilities);
								break;
							}

                        case "ScanSpyware":
							{
                                AssignValue(ref rdr, ts, PatchTaskType.SCAN,
                                     out ((ScanSettings)ts).ScanSpyware);
								break;
							}

                        case "ScanSecurityThreats":
							{
                                AssignValue(ref rdr, ts, PatchTaskType.SCAN,
                                     out ((ScanSettings)ts).ScanSecurityThreats);
								break;
							}
                        case "ScanCyviviaUpdates":
							{
                                AssignValue(ref rdr, ts, PatchTaskType.SCAN,
                                     out ((ScanSettings)ts).ScanCyviviaUpdates);
								break;
							}
                        case "ScanBlocker":
							{
                                AssignValue(ref rdr, ts, PatchTaskType.SCAN,
                                     out ((ScanSettings)ts).ScanBlocker);
								break;
							}
                        case "ScanCustom":
							{
                                AssignValue(ref rdr, ts, PatchTaskType.SCAN,
                                     out ((ScanSettings)ts).ScanCustom);
								break;
							}
                        case "ScanOtherSoftware":
							{
                                AssignValue(ref rdr, ts, PatchTaskType.SCAN,
                                     out ((ScanSettings)ts).ScanOtherSoftware);
								break;
							}
                        case "ScanDrivers":
							{
                                AssignValue(ref rdr, ts, PatchTaskType.SCAN,
                                     out ((ScanSettings)ts).ScanDrivers);
								break;
							}
                        case "ScanAV":
							{
                                AssignValue(ref rdr, ts, PatchTaskType.SCAN,
                                     out ((ScanSettings)ts).ScanAV);
								break;
							}
                        case "VulId":
							{
                                // Both VulId and GroupId fill the same Id field.
                                AssignValue(ref rdr, ts, PatchTaskType.REPAIR, out ((RepairSettings)ts).Id);

								break;
							}
                        case "GroupId":
							{
                                AssignValue(ref rdr, ts, PatchTaskType.REPAIR,
                                     out ((RepairSettings)ts).Id);
                                ((RepairSettings)ts).IsGroup = true;
								break;
							}
                        case "PeerDownload":
							{
                                AssignValue(ref rdr, ts, PatchTaskType.REPAIR,
                                     out ((RepairSettings)ts).PeerDownload);
								break;
							}
                        case "AllowUserCancelReboot":
							{
                                AssignValue(ref rdr, ts, PatchTaskType.REPAIR,
                                     out ((RepairSettings)ts).AllowUserCancelReboot);
								break;
							}
                        case "RebootAction":
							{
                                // Handled inline rather than through AssignValue because the text
                                // must be mapped to an enum. For non-repair tasks the value is
                                // read and then dropped.
                                if (!GoToNextTextNode(ref rdr, 4))
									break;			// from case statement
                                if (ts.TaskType == PatchTaskType.REPAIR)
                                    ((RepairSettings)ts).RebootAction = RepairSettings.RebootActionFromString(rdr.Value);
								break;
							}
                        case "ShortName":
							{
                                AssignValue(ref rdr, ts, PatchTaskType.UNINSTALL,
                                     out ((UninstallSettings)ts).ShortName);
								break;
							}
						default:
							{
								break;
							}
                    }
                    #endregion
                }
            }
            // Returns a typed settings object, the behavior-only placeholder, or null if
            // CreateFromString did not recognise the TaskType.
            return ts;
        }

        #region overloaded AssignValue methods
        /// <summary>
        /// Moves the reader to the element's text and parses it as a Boolean. It returns true only
        /// when the type matches, text was found and the parse succeeded. On every other path bVal
        /// is false.
        /// </summary>
        static bool AssignValue(ref XmlTextReader rdr, TaskSettingsBase settings, PatchTaskType verify, out Boolean bVal)
        {
            bVal = false;
            if (settings.TaskType == verify && GoToNextTextNode(ref rdr, 4))
            {
                try
                {
                    bVal = Convert.ToBoolean(rdr.Value);
                }
                catch(Exception)
                {
                    // An unparsable value is traced and leaves bVal false.
                    Trace.WriteLine("Exception assigning value");
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The string version of AssignValue. str is "" unless the type matches and a text node is
        /// found within four reads.
        /// </summary>
        static bool AssignValue(ref XmlTextReader rdr, TaskSettingsBase settings, PatchTaskType verify, out string str)
        {
            str = "";
            if (settings.TaskType == verify && GoToNextTextNode(ref rdr, 4))
            {
                str = rdr.Value;
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Reads forward up to iNumTries nodes, stopping at the first text node. The reader is left
        /// on that node, so the caller's next Read continues after it.
        /// </summary>
        static bool GoToNextTextNode(ref XmlTextReader rdr, int iNumTries)
        {
            for (int i = 0; i < iNumTries; i++)
            {
                rdr.Read();
                if (rdr.NodeType == XmlNodeType.Text)
                    return true;
            }
            return false;
        }

        /****
         * Create and return an encoded string of task setting which are held in a task settings object
         */
        public static String EncodeTaskSettings(TaskSettingsBase settings)
        {
            // Builds the XML that InterpretTaskSettings reads. Shared options go out as
            // attributes, with TaskType first, and per-type options as child elements.
            Stream stream = new MemoryStream();
            XmlTextWriter xWriter = new XmlTextWriter(stream, System.Text.Encoding.UTF8);
            // Passing true writes standalone="yes" in the XML declaration.
            xWriter.WriteStartDocument(true);
            xWriter.WriteStartElement("VulscanSettings");
            xWriter.WriteAttributeString("TaskType", settings.GetTaskTypeString());
            // The attribute is left out when no behavior is set, so reading the XML back keeps the
            // default "-1".
            if(String.IsNullOrEmpty(settings.AgentBehavior) == false && settings.AgentBehavior!="-1") 
            {
                xWriter.WriteAttributeString("AgentBehavior", settings.AgentBehavior);
            }
            xWriter.WriteAttributeString("ShowUI", settings.ShowUi.ToString());
            xWriter.WriteAttributeString("AutoRebootTimeout", settings.AutoRebootTimeout.ToString());
            xWriter.WriteAttributeString("AutoCloseTimeout", settings.AutoCloseTimeout.ToString());
            xWriter.WriteAttributeString("IsWindows", settings.IsWindows.ToString());

            // This relies on TaskType matching the runtime type for each cast. Reboot and unknown
            // tasks write no child elements.
            switch (settings.TaskType)
            {
                case PatchTaskType.SCAN:
                    ScanSettings scn = (ScanSettings)settings;
                    xWriter.WriteElementString("AutoFix", scn.AutoFix.ToString());
                    xWriter.WriteElementString("AllowUserCancelScan", scn.AllowUserCancelScan.ToString());
                    xWriter.WriteElementString("ScanVulnerabilities", scn.ScanVulnerabilities.ToString());
                    xWriter.WriteElementString("ScanSpyware", scn.ScanSpyware.ToString());
                    xWriter.WriteElementString("ScanSecurityThreats", scn.ScanSecurityThreats.ToString());
                    xWriter.WriteElementString("ScanCyviviaUpdates", scn.ScanCyviviaUpdates.ToString());
                    xWriter.WriteElementString("ScanCustom", scn.ScanCustom.ToString());
                    xWriter.WriteElementString("ScanBlocker", scn.ScanBlocker.ToString());
                    xWriter.WriteElementString("ScanOtherSoftware", scn.ScanOtherSoftware.ToString());
                    xWriter.WriteElementString("ScanDrivers", scn.ScanDrivers.ToString());
                    xWriter.WriteElementString("ScanAV", scn.ScanAV.ToString());
                    break;
                case PatchTaskType.REPAIR:
                    RepairSettings repair = (RepairSettings)settings;
                    xWriter.WriteElementString("PeerDownload", repair.PeerDownload.ToString());
                    xWriter.WriteElementString("AllowUserCancelReboot", repair.AllowUserCancelReboot.ToString());
                    // The element name records IsGroup, and InterpretTaskSettings uses that name
                    // to restore it.
                    if (repair.IsGroup)
                        xWriter.WriteElementString("GroupId", repair.Id);
                    else
                        xWriter.WriteElementString("VulId", repair.Id);
                    // Written as "always", "never" or "rebootIfNeeded".
                    xWriter.WriteElementString("RebootAction", repair.GetRebootActionString());
                    break;
                case PatchTaskType.UNINSTALL:
                    UninstallSettings uninst = (UninstallSettings)settings;
                    xWriter.WriteElementString("ShortName", uninst.ShortName);
                    break;
                case PatchTaskType.REBOOT:
                    break;
            }

            xWriter.WriteEndElement();
            xWriter.WriteEndDocument();
            xWriter.Flush();
            // The stream is rewound and its whole buffer decoded as UTF-8 into a char array the
            // same length as the byte count.
            stream.Seek(0, SeekOrigin.Begin);
            byte[] toRead = new byte[stream.Length];
            stream.Read(toRead, 0, (int)stream.Length);
            char[] toChar = new char[toRead.Length];
            Decoder deCoder = Encoding.UTF8.GetDecoder();
            deCoder.GetChars(toRead, 0, toRead.Length, toChar, 0);
            String decodeString = new String(toChar);
            
            return decodeString;
        }
    }
}
