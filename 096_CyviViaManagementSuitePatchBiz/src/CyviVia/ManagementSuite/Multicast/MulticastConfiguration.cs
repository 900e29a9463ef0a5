using System;
using Microsoft.Win32;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.Multicast
{
	public class MulticastConfiguration
	{
		public const string MulticastRegKey = @"Software\Intel\CyviVia\LDWM\SDMakIni\InstallOptions";

		public int useRegDomains;
		public int writeDomainsToReg;
		public bool wakeOnLan;
		public int maxWaitForWakeOnLan = 120;

		public int maxDomains = 5;
		public int maxFailedMachines = 240;
		public int clientDaysInCache = DayToSec(2);
		public int repDaysInCache = DayToSec(14);

		public int BandwidthWAN = 100;	// 100 percent
		public int BandwidthLAN = 100;	// 100 percent

		public MulticastConfiguration()
		{
		}

		public void ReadRegDefaults()
		{
			RegistryKey regKey;

			TaskApi taskApi = new TaskApi();

			String coreServer = Environment.MachineName;

			taskApi.GetCoreServerName( out coreServer );

			if ( coreServer == Environment.MachineName )
			{
				regKey = Registry.LocalMachine.OpenSubKey(MulticastRegKey);
			}
			else
			{
				RegistryKey remoteLocalMachine = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine,coreServer);
				regKey = remoteLocalMachine.OpenSubKey(MulticastRegKey);
				remoteLocalMachine.Close();
			}

			//get the updated stuff from the registry
			try
			{
				useRegDomains= (int)regKey.GetValue("UseRegDomains");
				writeDomainsToReg= (int)regKey.GetValue("WriteDomainsToReg");
				maxWaitForWakeOnLan= (int)regKey.GetValue("WaitForWakeOnLan");
				maxDomains= (int)regKey.GetValue("Max Threads");
				maxFailedMachines= (int)regKey.GetValue("Max Failure Threads");
				// date specifically excluded
				clientDaysInCache= (int)regKey.GetValue("TargetTTL");
				repDaysInCache= (int)regKey.GetValue("SubrepTTL");
				BandwidthLAN= (int)regKey.GetValue("BANDWIDTH_LAN");
				BandwidthWAN= (int)regKey.GetValue("BANDWIDTH_WAN");
			}
			catch
			{
#if DEBUG
				Console.Error.WriteLine("Error reading registry keys");
#endif
			}
			finally
			{
				if ( regKey != null )
				{
					regKey.Close();
				}
			}
		}

		static public int DayToSec(int days)
		{
			return days * 24 * 60 * 60;
		}

		static public int SecToDay(int sec)
		{
			return sec / (24 * 60 * 60);
		}

		public string GetJobParamText()
		{
			string strJobRule = "";
			strJobRule += "MAX_MULTICAST_THREADS=" + maxDomains + "\r\n";
			strJobRule += "MAX_MC_FAILURES_THREADS=" + maxFailedMachines + "\r\n";
			return strJobRule;
		}

		public string GetIniText()
		{
			string iniText = "";
			iniText += "FILE_TTL_TARGET=" + clientDaysInCache + "\r\n";
			iniText += "FILE_TTL_SUBREP=" + repDaysInCache + "\r\n";
			iniText += "BANDWIDTH_LAN=" + BandwidthLAN + "\r\n";
			iniText += "BANDWIDTH_WAN=" + BandwidthWAN + "\r\n";
			iniText += "WRITE_DOMAINS="+writeDomainsToReg+"\r\n";
			iniText += "USE_DOMAINS_IN_REGISTRY="+useRegDomains+"\r\n";
			if(wakeOnLan)
			{
				iniText+="WAKE_ON_LAN="+1+"\r\n";						
				iniText+="WAIT_FOR_WAKE_ON_LAN="+maxWaitForWakeOnLan+"\r\n";
			}
			else
			{
				iniText+="WAKE_ON_LAN="+0+"\r\n";	
			}
	

			return iniText;
		}
	}
}
