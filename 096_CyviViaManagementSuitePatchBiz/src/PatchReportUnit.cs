/*
 * Day is 0 and Week is 1, so default(PatchReportUnit) is Day.
 */
namespace CyviVia.ManagementSuite.PatchBiz
{
	/// <summary>
	/// Unit types used in PatchStatusHelper class
	/// </summary>
	public enum PatchReportUnit
	{
		Day,
		Week
	}
}
