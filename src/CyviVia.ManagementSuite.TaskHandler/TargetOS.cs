/*
 * The operating system family of a target device, worked out from its inventory: Unassigned for a
 * device with no device id, Invalid when none of the known families matches.
 */
namespace CyviVia.ManagementSuite.TaskHandler
{
	public enum TargetOS
	{
		Invalid = 0,
		Unassigned,
		Linux,
		Mac,
		MacOSX,
		UNIX
	}
}
