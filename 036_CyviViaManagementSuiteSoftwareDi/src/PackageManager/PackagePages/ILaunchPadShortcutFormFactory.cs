/*
 * Creates shortcut dialogs, either with no argument or from a supplied object.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	public interface ILaunchPadShortcutFormFactory
	{
		ILaunchPadShortcutForm Create();
		ILaunchPadShortcutForm Create(object o);
	}
}
