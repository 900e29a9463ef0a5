/*
 * Carries one policy configuration across COM: an int id, then its guid, name, info, type,
 * category and command line, all as BSTR strings.
 */
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// POLICY_CFG_DATA structure.
	/// </summary>
	[ComVisible(true)]
	public struct POLICY_CFG_DATA
	{
		public int polcfgid;
		[MarshalAs(UnmanagedType.BStr)]
		public string polguid;
		[MarshalAs(UnmanagedType.BStr)]
		public string polCfgName;
		[MarshalAs(UnmanagedType.BStr)]
		public string polCfgInfo;
		[MarshalAs(UnmanagedType.BStr)]
		public string polType;
		[MarshalAs(UnmanagedType.BStr)]
		public string polCat;
		[MarshalAs(UnmanagedType.BStr)]
		public string cmdLine;
	}
}
