/*
 * Defines the directory data passed across COM for policy targeting: object types, server
 * connection data, user and machine entries, machine entries with policy status, and queries with
 * their target ids. Every string field is a BSTR.
 */
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// The values are fixed at 0, 1 and 2, and MACHINE_DATA.apmPolicyUserType stores one of them.
	/// </summary>
	[ComVisible(true)]
	public enum LDAP_OBJECT_TYPE
	{
		USER = 0,
		MACHINE = 1,
		GROUP = 2,
		// The names the software-distribution parts use (aliases after the names they stand for).
		LDAP_OBJECT_USER = USER,
		LDAP_OBJECT_MACHINE = MACHINE,
		LDAP_OBJECT_GROUP = GROUP,
		LDAPOBJTYPE_USER = USER,
		LDAPOBJTYPE_MACHINE = MACHINE,
		LDAPOBJTYPE_GROUP = GROUP,
		LDAP_OBJECT_TYPE_USER = USER,
		LDAP_OBJECT_TYPE_MACHINE = MACHINE,
		LDAP_OBJECT_TYPE_GROUP = GROUP,
		LDAP_USER = USER,
		LDAP_MACHINE = MACHINE,
		LDAP_GROUP = GROUP,
	};

	[ComVisible(true)]
	public struct LDAP_SERVER_DATA
	{
		public int ldap_server_id;
		public int ldap_security; //really an enum
		[MarshalAs(UnmanagedType.BStr)]
		public string ldap_user_name;
		[MarshalAs(UnmanagedType.BStr)]
		public string ldap_user_passwd;
		[MarshalAs(UnmanagedType.BStr)]
		public string urlData;
	};

	[ComVisible(true)]
	public struct MACH_APM_DATA
	{
		public int obj_root_idn;
		[MarshalAs(UnmanagedType.BStr)]
		public string displayName;
		[MarshalAs(UnmanagedType.BStr)]
		public string deviceName;
		[MarshalAs(UnmanagedType.BStr)]
		public string deviceId;
	};

	/// <summary>
	/// Repeats the fields of MACH_APM_DATA and adds policyStatus and statusDate, which is an I4 int
	/// rather than a DateTime.
	/// </summary>
	[ComVisible(true)]
	public struct MACH_APM_DATA_WITH_STATUS
	{
		public int obj_root_idn;
		[MarshalAs(UnmanagedType.BStr)]
		public string displayName;
		[MarshalAs(UnmanagedType.BStr)]
		public string deviceName;
		[MarshalAs(UnmanagedType.BStr)]
		public string deviceId;
		[MarshalAs(UnmanagedType.I4)]
		public int statusDate;
		public int policyStatus;
	};

	[ComVisible(true)]
	public struct QUERY_APM_DATA
	{
		public int queryid;
		public int query_type;
		[MarshalAs(UnmanagedType.BStr)]
		public string query_name;
		/// <summary>
		/// Has the same name as the ldap_server_id field of LDAP_SERVER_DATA.
		/// </summary>
		public int ldap_server_id;
		[MarshalAs(UnmanagedType.BStr)]
		public string queryData;
		[MarshalAs(UnmanagedType.BStr)]
		public string queryRootData;
	};

	[ComVisible(true)]
	public struct QUERY_TGT_APM_DATA
	{
		/// <summary>
		/// Embeds a whole QUERY_APM_DATA by value, followed by an int array of policy target ids.
		/// </summary>
		public QUERY_APM_DATA apmQuery;
		// This belongs in the query table. It is here because the query table does not
		// currently have this column.
		public int[] policyTgtIds;
	};
}
