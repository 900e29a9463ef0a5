/*
 * Wraps a device, taken either from a database row or from a MACHINE_DATA record, as an
 * ITargetMachine that the task engine asks for name, id, inventory device id, OS, status and
 * return code. LoadTargetMachines splits the requested computer ids into batches of at most 1000,
 * and LoadTargetsByComputerIds fetches each batch through DelegatedMachine and turns every row
 * into a machine. The OS is worked out once in each constructor from the device id and OS type
 * strings, so those fields must be assigned before GetTargetOS runs. Status and return code stay
 * in memory, and the machine log only grows by appending.
 */
using System;
using System.Collections;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Data.DelegatedTasks;
using CyviVia.ManagementSuite.TaskHandler; 

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// SchedulerMachine is a scheduler specific ITargetMachine whose interface is used by the task engine.
	/// The interface dictates what properties are available.  Our main purpose in creating this class is
	/// to provide the task engine access to the machine status and return code and machine log fields.
	/// </summary>
	public class SchedulerTargetMachine:ITargetMachine
	{
		/// <summary>
		/// Convert a variant which is DBNull to an empty string, otherwise
		/// convert it to a string with trailing white space removed.
		/// </summary>
		/// <param name="dbValue">Value from the DB.</param>
		/// <returns></returns>
		protected static string ConvertToString(object dbValue)
		{
			// DBNull becomes "", so callers never get null here. Other values are converted and
			// lose trailing white space; for example "PC01   " becomes "PC01".
			if (DBNull.Value == dbValue)
				return "";
			return Convert.ToString(dbValue).TrimEnd();
		}
			
		protected static int _TargetLoadBatchSize = 1000;

		/// <summary>
		/// The list is only added to, so the same list collects machines across every batch. An
		/// empty id array, or a null or empty result table, adds nothing.
		/// </summary>
		protected static void LoadTargetsByComputerIds(string connectionString, ref ArrayList targetMachines, int[] computerIds)
		{
			if (0 == computerIds.Length)
			{
				return;
			}
			System.Data.DataTable table = DelegatedMachine.LoadGSComputersByIds(connectionString, computerIds);
			if ( table == null || table.Rows == null || table.Rows.Count == 0)
			{
				return;
			}

			foreach (System.Data.DataRow dr in table.Rows)
			{
				// Column names must match the result set of LoadGSComputersByIds. A DBNull
				// COMPUTER_IDN makes Convert.ToInt32 throw, while the string columns fall back to
				// "" through ConvertToString.
				int id = Convert.ToInt32(dr["COMPUTER_IDN"]);
				string displayName = ConvertToString(dr["DISPLAYNAME"]);
				string deviceId = ConvertToString(dr["DEVICEID"]);
				string osType = ConvertToString(dr["TYPE"]);
				string osTypeString = ConvertToString(dr["OSType"]);
				string osVersionString = ConvertToString(dr["Version"]);

				targetMachines.Add(new SchedulerTargetMachine(id, displayName, 
									deviceId, osType,
									osTypeString, osVersionString));
			}
		}

		/// <summary>
		/// Load an array of SchedulerTargetMachines using the machine objids passed.
		/// </summary>
		/// <param name="connectionString">Connection string to use.</param>
		/// <param name="computerIdns">ArrayList of Ints--the objids of all the machines to load.</param>
		/// <returns>Array of SchedulerTargetMachines represending all the machines passed in.</returns>
		public static ITargetMachine[] LoadTargetMachines(string connectionString, ArrayList computerIdns)
		{
			ArrayList targets = new ArrayList();
			//read in computers in batches
			int index = 0;
			// Walks the list in fixed-size chunks. For example, 2500 ids give batches of 1000,
			// 1000 and 500, with index moving 0→1000→2000→2500. An empty list skips the loop and
			// returns an empty array.
			int batchSize = 1000;
			while(index < computerIdns.Count)
			{
				int length = computerIdns.Count-index;
				if(length > batchSize)
				{
					length = batchSize;
				}
				int [] batch = new int[length];
				// Copying into an int[] requires every element of computerIdns to be a boxed int;
				// any other element makes CopyTo throw.
				computerIdns.CopyTo(index, batch, 0, length);
				index += length;
				LoadTargetsByComputerIds(connectionString, ref targets, batch);
			}
			//convert resulting array to
			ITargetMachine[] targetsArray = new SchedulerTargetMachine[targets.Count];
			targets.CopyTo(targetsArray);
			return targetsArray;
		}

		/// <summary>
		/// Cache the status to avoid a wasteful DB call on every request.
		/// </summary>
		private int _status;

		/// <summary>
		/// Cache the return code to avoid a wasteful DB call on every request.
		/// </summary>
		private int _retCode;

		/// <summary>
		/// A computers name.  This is used for reporting.
		/// </summary>
		private string _name = "";
		
		/// <summary>
		/// A computers os.
		/// </summary>
		private TargetOS _os;
		
		/// <summary>
		/// Unused
		/// </summary>
		private string _clientDir;

		/// <summary>
		/// MachineLog can log anything to the machine.
		/// MachineLog and the retcode are the same. I only left this in to hide the fact that
		/// the retcode can be multiple things: multicast=>non-multicast, SAD downloaded, etc
		/// </summary>
		private string _machineLog;

		/// <summary>
		/// Whether the machine ip address should be updated.
		/// </summary>
		private bool _updateIPAddress;

		/// <summary>
		/// ids can be on the order of 10000
		/// </summary>
		private int _id;

		/// <summary>
		/// Create a new machine object.
		/// </summary>
		/// <param name="computerIdn">Device id</param>
		public SchedulerTargetMachine(int computerIdn, string displayName, string deviceId, string osType,
                                  string osTypeString,  string osVersionString)
		{
		  // Machines built from a row start with status 0, return code 0 and an empty log. _os is
		  // computed last, after the strings it reads are set.
		  _id = computerIdn;
		  _name = displayName;
		  _deviceId = deviceId;
		  _osType = osType;
		  _osTypeString = osTypeString;
		  _osVersionString = osVersionString;
			
		  _clientDir="";
			_machineLog="";
			_retCode = 0;
			_status = 0;
			_updateIPAddress = false;
		  _os = GetTargetOS();
		}

  /// <summary>
  /// Unlike the row constructor, this keeps the status and return code from the record. The
  /// record's type, device id and OS strings must be non-null, because GetTargetOS calls ToLower on
  /// them.
  /// </summary>
  public SchedulerTargetMachine(MACHINE_DATA machineData)
  {
    _clientDir="";
    _id=machineData.objid;
    _machineLog="";
    _name=machineData.szDisplayName;
    _retCode=machineData.iRetCode;
    _status=machineData.iStatus;
    _updateIPAddress=false;
    _osType = machineData.szType;
    _deviceId = machineData.szDeviceID;
    _osTypeString = machineData.szOSType;
    _osVersionString = machineData.szOSVersion;
    _os = GetTargetOS();
  }
    /// <summary>
    /// Field initializers run before either constructor body, so these defaults only last until the
    /// constructor assigns the real values.
    /// </summary>
    private string _osType =  String.Empty;
    private string _osTypeString = String.Empty;
    private string _osVersionString = String.Empty;
		
		private string _deviceId = "";

	  

		/// <summary>
		/// POSIXness hidden in this function.
		/// </summary>
		/// <returns></returns>
		private TargetOS GetTargetOS()
		{
		  // The device id is checked first: an empty id or "unassigned" in any letter case gives
		  // Unassigned whatever the OS string says. Otherwise the lower-cased OS type string
		  // decides: "linux" gives Linux, "mac" gives MacOSX when it also contains "mac os x" and
		  // Mac otherwise, and "ux" gives UNIX. Anything else gives Invalid. The Linux test must
		  // stay before the "ux" test because "linux" contains "ux"; for example "Red Hat Linux"
		  // gives Linux, not UNIX.
		  TargetOS ret = TargetOS.Invalid;
			
      string seriesOrType = _osType.ToLower();
			string osType = _osTypeString.ToLower();
			string deviceId = _deviceId.ToLower();
		  if (deviceId == String.Empty || deviceId == "unassigned")
		  {
		    return TargetOS.Unassigned;
		  }
		  if (osType.Contains("linux"))
		  {
		    ret = TargetOS.Linux;
		  }
		  else if (osType.Contains("mac"))
		  {
		    ret = osType.Contains("mac os x") ? TargetOS.MacOSX : TargetOS.Mac;
		  }
		  else if (osType.Contains("ux"))
		  {
		    ret = TargetOS.UNIX;
		  }
		    return ret;
      
		}

		/// <summary>
		/// Tasks will call this method when they need the machines name.
		/// </summary>
		/// <returns>See above.</returns>
		public string Name()
		{
			return _name;
		}

		/// <summary>
		/// Tasks will call this method when they need the machines status.
		/// </summary>
		/// <returns>See above.</returns>
		public int Status()
		{
			return _status;
		}		

		/// <summary>
		/// Tasks will call this method when they need the machines ReturnCode.
		/// </summary>
		/// <returns>See above.</returns>
		public int RetCode()
		{
			return _retCode;
		}

		/// <summary>
		/// Tasks will call this method when they need the machines os.
		/// </summary>
		/// <returns></returns>
		public TargetOS OS()
		{
			return _os;
		}

		/// <summary>
		/// Tasks will call this method when they need the machines client dir .
		/// </summary>
		/// <returns>See above.</returns>		
		public string ClientDir()
		{
			return _clientDir;
		}

		/// <summary>
		/// Tasks will call this method when they need to update the machines ipaddress.
		/// </summary>
		/// <returns>See above.</returns>
		public bool UpdateIPAddress()
		{
			return _updateIPAddress;
		}

		/// <summary>
		/// Tasks will call this method when they need the machines objid.
		/// </summary>
		/// <returns>See above.</returns>
		public int Id()
		{
			return _id;
		}
		
		/// <summary>
		/// Tasks will call this method when they need the machines log.
		/// </summary>
		/// <returns>See above.</returns>
		public string MachineLog()
		{
			return _machineLog;
		}

		/// <summary>
		/// Tasks will call this method to append to  the machines log.
		/// </summary>
		/// <param name="message">The message to append.</param>
		/// <returns>ALWAYS</returns>
		public bool AppendToMachineLog(string message)
		{
			// Appends the text as given with no separator, so callers must supply their own line
			// breaks. It always returns true.
			_machineLog += message;
			return true;
		}

		/// <summary>
		/// Empties the machine log.
		/// </summary>
		public void ClearMachineLog()
		{
			_machineLog = "";
		}

    /// <summary>
    /// Could be used to add functionality to alert an admin, etc
    /// </summary>
    /// <returns></returns>
    public bool WasMulticastSuccessful()
    {
      // Always returns false.
      return false;
    }

		
		public string InventoryDeviceId()
		{
			// Returns the device id exactly as loaded, without the lower-casing GetTargetOS
			// applies.
			return _deviceId;
		}
	}

}
