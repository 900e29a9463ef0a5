/*
 * The states of a delegated task (DELEGATEDTASK.TaskStatus) in which it counts as cancelled; the
 * cancel query of the task machines lists the same four values.
 */
namespace CyviVia.Scheduler.GlobalScheduler.Synchronization
{
	public enum TASKSTATUS
	{
		CancelPendingAcceptance = 5,
		CancelAccepted = 6,
		CancelPaused = 7,
		CancelWorking = 9
	}
}
