/*
 * Keeps the agent authentication settings: a location string, a core name and a list of
 * certificate names. OnLoad reads them from the settings XML element named by tagName, and OnOk
 * writes them back in the same shape, with the certificates as CERT0, CERT1 and so on, on a
 * Certificates child. BuildMsi turns the location and core name into installer registry values.
 * ResetCertList replaces the list with the core's trusted certificates, so a later OnOk saves
 * those keys.
 */
using System;
using System.Collections;
using System.Xml;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;

using PanelManager;
using CyviVia.ManagementSuite.WinConsole;

namespace ClientConfig
{
	/// <summary>
	/// Summary description for ClientConfigCba.
	/// This class handles the information passed between the Client Config Panel and the Client Config Core
	/// </summary>
	public class CbaDataObject : ClientConfigDataObject
	{
		#region Private Member Functions
		private ArrayList _certificates;
		private string _location;
		private string _coreName;
		#endregion
		
		#region Cba Constructors
		public CbaDataObject()	
		{
			this._location = "";
			// Defaults to the database's core name, so a new object saves a usable CoreName even
			// before OnLoad runs.
			this._coreName = CyviViaDatabase.Get().CoreName;
			this._certificates = new ArrayList();
			this.tagName = "Agent_AuthenticationSettings";
		}
		#endregion
		#region Public Member Functions
		public ArrayList Certificates
		{
			get { return this._certificates; }
			set { this._certificates = value; }
		}
		public string Location
		{
			get { return this._location; }
			set { this._location = value; }
		}
		public string CoreName
		{
			get { return this._coreName; }
			set { this._coreName = value; }
		}

		public override bool OnOk(XmlDocument settings)
		{
			bool bRetVal = false;
			try
			{
				// InitXmlDoc must succeed before any AppendAttribute or CreateChild call; when it
				// fails, nothing is written and false is returned.
				if (!InitXmlDoc(settings))
				{
					return (false);
				}
				
				// create the top nodes
				this.AppendAttribute("Path", this._location);

				// An empty core name is replaced by the database's core name in the XML only; the
				// field itself stays empty.
				if (this._coreName == "")
				{
					this.AppendAttribute("CoreName", CyviViaDatabase.Get().CoreName);
				}
				else
				{
					this.AppendAttribute("CoreName", this._coreName);
				}

				// Attributes appended between CreateChild and AppendChild go on the Certificates
				// child, which OnLoad reads back. Names are numbered from zero in list order, so
				// three entries give CERT0, CERT1 and CERT2.
				this.CreateChild("Certificates");
				int iIndex = 0;
				foreach(object cert in this._certificates)
				{
					string certString = string.Format("CERT{0}",iIndex);
					this.AppendAttribute(certString, cert.ToString());
					iIndex ++;
				}
				this.AppendChild();
				this.FinalizeXmlDoc();
				bRetVal = true; 
			}
			catch (Exception )
			{
				bRetVal = false;
			}

			return (bRetVal);
		}

		public void ResetCertList()
		{
			this._certificates.Clear();
			GetCoreInfo gci = new GetCoreInfo();
			ArrayList certList = new ArrayList();
			gci.GetTrustedCertificateList(certList);
			// Only each item's KEY is kept, so the list holds plain strings afterwards, which OnOk
			// writes through ToString.
			foreach(CheckedListBoxItem item in certList)
			{
				this._certificates.Add(item.KEY);
			}
		}

		public override bool OnLoad(XmlDocument settings)
		{
			bool bRetVal = false;
			// Cleared before the try so a failed load leaves no stale certificates. If several
			// elements match tagName, all their certificates are appended, and the last Path and
			// CoreName win.
			this._certificates.Clear();
			try
			{
				// get this object's node in the config file.
				XmlNodeList offsite = settings.GetElementsByTagName(this.tagName);
				foreach(XmlNode node in offsite)
				{

					XmlAttributeCollection offsiteAttributes = node.Attributes;
					
					XmlNode tempNode = offsiteAttributes.GetNamedItem("Path");
 					if (tempNode != null)
					{
						this._location = tempNode.Value;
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

							// Every attribute on the Certificates child is taken in document
							// order, whatever its name, so the CERTn numbering is not checked on
							// load.
							foreach (XmlNode node3 in coll)
							{
								node2 = node3;
							
								if (node2 != null)
								{
									this._certificates.Add(node2.Value);
								}
							}
						}
					}
				} 
				bRetVal = true; 
			}
			catch (Exception )
			{
				bRetVal = false;
			}

			return (bRetVal);
		}

		public override bool BuildMsi()
		{
			bool bRetVal = false;
			try 
			{
				// Without an installer API, nothing is added and false is returned.
				if (Pm.msiApi == null)
				{
					return (false);
				}

				Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\Inventory", "ComputerLocation", this._location);
				Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\LDWM", "CoreServer", this._coreName);
				// The bracketed names are Windows Installer properties resolved at install time.
				// cacls with /e /g edits the Data folder's ACL, granting the users group change
				// access rather than replacing the existing entries.
				Pm.msiApi.RunApplication("cacls.exe", "\"[LDCLIENT]\\Data\" /e /g \"[USERS_GROUP_NAME]\":C", CyviVia.ManagementSuite.SimpleMsi.OSType.WinNT, CyviVia.ManagementSuite.SimpleMsi.RunType.Now, true);
				Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\LDWM\\Alert Mappings", "Protocol not installed", "[CBA_PROTOCOL_NOT_INSTALLED]");
				Pm.msiApi.AddRegistryValue("SOFTWARE\\CyviVia\\ManagementSuite\\WinClient", "Configuration Name", Pm.Name);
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
