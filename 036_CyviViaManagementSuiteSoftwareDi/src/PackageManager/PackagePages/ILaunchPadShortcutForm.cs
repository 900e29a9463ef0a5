/*
 * A shortcut dialog shown modally over a parent window, with read-write path, description, display
 * name and command line.
 */
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	public interface ILaunchPadShortcutForm
	{
		DialogResult ShowDialog(IWin32Window parent);

		string ApplicationPath { get; set; }
		string Description { get; set; }
		string DisplayName { get; set; }
		string CommandLine { get; set; }
	}
}
