/*
 * Serves as the base for client configuration panels: it turns the panel's controls on or off
 * depending on whether the panel manager reports its component active, and it builds one XML
 * element in the manager's shared settings document. The XML methods keep a cursor in fields.
 * InitXmlDoc deletes old elements with the panel's tag name and starts a fresh detached element.
 * AppendAttribute writes to the current element, CreateChild and AppendChild step one level down
 * and back, and FinalizeXmlDoc attaches the result to the document root. Static helpers answer
 * license questions through one cached LicenseManager and fall back to fixed answers when a lookup
 * throws.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.WinConsole;

namespace ClientConfig
{
	using PanelManager = CyviVia.ManagementSuite.PanelObjectInterface.PanelManager;
	public class ClientConfigPanelObject : PanelObject
	{
		/// <summary>
		/// Shared settings document taken from the panel manager in InitXmlDoc; every later XML
		/// method writes into it.
		/// </summary>
		private XmlDocument settings;
		private XmlNodeList list;
		private XmlNode root;
		/// <summary>
		/// Element currently receiving attributes; it is null after a failed InitXmlDoc, which
		/// makes AppendAttribute and FinalizeXmlDoc do nothing.
		/// </summary>
		private XmlNode tag;
		/// <summary>
		/// Holds the outer element while CreateChild has a child open; because it holds one value,
		/// only one nested level can be open at a time.
		/// </summary>
		private XmlNode parent;
		/// <summary>
		/// Used both to delete old elements and to name the new one, so it must be set before
		/// InitXmlDoc.
		/// </summary>
		private string xmlTagName;
		private ComponentType _component;
		/// <summary>
		/// Shared by all panels and created on first use.
		/// </summary>
		private static LicenseManager _licenseManager;

		public ClientConfigPanelObject()
		{
			xmlTagName = "";
			_component = ComponentType.None;
		}

		public string tagName
		{
			get
			{
				return xmlTagName;
			}
			set
			{
				xmlTagName = value;
			}
		}

		public ComponentType component
		{
			get
			{
				return _component;
			}
			set
			{
				_component = value;
			}
		}

		public override void ShowPanel()
		{
			// Without a panel manager the controls keep their current state, but the panel is
			// still shown.
			if (base.PanelManager != null)
			{
				// The manager must be a ClientCfgPanelManager, or this cast throws.
				if (((ClientCfgPanelManager)base.PanelManager).IsComponentActive(_component))
					EnableControls();
				else
					DisableControls();
			}
			base.Show();
		}

		public virtual bool ValidatePanel(out string errorMsg)
		{
			errorMsg = "";
			return true;
		}

		public virtual void EnableControls()
		{
			if (ShouldEnableControl())
			{
				// Only direct children are set; in Windows Forms, nested controls follow their
				// container's Enabled state.
				foreach (Control control in base.Controls)
				{
					control.Enabled = true;
				}
			}
		}

		public virtual void DisableControls()
		{
			foreach (Control control in base.Controls)
			{
				control.Enabled = false;
			}
		}

		public bool InitXmlDoc(PanelManager pm)
		{
			bool bSuccess = false;
			if (pm != null)
			{
				try
				{
					settings = ((ClientCfgPanelManager)pm).settings;
					list = settings.GetElementsByTagName(xmlTagName);
					root = settings.DocumentElement;
					// Walks backward because the list from GetElementsByTagName is live and
					// shrinks as nodes are removed; with two matches it removes index 1 and then
					// index 0.
					for (int i = list.Count - 1; i >= 0; i--)
					{
						// RemoveChild accepts only direct children of the root, so a matching
						// element nested deeper throws and ends in the catch below.
						root.RemoveChild(list[i]);
					}
					// The new element stays detached until FinalizeXmlDoc appends it to the root.
					tag = settings.CreateNode(XmlNodeType.Element, xmlTagName, "");
					bSuccess = true;
				}
				catch (Exception ex)
				{
					Trace.WriteLine("Exception loading xml " + ex.Message);
					tag = null;
					bSuccess = false;
				}
			}
			return bSuccess;
		}

		public void CreateChild(string name)
		{
			// Opens one nested level: the current element is saved and the new element becomes the
			// target of AppendAttribute.
			parent = tag;
			tag = settings.CreateNode(XmlNodeType.Element, name, "");
		}

		public void AppendChild()
		{
			try
			{
				// Attaches the open child and makes the saved outer element current again, so
				// attributes added after this go on the outer element.
				parent.AppendChild(tag);
				tag = parent;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception adding child tag to parent " + ex.Message);
			}
		}

		public void AppendAttribute(string Name, string Value)
		{
			try
			{
				if (tag != null)
				{
					XmlAttribute attr = settings.CreateAttribute(Name);
					attr.Value = Value;
					tag.Attributes.Append(attr);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception adding attribute to tag " + ex.Message);
			}
		}

		public void FinalizeXmlDoc()
		{
			if (tag != null)
			{
				try
				{
					root.AppendChild(tag);
				}
				catch (Exception ex)
				{
					Trace.WriteLine("Exception adding child to root " + ex.Message);
				}
			}
		}

		private static LicenseManager GetLicenseManager()
		{
			// Built once with Global.CoreServerName and kept for the life of the process.
			if (_licenseManager == null)
				_licenseManager = new LicenseManager(Global.CoreServerName);
			return _licenseManager;
		}

		private static bool IsRestriction(string restriction)
		{
			try
			{
				return GetLicenseManager().Restrictions == restriction;
			}
			catch
			{
				// A failed lookup counts as no restriction.
				return false;
			}
		}

		private static bool IsDbLicenseAuthorized(string name)
		{
			try
			{
				LicenseManager manager = GetLicenseManager();
				// Database licenses are checked against the database DLL version; product licenses
				// below are checked against the product version.
				License license = manager.GetLicense(name, manager.CurrentDatabaseDLLVersion);
				return license.IsAuthorized;
			}
			catch
			{
				// If the lookup throws, the feature is reported as authorized.
				return true;
			}
		}

		private static bool IsProductLicenseAuthorized(string name)
		{
			try
			{
				LicenseManager manager = GetLicenseManager();
				License license = manager.GetLicense(name, manager.CurrentProductVersion);
				return license.IsAuthorized;
			}
			catch
			{
				return true;
			}
		}

		public static bool IsLicenseRestricted()
		{
			try
			{
				string restrictions = GetLicenseManager().Restrictions;
				// True for any of these five restriction values; any other value gives false.
				return restrictions == "INVENTORY_ONLY" || restrictions == "PATCH_ONLY" || restrictions == "REMOTECONTROL_ONLY"
					|| restrictions == "RC_INV_ONLY" || restrictions == "RC_INV_SWD_ONLY";
			}
			catch
			{
				return false;
			}
		}

		public static bool IsLicenseInventoryOnly()
		{
			return IsRestriction("INVENTORY_ONLY");
		}

		public static bool IsLicenseRCOnly()
		{
			return IsRestriction("REMOTECONTROL_ONLY");
		}

		public static bool IsLicenseRcInvOnly()
		{
			return IsRestriction("RC_INV_ONLY");
		}

		public static bool IsLicenseRcInvSwdOnly()
		{
			return IsRestriction("RC_INV_SWD_ONLY");
		}

		public static bool IsLicensePatchOnly()
		{
			return IsRestriction("PATCH_ONLY");
		}

		public static bool IsSpywareLicensed()
		{
			return IsDbLicenseAuthorized("Spyware");
		}

		public static bool IsAppBlockerLicensed()
		{
			try
			{
				LicenseManager manager = GetLicenseManager();
				License appBlocker = manager.GetLicense("ApplicationBlocker", manager.CurrentDatabaseDLLVersion);
				License slm = manager.GetLicense("SLM", manager.CurrentDatabaseDLLVersion);
				// Either the application blocker license or the SLM license is enough.
				return appBlocker.IsAuthorized || slm.IsAuthorized;
			}
			catch
			{
				return true;
			}
		}

		public static bool IsTrustedAgentLicensed()
		{
			return IsDbLicenseAuthorized("TrustedAccess");
		}

		public static bool IsAntivirusLicensed()
		{
			return IsDbLicenseAuthorized("CyviViaAV");
		}

		public static bool IsWindowsFirewallLicensed()
		{
			return IsDbLicenseAuthorized("WindowsFirewall");
		}

		public static bool IsHIPSLicensed()
		{
			return IsDbLicenseAuthorized("HIPS");
		}

		public static bool IsMonitoringLicensed()
		{
			return IsDbLicenseAuthorized("Monitoring");
		}

		public static bool IsSecuritySuiteLicensed()
		{
			return IsDbLicenseAuthorized("Security Subscription");
		}

		public static bool IsSecurityManagementLicensed()
		{
			return IsProductLicenseAuthorized("Security Management");
		}

		public static bool IsCyviViaFirewallLicensed()
		{
			return IsProductLicenseAuthorized("CyviViaFirewall");
		}

		public static bool IsDeviceControlLicensed()
		{
			return IsProductLicenseAuthorized("DeviceControl");
		}

		public static bool IsPowerManagementLicensed()
		{
			return IsProductLicenseAuthorized("PowerManagement");
		}

		public static bool IsHardwarePasswordManagerLicensed()
		{
			return IsProductLicenseAuthorized("CentrallyManagedClientPasswords");
		}
	}
}
