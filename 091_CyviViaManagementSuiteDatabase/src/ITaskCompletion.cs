/*
 * Declares a smaller dual COM interface for task completion: updating a discovered machine,
 * walking incomplete script tasks, reading a task's machine data, and setting task and per-machine
 * status. Several of its members repeat ITaskApi signatures exactly.
 */
using System;
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// Summary description for ITaskCompletion.
	/// </summary>
	[Guid("EC20AEA2-3BAF-4665-A557-F6BB8A2D7C0A")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ITaskCompletion
	{
		[MTAThread]
		int FindAndUpdateMachine(
			DISCOVERY_DATA discoveryInfo,
			out int errRet);

		[MTAThread]
		bool FindFirstIncompleteScriptTask(
			int objid,
			out int taskId);
		
		[MTAThread]
		bool FindNextIncompleteScriptTask(out int taskId);

		/// <summary>
		/// Fills four structs in one call, so a caller gets the task, its configuration, its
		/// snap-in and the machine data together.
		/// </summary>
		[MTAThread]
		bool GetTaskTargetedMachineData(
			int taskid,
			int objid,
			out TASK_DATA taskData,
			out TASK_CFG_DATA cfgData,
			out SNAPIN_DATA snapinData,
			out MACHINE_DATA macData);

		[MTAThread]
		bool SetTaskStatus(
			int taskid,
			STATUS iStatus);
		
		[MTAThread]
		bool SetTaskMachineStatusWithObjid(
			int taskid,
			int objId,
			int status,
			int retCode,
			int wokeUp);

		[MTAThread]
		int UpdateTaskStatus(int taskid);
	}
}
