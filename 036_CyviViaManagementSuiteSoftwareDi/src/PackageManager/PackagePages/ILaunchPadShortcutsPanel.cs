/*
 * Gives access to the shortcut list and its edit and delete buttons.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	public interface ILaunchPadShortcutsPanel
	{
		IControl EditButton { get; }
		IControl DeleteButton { get; }
		IShortcutListView ShortcutsListView { get; }
	}
}
