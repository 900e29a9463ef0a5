/*
 * COM-visible dual interface with a single call that resolves every prerequisite query through the
 * given connection string.
 */
using System;
using System.Runtime.InteropServices;


namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	[Guid("1569152D-17CA-4f1a-8FBD-FB0A62707894")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IPreReqQueryResolver
	{
		[MTAThread]
		void ResolveAllPreReqQueries(string connectionString);
	}
}
