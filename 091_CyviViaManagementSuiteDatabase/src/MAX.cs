/*
 * Holds one named limit, MAC_STR_LEN, set to 100.
 */
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// MAX enumeration.
	/// </summary>
	[ComVisible(true)]
	public enum MAX
	{
		MAC_STR_LEN = 100
	};
}
