/*
 * Defines notification bits: the event types EVENTLOG 0x1, HISTORY 0x2 and AMS 0x4, and SEVERITY
 * 0x18, which spans the two bits 0x08 and 0x10.
 */
using System.Runtime.InteropServices;
namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// NOTIFY enumeration.
	/// </summary>
	[ComVisible(true)]
	public enum NOTIFY
	{
		// Event types
		NONE               = 0x00000000,
		EVENTLOG           = 0x00000001,
		HISTORY            = 0x00000002,
		AMS                = 0x00000004,
		
		// Event severity
		SEVERITY           = 0x00000018

	};
}
