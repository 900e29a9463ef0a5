/*
 * Holds the Mac inventory scan settings: where results go, software scan flags, and an on or off
 * switch for each hardware and software category, plus a daily local scheduler entry that runs
 * ldiscan. OnOk writes every value as an attribute on the object's element, and OnLoad reads the
 * same attributes back. The category arrays define both the attribute names and their defaults.
 * Booleans are saved with bool.ToString, giving True or False, which the loader matches.
 */
using System;
using System.Xml;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;
using PanelManager;

namespace ClientConfig
{
  /// <summary>
  /// Summary description for ClientConfigMacAppleBaseAgent.
  /// This class handles the information between the panel and the dialog
  /// It also handles the generation of the config file information.
  /// </summary>
  public class MacAppleBaseAgentDataObject : ScheduleDataObject
  {
    #region Privates 
    private bool _scanToServer;
    private bool _scanToFile;
    private string _scanFileURL;
    private bool _forceSoftwareScan;
    private bool _scanOnlyApplicationsFolder;
    #endregion

    #region Public Defines
    /// <summary>
    /// Each object gets its own copy of these arrays, and every entry starts true. Attribute names
    /// come from the Name field through XmlConvert.EncodeName, so renaming an entry loses its saved
    /// value.
    /// </summary>
    public AppleBaseAgentOption[] AppleBaseAgentHardwareOptions = new AppleBaseAgentOption[] 
    { 
			new AppleBaseAgentOption("Bluetooth", true), 
			new AppleBaseAgentOption("CPUs", true),
			new AppleBaseAgentOption("FireWire", true), 
			new AppleBaseAgentOption("Keyboard", true), 
			new AppleBaseAgentOption("Monitors", true), 
			new AppleBaseAgentOption("Network", true), 
			new AppleBaseAgentOption("PCI", true), 
			new AppleBaseAgentOption("System", true), 
			new AppleBaseAgentOption("USB", true), 
			new AppleBaseAgentOption("Volumes", true),
      new AppleBaseAgentOption("Battery", true) 
    };
		  
    
    /// <summary>
    /// Names with spaces are encoded for XML: "Fonts" stays as it is, but "Multimedia Files" is
    /// stored as Multimedia_x0020_Files.
    /// </summary>
    public AppleBaseAgentOption[] AppleBaseAgentSoftwareOptions = new AppleBaseAgentOption[] 
    { 
			new AppleBaseAgentOption("Applications", true), 
			new AppleBaseAgentOption("Drivers and Plug-ins", true),
			new AppleBaseAgentOption("Fonts", true), 
			new AppleBaseAgentOption("Multimedia Files", true), 
			new AppleBaseAgentOption("Scan Extensions", true) 
    };
    #endregion

    #region Public Member Functions
    public bool ScanToServer
    {
      get { return this._scanToServer; }
      set { this._scanToServer = value; }
    }

    public bool ScanToFile
    {
      get { return this._scanToFile; }
      set { this._scanToFile = value; }
    }

    public string ScanFileURL
    {
      get { return this._scanFileURL; }
      set { this._scanFileURL = value; }
    }

    public bool ForceSoftwareScan
    {
      get { return this._forceSoftwareScan; }
      set { this._forceSoftwareScan = value; }
    }

    public bool ScanOnlyApplicationsFolder
    {
      get { return this._scanOnlyApplicationsFolder; }
      set { this._scanOnlyApplicationsFolder = value; }
    }
    #endregion

    #region Public Constructors
    public MacAppleBaseAgentDataObject()
    {
      this.tagName = "MacAppleBaseAgent";

      // Only ScanToServer is set here; the other flags start false and ScanFileURL starts null.
      this.ScanToServer = true;
      this.SchedulerItem = new LocalSchedulerListItem("", "");
      this.SchedulerItem.FrequencyEnabled = true;
      this.SchedulerItem.FrequencyValue = 1; // this is an int and will be converted by the local scheduler dialog
      this.SchedulerItem.FrequencyType = LocalSchedulerCommandForm.FrequencyTypeEnum.Daily;

      this.SchedulerItem.Command = "/Library/Application\\ Support/CyviVia/bin/ldiscan";

      this.IPCheck = true;
    }

    #endregion 

    #region Public Member Functions
    public override bool OnOk(XmlDocument settings)
    {
      bool bRetVal = false;

      // exit if we cannot find this node
      if (!InitXmlDoc(settings))
      {
        return (false);
      }

      try
      {
        this.AppendAttribute("ScanToServer", this.ScanToServer.ToString());
        this.AppendAttribute("ScanToFile", this.ScanToFile.ToString());
        // ScanFileURL is written even when ScanToFile is false, so its value survives a round
        // trip.
        this.AppendAttribute("ScanFileURL", this.ScanFileURL);
        this.AppendAttribute("ForceSoftwareScan", this.ForceSoftwareScan.ToString());
        this.AppendAttribute("ScanOnlyApplicationsFolder", ScanOnlyApplicationsFolder.ToString());
        for (int i = 0; i < AppleBaseAgentHardwareOptions.Length; ++i)
        {
          // EncodeName turns names such as "Drivers and Plug-ins" into valid attribute names;
          // OnLoad must encode them the same way to find them.
          this.AppendAttribute(XmlConvert.EncodeName(AppleBaseAgentHardwareOptions[i].Name), AppleBaseAgentHardwareOptions[i].Value.ToString());
        }
        for (int i = 0; i < AppleBaseAgentSoftwareOptions.Length; ++i)
        {
          this.AppendAttribute(XmlConvert.EncodeName(AppleBaseAgentSoftwareOptions[i].Name), AppleBaseAgentSoftwareOptions[i].Value.ToString());
        }
        // Schedule attributes follow the options and must come before FinalizeXmlDoc.
        this.WriteScheduleItems();
        this.FinalizeXmlDoc();
        bRetVal = true;
      }
      catch (Exception)
      {
        bRetVal = false;
      }

      return (bRetVal);
    }


    public override bool OnLoad(System.Xml.XmlDocument settings)
    {
      bool bRetVal = false;
      try
      {
        // get this object's node in the config file.
        XmlNodeList offsite = settings.GetElementsByTagName(this.tagName);
        foreach (XmlNode node in offsite)
        {
          int i;
          XmlAttributeCollection offsiteAttributes = node.Attributes;

          XmlNode tempNode = offsiteAttributes.GetNamedItem("ScanToServer");
          if (tempNode != null)
          {
            // Only the exact string False turns a flag off; anything else, including "false" or an
            // empty value, turns it on.
            this.ScanToServer = ("False" == tempNode.Value) ? false : true;
          }
          tempNode = offsiteAttributes.GetNamedItem("ScanToFile");
          if (tempNode != null)
          {
            this.ScanToFile = ("False" == tempNode.Value) ? false : true;
          }
          tempNode = offsiteAttributes.GetNamedItem("ScanFileURL");
          if (tempNode != null)
          {
            this.ScanFileURL = tempNode.Value;
          }
          // Only categories named in the arrays are looked up; unknown attributes are ignored, and
          // missing ones keep their current value.
          for (i = 0; i < AppleBaseAgentHardwareOptions.Length; ++i)
          {
            tempNode = offsiteAttributes.GetNamedItem(XmlConvert.EncodeName(AppleBaseAgentHardwareOptions[i].Name));
            if (tempNode != null)
            {
              // Assigning through the array index updates the stored struct; copying the element
              // to a local first would change only the copy.
              AppleBaseAgentHardwareOptions[i].Value = ("False" == tempNode.Value) ? false : true;
            }
          }
          for (i = 0; i < AppleBaseAgentSoftwareOptions.Length; ++i)
          {
            tempNode = offsiteAttributes.GetNamedItem(XmlConvert.EncodeName(AppleBaseAgentSoftwareOptions[i].Name));
            if (tempNode != null)
            {
              AppleBaseAgentSoftwareOptions[i].Value = ("False" == tempNode.Value) ? false : true;
            }
          }
          tempNode = offsiteAttributes.GetNamedItem("ForceSoftwareScan");
          if (tempNode != null)
          {
            this.ForceSoftwareScan = ("False" == tempNode.Value) ? false : true;
          }
          tempNode = offsiteAttributes.GetNamedItem("ScanOnlyApplicationsFolder");
          if (tempNode != null)
          {
            this.ScanOnlyApplicationsFolder = ("False" == tempNode.Value) ? false : true;
          }
          
          // Schedule attributes are read from the same element, after the options.
          this.ReadScheduleItems(offsiteAttributes);
        }
        bRetVal = true;
      }
      catch (Exception)
      {
        bRetVal = false;
      }

      return (bRetVal);
    }
    #endregion

    #region Public Structs
    /// <summary>
    /// Name doubles as the XML attribute name after encoding, and Value is the category's on or off
    /// state.
    /// </summary>
    public struct AppleBaseAgentOption
    {
      public string Name;
      public bool Value;

      public AppleBaseAgentOption(string newName, bool newValue)
      {
        this.Name = newName;
        this.Value = newValue;
      }
    }
    #endregion
  }
}
