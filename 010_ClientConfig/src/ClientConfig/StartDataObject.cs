/*
 * Holds the agent component choices for a client configuration as booleans plus a target
 * directory, starting from constructor defaults. OnLoad reads them from the attributes of every
 * element named by tagName. LicenseStatusCheck then clears whatever the licence excludes, and
 * SetPanelsStatus pushes the final values onto Pm's panel flags. OnOk writes the same fields back
 * as attributes through the InitXmlDoc, AppendAttribute and FinalizeXmlDoc sequence, then
 * refreshes the panels again. BuildMsi separately adds install actions, a shortcut and a service
 * to Pm.msiApi, and builds the inventory scan command line from the core name and the inventory
 * update options.
 */
using System;
using System.Xml;
using CyviVia.ManagementSuite.SimpleMsi;
using CyviVia.ManagementSuite.Diagnostics;

namespace ClientConfig
{
	public class StartDataObject : ClientConfigDataObject
	{
		/// <summary>
		/// Shared by every instance; the constructor copies it into tagName, which is the element
		/// name OnLoad searches for.
		/// </summary>
		private static string _starttagname = "ComponentList";

		private bool _cba;
		private bool _trustAgent;
		private bool _appHeal;
		private bool _custDataForms;
		private bool _rc;
		private bool _softwareDist;
		private bool _profileMigration;
		private bool _fullScanOnInstall;
		private string _targetDir;
		private bool _antivirus;
		private bool _firewall;
		private bool _endpointSecurity;
		private bool _RTBase;
		private bool _RTPlus;
		private bool _removeOldAV;
		private bool _showStartMenu;
		private bool _powerManagement;
		private bool _hardwarePasswordManager;
		/// <summary>
		/// Has no public property. Its value comes from the constructor, from OnLoad's softwareDist
		/// and dtm attributes and from licensing, and it is only read by SetPanelsStatus.
		/// </summary>
		private bool _desktopManager;

		public bool Cba
		{
			get {return _cba;}
			set {_cba = value;}
		}

		public bool TrustAgent
		{
			get {return _trustAgent;}
			set {_trustAgent = value;}
		}

		public bool AppHeal
		{
			get {return _appHeal;}
			set {_appHeal = value;}
		}

		public bool CustDataForms
		{
			get {return _custDataForms;}
			set {_custDataForms = value;}
		}

		public bool Rc
		{
			get {return _rc;}
			set {_rc = value;}
		}

		public bool SoftwareDist
		{
			get {return _softwareDist;}
			set {_softwareDist = value;}
		}

		public bool ProfileMigration
		{
			get {return _profileMigration;}
			set {_profileMigration = value;}
		}

		public bool FullScanOnInstall
		{
			get {return _fullScanOnInstall;}
			set {_fullScanOnInstall = value;}
		}

		public string TargetDir
		{
			get {return _targetDir;}
			set { _targetDir = value; }
		}

		public bool AntiVirus	
		{
			get {return _antivirus;}
			set {_antivirus = value;}
		}
		public bool Firewall
		{
			get {return _firewall;}
			set {_firewall = value;}
		}

		public bool EndpointSecurity
		{
			get {return _endpointSecurity;}
			set {_endpointSecurity = value;}
		}
		public bool RTBase	
		{
			get {return _RTBase;}
			set {_RTBase = value;}
		}

		public bool RTPlus
		{
			get {return _RTPlus;}
			set {_RTPlus = value;}
		}

		public bool RemoveOldAV
		{
			get {return _removeOldAV;}
			set {_removeOldAV = value;}
		}

		public bool ShowStartMenu 
		{
			get {return _showStartMenu;}
			set {_showStartMenu = value;}
		}

		public bool PowerManagement
		{
			get {return _powerManagement;}
			set {_powerManagement = value;}
		}
		
		public bool HardwarePasswordManager
		{
			get {return _hardwarePasswordManager;}
			set {_hardwarePasswordManager = value;}
		}
		
		public static string StartTagName
		{
			get{return _starttagname;}
		}

		public override void SetDefaultValues()
		{
			// Power management defaults on for every OS type except WinServer; osType comes from
			// the base class.
			_powerManagement = (OSType.WinServer != osType);
		}

		/// <summary>
		/// Defaults enable most components but leave trust agent, app heal, antivirus, endpoint
		/// security, both real-time options, old AV removal and the password manager off. OnLoad
		/// only overrides attributes that are present, so these defaults survive for any attribute
		/// missing from the XML.
		/// </summary>
		public StartDataObject() : base()
		{
			tagName = StartTagName;
			_cba = true;
			_appHeal = false;
			_custDataForms = true;
			_rc = true;
			_softwareDist = true;
			_profileMigration = true;
			_fullScanOnInstall = true;
			_trustAgent = false;
			_antivirus = false;
			_firewall = true;
			_endpointSecurity = false;
			_RTBase = false;
			_RTPlus = false;
			_removeOldAV = false;
			_showStartMenu = true;
			_powerManagement = true;
			_hardwarePasswordManager = false;
			_desktopManager = true;

			// The default TargetDir comes from the PanelManager.Resource1 resources of the
			// executing assembly; if the key is missing, GetString returns null and TargetDir
			// starts out null.
			System.Resources.ResourceManager RM = new System.Resources.ResourceManager("PanelManager.Resource1",System.Reflection.Assembly.GetExecutingAssembly());
			_targetDir = RM.GetString("ClientConfig.DefaultClientTempDir"); ;
		}

		/// <summary>
		/// Copies the fields onto Pm's matching flags and does nothing when Pm is null.
		/// ShowStartMenu drives the program-group flag, while Cba, AppHeal, FullScanOnInstall,
		/// RemoveOldAV and TargetDir are not forwarded.
		/// </summary>
		public virtual void SetPanelsStatus()
		{
			if (null == Pm)
				return;

			Pm.SoftwareDistributionActive = _softwareDist;
			Pm.CustomDataFormsActive = _custDataForms;
			Pm.RemoteControlActive = _rc;
			Pm.ProfileMigrationActive = _profileMigration;
			Pm.TrustAgentActive = _trustAgent;
			Pm.AntiVirusActive = _antivirus;
			Pm.FirewallActive = _firewall;
			Pm.EndpointSecurityActive = _endpointSecurity;
			Pm.RTBaseActive = _RTBase;
			Pm.RTPlusActive = _RTPlus;
			Pm.PowerManagementActive = _powerManagement;
			Pm.HardwarePasswordManagerActive = _hardwarePasswordManager;
			Pm.DesktopManagerActive = _desktopManager;
			Pm.InstallCyviViaProgramGroup = _showStartMenu;
	}
		/// <summary>
		/// Only ever turns fields off, never on, so running it after OnLoad can only narrow what
		/// the saved XML enabled. Restricted licence kinds are tested in a fixed order and the
		/// first match wins; for example an RC-only licence keeps rc but clears app heal, software
		/// distribution, desktop manager, profile migration and custom data forms.
		/// </summary>
		public virtual void LicenseStatusCheck()
		{
			if(!IsTrustedAgentLicensed())
				_trustAgent = false;

			if(IsLicenseRestricted())
			{
				// A patch-only licence leaves software distribution and desktop manager as they
				// are but clears forms, app heal, remote control and profile migration.
				if(IsLicensePatchOnly())
				{
					_custDataForms = false;
					_appHeal = false;
					_rc = false;
					_profileMigration = false;
				}
				else if(IsLicenseRCOnly())
				{
					_appHeal = false;
					_softwareDist = false;
					_desktopManager = false;
					_profileMigration = false;
					_custDataForms = false;

				}
				else if(IsLicenseRcInvOnly())
				{
					_appHeal = false;
					_softwareDist = false;
					_desktopManager = false;
					_profileMigration = false;
				}
				else if(IsLicenseRcInvSwdOnly())
				{
					_appHeal = false;
					_profileMigration = false;
				}
				else
				{
					// Any other restricted licence keeps custom data forms but clears remote
					// control and software distribution along with the rest.
					_appHeal = false;
					_rc = false;
					_softwareDist = false;
					_desktopManager = false;
					_profileMigration = false;
				}
			}

			// These per-product checks run whatever the restriction kind, so an unrestricted
			// licence without antivirus still clears _antivirus.
			if (!IsAntivirusLicensed())
			{
				_antivirus = false;
			}

			if (IsWindowsFirewallLicensed() == false)
			{
				RollingLog.Log("StartDataObj: _firewall turned off by licensing");
				_firewall = false;
			}

			if (IsSecuritySuiteLicensed() == false)
			{
				_endpointSecurity = false;
			}

			if (IsPowerManagementLicensed() == false)
			{
				_powerManagement = false;
			}

			if (IsHardwarePasswordManagerLicensed() == false)
			{
				_hardwarePasswordManager = false;
			}
		}

		/// <summary>
		/// Returns false without writing anything when InitXmlDoc fails. Booleans become "enable"
		/// or "disable", except showStartMenu, which uses "true"/"false", and the two real-time
		/// options, which use RealTimeInventoryDataObject's strings. OnLoad compares against the
		/// same tokens, so changing a token on one side only would make that value load as false.
		/// </summary>
		public override bool	OnOk(XmlDocument settings)
		{
			bool	retVal	= false;

			if (false == InitXmlDoc(settings))
			{
				return(false);
			}

			// Any exception while appending or finalising is reported only as a false return, and
			// SetPanelsStatus is then skipped.
			try
			{
				AppendAttribute("cba",_cba?"enable":"disable");
				AppendAttribute("appHeal",_appHeal?"enable":"disable");
				AppendAttribute("custDataForms",_custDataForms?"enable":"disable");
				AppendAttribute("rc",_rc?"enable":"disable");
				AppendAttribute("softwareDist",_softwareDist?"enable":"disable");
				AppendAttribute("profileMigration",_profileMigration?"enable":"disable");
				AppendAttribute("FullScanOnInstall",_fullScanOnInstall?"enable":"disable");
				AppendAttribute("TargetDir",_targetDir);
				AppendAttribute("trustAgent",_trustAgent?"enable":"disable");
				AppendAttribute("antivirus",_antivirus?"enable":"disable");
				AppendAttribute("firewall",_firewall?"enable":"disable");
				AppendAttribute("EndpointSecurity",_endpointSecurity?"enable":"disable");
				AppendAttribute("showStartMenu",_showStartMenu?"true":"false");
				AppendAttribute("pwm",_powerManagement?"enable":"disable");
				AppendAttribute("hpm",_hardwarePasswordManager?"enable":"disable");
				AppendAttribute(RealTimeInventoryDataObject.RTBase,_RTBase?RealTimeInventoryDataObject.RTEnable:RealTimeInventoryDataObject.RTDisable);
				AppendAttribute(RealTimeInventoryDataObject.RTPlus,_RTPlus?RealTimeInventoryDataObject.RTEnable:RealTimeInventoryDataObject.RTDisable);
				FinalizeXmlDoc();
				SetPanelsStatus();
				retVal = true;
			}
			catch(Exception)
			{
				retVal = false;
			}

			return(retVal);
		}
		/// <summary>
		/// Walks every element named tagName, so when several exist, later ones overwrite earlier
		/// ones attribute by attribute. An absent attribute leaves its field unchanged. Any value
		/// other than the exact, case-sensitive token loads as false; for example "Enable" gives
		/// false.
		/// </summary>
		public override bool OnLoad(XmlDocument settings)
		{
			bool	retVal	= false;

			try
			{
				XmlNodeList nl = settings.GetElementsByTagName(this.tagName);				
				foreach (XmlNode node in nl)
				{
					XmlAttributeCollection	list = node.Attributes;
					XmlNode attr;

					attr=list.GetNamedItem("cba");
					if(null != attr)
						_cba=attr.Value.Equals("enable");

					attr=list.GetNamedItem("appHeal");
					if(null != attr)
						_appHeal=attr.Value.Equals("enable");

					attr=list.GetNamedItem("custDataForms");
					if(null != attr)
						_custDataForms=attr.Value.Equals("enable");

					attr=list.GetNamedItem("rc");
					if(null != attr)
						_rc=attr.Value.Equals("enable");

					// softwareDist also sets the desktop manager, but a dtm attribute, read at the
					// end of the loop, overrides it when present.
					attr=list.GetNamedItem("softwareDist");
					if(null != attr)
					{
						_softwareDist=attr.Value.Equals("enable");
						_desktopManager = attr.Value.Equals("enable");
					}

					attr=list.GetNamedItem("profileMigration");
					if(null != attr)
						_profileMigration=attr.Value.Equals("enable");

					attr=list.GetNamedItem("FullScanOnInstall");
					if(null != attr)
						_fullScanOnInstall=attr.Value.Equals("enable");

					attr=list.GetNamedItem("TargetDir");
					if(null != attr)
						_targetDir=attr.Value;

					attr=list.GetNamedItem("trustAgent");
					if(null != attr)
						_trustAgent=attr.Value.Equals("enable");

					attr=list.GetNamedItem("antivirus");
					if(null != attr)
						_antivirus=attr.Value.Equals("enable");

					attr=list.GetNamedItem("firewall");
					if(null != attr)
						_firewall=attr.Value.Equals("enable");

					attr=list.GetNamedItem("EndpointSecurity");
					if(null != attr)
						_endpointSecurity=attr.Value.Equals("enable");

					attr=list.GetNamedItem(RealTimeInventoryDataObject.RTBase);
					if(null != attr)
						_RTBase=attr.Value.Equals(RealTimeInventoryDataObject.RTEnable);

					attr=list.GetNamedItem(RealTimeInventoryDataObject.RTPlus);
					if(null != attr)
						_RTPlus=attr.Value.Equals(RealTimeInventoryDataObject.RTEnable);

					attr=list.GetNamedItem("pwm");
					if(null != attr)
						_powerManagement=attr.Value.Equals("enable");

					attr=list.GetNamedItem("hpm");
					if(null != attr)
						_hardwarePasswordManager=attr.Value.Equals("enable");

					// Compared against "true" rather than "enable" to match how OnOk writes this
					// one attribute.
					attr=list.GetNamedItem("showStartMenu");
					if(null != attr)
						_showStartMenu=attr.Value.Equals("true");

					attr=list.GetNamedItem("dtm");
					if(null != attr)
						_desktopManager = attr.Value.Equals("enable");
				}
				// Licensing runs only after all elements are read, so it clears anything the XML
				// enabled but the licence lacks before the panels are updated.
				LicenseStatusCheck();
				SetPanelsStatus();
				retVal = true;
			}
			catch(Exception)
			{
				// Fields read before the exception keep their new values, and neither licensing
				// nor the panel update runs.
				retVal = false;
			}
			return(retVal);
		}

		/// <summary>
		/// Adds actions to Pm.msiApi in a fixed sequence, most at initialize and some at remove.
		/// Returns false when msiApi is null or any call throws; actions added before the throw are
		/// not removed here.
		/// </summary>
		public override bool BuildMsi()
		{
			bool returnValue = false;

			if (null == Pm.msiApi)
				return(false);

			try
			{
				Pm.msiApi.AddDirectoryProperty("SHAREDFILESDIR", "[ProgramFilesFolder]\\CyviVia\\Shared Files\\cbaroot");
				//*******Trusted Agent Enforcer Section
				if (_trustAgent)
				{
					// Refers to SHAREDFILESDIR, which the directory property added just above
					// defines.
					Pm.msiApi.AddIniFileEntry("actions.ini", "SHAREDFILESDIR", "START", "LTACLIENTENFORCER", "[LDCLIENT]\\LTAClientEnforcer.exe");
				}
							
				//*******Vulnerability Scanner Section
				Pm.msiApi.RunApplication("[LDCLIENT]\\vulscan.exe", "/register /noui",RunType.Initialize,true);

				//*******IQP Client Section
				Pm.msiApi.RunApplication("[LDCLIENT]\\qipclnt.exe", "/i",RunType.Initialize,true);	
				//Run this config to allow IQP tasks to run on demand...
				Pm.msiApi.RunApplication("[LDCLIENT]\\qipclnt.exe", "/r",RunType.Remove,true);	
				Pm.msiApi.RunApplication("[LDCLIENT]\\qipclnt.exe", "",RunType.Initialize,false);									

				//******Software Distibution Fix Run Once Section
				// we always do this even if they don't install swd - just to be safe
				Pm.msiApi.RunApplication("[LDCLIENT]\\sdistfix.exe", "/INIT /SETUP",RunType.Initialize,true);
								
				//******StartMenu Entry
				if (ShowStartMenu)
				{
					// The shortcut is only added when ShowStartMenu is true; the other entries in
					// this method do not depend on it.
					Pm.msiApi.InstallShortcut("[ProgramMenuFolder][PROGRAM_GROUP]","[CUSTOMDATAFORMSSHORTCUT]","[LDCLIENT]\\ldcstm32.exe","");
				}

				//*******Software Monitoring Section
				Pm.msiApi.RunApplication("[LDCLIENT]\\softmon.exe","/i",RunType.Initialize,false);
				Pm.msiApi.RunApplication("[LDCLIENT]\\softmon.exe","/REMOVE",RunType.Remove,true);

				//*******Targeted Multicast Client
				Pm.msiApi.RunApplication("[LDCLIENT]\\tmcsvc.exe","/i", OSType.AllPlatforms, RunType.Initialize,true);
				Pm.msiApi.RunApplication("[LDCLIENT]\\tmcsvc.exe","/r", OSType.AllPlatforms, RunType.Remove,true);

				//Run the multicast service once on install but not every time (DB_156620)
				Pm.msiApi.RunApplication("[LDCLIENT]\\tmcsvc.exe","", OSType.AllPlatforms, RunType.Initialize,false);

				// Registered for OSType.WinNT only, unlike the tmcsvc runs above, which pass
				// AllPlatforms.
				Pm.msiApi.InstallService("CyviVia Targeted Multicast", "[MULTICASTSERVICE]", "[LDCLIENT]\\tmcsvc.exe",false, OSType.WinNT);

				
				//*******Software Distribution Section
				if (SoftwareDist)
				{
					//This is done to update saved policies after release or fix packs
					Pm.msiApi.RunApplication("[LDCLIENT]\\policy.sync.exe","",RunType.Initialize,true);
				}

				//*********Full Scan Section
				string updateCommandLine = "";
				// updateCommandLine stays empty unless automatic inventory updates are chosen, in
				// which case it gets a leading space and an /I= source for ldappl3.ldz.
				string scanCommandLine = "";

				//If Automatic Inventory Scans were chosen then it is assumed that LDAppl3.ldz should be applied on the initial scan...
				if (Pm.inventoryDataObject.UpdateMethodAutomatic)
				{
					if (Pm.inventoryDataObject.UpdateUsingHttp)
					{
						updateCommandLine += string.Format(@" /I=HTTP://{0}/ldlogon/ldappl3.ldz",Pm.cbaDataObject.CoreName);
					}
					else
					{
						updateCommandLine += string.Format(@" /I=\\{0}\ldlogon\ldappl3.ldz",Pm.cbaDataObject.CoreName);
					}
				}

				//If full is checked then scan will take place on init
				if (FullScanOnInstall)
				{
					// The two command lines differ only in /F versus /F-, and the core name fills
					// both /NTT and /S. For core1 with no update source this gives /NTT=core1:5007
					// /S="core1"  /NOUI /NOCD /SYNC /F /W=30, with a double space where the empty
					// update part sits.
					scanCommandLine = string.Format("/NTT={0}:5007 /S=\"{0}\" {1} /NOUI /NOCD /SYNC /F /W=30",Pm.cbaDataObject.CoreName,updateCommandLine);					
				}
				else
				{
					scanCommandLine = string.Format("/NTT={0}:5007 /S=\"{0}\" {1} /NOUI /NOCD /SYNC /F- /W=30",Pm.cbaDataObject.CoreName,updateCommandLine);
				}

				Pm.msiApi.RunApplication("[LDCLIENT]\\LDISCN32.EXE", scanCommandLine, RunType.Initialize, false);

				//Executes the UpdateAwayFile.exe, which will check the update method. If set to manual,
				//it will copy the latest ldappl3.ldz to the client and run it again (DB62033)
				Pm.msiApi.RunApplication("[LDCLIENT]\\UpdateAwayFile.exe", "", RunType.Initialize, false);

				returnValue = true;
			}
			catch(Exception)
			{
				returnValue = false;
			}
			return returnValue;
		}
	}
}
