/*
 * Defines remote-execution result codes, each built as CODE_BASE 1400 plus a small offset.
 */
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// RMT_EXEC enumeration.
	/// </summary>
	[ComVisible(true)]
	public enum RMT_EXEC
	{
		CODE_BASE          = 1400,
		/// <summary>
		/// For example, INTERNAL_ERROR is 1400 + 1 = 1401 and SRVR_ERROR is 1400 + 12 = 1412.
		/// </summary>
		INTERNAL_ERROR     = (CODE_BASE +  1 ),
		CONNECT_FAILED     = (CODE_BASE +  2 ),
		SEND_FAILED        = (CODE_BASE +  3 ),
		CONNECTION_LOST    = (CODE_BASE +  4 ),
		FAILED_TO_START    = (CODE_BASE +  5 ),
		STARTED            = (CODE_BASE +  6 ),
		CANCELED           = (CODE_BASE +  7 ),
		HOST_UNREACH       = (CODE_BASE +  8 ),
		HOST_BUSY          = (CODE_BASE +  9 ),
		APP_NOT_RESPONDING = (CODE_BASE + 10 ),
		EXEC_SRVR_BUSY     = (CODE_BASE + 11 ),
		SRVR_ERROR         = (CODE_BASE + 12 )
	};
}
