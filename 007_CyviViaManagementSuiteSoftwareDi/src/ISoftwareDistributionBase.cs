/*
 * Defines the discovery method choices, a COM-visible dual interface that saves one computer's log
 * for a task, and a plain .NET callback that reports which file of how many is being processed.
 */
using System;
using System.Runtime.InteropServices;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Business.Core;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public enum DiscoveryMethods
	{
		UDP, 
		TCP, 
		Both,
		// 097's names.
		UDP_ONLY = UDP,
		TCP_ONLY = TCP
	}

	[ComVisible (true)]
	[InterfaceType (ComInterfaceType.InterfaceIsDual)]
	[Guid ("F85F5217-554A-4f9f-B1B0-4A01A0E76E12")]
	public interface ITaskMachineLog
	{
		[MTAThread]
		void SaveLog (string connectionString, int taskId, int computerId, string log);
	}
	
	public interface IUpgradeTasksProgress
	{
		void ProcessingFile(string filename, int fileIndex, int totalFiles);
	}
}
