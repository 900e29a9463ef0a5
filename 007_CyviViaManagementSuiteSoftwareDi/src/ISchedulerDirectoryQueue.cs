/*
 * COM-visible dual interface for a directory work queue. Named handlers, each with an executable,
 * parameters, relative path and search filter, are set or removed, and the queue is initialized,
 * checked and shut down. As a dual interface, its member order is part of the COM contract, so new
 * members go after SetQueueHandlerWithDelay.
 */
using System;
using System.Runtime.InteropServices;
using CyviVia.DirectoryService.Browse;
using CyviVia.ManagementSuite.RBA;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	[Guid("1D44348A-F052-4153-905D-ED413929682E")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface ISchedulerDirectoryQueue
	{
		[MTAThread]
		bool SetQueueHandler(string connectionString, string name, string executable, string parameters, string relativePath, string searchFilter);

		[MTAThread]
		bool RemoveQueueHandler(string connectionString, string name);

		[MTAThread]
		bool InitializeQueue(string connectionString);

		[MTAThread]
		void CheckQueue();

		[MTAThread]
		void ShutdownQueue();

		// send the work out after a delay
		[MTAThread]
		bool SetQueueHandlerWithDelay(string connectionString, string name, string executable, string parameters, string relativePath, string searchFilter, int processingDelay);
	}
}
