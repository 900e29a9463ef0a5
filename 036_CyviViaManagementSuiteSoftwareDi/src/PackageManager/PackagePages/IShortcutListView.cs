/*
 * A shortcut list that can be enabled, reports selection, adds rows carrying an object, updates
 * the selected row and deletes by index.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	public interface IShortcutListView : IControl
	{
		bool ItemsSelected { get; }

		void AddShortcut(string displayName, string applicationPath, object business);
		void UpdateSelectedShortcut(object business);
		void DeleteShortcut(int index);
	}
}
