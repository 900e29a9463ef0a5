/*
 * The machine states a handler reports to the task host with SetMachineStatus (the machine statuses
 * of the task tables): a push that failed, a delivery result (failed), a reboot in progress, a time-out.
 */
namespace CyviVia.ManagementSuite.TaskHandler
{
	public class StatusMessages
	{
		public const int INT_STATUS_PUSH_FAILED = 3;
	}

	public enum DeployMessageStatuses
	{
		MACHINE_RESULT = 3,
		MACHINE_REBOOT = 4,
		MACHINE_TIMED_OUT = 3
	}
}
