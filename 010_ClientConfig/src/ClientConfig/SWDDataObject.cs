/*
 * Keeps two software distribution client settings, a virtual applications folder path and an LDAP
 * group enumeration flag, and moves them between the settings XML and the installer package. OnOk
 * writes them as attributes of the SWD element, OnLoad reads them back, and BuildMsi writes them
 * as registry values when an installer API is present. The flag is stored inverted on every path,
 * so true is always written as "0" under a "Disable" name.
 */
using System;
using System.Xml;

namespace ClientConfig
{
	/// <summary>
	/// Summary description for SWDDataObject.
	/// </summary>
	public class SWDDataObject:ClientConfigDataObject
	{
		private string _virtualAppsPath = @"%programfiles%\CyviVia\VirtualApplications";
		private bool _enableLDAPGroup = true;

		public SWDDataObject()
		{
			tagName = "SWD";
		}

		public string VirtualAppsPath
		{
			get
			{
				return _virtualAppsPath;
			}
			set
			{
				this._virtualAppsPath = value;
			}
		}

		public bool EnableLDAPGroup
		{
			get
			{
				return _enableLDAPGroup;
			}
			set
			{
				this._enableLDAPGroup = value;
			}
		}

		//
		//	Save the DataObject's info to the settings XmlDocument
		//
		public override bool OnOk(XmlDocument settings)
		{
			bool bRet = false;

			if (!InitXmlDoc(settings))
				return false;
			try
			{ 					 
				AppendAttribute("VirtualAppsPath",VirtualAppsPath);
				// The attribute is a disable flag, so the bool is inverted: EnableLDAPGroup true
				// is written as "0" and false as "1".
				AppendAttribute("DisableLdapGroupEnumeration",(EnableLDAPGroup)?"0":"1");
				FinalizeXmlDoc();	
				bRet = true;
			}
			catch (Exception)
			{
				bRet = false;
			} 
			return bRet;
		}

		public override bool OnLoad(XmlDocument settings)
		{
			bool bRet = false;
			try
			{
				// Every element with this tag is read in turn, so the last one wins, and a missing
				// attribute leaves the current value in place.
				XmlNodeList nl = settings.GetElementsByTagName(tagName);
				foreach( XmlNode node in nl )
				{		
					XmlAttributeCollection attrs = node.Attributes;
					XmlNode nv = attrs.GetNamedItem("VirtualAppsPath");
					if (nv != null)
					{
						VirtualAppsPath = nv.Value.ToString();
					}
					nv = attrs.GetNamedItem("DisableLdapGroupEnumeration");
					if (nv != null)
					{
						// Only the exact text "0" counts as enabled; "1", "false" or any other
						// text turns enumeration off.
						EnableLDAPGroup = (nv.Value.ToString() == "0");
					}
				}
				bRet = true;
			}
			catch (Exception)
			{
				bRet = false;
			}
			return bRet;
		}
		//
		//	If msiApi is not null, then build the Msi.
		//
		public override bool BuildMsi()
		{
			bool bRet = false;
			try
			{
				// With no installer API nothing is written, yet the method still returns true.
				if (Pm.msiApi != null)
				{
					String registryBase = "SOFTWARE\\CyviVia\\ManagementSuite\\WinClient";
					// Set the virtual app path
					Pm.msiApi.AddExpandableRegistryValue(registryBase + "\\SoftwareDistribution\\VirtualApplications", "Location", VirtualAppsPath, CyviVia.ManagementSuite.SimpleMsi.OSType.Nt);
					// Set the ldap group filtering flag
					Pm.msiApi.AddRegistryValue(registryBase, "DisableLdapGroupEnumeration", EnableLDAPGroup?0:1, CyviVia.ManagementSuite.SimpleMsi.OSType.Nt);
				}				
				bRet = true;
			}
			catch (Exception)
			{
				bRet = false;
			}
			return bRet;
		}
	}
}
