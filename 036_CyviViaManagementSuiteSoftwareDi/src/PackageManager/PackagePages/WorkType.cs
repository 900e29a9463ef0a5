/*
 * Chooses whether a package page adds files, removes files or autodetects them.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	public enum WorkType
	{
		AddFiles,
		RemoveFiles,
		AutoDetect
	}
}
