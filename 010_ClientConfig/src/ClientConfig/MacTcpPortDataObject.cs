/*
 * Holds the Mac TCP port setting together with a local scheduler entry. The constructor supplies
 * the defaults. OnOk writes the port attribute and then the schedule items onto the object's
 * element, and OnLoad reads them back the same way through the base schedule helpers.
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
  /// Summary description for ClientConfigMacTcp.
  /// This class handles the data movement between the panel and the dialog.
  /// </summary>
  public class MacTcpPortDataObject : ScheduleDataObject
  {
    #region Private 
    private int _port;
    #endregion

    #region Public Member Functions
    public int Port
    {
      get { return this._port; }
      set { this._port = value; }
    }
    #endregion

    #region Public Constructors
    public MacTcpPortDataObject()
    {
      this.tagName = "MacTcpPort";
      // Default port, plus an hourly schedule with value 4 that runs ldapm -r; the backslash keeps
      // the space in the path escaped for the shell.
      this._port = 12176;
      this.SchedulerItem = new LocalSchedulerListItem("", "");
      this.SchedulerItem.FrequencyEnabled = true;
      this.SchedulerItem.FrequencyValue = 4; // this is an int and will be converted by the local scheduler dialog
      // IPCheck is off for this entry, unlike the Mac inventory scan entry.
      this.IPCheck = false;

      this.SchedulerItem.FrequencyType = LocalSchedulerCommandForm.FrequencyTypeEnum.Hourly;
      this.SchedulerItem.Command = "/Library/Application\\ Support/CyviVia/bin/ldapm -r";
    }
    #endregion 

    #region Public Functions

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
        this.AppendAttribute("port", _port.ToString());
        // Schedule items are written after the port and before FinalizeXmlDoc, so they land on the
        // same element.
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

          XmlAttributeCollection offsiteAttributes = node.Attributes;

          XmlNode tempNode = offsiteAttributes.GetNamedItem("port");
          if (tempNode != null)
          {
            // A non-numeric port throws, so OnLoad returns false and the schedule on that element
            // is not read.
            _port = Convert.ToInt32(tempNode.Value);
          }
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
  }
}
