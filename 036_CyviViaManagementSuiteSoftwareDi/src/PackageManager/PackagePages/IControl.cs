/*
 * A settable enabled flag, which buttons and the shortcut list expose.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	public interface IControl
	{
		bool Enabled { get; set; }
	}
}
