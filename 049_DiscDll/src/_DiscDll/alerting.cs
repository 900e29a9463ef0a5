/*
 * Raises the unmanaged-device alert by launching the alert executable from the shared files folder
 * under Program Files and passing it the number of devices found. The arguments depend on whether
 * this machine is the core server named in the database; on the core they also carry the core's
 * own device id. The launch is fire-and-forget, and any failure is written to the rolling log.
 */
using System;
using System.IO;
using System.Diagnostics;
using CyviVia.ManagementSuite.Database;

namespace _DiscDll
{
	//if about alerting use CyviVia.ManagementSuite.Alerting, then need to include too many files
	//written here by copying from shared file. (using the rtm stub)
	public class alerting
	{
		const string strUDDAlertID = "internal.dalsalor.UDD.UnmanagedDeviceFound";
		const string strValueName = "NumberDevices";
		const string strDefaultSharedFilePath = @"CyviVia\Shared Files\";

		public alerting()
		{
		}
		private string SharedFilesPath
		{
			get
			{
				string	filepath = System.Environment.GetFolderPath( System.Environment.SpecialFolder.ProgramFiles );
				return Path.Combine( filepath, strDefaultSharedFilePath );
			}
		}
		private string NumberDevicesPair( int num )
		{
			return "NumberDevices=" + Convert.ToString( num );
		}
		private string CoreDeviceID()
		{
			string deviceId = string.Empty;
			try
			{
				using (CyviViaDatabase db = CyviViaDatabase.GetFresh())
				{
					// Looks up the core's own row by its name, and a missing row or any database
					// error yields an empty id.
					System.Data.DataRow dr = db.ExecuteRowP("SELECT DeviceId FROM Computer WHERE DeviceName = ?",db.CoreName);
					if ( dr != null )
						deviceId = Convert.ToString( dr[0] ).Trim();
				}
			}
			catch{}
			return deviceId;
		}
		private bool IsMachineCore()
		{
			using (CyviViaDatabase db = CyviViaDatabase.GetFresh())
			{
				// Compares the names case-insensitively by upper-casing both.
				return ( db.CoreName.ToUpper() == System.Windows.Forms.SystemInformation.ComputerName.ToUpper() );
			}
		}
		/// <summary>
		/// Off the core, num = 3 gives "-p NumberDevices=3" followed by the alert id and "1". On
		/// the core, the arguments start with "-C -s 1" and an alert_inventoryid taken from
		/// CoreDeviceID, which may be empty.
		/// </summary>
		private string CommandLine( int num )
		{	
			//weird pattern, when database is core, alert must include alert_inventoryID=0.
			//if not core, doesn't seem to matter.weird pattern
			if ( IsMachineCore() )
				return string.Format( "-C -s 1 -p alert_inventoryid={0} -p {1} {2}", CoreDeviceID(), NumberDevicesPair( num ), strUDDAlertID );
			else
                return "-p " + NumberDevicesPair(num) + " " + strUDDAlertID + " 1";
		}
		public bool IssueAlert( int num )
		{
			try
			{
				using (Process proc = new Process())
				{
				proc.StartInfo.FileName = SharedFilesPath + "alert.exe";
				proc.StartInfo.Arguments = CommandLine( num );
				proc.StartInfo.UseShellExecute = false;
				proc.StartInfo.RedirectStandardOutput = false;
                proc.StartInfo.CreateNoWindow = true;

				// True means only that the process started; the method neither waits for it nor
				// checks its exit code.
				if ( proc.Start() )
				{
					RollingLog.Log( "UDD issue alert for device found" );
					return true;
				}
				else
					RollingLog.Log( "UDD failed Process.Start for " + proc.StartInfo.FileName );
				}
			}
			catch(Exception e)
			{
				RollingLog.Log( e.Message );
			}
			return false;
		}
	}
}
