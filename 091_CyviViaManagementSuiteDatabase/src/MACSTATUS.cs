/*
 * Lists machine task states as named ints. NOCHANGE is -1, the states shared with agents run from
 * 0 to 9, and the server-only DELAYED and FAILED_RETRYING are 10 and 11.
 */
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// MACSTATUS enumeration.
	/// </summary>
	[ComVisible(true)]
	public enum MACSTATUS
	{
		//Shared with server and agents
		NOCHANGE = -1,
		WAITING = 0,
		WORKING = 1,
		DONE = 2,
		FAILED = 3,
		ACTIVE = 4,
		FAILED_DONTRETRY = 5,
		INVALID = 6,	//agent attempted to connect with invalid creds
		UNREACHABLE = 7,//agent unable to connect with server
		CANCELED = 8,
		BUSY = 9,
	
		//Server side statuses only
		DELAYED = 10,
		FAILED_RETRYING = 11,

		// The names the software-distribution parts give these states (aliases come after the
		// names they stand for).
		MACSTATUS_PENDING = WAITING,
		MACSTATUS_FILECOPY = WORKING,
		MACSTATUS_COMPLETED = DONE,
		MACSTATUS_COMPLETED_REBOOTED = DONE,
		MACSTATUS_FAILED = FAILED,
		MACSTATUS_SHUTDOWN_WITH_ERROR = FAILED,
		MACSTATUS_INPROGRESS = ACTIVE,
		MACSTATUS_RUNNING = ACTIVE,
		MACSTATUS_FILENOTFOUND = FAILED_DONTRETRY,
		MACSTATUS_MACHINENOTFOUND_OR_CANCELED = INVALID,
		MACSTATUS_NOTFOUND_ONLINE = UNREACHABLE,
		MACSTATUS_CANCELED = CANCELED,
		Canceled = CANCELED,
		MACSTATUS_MYEVENTOUTSTANDING = BUSY,
		MACSTATUS_RETRYING = FAILED_RETRYING,
		// 007's names: a return code's default action (Success, Failure, Cancelled: a new
		// template's, which its sheet shows as failed), a status not known (Unknown), and the
		// states of devices that can still pull a policy.
		Success = DONE,
		Completed = DONE,
		Failure = FAILED,
		Cancelled = FAILED,
		CANCELLED = CANCELED,
		Unknown = NOCHANGE,
		UNKNOWN = NOCHANGE,
		PENDING = WAITING,
		DOWNLOADING = WORKING,
		HANDLED = ACTIVE,
		OFF = UNREACHABLE,
		DELAYED_BY_USER = DELAYED,
		// 097's names: a machine done with a task's earlier packages (still working on the task),
		// one with no targeted task status yet, and one whose task was aborted (not retried).
		MACSTATUS_PARTIALLY_COMPLETED = WORKING,
		MACSTATUS_NO_TARGETED_TASK = NOCHANGE,
		MACSTATUS_ABORTED = FAILED_DONTRETRY,
		// 036's default action of a package without a return code template: a failure stops it.
		eSTATUS_STOP = FAILED
	};
}
