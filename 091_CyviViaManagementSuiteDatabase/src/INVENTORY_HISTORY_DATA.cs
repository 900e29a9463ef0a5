/*
 * Holds one inventory change record for a computer: its name, the component and attribute, a time,
 * and the new and old values. Every string, the time included, is marshaled as a COM BSTR.
 */
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// INVENTORY_HISTORY_DATA
	/// </summary>
	[ComVisible(true)]
	public struct INVENTORY_HISTORY_DATA
	{
		public int computer_Idn;
		[MarshalAs(UnmanagedType.BStr)]
		public string name;
		[MarshalAs(UnmanagedType.BStr)]
		public string componentName;
		[MarshalAs(UnmanagedType.BStr)]
		public string attributeName;
		[MarshalAs(UnmanagedType.BStr)]
		public string time;
		[MarshalAs(UnmanagedType.BStr)]
		public string newValue;
		[MarshalAs(UnmanagedType.BStr)]
		public string oldValue;
	};

}
