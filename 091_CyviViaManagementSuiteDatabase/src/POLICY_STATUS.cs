/*
 * Holds one policy status row as six ints, the date included, so the struct crosses COM without
 * any string marshaling.
 */
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// POLICY_STATUS structure.
	/// </summary>
	[ComVisible(true)]
	public  struct POLICY_STATUS
	{					
		public int statusid;
		public int polcfgid; 
		public int objectrootidn; 
		public int userdbid; 
		public int policystatus; 
		public int statusdate;
	}
}
