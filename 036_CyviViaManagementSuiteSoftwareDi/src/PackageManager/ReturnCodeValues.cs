/*
 * Values the package pages compare with: what a return code maps to (a mapping's MapToCode holds a
 * MACSTATUS: done is success, failed lets the task go on as a failure), and the kind of custom
 * group the available packages tree asks for (package groups, GroupMemberType.Package).
 */
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager
{
	public enum MapToEnum
	{
		MAP_TO_CODE_SUCCESS = MACSTATUS.DONE,
		MAP_TO_CODE_CONTINUE = MACSTATUS.FAILED
	}

	public class PackageItemBase
	{
		public enum AccessCodes
		{
			USE_DELETE = CyviVia.ManagementSuite.Data.GroupMemberType.Package
		}
	}
}
