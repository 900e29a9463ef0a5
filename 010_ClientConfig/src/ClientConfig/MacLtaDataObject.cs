/*
 * Holds the Mac LTA install choice and a table of file names with add flags. OnOk saves only the
 * InstallLTA flag, as an INSTALLLTA attribute on an LTAFiles child of the object's element, and
 * OnLoad reads it back from that child. The file table is filled and cleared through AddLTAFile
 * and ClearLtaList and is not written to the XML.
 */
using System;
using System.Collections;
using System.Xml;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;
using PanelManager;

namespace ClientConfig
{
  /// <summary>
  /// Summary description for ClientConfigMacLTA.
  /// This class handles the data movment between the panel and the dialog
  /// </summary>
  public class MacLtaDataObject : ClientConfigDataObject
  {
    #region Private Member Functions
    private string _path;
    private Hashtable _ltaFiles = new Hashtable();
    private bool _installLTA;
    #endregion

    #region Public Member Functions
    public string Path
    {
      get { return _path; }
      set { _path = value; }
    }

    public Hashtable LTAFiles
    {
      get { return this._ltaFiles; }
    }
    #endregion

    #region Public Constructors
    public MacLtaDataObject()
    {
      this.tagName = "MacLta";
      this._installLTA = false;
    }

    public bool InstallLTA
    {
      get { return this._installLTA; }
      set { this._installLTA = value; }
    }
    #endregion

    #region Public Member Functions
    public void ClearLtaList()
    {
      _ltaFiles.Clear();
    }

    public bool AddLTAFile(string fileName, bool addFile)
    {
      bool bRetVal = false;
      try
      {
        // A repeated name overwrites its flag instead of adding a second entry; a null name makes
        // the Hashtable throw, and the method returns false.
        if (this._ltaFiles.Contains(fileName))
        {
          this._ltaFiles[fileName] = addFile;
        }
        else
        {
          this._ltaFiles.Add(fileName, addFile);
        }
        bRetVal = true;
      }
      catch (Exception)
      {
      }

      return (bRetVal);
    }

    public override bool OnOk(XmlDocument settings)
    {
      bool bRetVal = false;
      if (!this.InitXmlDoc(settings))
      {
        return (false);
      }
      try
      {
        // INSTALLLTA goes on the LTAFiles child because it is appended between CreateChild and
        // AppendChild.
        this.CreateChild("LTAFiles");


        string name = String.Format("INSTALLLTA");
        // bool.ToString writes True or False, which matches the exact True test in OnLoad.
        this.AppendAttribute(name, this._installLTA.ToString());
        this.AppendChild();

        this.FinalizeXmlDoc();
        bRetVal = true;
      }
      catch (Exception)
      {
        bRetVal = false;
      }
      return (bRetVal);
    }


    public override bool OnLoad(XmlDocument settings)
    {
      bool bRetVal = false;
      try
      {
        // get this object's node in the config file.
        XmlNodeList offsite = settings.GetElementsByTagName(tagName);
        foreach (XmlNode node in offsite)
        {

          // If no LTAFiles child exists, the flag keeps its current value.
          for (int i = 0; i < node.ChildNodes.Count; i++)
          {
            if (node.ChildNodes[i].Name.Equals("LTAFiles"))
            {
              XmlNode node2 = node.ChildNodes[i];
              XmlAttributeCollection coll = node2.Attributes;
              // Every attribute on LTAFiles sets the flag whatever its name, so the last one wins;
              // only the exact string True means install.
              foreach (XmlNode node3 in coll)
              {
                node2 = node3;
                if (node2 != null)
                {
                  if (node2.Value == "True")
                  {
                    this._installLTA = true;
                  }
                  else
                  {
                    this._installLTA = false;
                  }
                }
              }
            }
          }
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
