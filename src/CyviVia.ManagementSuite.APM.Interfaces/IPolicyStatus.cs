/*
 * One status report of a policy task from a device, and the observer that status reports are
 * handed to (true when it took the report).
 */
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.APM.Interfaces
{
	[ComVisible(true)]
	public interface IPolicyStatus
	{
		int TaskID();
		int PackageId();
		bool Completed();
		int RetCode();
		string DeviceId();
		string LDAPInformation();
		string CustomMessage();
		string StatusTime();
		string LogFile();
		string StatusFileName();
	}

	[ComVisible(true)]
	public interface IPolicyStatusObserver
	{
		bool Update(IPolicyStatus status);
	}
}
