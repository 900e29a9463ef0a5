/*
 * Holds one unmanaged-device record as public fields. The constructor sets strings to empty,
 * numbers to -1 and flags to false, so -1 marks a number that has not been set. RemoveMoreLong
 * trims and truncates eight string fields to their column lengths. GetUnpaddedIp returns the IP
 * address passed through IpAddressString.Unpad.
 */
using System;
using CyviVia.ManagementSuite.Database;

namespace _DiscDll
{
	/// <summary>
	/// Data of one row of the unmanaged nodes table.
	/// </summary>
	public class UNMANAGEDNODES_DATA
	{
		#region Class_Members

		// These values come from the unmanagednodes table.  If the field type or length changes these need to be changed.
		const int MAX_DEVICENAME_LEN		= 255;
		const int MAX_IPADDRESS_LEN			= 15;
		const int MAX_SUBNETMASK_LEN		= 15; 
		const int MAX_MACADDRESS_LEN		= 90; 
		const int MAX_OSNAME_LEN			= 255; 
		const int MAX_CBAPRESENT_LEN		= 10; 
		const int MAX_CURRENTUSER_LEN		= 255; 
		const int MAX_WORKGROUP_LEN			= 255;

		public int id;
        /// <summary>
        /// The attribute applies only when this object is marshaled to native code, where the name
        /// is passed as a BSTR.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string szNodename;
		public string szIPAddress;
		public string szSubnetmask;
		public string szPhysAddress;
		public string szOSName;
		public string szCBAPresent;
		public string szCurrentUser;
		public string szWorkGroup;

		public int DeviceGroupInfo_IDN;
		public int iFirstScanTime;
		public int iLastScanTime;
		public int iNumberofscan;
		public string szDeviceTypeName;
		public string szIPMIGUID;
		public string szCMMGUID;
		// Used for AMT devices to indicate if AMT network configuration has been turned on or off
		public bool bAmtEnabled;
		public int iCmmSnmpPort;
		public int iCmmSlimPort;
		// indicate that we are to use an exception for wmi queries if namespace based discovery was not used
		public bool bXddException;
		// indicates that the data is from APR.  This was added because the above szCmmGuid, szCBAPresent were being updated if data was from
		// xDD or Ping Discovery.
		public bool bArpDiscovered;
		// These are for wireless APs. Can be wired and wireless
		public bool bWAPDiscovered;
		public bool bWAPException;
		public int iSignalStrength;
		public string szManufacturer;
		public string szEncryptionLevel;
		#endregion //Class_Members
		#region Constructor

		public UNMANAGEDNODES_DATA()
		{
			szNodename = string.Empty;
			szIPAddress = string.Empty;
			szSubnetmask = string.Empty; 
			szPhysAddress = string.Empty;
			szOSName = string.Empty;
			szCBAPresent = string.Empty;
			szCurrentUser = string.Empty;
			szWorkGroup = string.Empty;
			DeviceGroupInfo_IDN = -1;
			iFirstScanTime = -1;
			iLastScanTime = -1;
			iNumberofscan = -1;
			szDeviceTypeName = string.Empty;
			szIPMIGUID = string.Empty;
			szCMMGUID = string.Empty;
			bAmtEnabled = false;
			
			iCmmSnmpPort = -1;
			iCmmSlimPort = -1;
			bXddException = false;
			bArpDiscovered = false;
			bWAPDiscovered = false;
			bWAPException = false;
			iSignalStrength = -1;
			szManufacturer = string.Empty;
			szEncryptionLevel = string.Empty;
		}

		#endregion
		#region Methods

		public string GetUnpaddedIp()
		{
			return IpAddressString.Unpad(this.szIPAddress);
		}

		/// <summary>
		/// Only these eight fields are limited; szDeviceTypeName, the GUID strings, szManufacturer
		/// and szEncryptionLevel are left as they are. For example, a 300-character workgroup keeps
		/// its first 255 characters.
		/// </summary>
		public void RemoveMoreLong()
		{	
			TrimAndLimitString (ref szNodename, MAX_DEVICENAME_LEN);
			TrimAndLimitString (ref szIPAddress, MAX_IPADDRESS_LEN);
			TrimAndLimitString (ref szSubnetmask, MAX_SUBNETMASK_LEN);
			TrimAndLimitString (ref szPhysAddress, MAX_MACADDRESS_LEN);
			TrimAndLimitString (ref szOSName, MAX_OSNAME_LEN);
			TrimAndLimitString (ref szCBAPresent, MAX_CBAPRESENT_LEN);
			TrimAndLimitString (ref szCurrentUser, MAX_CURRENTUSER_LEN);
			TrimAndLimitString (ref szWorkGroup, MAX_WORKGROUP_LEN);
		}
		#endregion
		#region Helper_Methods
		// A common operation...trim and trunc
		private static void TrimAndLimitString (ref string val, int maxLen)
		{
			// The value must not be null, or Trim throws. Trimming happens before truncating, so "
			// abcd  " with a limit of 3 becomes "abc".
			val = val.Trim ();
			if (val.Length > maxLen)
			{
				val = val.Substring (0, maxLen); 
			}
		}
		#endregion

	}
}
