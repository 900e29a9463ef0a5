/*
 * The operating system family of a target device, worked out from its inventory or its agent's
 * discovery answer: Unassigned for a device with no device id, Invalid when none of the known families
 * matches. The software distribution handler routes on the numbers of Linux (2), Mac (3, 18) and
 * Windows (14, 15, 16); the other names the handlers use follow (an alias after the name it stands for).
 */
namespace CyviVia.ManagementSuite.TaskHandler
{
	public enum TargetOS
	{
		Invalid = 0,
		Unassigned = 1,
		Linux = 2,
		Mac = 3,
		UNIX = 4,
		NIXTHIN = 5,
		LDV_OS_LINUX_390 = 6,
		LDV_OS_LINUX_PPC = 7,
		LDV_OS_LINUX_X86_64 = 8,
		LDV_OS_SOLARIS_SPARC = 9,
		LDV_OS_SOLARIS10_SPARC = 10,
		LDV_OS_SOLARIS10_X86 = 11,
		Windows = 14,
		WindowsCe = 15,
		WindowsWince = 16,
		MacOSX = 18,
		MACRM = 19,
		NIX = Linux,
		LDV_OS_LINUX = Linux,
		MAC = Mac,
		MACX86 = MacOSX
	}
}
