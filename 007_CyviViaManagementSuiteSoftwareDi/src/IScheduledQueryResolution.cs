/*
 * COM-visible dual interface that runs query resolution for one task by id, or for all policies,
 * and reports success as a bool.
 */
using System;
using System.Runtime.InteropServices;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[Guid("86FB4CAD-123C-4e4f-A624-3BC99ABC196D")]
	public interface IScheduledQueryResolution
	{
		[MTAThread]
		bool ResolveTask(string connectionString, int taskId);

		[MTAThread]
		bool ResolveAllPolicies(string connectionString);
	}
}
