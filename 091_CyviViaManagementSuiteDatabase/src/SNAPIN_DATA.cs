/*
 * Carries one snap-in record across COM: an int exe id plus the snap-in name, exe UNC path and
 * class id as BSTR strings, matching the three string parameters of RegisterTaskSnapin.
 */
using System;
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// SNAPIN_DATA structure.
	/// </summary>
	[ComVisible(true)]
	[Guid("19F236C5-517C-4fbf-AF76-B7AD9C70BBA1")]
	public struct SNAPIN_DATA
	{
		public int exeid;
		[MarshalAs(UnmanagedType.BStr)]
		public string szSnapinName;
		[MarshalAs(UnmanagedType.BStr)]
		public string szExeUNC;
		[MarshalAs(UnmanagedType.BStr)]
		public string szClsID;
	};
}
