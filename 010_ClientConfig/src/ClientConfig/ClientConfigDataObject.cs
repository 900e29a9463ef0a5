/*
 * The base of the agent configuration's data objects. Each one owns one element of the panel
 * manager's settings document (tagName): OnLoad reads it, OnOk writes it anew (InitXmlDoc drops the
 * old element and starts a new one, AppendAttribute/CreateChild/AppendChild fill it, FinalizeXmlDoc
 * adds it to the root), BuildMsi adds its values to the agent's MSI through Pm.msiApi, and
 * SetDefaultValues gives a new configuration its defaults. The licence questions are those of the
 * configuration pages.
 */
using System;
using System.Diagnostics;
using System.Data;
using System.Xml;
using CyviVia.ManagementSuite.Data;

namespace ClientConfig
{
	public class ClientConfigDataObject
	{
		private XmlDocument _settings;
		private XmlNode _tag;
		private XmlNode _parent;
		private string _tagName = "";
		private ClientCfgPanelManager _pm;
		private OSType _osType = OSType.Windows;
		private ComponentType _component = ComponentType.None;

		/// <summary>The component of the page that fills this object.</summary>
		public ComponentType Component
		{
			get { return _component; }
			set { _component = value; }
		}

		/// <summary>The element of the settings document this object reads and writes.</summary>
		public string tagName
		{
			get { return _tagName; }
			set { _tagName = value; }
		}

		/// <summary>The panel manager this object belongs to (its MSI, cab and other objects).</summary>
		public ClientCfgPanelManager Pm
		{
			get { return _pm; }
			set { _pm = value; }
		}

		/// <summary>The OS family of the configuration, given before SetDefaultValues.</summary>
		public OSType osType
		{
			get { return _osType; }
			set { _osType = value; }
		}

		/// <summary>The attribute of tagName that holds the idn of a referenced record.</summary>
		public string IDAttributeName = "";

		/// <summary>The exported record type that IDAttributeName refers to (none here).</summary>
		public virtual Type ExportableType
		{
			get { return null; }
		}

		public virtual bool OnLoad(XmlDocument settings)
		{
			return true;
		}

		public virtual bool OnOk(XmlDocument settings)
		{
			return true;
		}

		public virtual bool BuildMsi()
		{
			return true;
		}

		public virtual void SetDefaultValues()
		{
		}

		/// <summary>
		/// Removes every element named tagName from the root and starts a new one; false when the
		/// document has no root.
		/// </summary>
		public bool InitXmlDoc(XmlDocument settings)
		{
			try
			{
				_settings = settings;
				XmlNode root = settings.DocumentElement;
				XmlNodeList list = settings.GetElementsByTagName(_tagName);
				for (int i = list.Count - 1; i >= 0; i--)
					list[i].ParentNode.RemoveChild(list[i]);
				_tag = settings.CreateNode(XmlNodeType.Element, _tagName, "");
				_parent = null;
				return root != null;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception loading xml " + ex.Message);
				_tag = null;
				return false;
			}
		}

		/// <summary>Starts a child element; attributes go on it until AppendChild.</summary>
		public void CreateChild(string name)
		{
			_parent = _tag;
			_tag = _settings.CreateNode(XmlNodeType.Element, name, "");
		}

		public void AppendChild()
		{
			_parent.AppendChild(_tag);
			_tag = _parent;
		}

		public void AppendAttribute(string name, string value)
		{
			if (_tag == null)
				return;
			XmlAttribute attr = _settings.CreateAttribute(name);
			attr.Value = value;
			_tag.Attributes.Append(attr);
		}

		public void FinalizeXmlDoc()
		{
			if (_tag != null)
				_settings.DocumentElement.AppendChild(_tag);
		}

		/// <summary>
		/// The Guid of an agent behavior that older settings name by its row id; a Guid (or anything
		/// that is not a row id) stays as it is.
		/// </summary>
		public static string ConvertIDToGuid(string id)
		{
			int idn;
			if (!Int32.TryParse(id, out idn))
				return id;
			DataRow row = DB.db.ExecuteRowP("SELECT Guid FROM AgentBehavior WHERE AgentBehavior_Idn = ?", idn);
			return RowHelper.GetString(row, "Guid", id);
		}

		public bool IsLicenseRestricted() { return ClientConfigPanelObject.IsLicenseRestricted(); }
		public bool IsLicenseRcInvOnly() { return ClientConfigPanelObject.IsLicenseRcInvOnly(); }
		public bool IsLicenseRcInvSwdOnly() { return ClientConfigPanelObject.IsLicenseRcInvSwdOnly(); }
		public bool IsSpywareLicensed() { return ClientConfigPanelObject.IsSpywareLicensed(); }
		public bool IsWindowsFirewallLicensed() { return ClientConfigPanelObject.IsWindowsFirewallLicensed(); }
		public bool IsLicensePatchOnly() { return ClientConfigPanelObject.IsLicensePatchOnly(); }
		public bool IsLicenseInventoryOnly() { return ClientConfigPanelObject.IsLicenseInventoryOnly(); }
		public bool IsLicenseRCOnly() { return ClientConfigPanelObject.IsLicenseRCOnly(); }
		public bool IsTrustedAgentLicensed() { return ClientConfigPanelObject.IsTrustedAgentLicensed(); }
		public bool IsAntivirusLicensed() { return ClientConfigPanelObject.IsAntivirusLicensed(); }
		public bool IsHIPSLicensed() { return ClientConfigPanelObject.IsHIPSLicensed(); }
		public bool IsCyviViaFirewallLicensed() { return ClientConfigPanelObject.IsCyviViaFirewallLicensed(); }
		public bool IsDeviceControlLicensed() { return ClientConfigPanelObject.IsDeviceControlLicensed(); }
		public bool IsPowerManagementLicensed() { return ClientConfigPanelObject.IsPowerManagementLicensed(); }
		public bool IsHardwarePasswordManagerLicensed() { return ClientConfigPanelObject.IsHardwarePasswordManagerLicensed(); }
		public bool IsSecurityManagementLicensed() { return ClientConfigPanelObject.IsSecurityManagementLicensed(); }
		public bool IsSecuritySuiteLicensed() { return ClientConfigPanelObject.IsSecuritySuiteLicensed(); }
	}
}
