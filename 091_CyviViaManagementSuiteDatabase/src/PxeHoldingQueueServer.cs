/*
 * Pairs a holding-queue server name, marshaled as a BSTR, with its object id.
 */
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// PXE_HQ_SERVER_NAMES structure.
	/// </summary>
	[ComVisible(true)]
	public struct PxeHoldingQueueServer
	{
		[MarshalAs(UnmanagedType.BStr)]
		public string serverName;
		public int objId;
	}
}
