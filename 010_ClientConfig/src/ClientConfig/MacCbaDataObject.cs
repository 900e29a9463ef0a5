/*
 * Keeps the Mac authentication settings: a path, a core name and a table of certificate names,
 * each with a selected flag. OnLoad reads them from the object's element, and OnOk writes them
 * back, listing only the selected certificates on a Certificates child. ResetCertList fills the
 * table from the core's trusted certificates, with every entry selected.
 */
using System;
using System.Collections;
using System.Xml;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;
using PanelManager;
using CyviVia.ManagementSuite.Data;

namespace ClientConfig
{
  /// <summary>
  /// Summary description for ClientConfigCba.
  /// This class handles the information passed between the Client Config Panel and the Client Config Core
  /// Mac Version
  /// </summary>
  public class MacCbaDataObject : ClientConfigDataObject
  {
    #region Private Member Functions
    private string _path;
    private Hashtable _certHash = new Hashtable();
    private string _coreName;
    #endregion

    #region Cba Constructors
    public MacCbaDataObject()
    {
      this.tagName = "MacCba";
      // Defaults are set at construction, so a new object already has an empty path and a core
      // name.
      SetDefaultValues();
    }

    public override void SetDefaultValues()
    {
      _path = string.Empty;
      try
      {
        // If the FQDN lookup throws, the database core name is used instead.
        _coreName = EClientConfig.GetCoreFQDN();
      }
      catch (Exception)
      {
        _coreName = DB.db.CoreName;
      }
    }

    #endregion

    #region Public Member Functions
    public string Path
    {
      get { return this._path; }
      set { this._path = value; }
    }

    public string CoreName
    {
      get { return this._coreName; }
      set { this._coreName = value; }
    }

    public Hashtable certs
    {
      get { return this._certHash; }
    }

    public override bool OnOk(XmlDocument settings)
    {
      bool bRetVal = false;
      if (!InitXmlDoc(settings))
      {
        return (false);
      }
      try
      {
        // create the top nodes
        this.AppendAttribute("Path", this._path);

        // An empty core name is saved as the database's core name, while the field keeps its empty
        // value.
        if (this._coreName == "")
        {
          this.AppendAttribute("CoreName", CyviViaDatabase.Get().CoreName);
        }
        else
        {
          this.AppendAttribute("CoreName", this._coreName);
        }
        this.CreateChild("Certificates");
        int iIndex = 0;
        // Only entries flagged true are written, numbered without gaps: with A true, B false and C
        // true, the output is two attributes, CERT0 and CERT1. Hashtable key order is not defined,
        // so which certificate gets which number can change between saves.
        foreach (string key in this._certHash.Keys)
        {
          if ((bool)_certHash[key] == true)
          {
            string certString = string.Format("CERT{0}", iIndex);
            this.AppendAttribute(certString, key);
            iIndex++;
          }
        }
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
        // Cleared first so only certificates in the XML remain, and every loaded certificate is
        // marked selected.
        ClearCertificateList();
        // get this object's node in the config file.
        XmlNodeList offsite = settings.GetElementsByTagName(this.tagName);
        foreach (XmlNode node in offsite)
        {

          XmlAttributeCollection offsiteAttributes = node.Attributes;

          XmlNode tempNode = offsiteAttributes.GetNamedItem("Path");
          if (tempNode != null)
          {
            this._path = tempNode.Value;
          }
          tempNode = offsiteAttributes.GetNamedItem("CoreName");
          if (tempNode != null)
          {
            this._coreName = tempNode.Value;
          }
          for (int i = 0; i < node.ChildNodes.Count; i++)
          {
            if (node.ChildNodes[i].Name.Equals("Certificates"))
            {
              XmlNode node2 = node.ChildNodes[i];
              XmlAttributeCollection coll = node2.Attributes;

              // All attributes of the Certificates child are taken, whatever their names.
              foreach (XmlNode node3 in coll)
              {
                node2 = node3;
                if (node2 != null)
                {
                  AddCertificate(node2.Value, true);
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

    public void ClearCertificateList()
    {
      this._certHash.Clear();
    }

    public bool AddCertificate(string certName, bool addCert)
    {
      bool bRetVal = false;
      try
      {
        // An existing name gets its flag replaced, so duplicates never appear; a null name throws
        // inside, and the method returns false.
        if (this._certHash.Contains(certName))
        {
          this._certHash[certName] = addCert;
        }
        else
        {
          this._certHash.Add(certName, addCert);
        }
        bRetVal = true;
      }
      catch (Exception)
      {
      }

      return (bRetVal);
    }

    public void ResetCertList()
    {
      this.ClearCertificateList();
      GetCoreInfo gci = new GetCoreInfo();
      ArrayList certList = new ArrayList();
      gci.GetTrustedCertificateList(certList);
      // Each item's KEY becomes a selected entry; any entry not in the trusted list is gone after
      // this.
      foreach (CheckedListBoxItem item in certList)
      {
        this.AddCertificate(item.KEY, true);
      }
    }
    #endregion
  }
}
