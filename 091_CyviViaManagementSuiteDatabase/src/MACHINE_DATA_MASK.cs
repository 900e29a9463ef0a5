/*
 * Defines single-bit flags, each a distinct power of two from 0x1 to 0x200, so they combine with
 * OR without overlapping. NONE is 0, and DEVICE_ID | TYPE gives 0x201.
 */
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// MACHINE_DATA_MASK enumeration.
	/// </summary>
	[ComVisible(true)]
	public enum MACHINE_DATA_MASK
	{
		NONE               = 0x00000000,
		DEVICE_ID          = 0x00000001,
		IP                 = 0x00000002,
		HOST_NAME          = 0x00000004,
	    IPX                = 0x00000008,
		NB_NAME            = 0x00000010,
		MAC_ADDRESS        = 0x00000020,
		DISPLAY_NAME       = 0x00000040,
		INVENTORY_SERVER   = 0x00000080,
		LOGIN_NAME         = 0x00000100,
		TYPE               = 0x00000200
	};
}
