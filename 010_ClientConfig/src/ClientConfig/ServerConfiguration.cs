/*
 * Reads and writes server install choices in attributes of an existing settings document rather
 * than building new elements. ServerDataObject supplies the shared attribute-name and value
 * strings plus SetAttr, which updates or creates one attribute. ServerRebootDataObject round-trips
 * the rebootoptions attribute of the first commonsettings element. ServerComponentsDataObject maps
 * specialoptions and installtype there to flags, and each component element's name to one
 * selection flag. Neither subclass adds install actions: BuildMsi returns false for both.
 */
using System;
using System.Xml;

namespace ClientConfig
{
	public class ServerDataObject : ClientConfigDataObject
	{
		// strings
		public const string csYes						= "yes";
		public const string csNo						= "no";
		public const string csTrue						= "true";
		public const string csFalse						= "false";
		public const string csSelected					= "selected";

		// CommonSettings Attribute Names
		public const string csName						= "name";
		public const string csComponent					= "component";
		public const string csCommonSettings			= "commonsettings";
		public const string csBmcOnly					= "bmc only";
		public const string csGatewayClient				= "gatewayclient";
		public const string csSpecialOptions			= "specialoptions";
		public const string csInstallType				= "installtype";

		// Special Value Constants

		public const string csServer					= "server";
		public const string csDesktop					= "desktop";


		/// <summary>
		/// Does nothing for an empty name. Otherwise it overwrites an existing attribute, or
		/// creates and appends one when the name is absent. Exceptions, such as those from a null
		/// name or list, are caught and only their message is written to the console.
		/// </summary>
		internal void SetAttr(XmlDocument doc, XmlAttributeCollection list, string name, string val)
		{
			try
			{
				if(name.Length > 0)
				{
					XmlNode attr = list.GetNamedItem(name);
					if(null != attr)
					{
						attr.Value = val;
					}
					else
					{
						attr = doc.CreateAttribute(name);
						attr.Value = val;
						list.Append((XmlAttribute)attr);
					}
				}
			}
			catch( Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}

		public ServerDataObject (): base()
		{
			
		}
	}


	public class ServerRebootDataObject : ServerDataObject
	{
		// Other attribute names
		public const string csRebootOptions				= "rebootoptions";

		/// <summary>
		/// Holds the raw rebootoptions text unchanged; it stays empty until OnLoad finds the
		/// attribute.
		/// </summary>
		private string _type = String.Empty;

		public string Type
		{
			get { return _type; }
			set { _type = value; }
		}

		/// <summary>
		/// Only updates a rebootoptions attribute that already exists on the first commonsettings
		/// element. If the element or the attribute is absent, nothing is written, yet true is
		/// still returned.
		/// </summary>
		public override bool OnOk(XmlDocument settings)
		{
			XmlNodeList list;
			list = settings.GetElementsByTagName(ServerRebootDataObject.csCommonSettings);

			if( null != list && list.Count > 0)
			{
				XmlAttributeCollection	commonSettingsAttributeList = list.Item(0).Attributes;
				XmlNode attr = commonSettingsAttributeList.GetNamedItem(ServerRebootDataObject.csRebootOptions);

				if( null != attr)
					attr.Value = _type;
			}
			
			return true;
		}

		/// <summary>
		/// Leaves _type unchanged when the element or attribute is missing, and always returns
		/// true.
		/// </summary>
		public override bool OnLoad(XmlDocument settings)
		{
			XmlNodeList list;
			list = settings.GetElementsByTagName(ServerRebootDataObject.csCommonSettings);

			if( null != list && list.Count > 0)
			{
				XmlAttributeCollection	commonSettingsAttributeList = list.Item(0).Attributes;
				XmlNode attr = commonSettingsAttributeList.GetNamedItem(ServerRebootDataObject.csRebootOptions);

				if( null != attr)
					_type = attr.Value;

			}

			return true;
		}

		public override bool BuildMsi()
		{
			return false;
		}
	}

	public class ServerComponentsDataObject : ServerDataObject
	{
		// Booleans
		private bool _bmc_only			= false;
		private bool _gateway_client	= false;

		private bool _mirror_driver		= false;

		private bool _defaultAgents		= true;
		private bool _rc				= true;
		private bool _patch				= true;
		private bool _swd				= true;
		private bool _monitoring		= true;
		private bool _walkup			= true;

		private bool _server			= true;


		public bool BMCOnly			
		{ get { return _bmc_only; }			set { _bmc_only		= value; }		}

		public bool GatewayClient	
		{ get { return _gateway_client; }	set { _gateway_client	= value; }		}

		public bool InstallDefaultAgents
		{ get { return _defaultAgents; }	set { _defaultAgents	= value; }		}

		public bool InstallRemoteControl	
		{ get { return _rc; }				set { _rc				= value; }		}

		public bool InstallMirrorDriver
		{ get { return _mirror_driver; }	set { _mirror_driver	= value; }		}

		public bool InstallPatch	
		{ get { return _patch; }		set { _patch		= value; }		}

		public bool InstallSoftwareDistribution
		{ get { return _swd; }				set { _swd				= value; }		}

		public bool InstallMonitoring
		{ get { return _monitoring; }		set { _monitoring		= value; }		}

		public bool InstallWalkup
		{ get { return _walkup; }			set { _walkup			= value; }		}

		public bool Server
		{ get { return _server; }			set { _server			= value; }		}



		public ServerComponentsDataObject(): base()
		{}

		/// <summary>
		/// specialoptions holds one choice. BMC-only wins over gateway client, and when neither is
		/// set the value is empty; for example, both true writes "bmc only". installtype gets
		/// "server" or "desktop". Only attributes already present are changed.
		/// </summary>
		public override bool OnOk(XmlDocument settings)
		{
			XmlNodeList list;
			list = settings.GetElementsByTagName(ServerDataObject.csCommonSettings);

			if( null != list && list.Count > 0)
			{
				XmlAttributeCollection	commonSettingsAttributeList = list.Item(0).Attributes;
				XmlNode attr = commonSettingsAttributeList.GetNamedItem(ServerDataObject.csSpecialOptions);

				if( null != attr)
				{
					if(_bmc_only)
						attr.Value = csBmcOnly;
					else if(_gateway_client)
						attr.Value = csGatewayClient;
					else
						attr.Value = String.Empty;
				}

				attr = commonSettingsAttributeList.GetNamedItem(ServerDataObject.csInstallType);

				if( null != attr)
				{
					if(Server)
						attr.Value = csServer;
					else
						attr.Value = csDesktop;
				}
			}

			// Each component element whose lower-cased name matches a known key gets its selected
			// attribute set to yes or no; elements with other names are left alone.
			list = settings.GetElementsByTagName(ServerDataObject.csComponent);
			foreach (XmlNode node in list) 
			{
				XmlAttributeCollection	attributeList = node.Attributes;
				XmlNode nameAttr = attributeList.GetNamedItem(ServerDataObject.csName);
				XmlNode selectedAttr  = attributeList.GetNamedItem(ServerDataObject.csSelected);

				if(null == nameAttr || null == selectedAttr)
					continue;

				string val = nameAttr.Value.ToLower();

				if(val == "rc")
				{
					selectedAttr.Value =  _rc ? csYes : csNo;
				}
				else if(val =="ldmirror")
				{							
					selectedAttr.Value =  _mirror_driver ? csYes : csNo;
				}
				else if(val == "monitoring")
				{
					selectedAttr.Value =  _monitoring ? csYes : csNo;
				}
				else if(val == "patch")
				{							
					selectedAttr.Value =  _patch ? csYes : csNo;
				}
				else if(val == "swd")
				{
					selectedAttr.Value =  _swd ? csYes : csNo;
				}
				else if(val == "walkup")
				{							
					selectedAttr.Value =  _walkup ? csYes : csNo;
				}						
			}

			return true;
		}

		public override bool OnLoad(XmlDocument settings)
		{
			XmlNodeList list;
			list = settings.GetElementsByTagName(ServerDataObject.csCommonSettings);

			if( null != list && list.Count > 0)
			{
				XmlAttributeCollection	commonSettingsAttributeList = list.Item(0).Attributes;
				XmlNode spOpt = commonSettingsAttributeList.GetNamedItem(ServerDataObject.csSpecialOptions);

				// An unrecognised or empty specialoptions value clears both flags; a match sets
				// only its own flag.
				if( null != spOpt && spOpt.Value == csBmcOnly)
				{
					_bmc_only = true;
				}
				else if( null != spOpt && spOpt.Value == csGatewayClient)
				{
					_gateway_client = true;
				}
				else if( null != spOpt)
				{
					_bmc_only = false;
					_gateway_client = false;
				}

				XmlNode iType = commonSettingsAttributeList.GetNamedItem(ServerDataObject.csInstallType);

				// Any installtype other than the exact string "server", such as "desktop", clears
				// _server.
				if( null != iType && iType.Value == csServer)
				{
					_server = true;
				}
				else if( null != iType)
				{
					_server = false;
				}
			}

			list = settings.GetElementsByTagName(ServerDataObject.csComponent);
			foreach (XmlNode node in list) 
			{
				XmlAttributeCollection	attributeList = node.Attributes;
				XmlNode nameAttr = attributeList.GetNamedItem(ServerDataObject.csName);

				// Components without a non-empty name are skipped. A missing selected attribute,
				// or any value other than yes in any letter case, turns the component off; for
				// example "YES" gives true and "1" gives false.
				if(null != nameAttr && null != nameAttr.Value && nameAttr.Value != String.Empty)
				{
					XmlNode selectedAttr  = attributeList.GetNamedItem(ServerDataObject.csSelected);

					string selectedValue = null;
					if(null != selectedAttr)
						selectedValue = selectedAttr.Value;

					bool onOff = ( (null != selectedValue) && (selectedValue.ToLower() == csYes) );
					// Lower-casing the name lets "RC" or "Patch" match the same keys that OnOk
					// uses.
					string val = nameAttr.Value.ToLower();

					if(val == "rc")
					{
						_rc = onOff;
					}
					else if(val =="ldmirror")
					{							
						_mirror_driver = onOff;
					}
					else if(val == "monitoring")
					{
						_monitoring = onOff;
					}
					else if(val == "patch")
					{							
						_patch = onOff;
					}
					else if(val == "swd")
					{
						_swd = onOff;
					}
					else if(val == "walkup")
					{							
						_walkup = onOff;
					}						
				}
			}
			return true;
		}

		public override bool BuildMsi()
		{
			return false;
		}
	}
}
