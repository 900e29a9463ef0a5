/*
 * Carries one machine's identity and task state across COM. It holds the task and object ids,
 * status, return code and woke-up value, then BSTR names and addresses, policy-user and source
 * fields, and the OS type and version. dwInfoMask holds MACHINE_DATA_MASK bits, and the task API
 * fills or accepts this struct in most of its machine calls.
 */
using System;
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// MACHINE_DATA structure.
	/// </summary>
	[ComVisible(true)]
	[Guid("616598A2-DF7A-48dd-AE00-1295C36B26FC")]
	public struct MACHINE_DATA
	{
	  public int taskid;
	  public int objid;
	  public int iStatus;
	  public int iRetCode;
	  public int iWokeUp;
	  /// <summary>
	  /// For example, 0x22 combines IP (0x02) and MAC_ADDRESS (0x20); the field is a uint while the
	  /// enum is int-based, so a cast is needed between them.
	  /// </summary>
	  public uint dwInfoMask; //MACHINE_DATA_MASK
	  [MarshalAs(UnmanagedType.BStr)]
	  public string szDisplayName;
	  [MarshalAs(UnmanagedType.BStr)]
	  public string szDeviceID;
	  [MarshalAs(UnmanagedType.BStr)]
	  public string szIP;
	  [MarshalAs(UnmanagedType.BStr)]
	  public string szIPSubnetMask;
	  [MarshalAs(UnmanagedType.BStr)]
	  public string szIPX;
	  [MarshalAs(UnmanagedType.BStr)]
	  public string szHostName;
	  [MarshalAs(UnmanagedType.BStr)]
	  public string szNetBIOSName;
	  [MarshalAs(UnmanagedType.BStr)]
	  public string szMACAddress;
	  [MarshalAs(UnmanagedType.BStr)]
	  public string szInventoryServer;
	  [MarshalAs(UnmanagedType.BStr)]
	  public string szLoginName;
	  [MarshalAs(UnmanagedType.BStr)]
	  public string szType;
	  [MarshalAs(UnmanagedType.BStr)]
	  public string szScanType;
      [MarshalAs(UnmanagedType.BStr)]
      public string apmPolicyUserObjectName;
      public int apmPolicyUserId;
      /// <summary>
      /// Holds one LDAP_OBJECT_TYPE value: USER is 0, MACHINE is 1 and GROUP is 2.
      /// </summary>
      public LDAP_OBJECT_TYPE apmPolicyUserType;
	  [MarshalAs(UnmanagedType.BStr)]
	  public string customMessage;
      public int sourceType;
      public int sourceId;
      public int ldapSourceType;
      public int ldapSourceId;

	  //OS and Version are in memory entities.  We only read the database
	  //We pass the data back from the cotaskman agent so that the GUI can display it.
	  [MarshalAs(UnmanagedType.BStr)]
	  public string szOSType;
	  [MarshalAs(UnmanagedType.BStr)]
	  public string szOSVersion;
	};
}
