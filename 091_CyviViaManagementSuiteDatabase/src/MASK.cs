/*
 * Repeats the MACHINE_DATA_MASK bit values, from DEVICE_ID 0x1 through TYPE 0x200, but has no NONE
 * member, so a zero mask has no name here.
 */
using System.Runtime.InteropServices;
namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// MASK enumeration.
	/// </summary>
	[ComVisible(true)]
	public enum MASK
	{
		DEVICE_ID          = 0x00000001,
		IP                 = 0x00000002,
		HOST_NAME          = 0x00000004,
		IPX                = 0x00000008,
		NB_NAME            = 0x00000010,
		MAC_ADDRESS        = 0x00000020,
		DISPLAY_NAME       = 0x00000040,
		INVENTORY_SERVER   = 0x00000080,
		LOGIN_NAME         = 0x00000100,
		TYPE               = 0x00000200,
	

	};
}
