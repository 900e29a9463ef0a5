/*
 * Holds the per-feature settings of an agent configuration, each in its own data object that reads
 * attributes from an XML settings document in OnLoad, writes them back in OnOk, and turns them
 * into registry values, shortcuts or program runs through Pm.msiApi in BuildMsi. Every OnOk
 * follows the same order: InitXmlDoc must succeed first, then the AppendAttribute calls, then
 * FinalizeXmlDoc, with any exception turned into a false return. OnLoad walks every element named
 * by the object's tagName, so when several match, the last one's attributes win and absent
 * attributes keep their current values. Two SetSettings methods rewrite keys in an INI file so
 * that the antivirus copy and post-copy steps and the firewall step match the chosen options.
 */
using System;
using System.Data;
using System.Xml;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.SimpleMsi;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.XDD.WinConsole;

namespace ClientConfig
{
	/// <summary>
	/// This class handles loading and saving AV information.
	/// </summary>
	public class AntiVirusDataObject : ScheduleDataObject
	{
		/// <summary>
		/// Behavior ID saved under the AVBehavior attribute; while it is empty, BuildMsi writes no
		/// behavior registry value.
		/// </summary>
		private string _avBehavior;
		private bool _removeOldAV;
		/// <summary>
		/// Only round-tripped through the XML; SetSettings picks its key layout from
		/// W2KSupportedByKaspersky, not from this field.
		/// </summary>
		private bool _includeWin2KSupport;
        /// <summary>
        /// When false, GetAVFileXCOPY4Value appends ",EXCLUDE" to the XCOPY4 entry; when true, it
        /// strips that suffix.
        /// </summary>
        private bool _includeVirusDefinitions = true; //default: specify AV vendor includes virus definitions
		public AntiVirusDataObject() : base()
		{
			AVBehavior = "";
            tagName = "Antivirus";
            // Same name as the attribute that OnOk and OnLoad use for the behavior value.
            IDAttributeName = "AVBehavior";
			RemoveOldAV = false;
            //default AV Retry Until Success to true, randmonize in next hour
            SchedulerItem.RandomDelayHours = 1;
            SchedulerItem.RandomDelayChecked = true;
		}
		
		public string AVBehavior
		{
			get
			{
				return _avBehavior;
			}
			set
			{
				_avBehavior = value;
			}
		}

		public bool RemoveOldAV
		{
			get
			{
				return _removeOldAV;
			}
			set
			{
				_removeOldAV = value;
			}
		}

        public bool IncludeVirusDefinitions
        {
            get
            {
                return _includeVirusDefinitions;
            }
            set
            {
                _includeVirusDefinitions = value;
            }
        }

		public bool IncludeWin2KSupport
		{
			get
			{
				return _includeWin2KSupport;
			}
			set
			{
				_includeWin2KSupport = value;
			}
		}
		/// <summary>
		/// Returns true only when kave8.dll exists under Antivirus8 in DB.LDLogonPath and its file
		/// version is at or above the constant. A missing file gives an empty version string,
		/// TryParse fails, and the result is false.
		/// </summary>
		private bool W2KSupportedByKaspersky()
		{
			const string equalVer_81_1_7_71 = "8.1.7.71";

			string kaveDllPath = Path.GetFullPath(
				Path.Combine(
				DB.LDLogonPath, @"Antivirus8\kave8.dll"));

			// GetVersion returns String.Empty when the file is absent, which is what makes the
			// TryParse below fail.
			string kaveVer = GetVersion(kaveDllPath);

			Version kaveVersion;
			if ( !Version.TryParse(kaveVer, out kaveVersion) )
				return false;

			int ret = kaveVersion.CompareTo(new Version(equalVer_81_1_7_71));

			if ( ret >= 0 )
				return true;
			else
				return false;
		}
		
		// update avs XCOPY4 files
		private string GetAVFileXCOPY4Value(string value)
		{
			// Forces the XCOPY4 value to end, or not end, with ",EXCLUDE", and repeated calls give
			// the same result. For example, "a,b,EXCLUDE" with definitions included becomes "a,b",
			// and "a,b" with them excluded becomes "a,b,EXCLUDE". An empty value with definitions
			// excluded becomes ",EXCLUDE".
			string str = value;
			string exclude = ",EXCLUDE";

			if ( _includeVirusDefinitions )
			{
				if (str.EndsWith(exclude))
				{
					// str still equals value here, so cutting value is the same as cutting str.
					str = value.Substring(0, value.Length - exclude.Length);
				}
			}
			else
			{
				if (!str.EndsWith(exclude))
				{
					str = str + exclude;
				}
			}

			return str;
		}

		/// <summary>
		/// Rewrites the antivirus files and post-copy sections of the INI file. Each key exists in
		/// a plain form and an "(XP, VISTA)"-prefixed form. When the DLL check passes, the plain
		/// form is the target; otherwise the prefixed form is. Any entry found under the other form
		/// is moved to the target, so only one form remains.
		/// </summary>
		public void SetSettings(string file)
		{
			bool bW2KSupport = W2KSupportedByKaspersky();

			INIParser ini = new INIParser(file,"CyviVia AntiVirus Files");

			// delete keys
			ini.csDeletePrivateProfileString("(W2K)XCOPY0");
			ini.csDeletePrivateProfileString("(W2K)XCOPY1");
			ini.csDeletePrivateProfileString("(W2K)XCOPY2");
			ini.csDeletePrivateProfileString("(W2K)FILE1");
			ini.csDeletePrivateProfileString("(W2K)LFILE00");

			foreach ( string avFileKey in new string[] {"XCOPY3", "XCOPY4", "XCOPY5", "LFILE01"} )
			{
				// Despite its name, W2kKey is the key that gets written and noW2kKey is the one
				// emptied. For example, with the check false and "XCOPY3", the target is "(XP,
				// VISTA)XCOPY3" and the source is "XCOPY3".
				string W2kKey = bW2KSupport ? avFileKey : "(XP, VISTA)" + avFileKey;
				string noW2kKey = bW2KSupport ? "(XP, VISTA)" + avFileKey : avFileKey;

				// An empty result is treated as nothing stored under the source name.
				string fileValue = ini.csGetPrivateProfileString(noW2kKey);

				// XCOPY4 is rewritten every time, even when both forms are empty, so that its
				// EXCLUDE suffix always follows _includeVirusDefinitions.
				if ( W2kKey.Contains("XCOPY4") )
				{
					// A value under the source name wins, and the source key is removed so only
					// the target form survives.
					if ( fileValue.Length > 0 )
						ini.csDeletePrivateProfileString(noW2kKey);
					else
					{
						// Otherwise the target's own value is read before its key is deleted, then
						// written back with the adjusted suffix.
						fileValue = ini.csGetPrivateProfileString(W2kKey);
						ini.csDeletePrivateProfileString(W2kKey);
					}

					fileValue = GetAVFileXCOPY4Value(fileValue);
					ini.csWritePrivateProfileString(W2kKey, fileValue);
				}
				else if ( fileValue.Length > 0 )
				{
					ini.csDeletePrivateProfileString(noW2kKey);
					ini.csWritePrivateProfileString(W2kKey, fileValue);
				}
			}

			// update Execution option key
			INIParser execIni = new INIParser(file, "CyviVia AntiVirus Post Copy");

			// EXEC01 is only moved between forms, while EXEC02 is always replaced with a freshly
			// built command.
			foreach ( string execKey in new string[] {"EXEC01", "EXEC02"} )
			{
				string W2kKey = bW2KSupport ? execKey : "(XP, VISTA)" + execKey;
				string noW2kKey = bW2KSupport ? "(XP, VISTA)" + execKey : execKey;

				string fileValue = execIni.csGetPrivateProfileString(noW2kKey);

				if ( W2kKey.Contains("EXEC02") )
				{
					// The option text carries its own trailing space because {0} sits directly
					// before /noupdate. With _removeOldAV true this gives "/installAV /removeOldAV
					// /noupdate", and with it false, "/installAV /noupdate".
					fileValue = String.Format("%DEST%\\vulscan.exe, /installAV {0}/noupdate /nosync /rebootaction=never /showui=false, INSTALLONLY",
						_removeOldAV ? "/removeOldAV " : "");


					// Both forms are deleted before writing, so only the target form holds the new
					// command.
					execIni.csDeletePrivateProfileString(W2kKey);
					execIni.csDeletePrivateProfileString(noW2kKey);
					execIni.csWritePrivateProfileString(W2kKey, fileValue);
				}
				else if ( fileValue.Length > 0 )
				{
					execIni.csDeletePrivateProfileString(noW2kKey);
					execIni.csWritePrivateProfileString(W2kKey, fileValue);
				}
			}

		}

		// Save out AV settings
		public override bool OnOk( XmlDocument settings )
		{
			bool ok = false;

			if ( this.InitXmlDoc( settings ) )
			{
				try
				{
					//Append AV specific fields.
					AppendAttribute( "AVBehavior", AVBehavior );
					AppendAttribute( "RemoveOldAV", RemoveOldAV ? "true" : "false");
					AppendAttribute( "IncludeVirusDefinitions", IncludeVirusDefinitions ? "true" : "false" );
					AppendAttribute( "IncludeWin2KSupport", IncludeWin2KSupport ? "true" : "false");

					// FinalizeXmlDoc runs only after every attribute was appended. An exception in
					// between skips it and returns false.
					this.FinalizeXmlDoc();
					ok = true;
				}
				catch ( Exception )
				{
					ok = false;
				}
			}
			return ok;
		}

		public override Type ExportableType
		{
			get
			{
				return AntivirusExportableType;
			}
		}

		/// <summary>
		/// Static, so the exportable type can be resolved without an instance; ExportableType
		/// returns the same lookup.
		/// </summary>
		public static Type AntivirusExportableType
		{
			get 
			{
				return CyviVia.ManagementSuite.Data.ExportableContainer.GetType("patchbiz", "CyviVia.ManagementSuite.PatchBiz.AgentBehaviors.AVBehavior");
			}
		}

		/// <summary>
		/// Attributes missing from an element leave the current values, such as the constructor
		/// defaults, in place.
		/// </summary>
		public override bool OnLoad( XmlDocument settings )
		{
			bool ok = false;

			try
			{
				XmlNodeList elements = settings.GetElementsByTagName( tagName );

				//Walk through the attributes and get the values for our setting selections
				foreach ( XmlNode element in elements )
				{
					XmlAttributeCollection attrs = element.Attributes;
					XmlNode attr = null;

					//Get behavior selection
					attr = attrs.GetNamedItem("AVBehavior");
					if ( attr != null )
					{
						// The stored ID goes through ConvertIDToGuid before it becomes AVBehavior.
						AVBehavior = ConvertIDToGuid(attr.Value);
					}

					attr = attrs.GetNamedItem( "RemoveOldAV" );
					if ( attr != null )
					{						
						// The comparison is case-sensitive, so "True" reads as false.
						RemoveOldAV = attr.Value.Equals("true");
					}

					attr = attrs.GetNamedItem("IncludeVirusDefinitions");
					if (attr != null)
					{
						IncludeVirusDefinitions = attr.Value.Equals("true");
					}

					attr = attrs.GetNamedItem("IncludeWin2KSupport");
					if ( attr != null )
					{						
						IncludeWin2KSupport = attr.Value.Equals("true");
					}
				}
				// Reports success even when no element matched, which leaves the defaults
				// unchanged.
				ok = true;
			}
			catch ( Exception )
			{
				ok = false;
			}

			return ok;
		}
		private string GetVersion (string filepath)
		{
			string strVersion = String.Empty;
			if ( File.Exists(filepath) )
			{
				FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(filepath);
				strVersion = String.Format("{0}.{1}.{2}.{3}",fileVersionInfo.FileMajorPart, fileVersionInfo.FileMinorPart, fileVersionInfo.FileBuildPart,fileVersionInfo.FilePrivatePart);
			}
			return strVersion;
		} // GetVersion

		/// <summary>
		/// Does nothing but return true when Pm.msiApi is null. Otherwise it writes the behavior
		/// value only when AVBehavior is non-empty, and adds the shortcut only when
		/// Pm.InstallCyviViaProgramGroup is set.
		/// </summary>
		public override bool BuildMsi()
		{
			bool ok = false;
			
			try
			{
				//Setup AV Scan/Clean - this is called from AV Client lbavfinish.	
				if ( Pm.msiApi != null )
				{
					if ( AVBehavior.Length > 0 )
					{
						Pm.msiApi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\WinClient\Vulscan", "AVBehavior", AVBehavior);
					}
					if ( Pm.InstallCyviViaProgramGroup )
					{
						Pm.msiApi.InstallShortcut("[ProgramMenuFolder][PROGRAM_GROUP]", "[ANTIVIRUS_SHORTCUT]",
						  "[LDCLIENT]\\Antivirus\\ldav.exe", "");
					}
				}
				ok = true;
			}
			catch
			{
				ok = false;
			}
			
			return ok;
		}

	} // class AntiVirusDataObject




	/// <summary>
	/// Firewall settings. Only EnableConfigureFirewall decides whether SetSettings and BuildMsi act
	/// at all.
	/// </summary>
	public class FirewallDataObject : ScheduleDataObject
	{
		private string _firewallBehavior;
		/// <summary>
		/// Public field rather than a property. It is saved with bool.ToString, so the XML holds
		/// "True" or "False".
		/// </summary>
		public bool EnableConfigureFirewall;
		
		public string FirewallBehavior
		{
			get
			{
				return _firewallBehavior;
			}
			set
			{
				_firewallBehavior = value;
			}
		}
		
		public FirewallDataObject() : base()
		{
			//Default to firewall disabled
			EnableConfigureFirewall = false;

			//Default to inactive (do not change)
			FirewallBehavior = "";
			
			tagName = "Firewall";
            IDAttributeName = "FirewallBehavior";

		}
		
		/// <summary>
		/// Set new values from VulScan intitialize tab, this method update VulScan.ini INSTALLONLY
		/// </summary>
		/// <param name="file"></param>
		public void SetSettings( string file )
		{
			// Replaces EXEC01 in the vulnerability scanner post-copy section with a command that
			// carries FirewallBehavior. When the feature is disabled, the file is left untouched.
			// An empty behavior yields "/firewallbehavior=" with no value.
			if ( EnableConfigureFirewall )
			{
				INIParser initIni = new INIParser( file, "Vulnerability Scanner Post Copy" );
				initIni.csDeletePrivateProfileString( "EXEC01" );
				initIni.csWritePrivateProfileString( "EXEC01", string.Format( @"%DEST%\vulscan.exe, /changeSettingsNoReport /showui=false /firewallbehavior={0}, INSTALLONLY", FirewallBehavior ) );
			}
		}
		/// <summary>
		/// Save out firewall settings.
		/// </summary>
		/// <returns></returns>
		public override bool OnOk( XmlDocument settings )
		{
			bool ok = false;

			if ( this.InitXmlDoc( settings ) )
			{
				try
				{
					// bool.ToString writes "True"/"False", which is why OnLoad lowercases the
					// value before comparing.
					AppendAttribute( "EnableConfigureFirewall", EnableConfigureFirewall.ToString() );
					AppendAttribute( "FirewallBehavior", FirewallBehavior );              
					this.FinalizeXmlDoc();

					ok = true;
				}
				catch ( Exception )
				{
					ok = false;
				}
			}


			return ok;
		}

		public override Type ExportableType
		{
			get
			{
				return WindowsFirewallType;
			}
		}

		public static Type WindowsFirewallType
		{
			get 
			{
				return CyviVia.ManagementSuite.Data.ExportableContainer.GetType("patchbiz", @"CyviVia.ManagementSuite.PatchBiz.AgentBehaviors.FirewallBehavior");
			}
		}

		public override bool OnLoad( XmlDocument settings )
		{
			bool ok = false;

			try
			{
				XmlNodeList elements = settings.GetElementsByTagName( tagName );

				//Walk through the attributes and get the values for our setting selections
				foreach ( XmlNode element in elements )
				{
					XmlAttributeCollection attrs = element.Attributes;
					XmlNode attr = null;

					//Get configure selection
					attr = attrs.GetNamedItem("EnableConfigureFirewall");
					if ( attr != null )
					{
						// ToLower lets both "True" from OnOk and "true" match.
						EnableConfigureFirewall = (attr.Value.ToLower().Equals("true"));
					}
               
					//Get behavior selection
					attr = attrs.GetNamedItem("FirewallBehavior");
					if ( attr != null )
					{
						// Like the antivirus object, the stored ID is passed through
						// ConvertIDToGuid.
						FirewallBehavior = ConvertIDToGuid(attr.Value);
					}
				}

				ok = true;
			}
			catch ( Exception )
			{
				ok = false;
			}

			return ok;
		}


		public override bool BuildMsi()
		{
			bool ok = false;

			try
			{
				// The registry value is written only when the API exists, the feature is enabled
				// and a behavior is chosen. In every other case nothing is written and the method
				// still returns true.
				if ( ( Pm.msiApi != null ) && ( EnableConfigureFirewall ) && ( FirewallBehavior.Length > 0 ) )
				{
					Pm.msiApi.AddRegistryValue( @"SOFTWARE\CyviVia\ManagementSuite\WinClient\Vulscan", "FirewallBehavior", FirewallBehavior );


				}
				ok = true;
			}
			catch
			{
				ok = false;
			}

			return ok;
		}


	} // class FirewallDataObject



	/// <summary>
	/// XDD data object.
	/// </summary>
	public class XDDDataObject : ClientConfigDataObject
	{
		/// <summary>
		/// ARP and WAP monitoring flags. Their OR decides the overall "xdd" attribute saved by
		/// OnOk.
		/// </summary>
		private bool _arp;
		private bool _wap;
		private string _arpSelected = string.Empty;
		private string _wapSelected = string.Empty;
		/// <summary>
		/// Written to and read from the "dwnldfreq" attribute as a decimal string.
		/// </summary>
		private int _downloadFrequency;
		/// <summary>
		/// Constructor that initializes the data.
		/// </summary>
		public XDDDataObject() : base()
		{
			tagName = @"Xdd";
		}

		/// <summary>
		/// Is ARP monitoring enabled?
		/// </summary>
		public bool ARP
		{
			get
			{
				return _arp;
			}
			set
			{
				_arp = value;
			}
		}

		/// <summary>
		/// Is WAP monitoring enabled?
		/// </summary>
		public bool WAP
		{
			get
			{
				return _wap;
			}
			set
			{
				_wap = value;
			}
		}

		/// <summary>
		/// Selected ARP definition file.
		/// </summary>
		public string SelectedARP
		{
			get
			{
				return _arpSelected;
			}
			set
			{
				_arpSelected = value;
			}
		}

		/// <summary>
		/// Selected WAP definition file.
		/// </summary>
		public string SelectedWAP
		{
			get
			{
				return _wapSelected;
			}
			set
			{
				_wapSelected = value;
			}
		}

		/// <summary>
		/// The download frequency in days.
		/// </summary>
		public int DownloadFrenquency
		{
			get
			{
				return _downloadFrequency;
			}
			set
			{
				_downloadFrequency = value;
			}
		}

		/// <summary>
		/// Save out XDD settings.
		/// </summary>
		/// <returns></returns>
		public override bool OnOk( XmlDocument settings )
		{
			bool ok = false;

			if ( this.InitXmlDoc( settings ) )
			{
				try
				{
					// The overall switch is derived rather than stored: enabled if either ARP or
					// WAP is on, so turning both off saves "disable".
					bool isEnabled = ((ARP) || (WAP));

					// Flags are saved as "enable"/"disable", the exact strings OnLoad tests for.
					this.AppendAttribute( "arp", ARP ? "enable" : "disable" );
					this.AppendAttribute( "wap", WAP ? "enable" : "disable" );
					this.AppendAttribute( "arpsel", SelectedARP );
					this.AppendAttribute( "wapsel", SelectedWAP );
					this.AppendAttribute( "dwnldfreq", Convert.ToString( this.DownloadFrenquency ) );
					this.AppendAttribute( "xdd", isEnabled ? "enable" : "disable" );

					this.FinalizeXmlDoc();
					ok = true;
				}
				catch ( Exception )
				{
					ok = false;
				}
			}

			return ok;
		}

		/// <summary>
		/// Load up the settings.
		/// </summary>
		/// <param name="settings"></param>
		/// <returns></returns>
		public override bool OnLoad( XmlDocument settings )
		{
			bool ok = false;

			try
			{
				XmlNodeList elements = settings.GetElementsByTagName( tagName );

				//Walk through the attributes and get the values for our setting selections
				foreach ( XmlNode element in elements )
				{
					XmlAttributeCollection attrs = element.Attributes;
					XmlNode attr = null;

					//Load ARP value.
					attr = attrs.GetNamedItem("arp");
					if ( attr != null )
					{
						this.ARP = (attr.Value.Equals("enable"));
					}

					//Load WAP value.
					attr = attrs.GetNamedItem("wap");
					if ( attr != null )
					{
						this.WAP = (attr.Value.Equals("enable"));
					}

					//Load XDD value.
					attr = attrs.GetNamedItem("xdd");
					// The "xdd" value goes to Pm.XddActive rather than to this object, and it is
					// skipped when Pm is null.
					if ( ( attr != null ) && ( this.Pm != null ) )
					{
						this.Pm.XddActive = (attr.Value.Equals("enable"));
					}

					//Load ARP SELECTED value.
					attr = attrs.GetNamedItem("arpsel");
					if ( attr != null )
					{
						this.SelectedARP = attr.Value;
					}

					//Load WAP SELECTED value.
					attr = attrs.GetNamedItem("wapsel");
					if ( attr != null )
					{
						this.SelectedWAP = attr.Value;
					}

					//Load download frequency value.
					attr = attrs.GetNamedItem("dwnldfreq");
					if ( attr != null )
					{
						// Convert.ToInt32 throws on non-numeric text. The catch then returns
						// false, but attributes already read from this element keep their new
						// values.
						this.DownloadFrenquency = Convert.ToInt32( attr.Value );
					}
				}
				ok = true;
			}
			catch ( Exception )
			{
				ok = false;
			}

			return ok;
		}

		/// <summary>
		/// Build the MSI for XDD.
		/// </summary>
		/// <returns></returns>
		public override bool BuildMsi()
		{
			// Runs xddclient.exe three times in a fixed order, with -i, -s and then -u. The -u run
			// uses RunType.Elevated while the other two are hidden. Any exception, including one
			// from Pm or Pm.msiApi, makes the method return false.
			bool ok = false;
			try
			{
				//Configure and update the xdd client interval.
				Pm.msiApi.RunApplication( @"[LDCLIENT]\xddclient.exe", "-i", CyviVia.ManagementSuite.SimpleMsi.OSType.Windows, RunType.Hidden, true );
				Pm.msiApi.RunApplication( @"[LDCLIENT]\xddclient.exe", "-s", CyviVia.ManagementSuite.SimpleMsi.OSType.Windows, RunType.Hidden, false );
				Pm.msiApi.RunApplication( @"[LDCLIENT]\xddclient.exe", "-u", CyviVia.ManagementSuite.SimpleMsi.OSType.Windows, RunType.Elevated, true );
				ok = true;
			}
			catch
			{
				ok = false;
			}

			return ok;
		}
	} // class XDDDataObject



	/// <summary>
	/// This class handles the radius data items.
	/// </summary>
	public class RadiusDataObject : ScheduleDataObject
	{
		/// <summary>
		/// Kept as a string in the XML but written to the registry as an integer by BuildMsi.
		/// </summary>
		private string _rsBehavior;
		private bool _removeOldRS;

		public string RSBehavior
		{
			get
			{
				return _rsBehavior;
			}
			set
			{
				_rsBehavior = value;
			}
		}

		public bool RemoveOldRS
		{
			get
			{
				return _removeOldRS;
			}
			set
			{
				_removeOldRS = value;
			}
		}

		public RadiusDataObject() : base()
		{
			// An empty behavior means BuildMsi writes no RSBehavior registry value.
			this.RSBehavior = "";

			this.tagName = @"Radius";

			RemoveOldRS = false;
		}

		/// <summary>
		/// Save out Radius settings.
		/// </summary>
		/// <returns></returns>
		public override bool OnOk( XmlDocument settings )
		{
			bool ok = false;

			if ( this.InitXmlDoc( settings ) )
			{
				try
				{
					//Append Radius specific fields.
					this.AppendAttribute( "RSBehavior", this.RSBehavior );
					this.AppendAttribute("RemoveOldRS", (RemoveOldRS ? "true" : "false"));
					this.FinalizeXmlDoc();
					ok = true;
				}
				catch ( Exception )
				{
					ok = false;
				}
			}

			return ok;
		}

		public override bool OnLoad( XmlDocument settings )
		{
			bool ok = false;

			try
			{
				XmlNodeList elements = settings.GetElementsByTagName( tagName );

				//Walk through the attributes and get the values for our setting selections
				foreach ( XmlNode element in elements )
				{
					XmlAttributeCollection attrs = element.Attributes;
					XmlNode attr = null;

					//Get behavior selection
					attr = attrs.GetNamedItem("RSBehavior");
					if ( attr != null )
					{
						// Unlike the antivirus and firewall IDs, this value is stored as read,
						// without ConvertIDToGuid.
						this.RSBehavior = attr.Value;
					}

					attr = attrs.GetNamedItem("RemoveOldRS");
					if ( attr != null )
					{						
						// Case-sensitive, matching the lowercase "true"/"false" written by OnOk.
						this.RemoveOldRS = attr.Value.Equals("true");
					}

				}
				ok = true;
			}
			catch ( Exception )
			{
				ok = false;
			}

			return ok;
		}


		public override bool BuildMsi()
		{
			bool ok = false;

			try
			{
				if ( this.RSBehavior.Length > 0 )
				{
					// Convert.ToInt32 turns the text into a number, so "3" is written as integer
					// 3. Non-numeric text throws, BuildMsi returns false, and the removal step
					// below is not reached.
					Pm.msiApi.AddRegistryValue( @"SOFTWARE\CyviVia\ManagementSuite\WinClient\Radius", "RSBehavior", Convert.ToInt32(this.RSBehavior) );
				}


				string arguments = "";
				// Reads the backing field directly; the RemoveOldRS property returns the same
				// value.
				if(_removeOldRS)
				{
					// arguments starts empty, so the += here amounts to a plain assignment.
					arguments += "/showui=false /removeOldRS";
					Pm.msiApi.RunApplication( @"[LDCLIENT]\radiusserver.exe", arguments, RunType.Hidden, true );
				}

				ok = true;
			}
			catch
			{
				ok = false;
			}

			return ok;
		}

	} // class RadiusDataObject

	/// <summary>
	/// Custom Variables Message settings.
	/// </summary>
    public class CustomVariablesDataObject : ScheduleDataObject
	{
        /// <summary>
        /// Behavior ID that BuildMsi writes to the registry, deletes there, or leaves alone
        /// depending on its sign.
        /// </summary>
        private string _cvBehavior;

		public CustomVariablesDataObject() : base()
		{
			CVBehavior = "";

			tagName = "CustomVars";
		}

        public string CVBehavior
        {
            get
            {
                return _cvBehavior;
            }
            set
            {
                _cvBehavior = value;
            }
        }

		public override bool OnOk( XmlDocument settings )
		{
			bool ok = false;

			if ( this.InitXmlDoc( settings ) )
			{
				try
				{
                    AppendAttribute("CVBehavior", CVBehavior);

					// This is the only object here that also saves schedule items. They go between
					// its own attribute and FinalizeXmlDoc, and OnLoad reads them back with
					// ReadScheduleItems.
					WriteScheduleItems();

					FinalizeXmlDoc();

					ok = true;
				}
				catch ( Exception )
				{
					ok = false;
				}
			}

			return ok;
		}

		public override Type ExportableType
		{
			get
			{
                // Reuses the agent behavior type from VulScanDataObject instead of resolving a
                // type of its own.
                return VulScanDataObject.AgentBehaviorType;
			}
		}

		/// <summary>
		/// Load settings from config XML. Also load up the schedule items.
		/// </summary>
		/// <param name="settings"></param>
		/// <returns></returns>
		public override bool OnLoad( XmlDocument settings )
		{
			bool ok = false;

			try
			{
				XmlNodeList elements = settings.GetElementsByTagName( tagName );

				//Walk through the attributes and get the values for our setting selections				
				foreach ( XmlNode element in elements )
				{
					XmlAttributeCollection attrs = element.Attributes;
					XmlNode attr = null;

                    //Get behavior selection
                    attr = attrs.GetNamedItem("CVBehavior");
                    if ( attr != null )
                    {
                        CVBehavior = ConvertIDToGuid(attr.Value);
                    }

					// Schedule items are read from the same element's attributes, so a document
					// with several matching elements ends with the last one's schedule.
					ReadScheduleItems( attrs );
				}
				ok = true;
			}
			catch ( Exception )
			{
				ok = false;
			}

			return ok;
		}

		public override bool BuildMsi()
		{
			bool ok = false;

			try
			{
				// Nothing happens when the API is missing or no behavior is set.
				if ( ( Pm.msiApi != null ) && ( CVBehavior.Length > 0 ) )
                {
                    // "-2" deletes the registry value and any other value starting with "-" leaves
                    // the registry untouched. Everything else is written. For example, "-1" does
                    // nothing and "5" writes "5".
                    if (CVBehavior.CompareTo("-2") == 0)
                        Pm.msiApi.DeleteRegistryValue( @"SOFTWARE\CyviVia\ManagementSuite\WinClient\Vulscan", "CVBehavior" ); 
                    else if (!CVBehavior.StartsWith("-"))
                         Pm.msiApi.AddRegistryValue( @"SOFTWARE\CyviVia\ManagementSuite\WinClient\Vulscan", "CVBehavior", CVBehavior );

                }

				ok = true;
			}
			catch
			{
				ok = false;
			}

			return ok;
		}
	}

    /// <summary>
    /// This class sets the value for Real-Time Inventory Monitor
    /// </summary>
    public class RealTimeInventoryDataObject : ClientConfigDataObject
    {
        // Constants to represent current Real-Time Inventory properties
        private static string _rtbase = @"RTBase";
        /// <summary>
        /// Attribute names on the start element that SetSettings reads. They are also exposed
        /// through the static properties below.
        /// </summary>
        private static string _rtplus = @"RTPlus";
        /// <summary>
        /// State text that SetSettings compares with; only an exact "enable" selects a feature.
        /// </summary>
        private static string _rtenable = @"enable";
        private static string _rtdisable = @"disable";
        private bool _rtbase_selected = false;
        private bool _rtplus_selected = false;
        /// <summary>
        /// Filled once in the constructor. If the lookup fails it stays empty, because the
        /// exception is only traced.
        /// </summary>
        private string _core_name = string.Empty;

        public static string RTBase
        {
            get
            {
                return _rtbase;
            }
        }

        public static string RTPlus
        {
            get
            {
                return _rtplus;
            }
        }

        // Button states.

        public static string RTEnable
        {
            get
            {
                return _rtenable;
            }
        }

        public static string RTDisable
        {
            get
            {
                return _rtdisable;
            }
        }

        // Base
        public bool RTBaseSelected
        {
            get
            {
                return _rtbase_selected;
            }
            set
            {
                _rtbase_selected = value;
            }
        }

        public bool RTPlusSelected
        {
            get
            {
                return _rtplus_selected;
            }
            set
            {
                _rtplus_selected = value;
            }
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        public RealTimeInventoryDataObject()
        {
            tagName = @"RT_Inventory_Monitor";
            try
            {
                _core_name = GetCoreInfo.csGetCoreserverName();
            }
            catch ( Exception ex )
            {
                Trace.WriteLine( "RealTimeInventoryDataObject() - exception getting core name - " + ex.Message );
            }
        }

        /// <summary>
        /// Get button states for Real-Time Inventory monitor controls from the settings XML, or from the database when not present.
        /// </summary>
        private void SetSettings( XmlDocument settings )
        {
            try
            {
                string state;

                // Reads only the first start element found at any depth, using an XPath
                // "descendant::" query on StartDataObject.StartTagName.
                XmlNode pNode = settings.SelectSingleNode( "descendant::" + StartDataObject.StartTagName );

                if ( null != pNode )
                {
                    XmlAttributeCollection attrs = pNode.Attributes;
                    XmlNode attr = null;

                    attr = attrs.GetNamedItem( _rtbase );
                    if ( null != attr )
                    {
                        state = Convert.ToString( attr.Value );
                        // A missing attribute leaves the flag as it was. Any text other than
                        // "enable" clears it.
                        _rtbase_selected = state.Equals( RTEnable );
                    }

                    attr = attrs.GetNamedItem( _rtplus );
                    if ( null != attr )
                    {
                        state = Convert.ToString( attr.Value );
                        _rtplus_selected = state.Equals( RTEnable );
                    }
                }
                else
                {
                    // Without a start element, the flags come from the ClientConfig row named by
                    // Pm.Name. Only a row with ProductType 2 and OsType 1 selects both flags and
                    // switches Pm.OsType to WinServer. Every other row, or no row, leaves them
                    // unchanged.
                    try
                    {
                        // Pm.Name is passed as a query parameter rather than being placed into the
                        // SQL text.
                        DataRow row = DB.db.ExecuteRowP( "SELECT ProductType, OsType FROM ClientConfig WHERE Name=?", Pm.Name );

                        if ( null != row && Convert.ToInt32( row["ProductType"].ToString() ) == 2 && Convert.ToInt32( row["OsType"].ToString() ) == 1 )
                        {
                            _rtbase_selected = true;
                            _rtplus_selected = true;
                            Pm.OsType = OSType.WinServer;
                        }
                    }
                    catch ( Exception e )
                    {
                        RollingLog.Log( "Error \"{0}\" getting configuration information for ID {1}", new object[] { e.Message, Pm.Name } );
                    }

                }
            }
            catch ( Exception ex )
            {
                Trace.WriteLine( "RealTimeInventoryDataObject - SetSettings() - " + ex.Message );
            }
        }

        /// <summary>
        /// Required abstract method - sets up default values - RTBase for desktops and RTPlus for servers
        /// </summary>
        public override void SetDefaultValues()
        {
            // Both flags follow osType together: WinServer sets both true and any other OS type
            // clears both.
            _rtbase_selected = this.osType == OSType.WinServer ? true : false;
            _rtplus_selected = this.osType == OSType.WinServer ? true : false;
        }

        public override bool OnLoad( XmlDocument settings )
        {
            // Always reports success, because SetSettings catches and logs its own exceptions.
            SetSettings( settings );
            return true;
        }

        public override bool OnOk( XmlDocument settings )
        {
            return true;
        }

        public override bool BuildMsi()
        {
            return true;
        }
    }

	/// <summary>
	/// added for support Spyware block feature in ordinary clientconfig.xml for desktops
	/// this class handles the spyware/appBlock data items.
	/// </summary>
	public class SpywareAppBlockDataObject : ClientConfigDataObject
	{
		/// <summary>
		/// Spyware and app-block flags. All of them are forced to false whenever IsSpywareLicensed
		/// returns false.
		/// </summary>
		private bool _monitorSpyware;
		private bool _notifySpyware;
		private bool _promptUnknownApp;
		
		public bool MonitorSpyware
		{
			get
			{
				return _monitorSpyware;
			}
			set
			{
				_monitorSpyware = value;
			}
		}
		
		public bool NotifySpyware
		{
			get
			{
				return _notifySpyware;
			}
			set
			{
				_notifySpyware = value;
			}
		}

		public bool PromptUnknownApp
		{
			get
			{
				return _promptUnknownApp;
			}
			set
			{
				_promptUnknownApp = value;
			}
		}

		public SpywareAppBlockDataObject() : base()
		{			
			tagName = "SpywareAppBlock";
			// these values my be overwritten by onload method
			MonitorSpyware = false;
			NotifySpyware = false;
			PromptUnknownApp = false;
			//spyware not licensed, keep spyware settings inactive
			if ( !IsSpywareLicensed() )
			{
				SetInactiveDefaults();
			}

		}


		/// <summary>
		/// set inactive default values if spyware is not licensed.
		/// </summary>
		private void SetInactiveDefaults()
		{
			MonitorSpyware = false;
			NotifySpyware = false;
			PromptUnknownApp = false;
		}

		/// <summary>
		///Save out spyware/appBlock settings.
		/// </summary>
		/// <returns>bool result, indicates update operation succ/fail</returns>
		public override bool OnOk( XmlDocument settings )
		{
			bool ok = false;

			if ( !this.InitXmlDoc( settings ) )
			{
				return ok;
			}
			
			try
			{
				//Append Spyware specific fields.
				AppendAttribute( "MonitorSpyware", (MonitorSpyware ? "true" : "false") );
				AppendAttribute( "NotifySpyware", (NotifySpyware ? "true" : "false") );
				AppendAttribute( "PromptUnknownApp", (PromptUnknownApp ? "true" : "false") );
				
				FinalizeXmlDoc();
				ok = true;
			}
			catch ( Exception )
			{
				ok = false;
			}
			return ok;
		}

		public override bool OnLoad( XmlDocument settings )
		{
			bool ok = false;

			try
			{
				XmlNodeList elements = settings.GetElementsByTagName( tagName );

				//Walk through the attributes and get the values for our setting selections
				foreach ( XmlNode element in elements )
				{
					XmlAttributeCollection attrs = element.Attributes;
					XmlNode attr = null;

					//Get MonitorSpyware selection
					attr = attrs.GetNamedItem("MonitorSpyware");
					if ( attr != null )
					{
						this.MonitorSpyware = attr.Value.Equals("true");
					}
					// get NotifySpyware setting
					attr = attrs.GetNamedItem("NotifySpyware");
					if ( attr != null )
					{						
						this.NotifySpyware = attr.Value.Equals("true");
					}

					// get whether is prompt unknown items
					attr = attrs.GetNamedItem("PromptUnknownApp");
					if ( attr != null )
					{						
						PromptUnknownApp = attr.Value.Equals("true");
					}

				}

				// Licensing is checked after reading, so an unlicensed setup overrides whatever
				// values the document stored.
				if ( !IsSpywareLicensed() )
				{
					SetInactiveDefaults();
				}
				ok = true;
			}
			catch ( Exception )
			{
				ok = false;
			}

			return ok;
		}

		/// <summary>
		/// Build up MSI.
		/// </summary>
		/// <returns></returns>
		public override bool BuildMsi()
		{
			bool ok = false;

			try
			{
				if ( Pm.msiApi != null )
				{
					// Each flag is written as 1 or 0 under the software monitoring key. For
					// example, MonitorSpyware true writes watchForSpyware = 1.
					Pm.msiApi.AddRegistryValue( @"SOFTWARE\CyviVia\ManagementSuite\WinClient\SoftwareMonitoring", "watchForSpyware", ( MonitorSpyware ? 1 : 0 ) );
					Pm.msiApi.AddRegistryValue( @"SOFTWARE\CyviVia\ManagementSuite\WinClient\SoftwareMonitoring", "warnWhenSpywareBlocked", ( NotifySpyware ? 1 : 0 ) );
					Pm.msiApi.AddRegistryValue( @"SOFTWARE\CyviVia\ManagementSuite\WinClient\SoftwareMonitoring", "promptForUnknownApps", ( PromptUnknownApp ? 1 : 0 ) );
				}
				ok = true;
			}
			catch
			{
				ok = false;
			}

			return ok;
		}
	}

	/// <summary>
	/// This class handles the appblock data items. Ordinary AppBlock feature must be supported for both desktop and server system
	/// </summary>
	public class AppBlockDataObject : ClientConfigDataObject
	{
		/// <summary>
		/// App-block flags. They start true in the constructor and are reset by SetDefaultValues
		/// according to the OS type.
		/// </summary>
		private bool _monitorAppBlock;
		private bool _notifyAppBlock;
		public bool MonitorAppBlock
		{
			get
			{
				return _monitorAppBlock;
			}
			set
			{
				_monitorAppBlock = value;
			}
		}

		public bool NotifyAppBlock
		{
			get
			{
				return _notifyAppBlock;
			}
			set
			{
				_notifyAppBlock = value;
			}
		}

		public AppBlockDataObject() : base()
		{
			//Info for main client config settings tag
			tagName = "AppBlock";
			// set default settings, this may be overwritten by OnLoad Method
			MonitorAppBlock = true;
			NotifyAppBlock = true;

		}

		public override void SetDefaultValues() 
		{
			// The reverse of the real-time inventory defaults: WinServer clears both flags and any
			// other OS type sets both.
			MonitorAppBlock = !(this.osType == OSType.WinServer);
			NotifyAppBlock = !(this.osType == OSType.WinServer);
		}

		/// <summary>
		///Save out appBlock settings.
		/// </summary>
		/// <returns></returns>
		public override bool OnOk( XmlDocument settings )
		{
			bool ok = false;

			if ( !this.InitXmlDoc( settings ) )
			{
				return ok;
			}

			try
			{
				//Append AppBlock specific fields.
				AppendAttribute( "MonitorAppBlock", (MonitorAppBlock ? "true" : "false") );
				AppendAttribute( "NotifyAppBlock", (NotifyAppBlock ? "true" : "false") );
				
				FinalizeXmlDoc();
				ok = true;
			}
			catch ( Exception )
			{
				ok = false;
			}
			return ok;
		}

		public override bool OnLoad( XmlDocument settings )
		{
			bool ok = false;
			try
			{
				XmlNodeList elements = settings.GetElementsByTagName( tagName );

				//to keep system backward compatibility...
				if ( elements.Count == 0 )
					elements = settings.GetElementsByTagName("SpywareAppBlock");

				//Walk through the attributes and get the values for our setting selections
				foreach ( XmlNode element in elements )
				{
					XmlAttributeCollection attrs = element.Attributes;
					XmlNode attr = null;

					//Get MonitorAppBlock selection
					attr = attrs.GetNamedItem("MonitorAppBlock");
					if ( attr != null )
					{
						MonitorAppBlock = attr.Value.Equals("true");
					}
					// get NotifyAppBlock setting
					attr = attrs.GetNamedItem("NotifyAppBlock");
					if ( attr != null )
					{						
						NotifyAppBlock = attr.Value.Equals("true");
					}					
				}
				ok = true;
			}
			catch ( Exception )
			{
				ok = false;
			}

			return ok;
		}
		/// <summary>
		/// Build up MSI.
		/// </summary>
		/// <returns></returns>
		public override bool BuildMsi()
		{
			bool ok = false;

			try
			{
				if ( Pm.msiApi != null )
				{
                    // Written as 1 or 0, in the same registry key that SpywareAppBlockDataObject
                    // uses.
                    Pm.msiApi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\WinClient\SoftwareMonitoring", "watchForApps", (MonitorAppBlock ? 1 : 0));
                    Pm.msiApi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\WinClient\SoftwareMonitoring", "warnWhenAppBlocked", (NotifyAppBlock ? 1 : 0)); 
				}
				ok = true;
			}
			catch
			{
				ok = false;
			}

			return ok;
		}
	}


	/// <summary>
	/// This class handles the Agent Watcher data items.
	/// </summary>
	public class AgentWatcherDataObject : ClientConfigDataObject
	{
		private bool		_bUseWatcher;
		private string		_strSelectedSetting = string.Empty;
		/// <summary>
		/// Full path as given; _strIniName holds the part after the last separator.
		/// </summary>
		private string		_strIniPath;
		private string		_strIniName;

		public bool bUseWatcher
		{
			get				{ return _bUseWatcher;			}
			set				{ _bUseWatcher = value;			}
		}

		public string strSelectedSetting
		{
			get				{ return _strSelectedSetting;	}
			set				{ _strSelectedSetting = value;	}
		}

		/// <summary>
		/// Write-only. Setting it also derives _strIniName from the text after the last backslash,
		/// or after the last forward slash when there is no backslash. For example, "C:\x\a.ini"
		/// gives "a.ini", "dir/b.ini" gives "b.ini", "c.ini" stays "c.ini", and "a\b/c.ini" gives
		/// "b/c.ini" because a backslash is preferred.
		/// </summary>
		public string strIniPath
		{
			set	
			{ 
				_strIniPath = value;

				int i = _strIniPath.LastIndexOf( "\\" );
				if ( i < 0 ) 
					i = _strIniPath.LastIndexOf( "/" );

				if ( i >= 0 )
					_strIniName = _strIniPath.Substring( i + 1 );
				else
					_strIniName = _strIniPath;
			}
		}

		public AgentWatcherDataObject() : base()
		{
			tagName = "AgentWatcher";
			bUseWatcher = false;
		}

		/// <summary>
		/// Save out Agent Setting Watcher settings.
		/// </summary>
		/// <returns></returns>
		public override bool OnOk( XmlDocument settings )
		{
			bool ok = false;

			if ( !this.InitXmlDoc( settings ) ) return false;			

			try
			{
				// bool.ToString writes "True"/"False", which Convert.ToBoolean in OnLoad parses
				// without regard to case.
				AppendAttribute( "useWatcher", _bUseWatcher.ToString()	);
				AppendAttribute( "selectedSetting", _strSelectedSetting	);
				AppendAttribute( "iniPath", _strIniPath					);
				AppendAttribute( "iniName", _strIniName					);
							
				FinalizeXmlDoc();
				ok = true;
			}
			catch ( Exception )
			{
				ok = false;
			}

			return ok;
		}

		public override bool OnLoad( XmlDocument settings )
		{
			bool ok = false;

			try
			{
				XmlNodeList elements = settings.GetElementsByTagName( tagName );

				//Walk through the attributes and get the values for our setting selections
				foreach ( XmlNode element in elements )
				{
					XmlAttributeCollection attrs = element.Attributes;
					XmlNode attr = null;

					//Get useWatcher selection
					attr = attrs.GetNamedItem("useWatcher");
					if ( attr != null )
						_bUseWatcher = Convert.ToBoolean( attr.Value );
                   
					attrs = element.Attributes;
					//Get selectedSetting selection
					attr = attrs.GetNamedItem("selectedSetting");
					if ( attr != null )
						_strSelectedSetting = attr.Value;

					attrs = element.Attributes;
					//Get iniPath selection
					attr = attrs.GetNamedItem("iniPath");
					// Goes through the strIniPath setter, so the file name is recomputed from the
					// path; the saved iniName attribute is never read back.
					if ( attr != null )
						strIniPath = attr.Value.ToString();
				}

				ok = true;
			}
			catch ( Exception )
			{
				ok = false;
			}

			return ok;
		}

		/// <summary>
		/// Build up MSI.
		/// </summary>
		/// <returns></returns>
		public override bool BuildMsi()
		{
			bool ok = false;

			try
			{
				if ( Pm.msiApi != null )
				{
					// NewConfiguration is set to 1 on every build, together with the configuration
					// file name taken from the path.
					Pm.msiApi.AddRegistryValue( @"Software\CyviVia\ManagementSuite\AgentWatcher", "NewConfiguration", 1 );
					Pm.msiApi.AddRegistryValue( @"Software\CyviVia\ManagementSuite\AgentWatcher", "Configuration File", _strIniName );
				}
				ok = true;
			}
			catch ( Exception )
			{
				ok = false;
			}

			return ok;
		}
	}
}
