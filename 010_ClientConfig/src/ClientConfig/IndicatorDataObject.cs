/*
 * Holds the remote control indicator settings for a client configuration: where the indicator
 * shows, tray balloon notification, driver installation and machine locking. OnLoad fills the
 * fields from RC_Indicator attributes in the settings document, and OnOk writes them back as
 * lowercase "true" or "false" attributes. BuildMsi turns the visibility and lock settings into
 * registry values under the Wuser32 key, using the panel manager's MSI API. SetDefaultValues
 * replaces the constructor's driver and lock defaults according to the operating system type.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.SimpleMsi;
using CyviVia.ManagementSuite.WinConsole;

namespace ClientConfig
{
	public class IndicatorDataObject : ClientConfigDataObject
	{
		public IndicatorDataObject()
		{
			// Starting values for a new configuration; SetDefaultValues later overrides the driver
			// and lock flags.
			_floatingDesktop = true;
			_floatingSession = true;
			_floatingAlways = false;
			_systemTray = true;
			_systemSession = false;
			_systemAlways = true;
			_sysTrayBalloonNotify = false;
			_installMirrorDriver = true;
			_installBlankDriver = true;
			_lockMachine = false;
			// Element name shared by OnOk and OnLoad.
			tagName = "RC_Indicator";
		}

		public override void SetDefaultValues()
		{
			// Server targets get both drivers off and LockMachine on; any other OS type gets both
			// drivers on and LockMachine off, which matches the constructor.
			InstallMirrorDriver = InstallBlankDriver = !(osType == OSType.WinServer);
			LockMachine = (osType == OSType.WinServer);
		}

		private bool _floatingDesktop;
		private bool _floatingSession;
		private bool _floatingAlways;
		private bool _systemTray;
		private bool _systemSession;
		private bool _systemAlways;
		private bool _sysTrayBalloonNotify;
		private bool _installMirrorDriver;
		private bool _installBlankDriver;
		private bool _lockMachine;

		public bool FloatingDesktop
		{
			get
			{ 
				return _floatingDesktop;
			}
			set
			{
				_floatingDesktop = value;
			}
		}
		public bool FloatingSession
		{
			get
			{ 
				return _floatingSession;
			}
			set
			{
				_floatingSession = value;
			}
		}

		public bool FloatingAlways
		{
			get
			{ 
				return _floatingAlways;
			}
			set
			{
				_floatingAlways = value;
			}
		}

		public bool SystemTray
		{
			get
			{ 
				return _systemTray;
			}
			set
			{
				_systemTray = value;
			}
		}

		public bool SystemSession
		{
			get
			{ 
				return _systemSession;
			}
			set
			{
				_systemSession = value;
			}
		}

		public bool SystemAlways
		{
			get
			{ 
				return _systemAlways;
			}
			set
			{
				_systemAlways = value;
			}
		}

		public bool SysTrayBalloonNotify
		{
			get
			{ 
				return _sysTrayBalloonNotify;
			}
			set
			{
				_sysTrayBalloonNotify = value;
			}
		}

		public bool InstallMirrorDriver
		{
			get
			{ 
				return _installMirrorDriver;
			}
			set
			{
				_installMirrorDriver = value;
			}
		}

		public bool InstallBlankDriver
		{
			get
			{ 
				return _installBlankDriver;
			}
			set
			{
				_installBlankDriver = value;
			}
		}

		public bool LockMachine
		{
			get
			{ 
				return _lockMachine;
			}
			set
			{
				_lockMachine = value;
			}
		}

		public override bool OnOk(XmlDocument settings)
		{
			bool bSuccess = false;
			// A false result stops here, before any attribute is written.
			if( InitXmlDoc(settings) == false )
				return false;

			/*** In case the customer uses inventory-only license ***/
			if( IsLicenseInventoryOnly() || IsLicensePatchOnly() )
				return true;

			// With an inventory-only or patch-only license, InitXmlDoc has already run, but no
			// attributes are written and the result is still true.
			try
			{
				AppendAttribute("FloatingDesktop",_floatingDesktop?"true":"false");
				AppendAttribute("FloatingSession", _floatingSession? "true":"false");
				AppendAttribute( "FloatingAlways", _floatingAlways?"true":"false");
				AppendAttribute("SystemTray", _systemTray?"true":"false");
				AppendAttribute("SystemSession", _systemSession?"true":"false");
				AppendAttribute( "SystemAlways", _systemAlways?"true":"false");
				// The attribute is spelled SystemTryBalloonNotify both here and in OnLoad; the two
				// must change together or saved values stop loading.
				AppendAttribute("SystemTryBalloonNotify",_sysTrayBalloonNotify?"true":"false");
				AppendAttribute("InstallMirrorDriver", _installMirrorDriver?"true":"false");
				AppendAttribute("InstallBlankDriver", _installBlankDriver?"true":"false");
				AppendAttribute("LockMachine", _lockMachine?"true":"false");
				FinalizeXmlDoc();
				bSuccess = true;
			}
			catch(Exception)
			{
				bSuccess = false;
			}
			return bSuccess;
		}

		public override bool OnLoad(XmlDocument settings)
		{
			bool bSuccess = false;
			try
			{
				// Every RC_Indicator element is read in document order, so a later element
				// overrides an earlier one; if there are none, the fields keep their values and
				// the method still returns true.
				XmlNodeList list = settings.GetElementsByTagName(tagName);

				foreach( XmlNode node in list )
				{
					XmlAttributeCollection attrs = node.Attributes;
					// A missing attribute leaves its field unchanged; a present one counts as true
					// only for the exact text "true", so "True" or "1" reads as false.
					XmlNode tempnode = attrs.GetNamedItem("FloatingDesktop");
					if( tempnode != null )
					{
						_floatingDesktop = tempnode.Value.Equals("true");
					}
					tempnode = attrs.GetNamedItem("FloatingSession");
					if( tempnode != null )
					{
						_floatingSession = tempnode.Value.Equals("true");
					}
					tempnode = attrs.GetNamedItem("FloatingAlways");
					if( tempnode != null )
					{
						_floatingAlways = tempnode.Value.Equals("true");
					}
					tempnode = attrs.GetNamedItem("SystemTray");
					if( tempnode != null )
					{
						_systemTray = tempnode.Value.Equals("true");
					}
					tempnode = attrs.GetNamedItem("SystemSession");
					if( tempnode != null )
					{
						_systemSession = tempnode.Value.Equals("true");
					}
					tempnode = attrs.GetNamedItem("SystemAlways");
					if( tempnode != null )
					{
						_systemAlways = tempnode.Value.Equals("true");
					}
					tempnode = attrs.GetNamedItem("SystemTryBalloonNotify");
					if( tempnode != null )
					{
						_sysTrayBalloonNotify = tempnode.Value.Equals("true");
					}
					tempnode = attrs.GetNamedItem("InstallMirrorDriver");
					if( tempnode != null )
					{
						_installMirrorDriver = tempnode.Value.Equals("true");
					}
					tempnode = attrs.GetNamedItem("InstallBlankDriver");
					if( tempnode != null )
					{
						_installBlankDriver = tempnode.Value.Equals("true");
					}
					tempnode = attrs.GetNamedItem("LockMachine");
					if( tempnode != null )
					{
						_lockMachine = tempnode.Value.Equals("true");
					}
				}
				bSuccess = true;
			}
			catch(Exception)
			{
				bSuccess= false;
			}
			return bSuccess;
		}

		public override bool BuildMsi()
		{
			bool bSuccess = false;

			// Without an MSI API nothing is written and the build fails.
			if (Pm.msiApi == null)
				return false;

			try
			{
				// Hiding the floating indicator also forces Always Visible to 0, whatever
				// FloatingAlways holds; for example, FloatingDesktop false with FloatingAlways
				// true writes 0 and 0.
				if (_floatingDesktop)
				{
					Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\Wuser32", "Visible Signal", 1);
					Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\Wuser32", "Always Visible", _floatingAlways ? 1 : 0);
				}
				else
				{
					Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\Wuser32", "Visible Signal", 0);
					Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\Wuser32", "Always Visible", 0);
				}

				// The tray follows the same pattern: when SystemTray is off, all three tray values
				// are written as 0.
				if (_systemTray)
				{
					Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\Wuser32", "System Tray Visible Signal", 1);
					Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\Wuser32", "System Tray Always Visible", _systemAlways ? 1 : 0);
					Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\Wuser32", "System Tray Remote Balloon Notify", _sysTrayBalloonNotify ? 1 : 0);
				}
				else
				{
					Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\Wuser32", "System Tray Visible Signal", 0);
					Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\Wuser32", "System Tray Always Visible", 0);
					Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\Wuser32", "System Tray Remote Balloon Notify", 0);
				}

				// Written in every case, as 1 or 0.
				Pm.msiApi.AddRegistryValue("SOFTWARE\\Intel\\CyviVia\\Wuser32", "Lock Machine", _lockMachine ? 1 : 0);

				bSuccess = true;
			}
			catch(Exception)
			{
				// Any exception from the MSI API makes the build report failure; this method does
				// not undo values added before the failure.
				bSuccess = false;
			}

			return bSuccess;
		}
	}
}
