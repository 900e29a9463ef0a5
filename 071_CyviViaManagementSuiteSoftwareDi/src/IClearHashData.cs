/*
 * Declares a dual COM interface with three methods, callable by COM clients through its vtable or
 * through IDispatch. The fixed GUID is the interface's identity for those clients, so changing it
 * breaks their bindings.
 */
using System;
using System.Runtime.InteropServices;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
using CyviVia.ManagementSuite.SoftwareDistribution.Data.DelegatedTasks;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	[Guid("82C3C5D4-E6F1-43c1-BD19-DA03090EF4A3")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IClearHashData
	{
		[MTAThread]
		bool SetConnectionString( string connectionString );

		[MTAThread]
		int GetLastHashClearTime();

		[MTAThread]
		bool SetLastHashClearTimeToNow();
	}
}
