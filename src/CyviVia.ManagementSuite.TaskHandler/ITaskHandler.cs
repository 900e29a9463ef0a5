/*
 * A task handler plug-in, as the scheduler's task host calls it: Initialize with the task, the host's
 * processor and the targets; ProcessMachines, which answers the task's status; the processor calls
 * ThreadWorkCallback for each machine handed to DoThreadWork, and MulticastCallback for the machines a
 * multicast reached; Terminate at the end.
 */
namespace CyviVia.ManagementSuite.TaskHandler
{
	public interface ITaskHandler
	{
		bool Initialize(int taskId, ITaskProcessor processor, ITargetMachine[] machines);

		int ProcessMachines(ITargetMachine[] machines);

		bool MulticastCallback(ITargetMachine[] machines, bool bMulticastComplete);

		bool ThreadWorkCallback(ITargetMachine machine);

		void Terminate();
	}
}
