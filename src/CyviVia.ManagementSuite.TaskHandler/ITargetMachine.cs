/*
 * A device a task runs on, as the task engine sees it: its name, id, OS, the status and return code
 * it has in the task, the client folder of its agent, whether its IP address is to be looked up
 * again, whether the last multicast reached it, and the machine log (the machine's message in the
 * task) that handlers append to or clear and the host stores.
 */
namespace CyviVia.ManagementSuite.TaskHandler
{
	public interface ITargetMachine
	{
		string Name();

		int Id();

		TargetOS OS();

		int Status();

		int RetCode();

		string ClientDir();

		bool UpdateIPAddress();

		bool WasMulticastSuccessful();

		bool AppendToMachineLog(string message);

		void ClearMachineLog();

		string MachineLog();
	}
}
