/*
 * Declares a dual COM interface whose CancelTasks takes task ids as an int array marshaled as a
 * SAFEARRAY, so COM callers pass a SAFEARRAY of 32-bit integers.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using CyviVia.ManagementSuite.Database;
using System.Data.Common;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Diagnostics;


namespace CyviVia.ManagementSuite.Database.Tasks
{
	[Guid("B3BC8B18-97D5-4b2d-A876-11BB0B3C243A")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface ISchedulerInterface
	{

			[MTAThread]
			void CancelTasks(
					[MarshalAs(UnmanagedType.SafeArray)] int[] runningTaskIds
					);
	}
}
