/*
 * A device a task runs on, as the task engine sees it: its name, whether its IP address is to be
 * looked up again, and the machine log the engine appends to.
 */
namespace CyviVia.ManagementSuite.TaskHandler
{
	public interface ITargetMachine
	{
		string Name();

		bool UpdateIPAddress();

		bool AppendToMachineLog(string message);
	}
}
