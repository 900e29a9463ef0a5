/*
 * Builds a Windows Installer package that installs and configures the AdvanceAgent.exe download
 * service, and lists the packages already built. The settings held in the properties become
 * registry values written by the package, so they must be set before MakeAdvanceAgentMSI is
 * called. While the cabinet is built, curllib.dll in the logon folder is swapped for
 * Curllib_nossl.dll so that the non-SSL copy is what gets packaged. The saved original is then
 * copied back, so ChangeCurllibToNoSSL and RestoreCurllibToNormal always run as a pair around the
 * build.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SimpleMsi;
using MsiOSType = CyviVia.ManagementSuite.SimpleMsi.OSType;

namespace ClientConfig
{
	public class AdvanceAgentData
	{
		/// <summary>
		/// Backup name for the original curllib.dll while the non-SSL copy stands in its place;
		/// RestoreCurllibToNormal copies it back under the real name.
		/// </summary>
		private const string CURLLIB_TEMP_NAME = "curllib.tmp";

		/// <summary>
		/// These field values are what the package writes when a caller changes nothing; the
		/// boolean fields end up in the registry as 1 or 0.
		/// </summary>
		private bool _peerDownloadOnly = false;
		private bool _usePreferedServer = false;
		private bool _dynBandwidthThrottle = true;
		private int _minAvailBWPercent = 0;
		private int	_delayBetweenPkts = 1;
		private int	_daysInCache = 14;
		private string _packageSource = "";
		private string _packageHash = "";
		private bool _limitToOne = false;
		private int	_maxPercentBW = 50;


		public AdvanceAgentData()
		{
		}

		public bool PeerDownLoadOnly
		{
			get { return _peerDownloadOnly; }
			set { _peerDownloadOnly = value; }
		}
		/// <summary>
		/// The two bandwidth auto-properties start at 0, unlike the other settings, which have
		/// explicit field defaults.
		/// </summary>
		public int AllowedBandwidthLAN
		{
			get; set;
		}

		public int AllowedBandwidthWAN
		{
			get; set;
		}
		
		public bool UsePreferedServer
		{
			get { return _usePreferedServer; }
			set { _usePreferedServer = value; }
		}

		public bool DynamicBandwidthThrottle
		{
			get { return _dynBandwidthThrottle; }
			set { _dynBandwidthThrottle = value; }
		}

		public int MinAvailBWPercent
		{
			get { return _minAvailBWPercent; }
			set { _minAvailBWPercent = value; }
		}

		public int DelayBetweenPkts
		{
			get { return _delayBetweenPkts; }
			set { _delayBetweenPkts = value; }
		}

		public int DaysInCache
		{
			get { return _daysInCache; }
			set { _daysInCache = value; }
		}

		public string PackageSource
		{
			get { return _packageSource; }
			set { _packageSource = value; }
		}

		public string PackageHash
		{
			get { return _packageHash; }
			set { _packageHash = value; }
		}

		public bool LimitToOne
		{
			get { return _limitToOne; }
			set { _limitToOne = value; }
		}

		public int MaxPercentBW
		{
			get { return _maxPercentBW; }
			set { _maxPercentBW = value; }
		}
		
		/// <summary>
		/// First saves curllib.dll as curllib.tmp, then overwrites curllib.dll with
		/// Curllib_nossl.dll. Any exception is swallowed and yields false. If only the second copy
		/// fails, the backup exists but curllib.dll is unchanged, and the caller then skips
		/// packaging.
		/// </summary>
		private bool ChangeCurllibToNoSSL()
		{
			bool result = false;

			try
			{
				File.Copy(Path.Combine(DB.LDLogonPath, "curllib.dll"), Path.Combine(DB.LDLogonPath, CURLLIB_TEMP_NAME), true);
				File.Copy(Path.Combine(DB.LDLogonPath, "Curllib_nossl.dll"), Path.Combine(DB.LDLogonPath, "curllib.dll"), true);
				result = true;
			}
			catch
			{
			}
			
			return result;
		}


		/// <summary>
		/// Copies curllib.tmp back over curllib.dll and ignores any error. It runs from
		/// MakeAdvanceAgentMSI's finally block whether or not the swap succeeded.
		/// </summary>
		private void RestoreCurllibToNormal()
		{
			try
			{
				File.Copy(Path.Combine(DB.LDLogonPath, CURLLIB_TEMP_NAME), Path.Combine(DB.LDLogonPath, "curllib.dll"), true);
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Creates agentDir\agentName.msi, for example C:\Out\Branch.msi, from a cabinet of agent
		/// binaries in the logon folder plus install actions, uninstall actions and registry
		/// settings. Every step is AND-ed into result, so true needs a successful Load and every
		/// later call to report success. An exception shows its message and returns whatever result
		/// held when it was thrown.
		/// </summary>
		public bool MakeAdvanceAgentMSI(string agentDir, string agentName)
		{
			string msiPath = agentDir + @"\" + agentName + ".msi";
			bool result = false;
			
			try
			{
				CabFile cab = new CabFile();
			
				cab.AddFile(Path.Combine(DB.LDLogonPath, "cba8cleanup.exe"));
				cab.AddFile(Path.Combine(DB.LDLogonPath, "AdvanceAgent.exe"));
				cab.AddFile(Path.Combine(DB.LDLogonPath, "tmcclnt.dll"));
				cab.AddFile(Path.Combine(DB.LDLogonPath, "lddwnld.dll"));
				cab.AddFile(Path.Combine(DB.LDLogonPath, "ldredirect.dll"));
				cab.AddFile(Path.Combine(DB.LDLogonPath, "libhttp.dll"));
				cab.AddFile(Path.Combine(DB.LDLogonPath, "fwregister.exe"));
				
				// Packaging happens only when the swap succeeded, so the curllib.dll added to the
				// cabinet is always the non-SSL copy; a failed swap returns false without building
				// the package.
				if (ChangeCurllibToNoSSL())
				{
					cab.AddFile(Path.Combine(DB.LDLogonPath, "curllib.dll"));
				
					using (SimpleMsi simpleMsi = new SimpleMsi())
					{
						if (simpleMsi.Load(msiPath))
						{
							result = true;
			
							simpleMsi.ProductName = "Advance Agent";
							// A fresh product code on every build gives each package its own
							// identity; the same code is stored below under the ProductCode
							// registry value.
							simpleMsi.ProductCode = SimpleMsi.MakeNewGuid();
							simpleMsi.SuppressReboot = true;
			
							// After the cabinet, install actions are added in this sequence: stop
							// and unregister any existing agent, stop tmcsvc.exe from both the
							// [LDCLIENT] path and the fixed C:\ldclient path, stop the service,
							// register the firewall entry, then register and start the agent.
							result &= simpleMsi.AddCab(cab);
							
							// stop the advance agent
							result &= simpleMsi.RunApplication(@"[LDCLIENT]\AdvanceAgent.exe", "/stop", MsiOSType.All, RunType.OnInstall, true);
							result &= simpleMsi.RunApplication(@"[LDCLIENT]\AdvanceAgent.exe", "/unregister", MsiOSType.All, RunType.OnInstall, true);
			
							// stop the tms client
							result &= simpleMsi.RunApplication(@"[LDCLIENT]\tmcsvc.exe", "/r", MsiOSType.All, RunType.OnInstall, true);
							
							// we still have to run from the hard coded path for bug(?) reasons
							result &= simpleMsi.RunApplication(@"C:\ldclient\tmcsvc.exe", "/r", MsiOSType.All, RunType.OnInstall, true);
			
							// stop the TMC service
							result &= simpleMsi.StopService("CyviVia Targeted Multicast");
			
							// regitster the firewall
							result &= simpleMsi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\WinClient", "Path", "[LDCLIENT]");
							// The Path value written just before records the client folder.
							// fwregister.exe receives the product name and the full agent path as
							// two separately quoted arguments.
							result &= simpleMsi.RunApplication("fwregister.exe", "\"[ProductName]\" \"[LDCLIENT]\\AdvanceAgent.exe\"", MsiOSType.All, RunType.OnInstall, true, true);
							
							// register advance agent service
							result &= simpleMsi.RunApplication("AdvanceAgent.exe", "/register \"[ProductName]\"", MsiOSType.All, RunType.OnInstall, true, true);
			
							// start the advance agent
							result &= simpleMsi.RunApplication("AdvanceAgent.exe", "/start", MsiOSType.All, RunType.OnInstall, true, true);
		
							// on uninstall, we have to stop and unregister it
							result &= simpleMsi.RunApplication("AdvanceAgent.exe", "/stop", MsiOSType.All, RunType.OnUninstall, true, true);
							// Uninstall mirrors install: the agent is stopped and unregistered
							// first, then tmcsvc.exe is run with /i and /s from both paths.
							result &= simpleMsi.RunApplication("AdvanceAgent.exe", "/unregister", MsiOSType.All, RunType.OnUninstall, true, true);
		
							// on uninstall restart tmc since we may have stopped it above
							result &= simpleMsi.RunApplication(@"[LDCLIENT]\tmcsvc.exe", "/i", MsiOSType.All, RunType.OnUninstall, true);
							result &= simpleMsi.RunApplication(@"[LDCLIENT]\tmcsvc.exe", "/s", MsiOSType.All, RunType.OnUninstall, true);
							
							// we still have to run from the hard coded path for bug(?) reasons
							result &= simpleMsi.RunApplication(@"C:\ldclient\tmcsvc.exe", "/i", MsiOSType.All, RunType.OnUninstall, true);
							result &= simpleMsi.RunApplication(@"C:\ldclient\tmcsvc.exe", "/s", MsiOSType.All, RunType.OnUninstall, true);
		
							// All settings share one AdvanceAgent key. The value names match the
							// property names except MaxPercentBW, which is written as
							// MaxPercentBandWidth.
							result &= simpleMsi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\WinClient\AdvanceAgent", "PeerDownLoadOnly", PeerDownLoadOnly ? 1 : 0);
							result &= simpleMsi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\WinClient\AdvanceAgent", "AllowedBandwidthLAN", AllowedBandwidthLAN);
							result &= simpleMsi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\WinClient\AdvanceAgent", "AllowedBandwidthWAN", AllowedBandwidthWAN);
							result &= simpleMsi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\WinClient\AdvanceAgent", "UsePreferedServer", UsePreferedServer ? 1 : 0);
							result &= simpleMsi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\WinClient\AdvanceAgent", "DynamicBandwidthThrottle", DynamicBandwidthThrottle ? 1 : 0);
							result &= simpleMsi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\WinClient\AdvanceAgent", "MinAvailBWPercent", MinAvailBWPercent);

							result &= simpleMsi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\WinClient\AdvanceAgent", "DelayBetweenPkts", DelayBetweenPkts);
							result &= simpleMsi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\WinClient\AdvanceAgent", "DaysInCache", DaysInCache);
							result &= simpleMsi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\WinClient\AdvanceAgent", "PackageSource", PackageSource);
							result &= simpleMsi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\WinClient\AdvanceAgent", "PackageHash", PackageHash);
							result &= simpleMsi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\WinClient\AdvanceAgent", "ProductCode", simpleMsi.ProductCode);
							result &= simpleMsi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\WinClient\AdvanceAgent", "LimitToOne", LimitToOne ? 1 : 0);
							result &= simpleMsi.AddRegistryValue(@"SOFTWARE\CyviVia\ManagementSuite\WinClient\AdvanceAgent", "MaxPercentBandWidth", MaxPercentBW);
						}
					}
				}
			}
			catch(Exception eMakeMsi)
			{
				// Failures in cabinet or package building surface to the user only as this
				// message.
				MessageBox.Show(eMakeMsi.Message);
			}
			finally
			{
				// Runs even after an exception, so the logon folder never keeps the non-SSL
				// library in place of the original.
				RestoreCurllibToNormal();
			}

			return result;
		}

		/// <summary>
		/// Returns the file names without extension of the .msi files in the AdvanceAgent subfolder
		/// of ClientCfgPanelManager.LDLogonDir; for example, Branch.msi yields Branch. A missing or
		/// unreadable folder gives an empty list, because the exception is swallowed and files
		/// stays empty.
		/// </summary>
		public static ArrayList GetAdvanceAgentConfigurations()
		{
			ArrayList agentNames = new ArrayList();
			string agentFolder = ClientCfgPanelManager.LDLogonDir + @"\AdvanceAgent";
			string[] files = new string[0];
			
			try
			{
				files = Directory.GetFiles(agentFolder, "*.msi");
			}
			catch
			{
			}

			foreach(string file in files)
			{
				agentNames.Add(Path.GetFileNameWithoutExtension(file));
			}

			return agentNames;
		}
	}
}
