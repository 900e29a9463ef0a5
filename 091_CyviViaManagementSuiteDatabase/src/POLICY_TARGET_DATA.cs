/*
 * Describes one policy target: its own id and configuration id, its name, a creation date stored
 * as an I4 int, and its type, frequency and interval. It also holds the target type and the ids of
 * the query, device group and console user.
 */
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// POLICY_TARGET_DATA structure.
	/// </summary>
	[ComVisible(true)]
	public struct POLICY_TARGET_DATA
	{
		public int poltgid;
		public int polcfgid;
		[MarshalAs(UnmanagedType.BStr)]
		public string szPolName;
		[MarshalAs(UnmanagedType.I4)]
		public int poldatecreated;
		public int poltype;
		public int polfreq;
		public int polinterval;
		public int target_type;
		public int ldap_query_dbid;
		public int mach_query_dbid;
		public int device_group_dbid;
		public int consoleuser_dbid;
	};
}
